/*
 * Drives a looping tank showcase. It fires a normal bullet every second for about three seconds,
 * then shows a charging effect and the special walls for two seconds. Next it fires a special shot
 * whose kind depends on m_emStorge, and after 1.5 seconds it returns to normal fire. StartShow
 * begins the cycle, and Update advances it using the phase timer m_fStateTime and the shared
 * cooldown m_fShootCD. Every spawned bullet or effect is parented under m_tranShootRoot and given
 * that root's layer, down to inactive children.
 */
using UnityEngine;

public class CTankShowSlot : MonoBehaviour 
{
	/// <summary>
	/// Special shot kinds. RAPID fires a stream of special bullets instead of a single one.
	/// </summary>
	public enum EM_STORGE
	{
		NORMAL = 1,
		BEAM   = 2,
		RAPID = 3,
		CYCLOTRON = 4,
		MOTAR = 5,
	}

	/// <summary>
	/// Phases of the showcase cycle, entered in the listed order and then back to NORMAL_SHOOT.
	/// </summary>
	public enum EM_STATE
	{
		NORMAL_SHOOT = 0,
		STORGE 		 = 1,
		STORGE_SHOOT = 2,
	}

	public Transform m_tranTankRoot;
	public Transform m_tranShootRoot;
	public Transform m_tranHelpPos;
	public GameObject m_objNormalBullet;
	public GameObject m_objSpecialBullet;
	public GameObject m_objStorageEffect;
	public GameObject m_objShootEffect;
	public EM_STORGE m_emStorge = EM_STORGE.NORMAL;

	public GameObject[] m_objNormalWall;
	public GameObject[] m_objSpecialWall;

	/// <summary>
	/// Time left in the current phase. It is decremented at the end of each Update, after the phase
	/// check.
	/// </summary>
	protected float m_fStateTime;
	/// <summary>
	/// Countdown to the next shot, shared by normal fire and rapid special fire. At zero or below,
	/// no shot fires in those phases.
	/// </summary>
	protected float m_fShootCD;


	protected EM_STATE m_emState;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		float delta = Time.deltaTime;



		switch( m_emState )
		{
		case EM_STATE.NORMAL_SHOOT:
			// The cooldown reloads to 1 second only when a shot fires. Starting from 1.0, the
			// first normal shot comes after one second.
			if( m_fShootCD > 0.0f )
			{
				m_fShootCD -= delta;
				if( m_fShootCD <= 0.0f )
				{
					ShootNormal();
					m_fShootCD = 1.0f;
				}
			}

			if( m_fStateTime <= 0.0f )
			{
				// NORMAL_SHOOT lasts 3 seconds from StartShow, which gives roughly three normal
				// shots before charging.
				m_emState = EM_STATE.STORGE;
				m_fStateTime = 2.0f;
				ShowStorge( true );
				ShowSpecialTank( true );
			}
			break;
		case EM_STATE.STORGE:
			if( m_fStateTime <= 0.0f )
			{
				ShowStorge ( false );
				// Moves into STORGE_SHOOT for 1.5 seconds. For RAPID, ShootStorage only arms a
				// 0.2-second cooldown and StorageUpdate does the firing.
				ShootStorage();
				m_emState = EM_STATE.STORGE_SHOOT;
				m_fStateTime = 1.5f;
			}
			break;
		case EM_STATE.STORGE_SHOOT:
			if( m_fStateTime <= 0.0f )
			{
				// Resetting the cooldown to 1 second restarts normal fire after the rapid stream,
				// which leaves it at 0.2.
				m_emState = EM_STATE.NORMAL_SHOOT;
				m_fStateTime = 3.0f;
				m_fShootCD = 1.0f;
				ShowSpecialTank( false );
			}
			// This still runs on the frame that switches back to NORMAL_SHOOT. For RAPID, it
			// already counts down the fresh 1-second normal cooldown once.
			StorageUpdate ( delta) ;
			break;
		}


