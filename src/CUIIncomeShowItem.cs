/*
 * Fills one reward row with an icon looked up from the icon id, and a "name×count" label.
 */
using UnityEngine;

public class CUIIncomeShowItem : MonoBehaviour
{
    public UISprite m_uiIcon;
    public UILabel m_uiName;

	public void SetData (int nIconID, string strName, int nNum)
    {

        // An id from 10001 to 99999 is read as an equip ID, and the icon comes from the equip's
        // icon entry. For example, 25000 is an equip, while 200 or 150000 go to the common icon
        // table.
        if (nIconID > 10000 && nIconID / 100000 == 0) //equip 
        {
            CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(nIconID);
            CTBLInfo.ST_CommonIcon comS = CTBLInfo.Inst.GetCommonIcon(equip.nIcon);
            CUIManager.Inst.SetSprite(ref m_uiIcon, comS.szAltas, comS.szIcon);
        }
        else
        {
            CTBLInfo.ST_CommonIcon comS = CTBLInfo.Inst.GetCommonIcon(nIconID);
            // Only the common icon path checks for a missing entry. With no entry, the icon keeps
            // its previous sprite.
            if (comS != null)
            {
                CUIManager.Inst.SetSprite(ref m_uiIcon, comS.szAltas, comS.szIcon);
            }
        }


        if (m_uiName != null)
        {
            m_uiName.text = strName + "×" + nNum;
        }
    }

	// Use this for initialization
	void Start ()
    {

	}

    // Update is called once per frame
    void Update ()
    {
	
	}
}
