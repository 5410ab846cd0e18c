/*
 * A showcase terrain block that, when OnHit is called, hides itself and spawns an explosion at its
 * position under the same parent.
 */
using UnityEngine;

public class CTankShowTerrain : MonoBehaviour
{
	public GameObject m_pExplosion;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnHit()
	{
		NGUITools.SetActive (gameObject, false );
		MakeEffectByPos(transform.position);
	}

	public void MakeEffectByPos(Vector3 pos)
	{
		GameObject pAttackObj = (GameObject)MonoBehaviour.Instantiate ( m_pExplosion, pos,transform.rotation );
		pAttackObj.transform.parent =  transform.parent;
		// The explosion is created with the block's rotation, then reset to match the parent once
		// it is parented.
		pAttackObj.transform.localRotation = Quaternion.identity;
	}

}
