/*
 * Fills one row of the icon picker for a tank. The tank sprite and name come from its level-1
 * table row, and an arrow shows when the player owns the tank. Each icon slot shows one of the
 * tank's icons, with a lock overlay when the tank is not owned.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUISelectIconBoard : MonoBehaviour 
{

    public GameObject[] m_objIcon;
    public UISprite[] m_uiSpriteIcon;
    public GameObject[] m_objLock;
    public UISprite m_uiSpriteTank;
    public UILabel m_uiLabelTankName;
    public GameObject m_objArrow;

    protected int m_nTankID = 0;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update() 
    {
    }

    public void SetIconInfo(int nTankID)
    {
        m_nTankID = nTankID;

        // Needs a level-1 row for this tank.
        CTBLInfo.ST_Tank stTank = CTBLInfo.Inst.GetTank(nTankID, 1);
        m_uiSpriteTank.spriteName = stTank.strIcon;
        m_uiLabelTankName.text = stTank.strName;
        bool bActive = CPlayerInfo.Instance.HasTank(nTankID);
        NGUITools.SetActive(m_objArrow, bActive);

        List<CTBLInfo.ST_PlayerIcon> icons = CTBLInfo.Inst.GetIconsByTank(nTankID);

        // m_uiSpriteIcon and m_objLock must be at least as long as m_objIcon. Example: with 4
        // slots and 2 icons, slots 0 and 1 are shown and slots 2 and 3 are hidden. Icons beyond
        // the slot count are not shown.
        for (int i = 0; i < m_objIcon.Length; i++)
        {
            if (i < icons.Count)
            {
                NGUITools.SetActive(m_objIcon[i], true);
                CTBLInfo.ST_PlayerIcon iconInfo = icons[i];
                m_uiSpriteIcon[i].spriteName = iconInfo.szIcon;

                NGUITools.SetActive(m_objLock[i], !bActive);

                CUISelectIconSlot iconSlot = m_objIcon[i].GetComponent<CUISelectIconSlot>();
                // The slot gets the same ownership flag, so icons of an unowned tank ignore
                // clicks.
                iconSlot.SetIconState(iconInfo.nID, bActive);
            }
            else
            {
                NGUITools.SetActive(m_objIcon[i], false);
            }
        }
    }

    void OnClickSlot(GameObject go)
    {
        if (CPlayerInfo.Instance.HasTank(m_nTankID))
        {
        }
    }

}
