/*
 * Shows one equipment entry as a list row. SetData stores the entry, and Refresh draws the icon,
 * name, level and marker from table lookups. A click passes this row to CUIEquipList's static
 * SelectItemCallback, and Select shows or hides the border that marks the selection.
 */
using UnityEngine;

public class CUIEquipListItem : MonoBehaviour {
    public UISprite m_uiIcon;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelLevel;
    public UISprite m_uiBorder;
    public UILabel m_uiLabelEquiped;
    
    public CPlayerInfo.ST_EquipInfo m_pEquipInfo;

    public void SetData(CPlayerInfo.ST_EquipInfo equipInfo) {
        m_pEquipInfo = equipInfo;
        Refresh();
    }

    public void Refresh() {
        // The table entry gives the name, the maximum level and the icon id, and the icon id leads
        // to the atlas and sprite.
        CTBLInfo.ST_Equip st_Equip = CTBLInfo.Inst.GetEquip(m_pEquipInfo.nEquipID);
        CTBLInfo.ST_CommonIcon st_CommonIcon = CTBLInfo.Inst.GetCommonIcon(st_Equip.nIcon);
        CUIManager.Inst.SetSprite(ref m_uiIcon, st_CommonIcon.szAltas, st_CommonIcon.szIcon);
        m_uiLabelName.text = st_Equip.strName;
        // Level 3 of a maximum of 10 reads "3/10" followed by the localized suffix.
        m_uiLabelLevel.text = m_pEquipInfo.nLevel + "/" + st_Equip.nMaxLevel + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
        // The marker label shows only while the entry's bIsActive is true.
        m_uiLabelEquiped.gameObject.SetActive(m_pEquipInfo.bIsActive);
    }

	// Use this for initialization
	void Awake () {
        UIEventListener.Get(gameObject).onClick += OnClickThis;
        // The border stays hidden until the list calls Select(true).
        m_uiBorder.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Select(bool isSelect) {
        m_uiBorder.gameObject.SetActive(isSelect);
    }

    public void OnClickThis(GameObject go) {
        if (CUIEquipList.SelectItemCallback != null) {
            // The list's static callback does the selection, so clicking a row also updates every
            // subscribed list.
            CUIEquipList.SelectItemCallback(this);
        }
    }
}
