/*
 * Detail panel for the selected equipment, filled by RefreshFromItem when the list reports a
 * selection. At maximum level it shows the compose controls; otherwise it shows the level-up
 * controls. Its buttons send level-up, equip and sell requests to the server, and each reply
 * updates the player data and redraws this panel or the equipment list. Compose opens a separate
 * panel with the current item. Level-up, equip and sell do nothing until an item has been
 * selected, because m_pCurItem starts null.
 */
using UnityEngine;

public class CUIEquipData : MonoBehaviour
{
    //! 装备描述
    public UILabel m_uiLabelDesc;
    //! 评语
    public UILabel m_uiLabelComment;
    //! 下一级
    public UILabel m_uiLabelNext;
    //! 升级组件组
    public GameObject m_uiLevelUpGroup;
    //! 合成组件组
    public GameObject m_uiComposeGroup;
    //! 升级金币数
    public UILabel m_uiLabelLevelUpCost;
    //! 升级按钮
    public UIButton m_uiButtonLevelUp;
    //! 经验
    public UILabel m_uiLabelExp;
    //! 经验进度条
    public UISlider m_uiProgressExp;
    //! 合成按钮
    public UIButton m_uiButtonCompose;
    //! 装备按钮
    public UIButton m_uiButtonEquip;
    //出售按钮
    public UIButton m_uiButtonSell;