		// One shared decrement serves all phases, so each phase's duration is measured from the
		// frame its time was set.
		m_fStateTime -= delta;
	}

	/// <summary>
	/// Starts from NORMAL_SHOOT with the special walls hidden. Before this is called the state
	/// defaults to NORMAL_SHOOT with zero timers, so Update switches straight to charging without
	/// firing.
	/// </summary>
	public void StartShow()
	{
		m_emState = EM_STATE.NORMAL_SHOOT;
		m_fStateTime = 3.0f;
		m_fShootCD = 1.0f;
		ShowSpecialTank( false );
	}

	protected void CreateShootEffect()
	{
		if( m_objShootEffect != null )
		{
			// 喷射效果
			GameObject obj = (GameObject)MonoBehaviour.Instantiate( m_objShootEffect );
			obj.transform.parent =  m_tranShootRoot;
			obj.transform.position = m_tranShootRoot.position;
			obj.gameObject.layer = m_tranShootRoot.gameObject.layer;
			// Passing true includes inactive children, so hidden parts also take the layer.
			Transform[] trans = obj.GetComponentsInChildren<Transform>(true);
			foreach( Transform tran in trans )
			{
				tran.gameObject.layer = m_tranShootRoot.gameObject.layer;
			}
		}
	}

	protected void ShootNormal()
	{
		GameObject go = (GameObject)MonoBehaviour.Instantiate( m_objNormalBullet );
		go.transform.parent =  m_tranShootRoot;
		go.transform.position = m_tranShootRoot.position;
		go.gameObject.layer = m_tranShootRoot.gameObject.layer;
		CTankShowBullet pBullet = go.GetComponent<CTankShowBullet>();
		// Normal bullets travel along negative x and face that way.
		pBullet.m_vDirection = Vector3.left;
		pBullet.transform.forward = Vector3.left;

		Transform[] trans = pBullet.GetComponentsInChildren<Transform>(true);
		foreach( Transform tran in trans )
		{
			tran.gameObject.layer = m_tranShootRoot.gameObject.layer;
		}
		CreateShootEffect ();
	}

	protected void ShowStorge( bool show )
	{
		NGUITools.SetActive( m_objStorageEffect, show );
	}

	protected void ShootStorage()
	{
		switch( m_emStorge )
		{
		case EM_STORGE.NORMAL:
		case EM_STORGE.BEAM:
		case EM_STORGE.CYCLOTRON:
		case EM_STORGE.MOTAR:
			CreateStorageBullet();
			break;
		case EM_STORGE.RAPID:
			// RAPID fires nothing here. The 0.2 cooldown lets StorageUpdate start the stream
			// during STORGE_SHOOT.
			m_fShootCD = 0.2f;
			break;
		}
	}

	protected void StorageUpdate( float delta )
	{
		switch( m_emStorge )
		{
		case EM_STORGE.RAPID:
			if( m_fShootCD > 0.0f )
			{
				m_fShootCD -= delta;
				if( m_fShootCD <= 0.0f )
				{
					// Over the 1.5-second phase this gives about seven bullets, spaced 0.2 seconds
					// apart.
					CreateStorageBullet();
					m_fShootCD = 0.2f;
				}
			}
			break;
		}
	}

	protected void CreateStorageBullet()
	{
		GameObject go = (GameObject)MonoBehaviour.Instantiate( m_objSpecialBullet );
		go.transform.parent =  m_tranShootRoot;
		go.transform.position = m_tranShootRoot.position;
		go.gameObject.layer = m_tranShootRoot.gameObject.layer;
		CTankShowBullet pBullet = go.GetComponent<CTankShowBullet>();
		pBullet.m_vDirection = Vector3.left;
		Transform[] trans = pBullet.GetComponentsInChildren<Transform>(true);
		foreach( Transform tran in trans )
		{
			tran.gameObject.layer = m_tranShootRoot.gameObject.layer;
		}
		// BEAM and MOTAR cast the bullet to their subtype, so the special bullet prefab must carry
		// that component.
		switch( m_emStorge )
		{
		case EM_STORGE.NORMAL:
		case EM_STORGE.CYCLOTRON:
			CreateShootEffect ();
			pBullet.transform.forward = Vector3.left;
			break;
		case EM_STORGE.BEAM:
			CTankShowBulletBeam pBeam = pBullet as CTankShowBulletBeam;
			// The beam spans from the shoot root to m_tranHelpPos.
			pBeam.SetFrom( m_tranShootRoot.position, m_tranHelpPos.position );

			break;
		case EM_STORGE.RAPID:
			// Scatters each rapid bullet vertically by between -60 and +40 local units.
			float radom = Random.Range ( 0f, 100f );
			go.transform.localPosition +=  new Vector3(0, radom-60, 0 );
			break;
		case EM_STORGE.MOTAR:
			CreateShootEffect();
			CTankShowBulletMortar pMotar = pBullet as CTankShowBulletMortar;
			// The mortar shell lands at m_tranHelpPos.
			pMotar.SetTargetPos( m_tranHelpPos.position );
			break;
		}
	}

	protected void ShowSpecialTank( bool bShow )
	{
		// Toggles every entry of the special wall list together.
		for( int i = 0; i < m_objSpecialWall.Length; i++ )
		{
			NGUITools.SetActive( m_objSpecialWall[i], bShow );
		}
	}
}
