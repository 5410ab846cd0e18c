/*
 * Turns a single effect object on or off through NGUI.
 */
using UnityEngine;

public class CUIDefault : MonoBehaviour 
{
	public GameObject m_objEffectRoot;
	public void SetEffect( bool bShow )
	{
		NGUITools.SetActive( m_objEffectRoot , bShow );
	}
}
