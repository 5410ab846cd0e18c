/*
 * Fills one leaderboard row, either from a server entry (InitData) or from the local player's data
 * (InitSelfData). Both look up the tank's icon and name in CTBLInfo by tank id and level.
 */
using UnityEngine;

public class CUIEndlessRankItem : MonoBehaviour 
{
    public UISprite m_uiSpriteAvatar;
    public UISprite m_uiSpriteTank;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelLevel;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelTankLevel;
    public UILabel m_uiLabelTankName;
	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
    /// <summary>
    /// The index i is not read; the rank label comes from the entry's own "rank" field.
    /// </summary>
    public void InitData(int i, JSONNode json)
    {
        m_uiSpriteAvatar.spriteName = json["avatar"].Value;
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, json["tankLevel"].AsInt);
        m_uiSpriteTank.spriteName = tank.strIcon;
        m_uiLabelRank.text = json["rank"].Value;
        // The floor label is the UI_RankFloor string followed by the level, and the tank level is
        // followed by Common_Level2.
        m_uiLabelLevel.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_RankFloor) + json["endlessMaxLevel"].Value;
        m_uiLabelName.text = json["nickName"].Value;
        m_uiLabelTankLevel.text = json["tankLevel"].Value+ CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
        m_uiLabelTankName.text = tank.strName;
    }

    public void InitSelfData(int rank, int level)
    {
        m_uiSpriteAvatar.spriteName = CPlayerInfo.Instance.Icon;
        // Uses the level of the player's current tank from GetTankInfo, the same value shown in
        // the tank level label below.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(CPlayerInfo.Instance.CurTank, CPlayerInfo.Instance.GetTankInfo(CPlayerInfo.Instance.CurTank).nLev);
        m_uiSpriteTank.spriteName = tank.strIcon;
        m_uiLabelRank.text = rank.ToString();
        m_uiLabelLevel.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_RankFloor) + level;
        m_uiLabelName.text = CPlayerInfo.Instance.Name;
        m_uiLabelTankLevel.text = CPlayerInfo.Instance.GetTankInfo(CPlayerInfo.Instance.CurTank).nLev + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
        m_uiLabelTankName.text = tank.strName;
    }
}
