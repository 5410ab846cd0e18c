/*
 * Drives one equipment slot of the tank bag screen for a single equipment type, emType. InitSlot
 * reads the player's active item of that type, caches its table row in pEquipInfo, and fills in
 * the name, icon and level. RefreshLvUp then enables the upgrade button from that cached row and
 * the player's money. Clicking the slot, or clicking upgrade while the item is at its cap with a
 * next configuration, hides the bag and opens the equipment screen, whose close callback shows the
 * bag again. Otherwise upgrading sends an equip_lvup request and updates the level, money and
 * button from the reply.
 */
using UnityEngine; 

public class CUITankBagEquipSlot : MonoBehaviour
{
    // 3种装备类型
    public CTBLInfo.EM_EquipType emType;
    // 图标
    public UISprite m_uiSpriteIcon;
    // 名称
    public UILabel m_uiLabelName;
    // 按钮
    public UIButton m_uiButtonSlot;
    // 装备等级
    public UILabel m_uiLabelLev;
    // 装备升级按钮
    public UIButton m_uiButtonLvUp;
    // 装备可套装
    public GameObject m_objEquipTip;
    // 升级音效
    public AudioClip m_uiAudio;
    // 装备信息数据
    CTBLInfo.ST_Equip pEquipInfo;

    void Start()
    {
        UIEventListener.Get(m_uiButtonSlot.gameObject).onClick += OnClickSlot;
        UIEventListener.Get(m_uiButtonLvUp.gameObject).onClick += OnClickLvUp;
    }

    public void InitSlot()
    {
        // 获取数据
        CPlayerInfo.ST_EquipInfo pInfo = CPlayerInfo.Instance.GetActiveEquipByType(emType);

        // 如果存在这个装备
        if (pInfo != null)
        {
            // The cached row supplies the max level and cost to RefreshLvUp and the upgrade reply,
            // so InitSlot must run before RefreshLvUp can enable the button.
            pEquipInfo = CTBLInfo.Inst.GetEquip(pInfo.nEquipID);
            m_uiLabelName.text = pEquipInfo.strName;
            CTBLInfo.ST_CommonIcon ci = CTBLInfo.Inst.GetCommonIcon(pEquipInfo.nIcon);
            CUIManager.Inst.SetSprite(ref m_uiSpriteIcon, ci.szAltas, ci.szIcon);
            // 设置数值
            if (m_uiLabelLev != null)
            {
                // Below the cap the number is shown, and at or above it "Max" is shown: with
                // nMaxLevel 10, level 7 shows "LV 7" and level 10 shows "LV Max".
                m_uiLabelLev.text = "LV " + (pInfo.nLevel < pEquipInfo.nMaxLevel ? "" + pInfo.nLevel : "Max");
            }
        }
        else
        {
            // 装备栏位为空，置空对应的一些数据和图标
            m_uiLabelName.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_None);
            m_uiSpriteIcon.spriteName = string.Empty;

            if(m_uiLabelLev != null)
            {
                m_uiLabelLev.text = string.Empty;
            }
        }

