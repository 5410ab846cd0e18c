/*
 * Lists one board for each player tank that has icons. The list is rebuilt from the tables every
 * time the panel is shown. Hiding the panel shows the main menu's 3D tank again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUISelectIcon : CUIBase {

    public CUICommonRoot m_objTarget;
    public UIGrid m_uiGirdIconBoard;
    public UIDraggablePanel m_uiPanelIconBoard;
    public UIButton m_uiButtonExit;

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiButtonExit.gameObject).onClick = OnClickExit;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RefreshIconBoard()
    {        
        // The scroll position is reset and the grid emptied before rebuilding, so repeated
        // showings do not pile up duplicate boards.
        m_uiPanelIconBoard.ResetPosition();

        m_uiGirdIconBoard.CleanUp();

        System.Collections.Generic.List<CTBLInfo.ST_PlayerTank> tanks = CTBLInfo.Inst.GetPlayerTankList();
        foreach (CTBLInfo.ST_PlayerTank tankInfo in tanks)
        {
            // Tanks with no icons are skipped.
            if (CTBLInfo.Inst.GetIconsByTank(tankInfo.nID).Count <= 0)
                continue;
            // Clones the template held by m_objTarget. Its CUISelectIconBoard fills itself, and
            // the item is added to the grid keyed by tank id.
            GameObject item = Instantiate(m_objTarget.objTarget) as GameObject;
            CUISelectIconBoard iconBoard = item.GetComponent<CUISelectIconBoard>();

            iconBoard.SetIconInfo(tankInfo.nID);

            m_uiGirdIconBoard.AddItem(tankInfo.nID, item);
        }

        // One reposition is requested after all boards are added.
        m_uiGirdIconBoard.repositionNow = true;
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            RefreshIconBoard();
        }
        else
        {
            CUIGameMainMenu.Show3DTank(true);
        }
    }

    void OnClickExit(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_SelectIcon, false);
    }
}
