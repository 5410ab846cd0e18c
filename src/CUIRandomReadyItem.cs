/*
 * Fills one crusade opponent card from a JSON node. It looks up the crusade entry and the tank by
 * their IDs, then shows either the opponent's avatar, name and tank, or, for a chest entry, a
 * fixed treasure sprite and label with the tank parts hidden. The point label is always hidden,
 * and the crusade ID is always shown.
 */
using UnityEngine;

public class CUIRandomReadyItem : MonoBehaviour
{

    public UISprite m_uiAvatar;
    public UILabel m_uiLabelName;
    public UISprite m_uiTankAvatar;
    public UILabel m_uiLabelTankName;
    public UILabel m_uiLabelPoint;
    public UILabel m_uiLabelCrusadeID;

    public void SetData(JSONNode json)
    {
        int crusadeID = json["crusadeID"].AsInt;
        CTBLInfo.ST_Crusade cruInfo = CTBLInfo.Inst.GetCrusade(crusadeID);
        CTBLInfo.ST_Tank tankInfo = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, 1);
        // Cards are reused across refreshes, so the opponent branch turns the tank sprite and name
        // back on after a chest entry has hidden them.
        if (!cruInfo.bIsChest)
        {
            m_uiAvatar.spriteName = json["avatar"].Value;
            m_uiLabelName.text = json["name"].Value;
            m_uiTankAvatar.spriteName = tankInfo.strIcon;
            m_uiLabelTankName.text = tankInfo.strName;
            NGUITools.SetActive(m_uiTankAvatar.gameObject, true);
            NGUITools.SetActive(m_uiLabelTankName.gameObject, true);
        }
        else
        {
            m_uiAvatar.spriteName = "tanke1-pic300";
            m_uiLabelName.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_Treasure);
            NGUITools.SetActive(m_uiTankAvatar.gameObject, false);
            NGUITools.SetActive(m_uiLabelTankName.gameObject, false);
        }
        m_uiLabelPoint.gameObject.SetActive(false);
        m_uiLabelCrusadeID.text = crusadeID.ToString();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
