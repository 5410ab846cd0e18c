/*
 * Shows one enemy type's sprite and count, and keeps the count in m_nNum for other code to read.
 */
using UnityEngine;

public class CUISimEnemySlot : MonoBehaviour {

    public UISprite m_uiIcon;
    public UILabel m_uiLabelCount;

    [HideInInspector]
    public int m_nNum;

    public void SetIcon(string szIcon)
    {
        m_uiIcon.spriteName = szIcon;
    }

    public void SetNum(int nNum)
    {
        m_nNum = nNum;
        m_uiLabelCount.text = string.Empty + nNum;
    }

}
