/*
 * Shows one opponent on a ranking board. SetData stores the opponent's id, tank and wingman tank
 * from JSON and fills the labels, including a combat value from GetCombat. The PK button sends
 * "top_fight". Unless the reply code is 0, it copies the stored opponent data into static fields
 * of the battle scene classes. It then hides the PVP panel and loads "RankScene".
 */
using UnityEngine;

public class CUIGamePVPInfoSlot : MonoBehaviour {
    public UISprite m_uiPlayerIcon;
    public UISprite m_uiTankIcon;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelTankName;
    public UILabel m_uiLabelCombat;
    public UIButton m_uiButtonPK;

    public delegate void BtnDlg();
    public BtnDlg m_dlgFight;

	private string m_strPlayerID;
	private int m_nTankID;
	private int m_nTankLevel;
	private int m_nWingmanTankID;
	private int m_nWingmanTankLevel;

	public void SetData(JSONNode json) {
		m_strPlayerID = json ["playerID"].Value;
		m_nTankID = json["tankID"].AsInt;
		m_nTankLevel = json["tankLevel"].AsInt;
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(m_nTankID, m_nTankLevel);
        m_uiPlayerIcon.spriteName = json["avatar"];
        m_uiTankIcon.spriteName = tank.strIcon;
		m_uiLabelName.text = json ["nickName"];
		// The topNum field is shown as the rank.
		m_uiLabelRank.text = json ["topNum"];
        m_uiLabelTankName.text = tank.strName;
        m_uiLabelCombat.text = CStringMgr.GetSString(CStringMgr.CONTENT.Common_CombatPoint) + ":" + GetCombat(json);
		m_nWingmanTankID = json ["wingmanTankID"].AsInt; 
		m_nWingmanTankLevel = json ["wingmanTankLevel"].AsInt;
	}

	int GetCombat(JSONNode json) {
        // Adds the level-1 tank's combat value to each equipment's base value plus its per-level
        // value times (level - 1). A tank at 100 with one level-3 equip of 20 base and 5 per level
        // gives 100 + 20 + 10 = 130.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, 1);
        int combat = tank.nCombat;

        for (int i = 0; i < json["equips"].AsArray.Count; ++i) {
            // Empty equipment slots arrive as the text "null" and add nothing.
            if (!json["equips"][i][0].Value.Equals("null")) {
                CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(json["equips"][i][0].AsInt);
                combat += equip.nCombat + equip.nCombatLvUp * (json["equips"][i][1].AsInt - 1);
            }
        }
        return combat;
    }

    void OnFightBtn(GameObject go) {
        Server.Instance.SendToPlayer("top_fight", new object[] {
            m_strPlayerID
        }, delegate(JSONNode json) {
            // The fight count is stored before the code is checked, so it is updated even when the
            // fight is refused.
            CPlayerInfo.Instance.TopFightCount = json["count"].AsInt;
            // Code 0 shows the no-challenges message and stops before any battle data is set.
            if (json["code"].AsInt == 0) {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_ChallengeNoNum), 0, string.Empty, string.Empty, null);
                return;
            }
            
            // All of these static fields are set before LoadScene is called, with the enemy
            // equipment taken from this reply.
            BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_TopBoard;
            PVPScene.m_strOtherPlayerID = m_strPlayerID;
            PVPScene.m_nOtherTankID = m_nTankID;
            PVPScene.m_nOtherTankLevel = m_nTankLevel;
            TopboardScene.m_nOtherWingmanTankID = m_nWingmanTankID;
            TopboardScene.m_nOtherWingmanTankLevel = m_nWingmanTankLevel;
            PVPScene.m_jsonEnemyEquips = json["equips"].AsArray;
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPModle, false);
            CSceneMgr.Instance.LoadScene("RankScene");
        });
    }

	// Use this for initialization
	void Start () {
        UIEventListener.Get(m_uiButtonPK.gameObject).onClick += OnFightBtn;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
