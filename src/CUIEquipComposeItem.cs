/*
 * One selectable material row in the compose list. RefreshData fills the icon, name, level and
 * skill labels from an owned equipment entry and keeps that entry's TID. Toggle changes are
 * forwarded, together with the row itself, to the owner's callback.
 */
using UnityEngine;

public class CUIEquipComposeItem : MonoBehaviour
{
	public delegate void OnToggleChanged(CUIEquipComposeItem pItem,bool bValue);
    //! 对应服务器端装备USerID
    [HideInInspector]
    public string strTID;
    //! Toggle变更触发回调
    public OnToggleChanged m_dlgCallback;
    //! 图标
    public UISprite m_uiIcon;
    //!名称
    public UILabel m_uiLabelName;
    //!等级
    public UILabel m_uiLabelLevel;
    //! 技能
    public UILabel m_uiLabelSkill;
    //! 切换按钮
    public UIToggle m_uiToggleBtn;

	// Use this for initialization
	void Start () {
        // The change event is hooked in Start, so value changes made before Start runs are not
        // forwarded.
        m_uiToggleBtn.onChange.Add(new EventDelegate(OnToggleChange));
	}



    //选中的Toggle变更时触发
    void OnToggleChange()
    {
        if (m_dlgCallback != null)
        {
            // The owner identifies the material by this row's strTID, so RefreshData must have run
            // before the toggle is used.
            m_dlgCallback(this,m_uiToggleBtn.value);
        }
    }

    //外部调用设置选择值
    public void SetSelect(bool isSelect)
    {
        m_uiToggleBtn.value = isSelect;
    }

	// Update is called once per frame
	void Update () {
	
	}

    //刷新界面数据
    public void RefreshData(CPlayerInfo.ST_EquipInfo equipInfo)
    {
        CTBLInfo.ST_Equip pEquip = CTBLInfo.Inst.GetEquip(equipInfo.nEquipID);
        // A skill ID of 0 means no skill, and the label then shows the none text.
        CTBLInfo.ST_Skill pSkill = pEquip.nSkillID == 0 ? null : CTBLInfo.Inst.GetSkill(pEquip.nSkillID);

        strTID = equipInfo.strTID;

        CTBLInfo.ST_CommonIcon pCommonIcon = CTBLInfo.Inst.GetCommonIcon(pEquip.nIcon);
        CUIManager.Inst.SetSprite(ref m_uiIcon, pCommonIcon.szAltas, pCommonIcon.szIcon);
        m_uiLabelName.text = pEquip.strName;
        // Shows the level against the maximum, for example "3/10" followed by the level suffix
        // string.
        m_uiLabelLevel.text = equipInfo.nLevel + "/" + pEquip.nMaxLevel + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
        m_uiLabelSkill.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_Effect) + (pSkill != null ? pSkill.strName : CStringMgr.GetSString(CStringMgr.CONTENT.Common_None));
    }
}
