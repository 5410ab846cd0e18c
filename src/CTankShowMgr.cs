/*
 * ShowCheck(false) and ShowCheck(true) work as a pair around a covering screen. The hide call
 * records which of the two models it turned off, and the show call restores just those and clears
 * both marks.
 */
using UnityEngine;

/// <summary>
/// Hides the 3-D tank models of the tank bag and the tank level-up screen while something covers
/// them, and shows again only those that were showing.
/// </summary>
public class CTankShowMgr
{
    private static CTankShowMgr m_Instance = new CTankShowMgr();
    public static CTankShowMgr Instance
    {
        get { return m_Instance; }
    }

    private CTankShowMgr()
    {
    }

    protected bool m_bHideTankBag;
    protected bool m_bHideTankLvUp;

    public void ShowCheck(bool show)
    {
        CUITankBag pBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
        CUITankLvUp pLvUp = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
        bool bBagVisible = pBag != null && CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag);
        bool bLvUpVisible = pLvUp != null && CUIManager.Inst.GetUIVisible(CUIManager.EM_UIList.EM_UIList_TankLvUp);
        if (!show)
        {
            // Only a visible screen whose model slot is active gets marked, so a model that was
            // already hidden stays hidden.
            if (bBagVisible && pBag.m_uiGridTankSlots.gameObject.activeSelf)
            {
                m_bHideTankBag = true;
                CUITankBag.ShowTank(false);
            }
            if (bLvUpVisible && pLvUp.m_uiSlotPre.m_uiObjTankSlot.gameObject.activeSelf)
            {
                m_bHideTankLvUp = true;
                pLvUp.ShowTank(false);
            }
        }
        else
        {
            if (m_bHideTankBag)
            {
                CUITankBag.ShowTank(true);
            }
            // The bag model comes back through the static ShowTank even when the bag screen has
            // closed, but the level-up model needs its screen still visible.
            if (m_bHideTankLvUp && bLvUpVisible)
            {
                pLvUp.ShowTank(true);
            }
            // Both marks are cleared either way, so a second show call changes nothing.
            m_bHideTankBag = false;
            m_bHideTankLvUp = false;
        }
    }
}
