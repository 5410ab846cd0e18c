/*
 * Shows a reward popup for a CIncomeObj. Show creates the view with the income as its load data,
 * and LoadComplete keeps it and starts the box-opening animation. When the box cover tween
 * finishes, InitInfo fills either a single-item panel or a grid of item copies, and the OK button
 * reappears. OK hides the view, and visibility changes toggle CTankShowMgr's check the opposite
 * way.
 */
using UnityEngine;

public class CUIIncomeShow : CUIBase
{
    public GameObject m_uiSinglePanel;
    public GameObject m_uiMultiPanel;
    public UIGrid m_uiGrid;
    public CUIIncomeShowItem m_pItem;
    public UIButton m_uiOkBtn;
    public GameObject m_uiBox;
    public TweenRotation m_uiBoxCover;
    public AudioClip m_pAudio;
    public UISprite m_uiSprice;

    /// <summary>
    /// Guards OnOpenBox so the animation runs once per load. LoadComplete clears it before each
    /// showing.
    /// </summary>
    protected bool m_bIsOpened;

    protected CIncomeObj m_pIncomeObj;
    private bool bShowTankBag;
    private bool bShowTankLvup;

    /// <summary>
    /// 点击OK按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnOKBtn(GameObject go)
    {
        // Hiding the view also runs OnVisibleChange(false), which turns CTankShowMgr's check back
        // on.
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_IncomeShow, false);
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPSHOP_2);
    }

    public override void LoadComplete(object obj)
    {
        m_pIncomeObj = obj as CIncomeObj;
        if (m_pIncomeObj == null)
        {
            Debug.LogError("CUIIncomeShow error!");
            return;
        }

        // Both panels start hidden. If the income has no entries, InitInfo shows neither, and only
        // the OK button appears after the animation.
        NGUITools.SetActive(m_uiSinglePanel, false);
        NGUITools.SetActive(m_uiMultiPanel, false);

        m_bIsOpened = false;
        OnOpenBox();
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    /// <param name="income"></param>
    public static void Show(CIncomeObj income, bool bIsSprice = false)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_IncomeShow, true, (obj) =>
        {
            CUIBase ui = CUIManager.Inst.GetUI(CUIManager.EM_UIList.EM_UIList_IncomeShow);
            // Runs in the CreateUI callback, which looks the view up again to set the extra
            // sprite. The default is false, so it is hidden unless a caller asks for it.
            ui.GetComponent<CUIIncomeShow>().SetSprice(bIsSprice);
        }, income);
    }

    protected void SetSprice(bool bIsSprice)
    {
        m_uiSprice.gameObject.SetActive(bIsSprice);
    }

    protected void InitInfo(CIncomeObj income)
    {
        if (income == null)
        {
            Debug.LogError("CUIIncomeShow error!");
            return;
        }

        // Counts reward entries to pick the layout. Coin, cash and SP count once each when
        // positive, and each equip, prop or supply entry adds one. For example, 500 coin plus two
        // props gives 3, so the grid is used.
        int nNum = 0;
        if (income.nCoin > 0)
        {
            ++nNum;
        }
        if (income.nCash > 0)
        {
            ++nNum;
        }
        if (income.nSP > 0)
        {
            ++nNum;
        }
        nNum += income.listEquips.Count;
        nNum += income.listProps.Count;
        nNum += income.listSupplys.Count;

        // Two or more entries use the grid, with one instantiated copy of m_pItem per entry.
        // Exactly one entry fills the m_pItem template itself inside the single panel.
        if (nNum > 1)
        {
            // Always removes index 0 until the grid is empty, because each removal shifts the rest
            // down. This drops items left from an earlier showing.
            while (m_uiGrid.GetItemCount() > 0)
            {
                m_uiGrid.RemoveByIdx(0, true);
            }

            //货币
            if (income.nCoin > 0)
            {
                CUIIncomeShowItem temp = Instantiate(m_pItem) as CUIIncomeShowItem;
                // Coin, cash and SP use fixed icon ids 200, 201 and 202, which
                // CUIIncomeShowItem.SetData looks up as common icons.
                temp.SetData(200, CStringMgr.GetSString(CStringMgr.CONTENT.Common_Money), income.nCoin);
                m_uiGrid.AddItem(m_uiGrid.GetItemCount(), temp.gameObject);
            }

            if (income.nCash > 0)
            {
                CUIIncomeShowItem  temp = Instantiate(m_pItem) as CUIIncomeShowItem ;
                temp.SetData(201, CStringMgr.GetSString(CStringMgr.CONTENT.Common_Diamond), income.nCash);
                m_uiGrid.AddItem(m_uiGrid.GetItemCount(), temp.gameObject);
            }

            if (income.nSP > 0)
            {
                CUIIncomeShowItem temp = Instantiate(m_pItem) as CUIIncomeShowItem;
                temp.SetData(202, CStringMgr.GetSString(CStringMgr.CONTENT.Common_Sp), income.nSP);
                m_uiGrid.AddItem(m_uiGrid.GetItemCount(), temp.gameObject);
            }

            //装备宝典
            for (int i = 0; i < income.listEquips.Count; i++)
            {
                JSONNode node = income.listEquips[i];
                CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(node["equipID"].AsInt);
                CUIIncomeShowItem temp = Instantiate(m_pItem) as CUIIncomeShowItem;
                // The equip ID is passed as the icon id, and SetData resolves an id from 10001 to
                // 99999 as an equip. The count is always 1, because equip entries carry no "num".
                temp.SetData(node["equipID"].AsInt, equip.strName, 1);
                m_uiGrid.AddItem(m_uiGrid.GetItemCount(), temp.gameObject);
            }

            //扫荡券
            for (int i = 0; i < income.listProps.Count; ++i)
            {
                JSONNode node = income.listProps[i];
                CTBLInfo.ST_BagProp tb_bagProp = CTBLInfo.Inst.GetBagProp(node["propID"].AsInt);
                CUIIncomeShowItem temp = Instantiate(m_pItem) as CUIIncomeShowItem;
                temp.SetData(tb_bagProp.nIconID, tb_bagProp.strName, node["num"].AsInt);
                m_uiGrid.AddItem(m_uiGrid.GetItemCount(), temp.gameObject);
            }

            for (int i = 0; i < income.listSupplys.Count; ++i)
            {
                JSONNode node = income.listSupplys[i];
                CTBLInfo.ST_Supply supply = CTBLInfo.Inst.GetSupply(node["supplyID"].AsInt);
                CUIIncomeShowItem temp = Instantiate(m_pItem) as CUIIncomeShowItem;
                temp.SetData(supply.nIconID, supply.strName, node["num"].AsInt);
                m_uiGrid.AddItem(m_uiGrid.GetItemCount(), temp.gameObject);
            }

            // Asks the grid to re-lay out the items added above.
            m_uiGrid.repositionNow = true;

            NGUITools.SetActive(m_uiMultiPanel, true);
            NGUITools.SetActive(m_uiSinglePanel, false);
        }
        else if (nNum == 1)
        {
            // Follows the same priority as the counting above: coin, cash, SP, then the first
            // equip, prop or supply. With nNum == 1 only one branch can match.
            if(income.nCoin > 0)
            {
                m_pItem.SetData(200, CStringMgr.GetSString(CStringMgr.CONTENT.Common_Money), income.nCoin);
            }
            else if(income.nCash > 0)
            {
                m_pItem.SetData(201, CStringMgr.GetSString(CStringMgr.CONTENT.Common_Diamond), income.nCash);
            }
            else if(income.nSP > 0)
            {
                m_pItem.SetData(202, CStringMgr.GetSString(CStringMgr.CONTENT.Common_Sp), income.nSP);
            }
            else if(income.listEquips.Count > 0)
            {
                JSONNode node = income.listEquips[0];
                CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(node["equipID"].AsInt);
                m_pItem.SetData(node["equipID"].AsInt, equip.strName, 1);
            }
            else if(income.listProps.Count > 0)
            {
                JSONNode node = income.listProps[0];
                CTBLInfo.ST_BagProp tb_bagProp = CTBLInfo.Inst.GetBagProp(node["propID"].AsInt);
                m_pItem.SetData(tb_bagProp.nIconID, tb_bagProp.strName, node["num"].AsInt);
            }
            else if (income.listSupplys.Count > 0)
            {
                JSONNode node = income.listSupplys[0];
                CTBLInfo.ST_Supply supply = CTBLInfo.Inst.GetSupply(node["supplyID"].AsInt);
                m_pItem.SetData(supply.nIconID, supply.strName, node["num"].AsInt);
            }

            NGUITools.SetActive(m_uiMultiPanel, false);
            NGUITools.SetActive(m_uiSinglePanel, true);
        }
    }

    // Use this for initialization
    void Start ()
    {

        UIEventListener.Get(m_uiOkBtn.gameObject).onClick = OnOKBtn;
	}

    private void OnOpenBox()
    {
        if(!m_bIsOpened)
        {
            if (m_pAudio != null)
            {
                CAudioManager.Inst.PlaySound(m_pAudio);
            }
            // The OK button stays hidden while the box animates, so the popup cannot be closed
            // before the rewards are shown.
            NGUITools.SetActive(m_uiOkBtn.gameObject, false);
            m_uiBox.SetActive(true);
            // Clearing the delay and resetting makes the cover tween replay from its start on
            // every showing.
            m_uiBoxCover.delay = 0;
            m_uiBoxCover.Reset();
            m_uiBoxCover.Play();
            // Cleared before adding, so finish handlers from earlier showings do not stack up and
            // run InitInfo several times.
            m_uiBoxCover.onFinished.Clear();
            m_uiBoxCover.onFinished.Add(new EventDelegate(() =>
            {
                m_uiBox.SetActive(false);
                InitInfo(m_pIncomeObj);
                NGUITools.SetActive(m_uiOkBtn.gameObject, true);
            }));
            m_bIsOpened = true;
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if(visible)
        {
            // The tank display check is off while this popup is visible and back on once it is
            // hidden.
            CTankShowMgr.Instance.ShowCheck(false);
        }
        else
        {
            CTankShowMgr.Instance.ShowCheck(true);
        }
    }


}
