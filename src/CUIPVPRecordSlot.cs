using UnityEngine;

/// <summary>
/// One history row, drawn as a win or a loss for the local player.
/// </summary>
public class CUIPVPRecordSlot : MonoBehaviour 
{
    public GameObject m_objWinBoard;
    public GameObject m_objLoseBoard;
    public UILabel m_uiLabelRankLerp;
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
        // Counts as a win when side A won and the local player is side A, or side A lost and the
        // local player is side B.
        bool bIsWin = (json["isAWin"].AsInt == 1) == json["playerID"].Value.Equals(CPlayerInfo.Instance.PlayerID);
        // A win shows the rank after the match, a loss the rank before it.
        int nRank = bIsWin ? json["afterTopNum"].AsInt : json["beforeTopNum"].AsInt;
        m_objWinBoard.SetActive(bIsWin);
        m_objLoseBoard.SetActive(!bIsWin);
        m_uiLabelRankLerp.text = (bIsWin ? "[00ffff]↑" : "[ff0000]↓") + nRank;
        CTBLInfo.ST_Tank pTankInfo = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, 1);
        m_uiSpritePlayerIcon.spriteName = json["avatar"].Value;
        m_uiSpriteTankIcon.spriteName = pTankInfo.strIcon;
        m_uiLabelTankName.text = pTankInfo.strName;
        m_uiLabelTankLev.text = json["tankLevel"].Value;
        m_uiLabelName.text = json["nickName"].Value; 
    }
}
