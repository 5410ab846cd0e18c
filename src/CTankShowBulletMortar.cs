/*
 * A mortar display shell that climbs straight up for a fixed flight time, then jumps over the
 * target's x, turns downward and falls until it reaches the target's height. There it spawns a
 * cross of five explosions and removes itself and its ground marker. SetTargetPos must be called
 * after spawning, because it places the marker and sets the upward direction that OnMove follows
 * each frame.
 */
using UnityEngine;

public class CTankShowBulletMortar : CTankShowBullet
{
	[HideInInspector]
	public Vector3 vTargetPos;

	public GameObject m_pExplosion;
	public GameObject m_pSign;

	protected GameObject m_pCurSign;
	/// <summary>
	/// Seconds spent climbing. Once this reaches zero the shell descends, and the value stays at or
	/// below zero so only the else branch runs after that.
	/// </summary>
	protected float fFlyTime = 0.45f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		OnMove();
	}

	public void SetTargetPos( Vector3 pos  )
	{
		vTargetPos = pos;

		CreateSign( vTargetPos );

		m_vDirection = Vector3.up;
		transform.forward = m_vDirection;
	}

	protected override void OnMove()
	{
		float fDelta = Time.deltaTime;

		if( fFlyTime > 0.0f )
		{
			fFlyTime -= fDelta;

			if( fFlyTime <= 0.0f )
			{
				// Only x is snapped to the target while y and z are kept, so the fall starts from
				// the current height above the target's x.
				transform.position = new Vector3( vTargetPos.x, transform.position.y, transform.position.z );
				m_vDirection = Vector3.down;
				transform.forward = m_vDirection;
			}
		}
		else
		{
			if( transform.position.y <= vTargetPos.y )
			{
				Boom ();
			}
		}

		// No movement happens while the game is paused at zero time scale.
		if( Time.timeScale != 0.0f )
		{
			transform.localPosition += m_vDirection * m_fSpeed * fDelta;	
		}
	}

	protected void Boom()
	{
		// Local offsets for right, up, left, down and centre. For example, the first explosion
		// lands at the target plus (100,0,0).
		Vector3[] vAdd ={new Vector3(100,0,0),new Vector3(0,100,0),new Vector3(-100,0,0),new Vector3(0,-100,0),new Vector3(0,0,0)  };

		for ( int i = 0; i < 5; i++ )
		{
			GameObject pAttackObj = (GameObject)UnityEngine.Object.Instantiate ( m_pExplosion );
			
			pAttackObj.transform.parent =  transform.parent;

			pAttackObj.transform.position = vTargetPos;

			pAttackObj.transform.localPosition += vAdd[i];

		}

		Destroy( m_pCurSign );
		Destroy( gameObject );
	}

	protected void CreateSign( Vector3 pos )
	{
		m_pCurSign = (GameObject)UnityEngine.Object.Instantiate ( m_pSign );
		m_pCurSign.transform.parent = transform.parent;
		m_pCurSign.transform.position = vTargetPos;
		ParticleSystem[] pas = m_pCurSign.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in pas)
		{
			// Shrinks each particle system in the marker to 70% of its start size.
			ps.startSize *= 0.7f;
		}

	}

	private void Destory()
	{
		Destroy( m_pCurSign );
		Destroy(this.gameObject);
	}

}
