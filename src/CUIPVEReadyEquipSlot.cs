/*
 * Shows the player's active equipment of type emType in a slot and opens the equipment screen for
 * that type when the slot is clicked. The tank in the tank bag is hidden while that screen is
 * open, and a close delegate registered once the screen loads shows the tank again.
 */
using UnityEngine;

public class CUIPVEReadyEquipSlot : MonoBehaviour
{
    public CTBLInfo.EM_EquipType    emType;
    public UISprite                 m_uiSpriteIcon;
    public UILabel                  m_uiLabelName;

    public UIButton                 m_uiButtonSlot;

	void Start ()
    {
        // Uses += so the handler is added to any click handler the button already has.
        UIEventListener.Get( m_uiButtonSlot.gameObject ).onClick += OnClickSlot;
	}
	
	void Update ()
    {
	}

    public void InitSlot()
    {
        CPlayerInfo.ST_EquipInfo stInfo = CPlayerInfo.Instance.GetActiveEquipByType( emType );

        // With no active equipment of this type, the icon is cleared and the label shows the none
        // text.
        if ( stInfo != null )
        {
            CTBLInfo.ST_Equip stEquip       = CTBLInfo.Inst.GetEquip( stInfo.nEquipID );
            CTBLInfo.ST_CommonIcon stIcon   = CTBLInfo.Inst.GetCommonIcon( stEquip.nIcon );

            m_uiLabelName.text              = stEquip.strName;
            CUIManager.Inst.SetSprite( ref m_uiSpriteIcon, stIcon.szAltas, stIcon.szIcon );
        }
        else
        {
            m_uiSpriteIcon.spriteName   = string.Empty;
            m_uiLabelName.text          = CStringMgr.GetSString( CStringMgr.CONTENT.Common_None);
        }
    }

    public void OnClickSlot( GameObject go )
    {
        CUITankBag.ShowTank( false );

        CUIManager.Inst.CreateUI( CUIManager.EM_UIList.EM_UIList_Equip, true, OnLoadEquipUIComplete, emType );
    }

    void OnLoadEquipUIComplete( object obj )
    {
        CUIEquip equipUI        = CUIManager.Inst.GetUIComponent<CUIEquip>( CUIManager.EM_UIList.EM_UIList_Equip );
        equipUI.RegisterCloseDlg( 
            delegate()
            {
                CUITankBag.ShowTank( true );
            }, true
        );
    }
}