    //! 当前子项
    private CUIEquipListItem m_pCurItem = null;
    //! Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiButtonLevelUp.gameObject).onClick += OnLevelUpBtn;
        UIEventListener.Get(m_uiButtonCompose.gameObject).onClick += OnComposeBtn;
        UIEventListener.Get(m_uiButtonEquip.gameObject).onClick += OnEquipBtn;
        UIEventListener.Get(m_uiButtonSell.gameObject).onClick += OnSellBtn;

    }

    private void OnSellBtn(GameObject go)
    {
        // Equipped items cannot be sold, and the player must confirm first.
        if(m_pCurItem != null && !m_pCurItem.m_pEquipInfo.bIsActive)
        {
            string strTID = m_pCurItem.m_pEquipInfo.strTID;
            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_EquipSellOKOrCancel), true, (bool isOk) =>
            {
                if (isOk)
                {
                    // The item asked for is removed, even if another one is selected before the
                    // reply arrives.
                    Server.Instance.SendToPlayer("equip_sell", new object[] { strTID }, (JSONNode json) =>
                    {
                        if (json["code"].AsInt == 1)
                        {
                            // On success the item leaves the player's dictionary, the returned
                            // coin total is stored and listeners are notified, and then the list
                            // is redrawn for the current type.
                            CPlayerInfo.Instance.m_dicEquips.Remove(strTID);
                            CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                            CPlayerInfo.Instance.m_dlgBaseInfo();
                            CPlayerInfo.Instance.m_dicEquips.Remove(strTID);
                            // The equipment screen is fetched through the UI manager because this
                            // panel has no field pointing back to it.
                            CUIEquip ui = CUIManager.Inst.GetUI(CUIManager.EM_UIList.EM_UIList_Equip) as CUIEquip;
                            ui.m_pEquipList.Show(ui.m_emEquipType);
                        }
                        else
                        {
                            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_EquipSellFailed), 0);
                        }
                    }
                    );
                }
            }
            );
        }
    }

    /// <summary>
    /// 刷新界面数据
    /// </summary>
    /// <param name="item"></param>
	public void RefreshFromItem(CUIEquipListItem item)
    {
        // Items without equipment info leave the panel unchanged.
        if (item.m_pEquipInfo == null)
        {
            return;
        }
        CTBLInfo.ST_Equip st_Equip = CTBLInfo.Inst.GetEquip(item.m_pEquipInfo.nEquipID);
        CTBLInfo.ST_Skill st_Skill = CTBLInfo.Inst.GetSkill(st_Equip.nSkillID);

        // At or above the table's maximum level, for example level 10 of 10, the level-up group is
        // hidden and the compose group is shown.
        bool bFullLevel = item.m_pEquipInfo.nLevel >= st_Equip.nMaxLevel;

        m_uiLabelDesc.text = st_Equip.ConvertDescription(st_Equip.strDescription, item.m_pEquipInfo.nLevel);        
        m_uiLabelComment.text = st_Skill!=null?st_Skill.GetComment():CStringMgr.GetSString(CStringMgr.CONTENT.Common_None);
        // The next-level text is rendered for the current level plus one.
        m_uiLabelNext.text = st_Equip.ConvertDescription(st_Equip.strNextDescription, item.m_pEquipInfo.nLevel + 1);
        m_uiLabelLevelUpCost.text  =st_Equip.GetLvUpCost(item.m_pEquipInfo.nLevel) + "";
        m_uiLabelExp.text = item.m_pEquipInfo.nExp +"/"+st_Equip.nNextNeedExp;
        // Progress is experience over the amount needed for the next step; for example, 40 of 160
        // gives 0.25.
        m_uiProgressExp.value = (float)item.m_pEquipInfo.nExp / (float)st_Equip.nNextNeedExp;
        m_pCurItem = item;

        m_pCurItem.Refresh();

        m_uiLevelUpGroup.SetActive(!bFullLevel);
        m_uiComposeGroup.SetActive(bFullLevel);

        if (bFullLevel)
        {
            // A nonzero next ID keeps compose enabled with the floor-up label. Otherwise the
            // button reads MAX, the experience text and bar are hidden, and compose is disabled.
            if (st_Equip.nNextID != 0)
            {
                m_uiButtonCompose.GetComponentInChildren<UILabel>().text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUp);
                NGUITools.SetActive(m_uiProgressExp.gameObject, true);
                m_uiButtonCompose.isEnabled = true;
            }
            else
            {
                m_uiButtonCompose.GetComponentInChildren<UILabel>().text = "MAX";
                m_uiLabelExp.text = string.Empty;
                NGUITools.SetActive(m_uiProgressExp.gameObject, false);
                m_uiButtonCompose.isEnabled = false;
            }
        }

        // The equip button is off for the item that is already equipped.
        m_uiButtonEquip.isEnabled = !item.m_pEquipInfo.bIsActive;
    }

    /// <summary>
    /// 装备按钮点击
    /// </summary>
    /// <param name="go"></param>
    public void OnEquipBtn(GameObject go)
    {
        //点击已经装备的项时不触发
        if (m_pCurItem != null && !m_pCurItem.m_pEquipInfo.bIsActive)
        {
            CPlayerInfo.ST_EquipInfo pEquipInfo = m_pCurItem.m_pEquipInfo;
            Server.Instance.SendToPlayer("equip_toggle", new object[] { pEquipInfo.strTID }, (JSONNode json) =>
            {
                if (json["code"].AsInt == 1)
                {
                    //刷新自身
                    pEquipInfo.bIsActive = true;

                    //刷新全体
                    JSONArray jOffTIds=json["equipOffTIDs"].AsArray;
                    // The server lists the TIDs it unequipped, and they are marked inactive so
                    // that only the new item shows as equipped.
                    for (int i = 0; i < jOffTIds.Count;++i)
                    {
                        CPlayerInfo.Instance.m_dicEquips[jOffTIds[i].Value].bIsActive=false;
                    }

                    CUIEquip ui = CUIManager.Inst.GetUI(CUIManager.EM_UIList.EM_UIList_Equip) as CUIEquip;
                    ui.m_pEquipList.Show(ui.m_emEquipType);

                    // Equipment-change listeners receive the equipment type, and then the
                    // equipment screen closes.
                    if (CPlayerInfo.Instance.m_dlgEquipChange != null)
                    {
                        CPlayerInfo.Instance.m_dlgEquipChange(pEquipInfo.emType);
                    }

		    CUIKikiGifts.bHide = true;
                    CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Equip, false);
                }
                else
                {
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_EquipChgFailed), 0);
                }
            }
            );
        }
    }

    /// <summary>
    /// 等级升级按钮被点击
    /// </summary>
    /// <param name="go"></param>
    void OnLevelUpBtn(GameObject go)
    {
        if (m_pCurItem != null)
        {
            CPlayerInfo.ST_EquipInfo pEquipInfo = m_pCurItem.m_pEquipInfo;
            // The equipment info is captured at send time, so the reply updates that entry even if
            // another item is selected in the meantime.
            Server.Instance.SendToPlayer("equip_lvup", new object[] { pEquipInfo.strTID }, (JSONNode json) =>
            {
                switch (json["code"].AsInt)
                {
                    case 1:
                        pEquipInfo.nLevel = json["nowLevel"].AsInt;
                        // The player dictionary's entry is updated as well as the captured info.
                        // The panel then redraws, and the returned coin total is stored.
                        CPlayerInfo.Instance.GetEquip(pEquipInfo.strTID).nLevel = pEquipInfo.nLevel;
                        RefreshFromItem(m_pCurItem);
                        CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                        CPlayerInfo.Instance.m_dlgBaseInfo();
                        //触发升级特效
                        CEffectMgr.Instance.CreateEquipLvUp(m_uiButtonLevelUp.transform, false);
                        break;
                    case 2:
                        //玩家没有足够的金币进行升级
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoMoneyToShop), true, OnCloseShowShop);
                        break;
                    case 0:
                        //装备已满级，不能进行升级
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_EquipMaxLv), 0);
                        CTBLInfo.ST_Equip pEquip = CTBLInfo.Inst.GetEquip(pEquipInfo.nEquipID);
                        // When the server reports the item is already at maximum, the local level
                        // is set to the table maximum so the panel switches to the compose
                        // controls.
                        pEquipInfo.nLevel = pEquip.nMaxLevel;
                        RefreshFromItem(m_pCurItem);
                        break;
                }
            }
                );
        }
    }

    /// <summary>
    /// 装备合成按钮点击
    /// </summary>
    /// <param name="go"></param>
    public void OnComposeBtn(GameObject go)
    {
        // The current item is passed to CreateUI as its argument; the compose panel's LoadComplete
        // expects a CUIEquipListItem.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_EquipCompose, true, null, m_pCurItem);
    }

    private void OnCloseShowShop(bool isOK)
    {
        if (isOK)
        {
            // Confirming the no-money message opens the shop on its coin page.
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Coin);
        }
    }
}
