/*
 * Equipment compose panel: it is opened with the selected equipment list item and lists the
 * player's other equipment of the same type as selectable materials, projecting the experience
 * they would add. Each row's toggle reports back through OnChildToggleChange, which updates the
 * selection list and redraws the bars through RefreshExp. Confirming sends the main item's TID and
 * the comma-joined material TIDs to the server. On success the main item takes the returned ID,
 * level and experience, the consumed items are deleted from the player data, the panel closes and
 * the equipment list redraws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CUIEquipCompose : CUIBase
{
    //! 图标
    public UISprite m_uiIcon;
    //! 名字
    public UILabel m_uiLabelName;
    //! 经验
    public UILabel m_uiLabelExp;
    //! 选择资料数量
    public UILabel m_uiLabelCount;
    //! 经验条
    public UISlider m_uiExpProgress;
    //! 目前加上选择后的经验条
    public UISlider m_uiCurExpProgress;
    //! 子项拖拽组件
    public UIDraggablePanel m_uiDragPanel;
    //! 子项组件
    public UIGrid m_uiGrid;
    //! 子项
    public CUIEquipComposeItem m_pItem;
    //! 確定選擇
    public UIImageButton m_uiOKBtn;
    //! 关闭
    public UIButton m_uiCloseBtn;


    //当前选中的项目
    private CUIEquipListItem m_pCurItem;
    //目前加上所有选择项的经验
    int m_nCurExp = 0;

    //! 目前被选中用来合成的子项列表
    private List<CUIEquipComposeItem> m_listSelectedItems = new List<CUIEquipComposeItem>();

	// Use this for initialization
	void Start () {
        UIEventListener.Get(m_uiOKBtn.gameObject).onClick += OnOKBtn;
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnCloseBtn;
	}

    void OnCloseBtn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EquipCompose, false);
    }
	
    /// <summary>
    /// 點擊合成
    /// </summary>
    /// <param name="go"></param>
    public void OnOKBtn(GameObject go)
    {
       // Builds a comma-separated list of material TIDs; for example, three selections give
       // "a,b,c". With nothing selected it stays empty.
       string strTids= string.Empty;
        for (int i = 0; i < m_listSelectedItems.Count;++i)
        {
            strTids += (i == 0 ? string.Empty : ",");
            strTids += m_listSelectedItems[i].strTID;
        }

        CTBLInfo.ST_Equip st_MainEquip= CTBLInfo.Inst.GetEquip( m_pCurItem.m_pEquipInfo.nEquipID);
        // The request goes out when at least one material is chosen, or when the main item already
        // has the experience its next step needs. Otherwise the click does nothing.
        if (strTids.Length > 0 || m_pCurItem.m_pEquipInfo.nExp>=st_MainEquip.nNextNeedExp)
        {
            Server.Instance.SendToPlayer("equip_compose", new object[] { m_pCurItem.m_pEquipInfo.strTID, strTids }, (JSONNode json) =>
            {
                int nCode = json["code"].AsInt;
                // Code 1 is success and codes 2 and 3 show messages. Any other code is ignored and
                // the panel stays open.
                switch(nCode)
                {
                    case 1:
                        {
                            JSONNode jNewEquip = json["equipInfo"];
                            JSONArray jDelIDs = json["deleteEquips"].AsArray;


                            m_pCurItem.m_pEquipInfo.nEquipID = jNewEquip["equipID"].AsInt;
                            m_pCurItem.m_pEquipInfo.nLevel = jNewEquip["level"].AsInt;
                            m_pCurItem.m_pEquipInfo.nExp =  jNewEquip["exp"].AsInt;

                            // Re-runs the list item's click handler so that it acts on the updated
                            // equipment info.
                            m_pCurItem.OnClickThis(null);

                            for (int i = 0; i < jDelIDs.Count; ++i)
                            {
                                // Deletes from the player's equipment data each consumed material
                                // the server lists.
                                CPlayerInfo.Instance.DeleteEquip(jDelIDs[i].Value);
                            }

                            OnCloseBtn(null);

                            CUIEquip ui = CUIManager.Inst.GetUI(CUIManager.EM_UIList.EM_UIList_Equip).GetComponent<CUIEquip>();
                            if (ui != null)
                            {
                                // Redraws the list so that the deleted materials and the new level
                                // show up.
                                ui.Refresh();
                            }
                        }
                        break;
                    case 2:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoEquip),0);
                        break;
                    case 3:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_EquipNotMaxLv), 0);
                        break;
                }
            }
                );
        }
    }

    // Update is called once per frame
    void Update()
    {

    }



    /// <summary>
    /// 子项背选择触发
    /// </summary>
    /// <param name="pItem"></param>
    /// <param name="bValue"></param>
    private void OnChildToggleChange(CUIEquipComposeItem pItem,bool bValue)
    {
        CPlayerInfo.ST_EquipInfo st_SelectedItemEquip=CPlayerInfo.Instance.GetEquip(pItem.strTID);
        CTBLInfo.ST_Equip st_SelectedEquip=CTBLInfo.Inst.GetEquip(st_SelectedItemEquip.nEquipID);
        if (bValue)
        {
            m_listSelectedItems.Add(pItem);
        }
        else
        {
            // Removing an item that is not in the list does nothing, so a deselect after Clear is
            // harmless.
            m_listSelectedItems.Remove(pItem);
        }
        // The total is recomputed from the whole list rather than adjusted, so it cannot drift
        // from the selection.
        RefreshExp();
    }

    /// <summary>
    /// The lower bar shows only the main item's own experience, and the upper bar adds the provided
    /// experience of every selected material. For example, 30 of 100 with materials giving 20 and
    /// 25 shows 0.3 and 0.75, with the label "75/100". The method also redraws the name, icon and
    /// selected count.
    /// </summary>
    private void RefreshExp()
    {
        CTBLInfo.ST_Equip st_MainEquip = CTBLInfo.Inst.GetEquip(m_pCurItem.m_pEquipInfo.nEquipID);
        m_nCurExp = m_pCurItem.m_pEquipInfo.nExp;
        m_uiExpProgress.value = (float)m_nCurExp / (float)st_MainEquip.nNextNeedExp;
        foreach (CUIEquipComposeItem item in m_listSelectedItems)
        {
            CPlayerInfo.ST_EquipInfo st_SelectedItemEquip = CPlayerInfo.Instance.GetEquip(item.strTID);
            CTBLInfo.ST_Equip st_SelectedEquip = CTBLInfo.Inst.GetEquip(st_SelectedItemEquip.nEquipID);
            m_nCurExp += st_SelectedEquip.nProvideExp;
        }
        m_uiCurExpProgress.value = (float)m_nCurExp / (float)st_MainEquip.nNextNeedExp;
        m_uiLabelExp.text = m_nCurExp +"/"+ st_MainEquip.nNextNeedExp;
        m_uiLabelName.text = st_MainEquip.strName;
        CTBLInfo.ST_CommonIcon pCommonIcon = CTBLInfo.Inst.GetCommonIcon(st_MainEquip.nIcon);
        CUIManager.Inst.SetSprite(ref m_uiIcon, pCommonIcon.szAltas, pCommonIcon.szIcon);
        m_uiLabelCount.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_ItemChoosed) + m_listSelectedItems.Count;
    }


    /// <summary>
    /// 当装备合成装备界面被点击时触发
    /// </summary>
    /// <param name="obj">被点击的装备子项</param>
    public override void LoadComplete(object obj)
    {

        // The argument must be a CUIEquipListItem; with anything else m_pCurItem is null and
        // RefreshExp throws.
        m_pCurItem = obj as CUIEquipListItem;

        // The selection is cleared before RefreshExp so that the bars start from the main item's
        // own experience.
        m_listSelectedItems.Clear();
        RefreshExp();
        CTBLInfo.ST_Equip st_MainEquip=CTBLInfo.Inst.GetEquip(m_pCurItem.m_pEquipInfo.nEquipID);
        int iCur = 0;
        // Candidate materials are equipment of the main item's type, fetched with the main item's
        // TID and then ordered by SortByZZJ.
        List<CPlayerInfo.ST_EquipInfo> equips = CPlayerInfo.Instance.GetEquipByType(st_MainEquip.emType, m_pCurItem.m_pEquipInfo.strTID);
        equips.Sort(new SortByZZJ());
        
        Debug.Log(equips.Count);
        for (iCur = 0; iCur < equips.Count; ++iCur)
        {
            CUIEquipComposeItem item =null;
            // Grid rows are reused by index and are only created when the list grows past the
            // existing count.
            if (iCur < m_uiGrid.GetItemCount())
            {//复用已有对象
                item = m_uiGrid.GetItemByIdx(iCur).ele.GetComponent<CUIEquipComposeItem>();
            }
            else
            {//不足创建
                item = GameObject.Instantiate(m_pItem) as CUIEquipComposeItem;
            }
            item.RefreshData(equips[iCur]);
            // The callback is set before SetSelect(false). Since the selection list is already
            // empty, any resulting callback only recomputes the same totals.
            item.m_dlgCallback = OnChildToggleChange;
            item.SetSelect(false);
            // Only newly created rows are added to the grid, because reused rows are already in
            // place.
            if (iCur >= m_uiGrid.GetItemCount())
            {
                Debug.Log("additem: " + iCur);
                m_uiGrid.AddItem(iCur, item.gameObject);      
            }
        }

        // Removes surplus rows from the tail. Each removal at index iCur shrinks the count, so
        // with eight rows and five equipment entries, index 5 is removed three times.
        while (iCur < m_uiGrid.GetItemCount())
        {
            Debug.Log("delete: "+iCur);
             m_uiGrid.RemoveByIdx(iCur, true);
        }

        // Asks the grid to lay out the changed rows and returns the scroll panel to its start.
        m_uiGrid.repositionNow = true;
        m_uiDragPanel.ResetPosition();


        CUIManager.Inst.RefreshUIDepth(this);
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPEQUIPLVUP_2);
    }

    /// <summary>
    /// Orders materials ascending by sort ID, then quality, then owned level, then table ID. For
    /// example, with equal sort ID and quality, levels 2 and 5 put the level 2 item first.
    /// </summary>
    protected class SortByZZJ : IComparer<CPlayerInfo.ST_EquipInfo>
    {
        public int Compare(CPlayerInfo.ST_EquipInfo x, CPlayerInfo.ST_EquipInfo y)
        {
            CTBLInfo.ST_Equip equipA = CTBLInfo.Inst.GetEquip(x.nEquipID);
            CTBLInfo.ST_Equip equipB = CTBLInfo.Inst.GetEquip(y.nEquipID);
            int nCompareResult = CompareOther(equipA, equipB);

            if (nCompareResult == 0)
            {
                if (x.nLevel != y.nLevel)
                    return x.nLevel - y.nLevel;
                else
                    return equipA.nId - equipB.nId;
            }
            return nCompareResult;
        }

        /// <summary>
        /// Returns the difference of the first field that differs, or 0 when sort ID and quality
        /// both match, so that Compare falls back to level and ID.
        /// </summary>
        public int CompareOther(CTBLInfo.ST_Equip equipA, CTBLInfo.ST_Equip equipB)
        {
            if (equipA.nSortID != equipB.nSortID)
                return equipA.nSortID - equipB.nSortID;

            if (equipA.nQuality != equipB.nQuality)
                return equipA.nQuality - equipB.nQuality;

            return 0;
        }
    }
}