        // 检测升级
        RefreshLvUp();
    }

    /// <summary>
    /// 点击装备栏位
    /// </summary>
    /// <param name="go"></param>
    public void OnClickSlot(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
        // emType is passed as the equipment screen's data, and OnLoadEquipUIComplete hooks that
        // screen's close so the bag comes back.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Equip, true, OnLoadEquipUIComplete, emType);
    }
    
    /// <summary>
    /// 装备升级
    /// </summary>
    /// <param name="go"></param>
    public void OnClickLvUp(GameObject go)
    {
        // 获取数据
        CPlayerInfo.ST_EquipInfo pInfo = CPlayerInfo.Instance.GetActiveEquipByType(emType);
        if (pInfo == null)
        {
            return;
        }
        pEquipInfo = CTBLInfo.Inst.GetEquip(pInfo.nEquipID);

        if (pInfo == null || pEquipInfo == null)
        {
            return;
        }

        // 如果满级了
        if(pInfo.nLevel >= pEquipInfo.nMaxLevel)
        {
            // 如果还有下一级强化等级配置
            if(pEquipInfo.nNextID > 0)
            {
                // At the level cap with a further configuration (nNextID > 0), no request is sent;
                // the equipment screen is opened and its compose action is started directly. At
                // the cap with no next configuration, the click does nothing.
                CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
                CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Equip, true, OnLoadEquipUIComplete, emType);
                CUIEquip ui = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
                // 直接激活装备打造界面
                ui.m_pEquipData.OnComposeBtn(null);
            }
            return;
        }

        // 发送请求
        Server.Instance.SendToPlayer("equip_lvup", new object[] { pInfo.strTID }, (json) =>
            {
                // Reply code 1 means upgraded, 2 means not enough money, and 0 means already at
                // max level; any other code changes nothing.
                switch (json["code"].AsInt)
                {
                    case 1:
                        // 装备升级
                        pInfo.nLevel = json["nowLevel"].AsInt;
                        // 设置数据
                        m_uiLabelLev.text = "LV " + (pInfo.nLevel < pEquipInfo.nMaxLevel ? "" + pInfo.nLevel : "Max");
                        // 改变钱数
                        CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                        // After the new coin total is stored, the base-info delegate is invoked so
                        // listeners refresh, and RefreshLvUp re-checks cost and cap against the
                        // new values.
                        CPlayerInfo.Instance.m_dlgBaseInfo();
                        // 刷新升级
                        RefreshLvUp();

                        // 播放声音
                        if(m_uiAudio != null)
                        {
                            CAudioManager.Inst.PlaySound(m_uiAudio);
                        }

                        CEffectMgr.Instance.CreateClickEff(this.transform, true);
                        break;
                    case 2:
                        // 金钱不足
                        CUITankBag.ShowTank(false);
                        // The bag's tank display is hidden while the message box is open, and
                        // OnCloseMsgBox shows it again on either answer.
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoMoneyToShop), false, OnCloseMsgBox);
                        break;
                    case 0:
                        // 装备已满级
                        CUITankBag.ShowTank(false);
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_EquipMaxLv), false, OnCloseMsgBox);
                        break;
                }
            });
    }

    private void OnCloseMsgBox(bool isOK)
    {
        CUITankBag.ShowTank(true);
    }

    void OnLoadEquipUIComplete(object obj)
    {
        CUIEquip theUI = CUIManager.Inst.GetUIComponent<CUIEquip>(CUIManager.EM_UIList.EM_UIList_Equip);
        theUI.RegisterCloseDlg(delegate() {
            CUITankBag.bOpenByOrigin = true;
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, true);
        }, true);
    }

    /// <summary>
    /// 刷新升级
    /// </summary>
    public void RefreshLvUp()
    {
        // 获取数据
        CPlayerInfo.ST_EquipInfo pInfo = CPlayerInfo.Instance.GetActiveEquipByType(emType);
        // Without an active item or a cached table row the button stays disabled; the compose tip
        // is still updated because it depends only on emType.
        if (pInfo == null || pEquipInfo == null)
        {
            m_uiButtonLvUp.isEnabled = false;
            NGUITools.SetActive(m_objEquipTip, CGlobalTools.EquipCanCompose(emType));
            return;
        }
        // 能否升级判定
        bool bCanLvUp = true;
        
        // 等级满且不存在下一级则不能升级
        if(pInfo.nLevel >= pEquipInfo.nMaxLevel && pEquipInfo.nNextID <= 0)
        {
            // Either rule can disable the button. At level 10 of 10 with nNextID 0 it is off. At
            // level 10 with a next ID it stays on if the money covers GetLvUpCost(10), and a click
            // then opens composing instead.
            bCanLvUp = false;
        }

        // 如果金钱不够则不能升级
        if (CPlayerInfo.Instance.Money < pEquipInfo.GetLvUpCost(pInfo.nLevel))
        {
            bCanLvUp = false;
        }

        // 设置显示和状态
        m_uiButtonLvUp.isEnabled = bCanLvUp;
        NGUITools.SetActive(m_objEquipTip, CGlobalTools.EquipCanCompose(emType));
    }
}
