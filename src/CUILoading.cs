/*
 * Spins a loading indicator every frame and keeps its root hidden until 0.5 seconds after each
 * LoadComplete.
 */
using UnityEngine;
using System;

public class CUILoading : CUIBase
{
    public GameObject m_uiRotate;
    public GameObject m_objRoot;
    protected float fLagShow = 0;

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
        // Turns 1000 degrees per second about Vector3.back, whatever the frame rate.
        m_uiRotate.transform.Rotate(Vector3.back * Time.deltaTime * 1000.0f, Space.Self);

        // 显示延时
        if (fLagShow > 0)
        {
            fLagShow -= Time.deltaTime;
            // The root is turned on once, on the frame the countdown crosses zero. fLagShow then
            // stays non-positive until the next LoadComplete.
            if (fLagShow <= 0)
            {
                NGUITools.SetActive(m_objRoot, true);
            }
        }
	}

    public override void LoadComplete(System.Object obj)
    {
        // 延迟显示界面
        fLagShow = 0.5f;
        NGUITools.SetActive(m_objRoot, false);
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            
        }
    }
}
