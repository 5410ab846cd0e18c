/*
 * Fills one ranking row from a top_list entry. Rank, avatar and name come straight from the JSON,
 * while tank name and icon come from the tank table at the entry's tankID and tankLevel.
 */
using UnityEngine;

public class CUIPVPRankListSlot : MonoBehaviour 
{
    public UISprite m_uiRankBoard;
    public UILabel m_uiLabelRank;
    public UISprite m_uiSpritePlayerIcon;
    public UISprite m_uiSpriteTankIcon;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelTankName;
    public UILabel m_uiLabelTankLev;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    public void SetData(JSONNode json)
    {
        m_uiLabelRank.text = json["topNum"].Value;
        m_uiSpritePlayerIcon.spriteName = json["avatar"].Value;
        m_uiLabelName.text = json["nickName"].Value;
        CTBLInfo.ST_Tank pTankInfo = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, json["tankLevel"].AsInt);
        m_uiLabelTankName.text = pTankInfo.strName;
        m_uiSpriteTankIcon.spriteName = pTankInfo.strIcon;
        // The level reads as the Common_Floor string, a colon, then the raw tankLevel, so level 7
        // gives that label followed by ":7".
        m_uiLabelTankLev.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_Floor) + ":" + json["tankLevel"].Value;;
    }
}
