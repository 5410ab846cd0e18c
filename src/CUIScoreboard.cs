/*
 * Shows two scores with bars that split in proportion, plus a minutes:seconds countdown label.
 */
using UnityEngine;

public class CUIScoreboard : CUIBase {

    public UILabel m_uiLeftLabel;
    public UILabel m_uiRightLabel;

    public UISlider m_uiProgressLeft;
    public UISlider m_uiProgressRight;

    public UILabel m_uiTimeLabel;
	
	public void SetValue(int aValue, int bValue)
    {
        m_uiLeftLabel.text = aValue.ToString();
        m_uiRightLabel.text = bValue.ToString();
        // Both at zero leaves both bars empty.
        m_uiProgressLeft.value = (float)aValue / (float)Mathf.Max(1, aValue + bValue);
        m_uiProgressRight.value = (float)bValue / (float)Mathf.Max(1, aValue + bValue);
    }

    /// <summary>
    /// 设置剩余时间
    /// </summary>
    /// <param name="second">剩余秒</param>
    /// <returns>是否时间结束</returns>
    public bool SetTime(int second)
    {
        // Negative input is clamped to 0. Example: 125 gives "02:05", 600 gives "10:00", and -5
        // gives "00:00" and returns true.
        second = Mathf.Max(0, second);
        string strMinute = ((second / 60) >= 10) ? ((second / 60) + string.Empty) : ("0" + second / 60);
        string strSecond = ((second % 60) >= 10) ? (second % 60 + string.Empty) : ("0" + second % 60);
        
         m_uiTimeLabel.text = strMinute + ":" + strSecond;

         return (second <= 0);
    }

    public override void LoadComplete(object obj)
    {
        
    }

    void Start()
    {
        // Starts at 20 to 20, so both bars show half full.
        SetValue(20, 20);
    }

    void Update()
    {
    }
}
