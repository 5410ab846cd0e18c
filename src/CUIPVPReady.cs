/*
 * Sets up a PVP match preview. Each load asks the server for an opponent through crusade_fight,
 * then fills the left panel with the local player and current tank and the right panel with the
 * opponent. It also keeps the opponent's ID, tank and level for the fight button.
 */
using UnityEngine;

public class CUIPVPReady : CUIBase 
{
    public CUIPVPReadyRole m_pLeftRole;
    public CUIPVPReadyRole m_pRightRole;
    public UIImageButton m_btnFight;

    private string m_strOtherPlayerID;
    private int m_nOtherTankID;
    private int m_nOtherTankLevel;

	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_btnFight.gameObject).onClick = OnFightBtn;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    public override void LoadComplete(System.Object obj)
    {
        // No opponent until this load's reply names one.
        m_strOtherPlayerID = null;
        Server.Instance.SendToPlayer("crusade_fight", null, delegate(JSONNode json)
        {
            // A zero code means no battle is possible: a message box is shown and the opponent
            // stays null, so the fight button does nothing.
            if (json["code"].AsInt == 0)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_BattleUnable));
                return;
            }
            // An otherPlayerID that matches the text of Guid.Empty shows Common_UnknownObj, and
            // this also leaves no opponent set.
            if (System.Guid.Empty.ToString().Equals(json["otherPlayerID"].Value))
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_UnknownObj));
                return;
            }

            m_strOtherPlayerID = json["otherPlayerID"].Value;
            m_nOtherTankID = json["otherTankID"].AsInt;
            m_nOtherTankLevel = json["otherTankLevel"].AsInt;

            // Both table lookups use level 1 and serve only for name and icon. The shown levels
            // come from the player's own tank record on the left and from otherTankLevel on the
            // right.
            CTBLInfo.ST_Tank pLeftTank = CTBLInfo.Inst.GetTank(CPlayerInfo.Instance.CurTank, 1);
            CTBLInfo.ST_Tank pRightTank = CTBLInfo.Inst.GetTank(m_nOtherTankID, 1);
            m_pLeftRole.m_uiAvatarIcon.spriteName = CPlayerInfo.Instance.m_pBaseInfo.strAvatar;
            m_pLeftRole.m_uiNickName.text = CPlayerInfo.Instance.m_pBaseInfo.strNickname;
            m_pLeftRole.m_uiTankIcon.spriteName = pLeftTank.strIcon;
            m_pLeftRole.m_uiTankLevel.text = CPlayerInfo.Instance.GetTankInfo(pLeftTank.nID).nLev + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
            m_pLeftRole.m_uiTankName.text = pLeftTank.strName;
            // Each slot is cleared before its new tank is set, and both models are scaled to 0.7.
            m_pLeftRole.m_pTankSlot.ClearTank();
            m_pLeftRole.m_pTankSlot.SetTankInfo(CPlayerInfo.Instance.CurTank, 1);
            m_pLeftRole.m_pTankSlot.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

            m_pRightRole.m_uiAvatarIcon.spriteName = json["otherAvatar"].Value;
            m_pRightRole.m_uiNickName.text = json["otherName"].Value;
            m_pRightRole.m_uiTankIcon.spriteName = pRightTank.strIcon;
            m_pRightRole.m_uiTankLevel.text = m_nOtherTankLevel + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
            m_pRightRole.m_uiTankName.text = pRightTank.strName;
            m_pRightRole.m_pTankSlot.ClearTank();
            m_pRightRole.m_pTankSlot.SetTankInfo(m_nOtherTankID, 1);
            m_pRightRole.m_pTankSlot.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

        });
    }

    /// <summary>
    /// Opponent data is copied into static PVPScene fields before loading the scene so it is
    /// available there; until a reply names an opponent the button does nothing.
    /// </summary>
    void OnFightBtn(GameObject go)
    {
        if (m_strOtherPlayerID == null)
        {
            return;
        }
        // The battle type is set to random, and the main board and this panel are hidden before
        // the scene loads.
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Random;
        PVPScene.m_strOtherPlayerID = m_strOtherPlayerID;
        PVPScene.m_nOtherTankID = m_nOtherTankID;
        PVPScene.m_nOtherTankLevel = m_nOtherTankLevel;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPReady, false);
        CSceneMgr.Instance.LoadScene("PVPScene");
    }
}
