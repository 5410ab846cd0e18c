/*
 * Blinks a target by toggling it each time a countdown ends; with the defaults it stays shown 1
 * second and hidden 0.5 seconds. The timer starts at zero, so the first frame toggles it.
 */
using UnityEngine;

public class CUIFlashBoard : MonoBehaviour 
{
	public GameObject	m_uiFlashTarget;
	public float		m_fShowTime = 1f;
	public float		m_fHideTime = 0.5f;

	protected float		m_fCurTime = 0f;

	void Start()
	{
	}

	void Update()
	{
		if ( m_fCurTime > 0f )
		{
			m_fCurTime -= Time.deltaTime; ;
		}

		if( m_fCurTime <= 0 )
		{
			OnActive( !NGUITools.GetActive(m_uiFlashTarget) ); // 플래시 상태 전환
		}
	}

	public void OnActive( bool bActive )
	{
		m_fCurTime = bActive ? m_fShowTime : m_fHideTime;

		NGUITools.SetActive(m_uiFlashTarget , bActive);
	}
}
