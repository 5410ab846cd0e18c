/*
 * Drives the end-of-battle panel. LoadComplete reports the used supplies to the server and, if
 * that succeeds, picks one of three result flows by battle type. Each flow parses the win flag
 * from the load argument, asks the server for results, fills labels and updates player money. Only
 * then does it play the win or lose effect and show the panel. Reward boxes open through OnOpenBox
 * or OnOpenPVEBox, which share the m_bIsOpened flag; OnClickOK returns to the main menu.
 */
using System;
using UnityEngine;

public class CUIBattleResult : CUIBase
{
    /// <summary>
    /// Static, so the last parsed result is shared by every instance. TryParse leaves it false when
    /// the argument text is not a boolean.
    /// </summary>
    public static bool bWin = true;
    public UIButton m_uiButton;
    public UIButton m_uiReceivePVEButton;
    public UIButton m_uiReceiveButton;
    public UILabel m_uiLabelMoney;
    public UILabel m_uiLabelPoint;
    public GameObject m_objWin;
    public GameObject m_objLose;
    public Transform m_uiEffPoint;

    public AudioClip m_audioWin;
    public AudioClip m_audioLose;

    
    public UILabel m_uiLabelPVPMoney;
    public UILabel m_uiLabelPVPGold;
    public UILabel m_uiLabelPVPTip;
    public string m_strBaseTip;

    public UILabel m_uiLabelTopBoardMoney;
    public UILabel m_uiLabelTopBoardGold;

    public UILabel[] m_txtTargetDes;
    public UISprite[] m_imgStar;
    public UISprite m_uiPVEGroup;//left
    public UISprite m_uiPVPGroup;
    public UISprite m_uiTopBoardGroup;//right 

    public GameObject m_goScore;
    public GameObject m_goStar;
    /// <summary>
    /// used for Box
    /// left is reward
    /// right is shop
    /// </summary>
    public GameObject m_uiRewardGroup;
    public GameObject m_uiPVEBox;
    public GameObject m_uiPVPBox;
    public TweenRotation m_uiBoxCover;
    public TweenRotation m_uiPVEBoxCover;
    /// <summary>
    /// Reset to false in LoadComplete and set by either box opener, so each result allows only one
    /// opening.
    /// </summary>
    public bool m_bIsOpened = false;
    public JSONNode m_dataIncome;
	// Use this for initialization
	void Start () {
        UIEventListener.Get(m_uiButton.gameObject).onClick = OnClickOK;
        UIEventListener.Get(m_uiReceiveButton.gameObject).onClick = OnOpenBox;
        UIEventListener.Get(m_uiReceivePVEButton.gameObject).onClick = OnOpenPVEBox;

        // Keeps the tip's original text as a template. PVPOver substitutes "%d" into a copy each
        // time, so the template survives repeated results.
        m_strBaseTip = m_uiLabelPVPTip.text;
	}

    public override void LoadComplete(object obj)
    {
        // The panel stays hidden until a result flow finishes its server round trip.
        base.gameObject.SetActive(false);

        string strSupplyIds = string.Empty;
        // Builds a comma-terminated ID list; for example, used supplies 3 and 7 give "3,7,".
        BattleScene.Instance.m_listUsedSupplys.ForEach(delegate(int nID)
        {
            strSupplyIds += nID + ",";
        });
        Server.Instance.SendToPlayer("supply_cost", new object[] { strSupplyIds },
                   delegate(JSONNode json)
                   {
                       // Code 0 shows an error box and returns, so no result flow runs and the
                       // panel stays hidden.
                       if (json["code"].AsInt == 0)
                       {
                           CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_BattleResErr), 0, string.Empty, string.Empty, null);
                           return;
                       }

                       JSONArray supplys = json["supplys"].AsArray;
                       for (int i = 0; i < supplys.Count; ++i)
                       {
                           CPlayerInfo.Instance.SetSupply(supplys[i]["supplyID"].AsInt, supplys[i]["num"].AsInt);
                       }

                       m_uiButton.gameObject.SetActive(true);
                       m_uiReceiveButton.gameObject.SetActive(false);
                       // A huge delay plus Reset holds the box cover at its start pose. OnOpenBox
                       // later sets the delay to 0 so the cover plays at once.
                       m_uiBoxCover.delay = 99999;
                       m_uiBoxCover.Reset();
                       m_uiReceivePVEButton.gameObject.SetActive(false);
                       m_uiPVEBoxCover.delay = 99999;
                       m_uiPVEBoxCover.Reset();
                       m_bIsOpened = false;
                       // Relies on enum order: every value from PVE up counts as PVE,
                       // TopBoard as PVP, and everything else as crusade.
                       if (BattleScene.m_emBattleType >= BattleScene.EM_BattleType.EM_BattleType_PVE)
                           PVEOver(obj);
                       else if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_TopBoard)
                           PVPOver(obj);
                       else
                           CrusadeOver(obj);
                   });
    }

    private void CrusadeOver(System.Object obj)
    {
        bool.TryParse(obj.ToString(), out bWin);
        m_uiPVEGroup.gameObject.SetActive(false);
        m_uiPVPGroup.gameObject.SetActive(false);
        m_uiTopBoardGroup.gameObject.SetActive(false);
        m_uiLabelPVPTip.gameObject.SetActive(false);
        if (bWin == true)
        {
            // Sends 2 when the coin supply was used in battle, otherwise 1.
            bool bHasDb = BattleScene.Instance.m_dicSupplys.ContainsKey(CPlayerInfo.EM_SupplyType.EM_SupplyType_Coin);
            Server.Instance.SendToPlayer("crusade_win", new object[] { bHasDb ? 2 : 1 },
                new OnData(delegate(JSONNode json)
                {
                    int nCode = json["code"].AsInt;
                    switch (nCode)
                    {
                        // Code 1 shows the closed PVP box with the receive button in place of the
                        // OK button and the reward group.
                        case 1:
                            {
                                m_uiPVPGroup.gameObject.SetActive(true);
                                m_uiButton.gameObject.SetActive(false);
                                m_uiReceiveButton.gameObject.SetActive(true);
                                m_uiRewardGroup.SetActive(false);
                                m_uiPVPBox.SetActive(true);

                                m_uiLabelPVPMoney.text = json["coin"].Value;
                                m_uiLabelPVPGold.text = json["cash"].Value;
                            }
                            break;
                        default:
                            break;
                    }

                    // The labels are set again after the switch, so every code shows the reply's
                    // coin and cash.
                    m_uiLabelPVPMoney.text = json["coin"].Value;
                    m_uiLabelPVPGold.text = json["cash"].Value;

                    //update money to base
                    CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                    // The balances are overwritten with the server's totals rather than adjusted.
                    CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                    CPlayerInfo.Instance.m_dlgBaseInfo();

                    Play(bWin);
                    base.gameObject.SetActive(true);
                }));
        }
        else
        {
            // A loss skips the server call and shows the panel right away.
            Play(bWin);
            base.gameObject.SetActive(true);
        }
    }

    private void PVEOver(System.Object obj)
    {
        bool.TryParse(obj.ToString(), out bWin);
        m_uiPVEGroup.gameObject.SetActive(true);
        m_uiPVPGroup.gameObject.SetActive(false);
        m_uiTopBoardGroup.gameObject.SetActive(false);

        // Each entry marks one star, with 1 meaning earned. The battle_over call reads ret[0] to
        // ret[2], so at least three entries are expected.
        int[] ret = BattleScene.Instance.Assessment(bWin);

        m_goStar.SetActive(!BattleScene.IsEndless);
        if (!BattleScene.IsEndless)
        {
            for (int j = 0; j < ret.Length; ++j)
            {
                m_imgStar[j].gameObject.SetActive(ret[j] == 1);
                // Earned targets turn yellow; the rest use a fixed light cyan.
                m_txtTargetDes[j].color = ret[j] == 1 ? Color.yellow : new Color(0x63 / 255.0f, 1, 1);
            }

            for (int j = 0; j < BattleScene.Instance.m_objCurStage.aryTarget.Length; ++j)
            {
                CTBLInfo.ST_StageTarget pTST = CTBLInfo.Inst.GetStageTarget(BattleScene.Instance.m_objCurStage.aryTarget[j]);
                if (pTST != null)
                {
                    // The target text is used as a format string only when nRate is positive; for
                    // example, "Kill {0}" with nRate 20 shows "Kill 20".
                    if (pTST.nRate > 0)
                        m_txtTargetDes[j].text = string.Format(pTST.strTargetDes, pTST.nRate);
                    else
                        m_txtTargetDes[j].text = pTST.strTargetDes;
                }

            }
        }

        bool bDoubleCoin = BattleScene.Instance.m_dicSupplys.ContainsKey(CPlayerInfo.EM_SupplyType.EM_SupplyType_Coin);

        CSkillManager.ST_Result res =
            CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_End, null);

        // Arguments, in order: the level (EndlessLevel minus 10 in endless mode, otherwise the
        // stage ID), the score, and the win flag (IsReward in endless mode). Then the coin rate,
        // doubled when the coin supply was used, the score rate, the endless flag and the three
        // star results.
        Server.Instance.SendToPlayer("battle_over", new object[]{ 
                BattleScene.IsEndless ? BattleScene.EndlessLevel - 10 : BattleScene.ReadyStageID,//currentLevel
                        BattleScene.Instance.Score,//star
                        BattleScene.IsEndless ? (BattleScene.IsReward ? 1 : 0) : (bWin ? 1 : 0),//zeroWinFifteenDump
                        res.fCoinRate * (bDoubleCoin ? 2 : 1),
                        res.fScoreRate,
                        BattleScene.IsEndless ? 1 : 0,
            ret[0],ret[1],ret[2],
        },
        new OnData(delegate(JSONNode json)
            {
                Debug.LogWarning("CurStage: " + CPlayerInfo.Instance.StageProgress);
                CPlayerInfo.Instance.StageProgress = json["roleInfo"]["stage"].AsInt;

                int nScore = BattleScene.Instance.Score;
                // The coin label scales the reply's coin by the skill coin rate and truncates, so
                // 100 × 1.5 shows "150". The points label shows the untruncated float product.
                m_uiLabelMoney.text = (int)(json["coin"].AsFloat * res.fCoinRate) + string.Empty;
                m_uiLabelPoint.text = string.Empty + nScore * res.fScoreRate;

                CPlayerInfo.Instance.m_pBaseInfo.nEndlessMaxLevel = json["roleInfo"]["endlessMaxLevel"].AsInt;
                CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["roleInfo"]["coin"].AsInt;
                CPlayerInfo.Instance.m_pBaseInfo.nGold = json["roleInfo"]["cash"].AsInt;
                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
                CPlayerInfo.Instance.SP = json["roleInfo"]["sp"].AsInt;
                if (CPlayerInfo.Instance.m_dlgBaseInfo != null)
                {
                    CPlayerInfo.Instance.m_dlgBaseInfo();
                }

                // The PVE box and its button appear only for rewarded endless runs. The box also
                // needs at least one item in the income "obj" array.
                m_uiReceivePVEButton.gameObject.SetActive(BattleScene.IsEndless && BattleScene.IsReward);
                m_dataIncome = json["income"];
                m_uiPVEBox.SetActive(BattleScene.IsEndless && BattleScene.IsReward && m_dataIncome["obj"].AsArray.Count > 0);

                // In endless mode the score block is centered when the box shows, and shifted 240
                // to the right when it does not.
                if (BattleScene.IsEndless)
                    m_goScore.transform.localPosition = m_uiPVEBox.activeSelf ? Vector3.zero : Vector3.right * 240;
                else
                {
                    m_goScore.transform.localPosition = Vector3.zero;
                    if (bWin)
                        TDGAMission.OnCompleted("stage_" + BattleScene.ReadyStageID);
                    else
                        TDGAMission.OnFailed("stage_" + BattleScene.ReadyStageID, "die");
                }

                // The cash reward is reported through TDGAVirtualCurrency only when it is nonzero.
                if (json["cash"].AsInt != 0)
                    TDGAVirtualCurrency.OnReward(json["cash"].AsInt, CStringMgr.GetSString(CStringMgr.CONTENT.UI_GetByPVE));

                Play(bWin);
                base.gameObject.SetActive(true);
            }));
    }

    /// <summary>
    /// PVP
    /// </summary>
    /// <param name="obj"></param>
    private void PVPOver(System.Object obj)
    {
        bool.TryParse(obj.ToString(), out bWin);
        m_uiPVEGroup.gameObject.SetActive(false);
        m_uiPVPGroup.gameObject.SetActive(false);
        m_uiTopBoardGroup.gameObject.SetActive(false);

        // Same double-coin flag as in CrusadeOver.
        bool bHasDb = BattleScene.Instance.m_dicSupplys.ContainsKey(CPlayerInfo.EM_SupplyType.EM_SupplyType_Coin);
        Server.Instance.SendToPlayer("battle_pvpOver", new object[]{ 
                PVPScene.m_strOtherPlayerID ,
                (int)BattleScene.m_emBattleType,
                (bWin?1:0),
                bHasDb?2:1,
        },
        new OnData(delegate(JSONNode json)
        {
            int nCode = json["code"].AsInt;
            switch (nCode)
            {
                // Code 1 shows the top-board group with its coin and cash, then refreshes the
                // enemy list.
                case 1:
                    {
                        m_uiTopBoardGroup.gameObject.SetActive(true);
                        m_uiLabelTopBoardMoney.text = json["coin"].Value;
                        m_uiLabelTopBoardGold.text = json["cash"].Value;

                        CUIPVPModle.RefreshEnemyByBattle();
                    }
                    break;
                // Code 2 refreshes enemies, leaves for the main menu and shows a message. It
                // returns early, so labels, money and the panel are not updated.
                case 2:
                    {
                        CUIPVPModle.RefreshEnemyByBattle();
                        OnClickOK(null);
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_PVPNoNum), 0, string.Empty, string.Empty, null);
                    }
                    return;
                // Codes 3 and 4 show the closed PVP box and fill the tip from the template with
                // fightCount.
                case 3:
                case 4:
                    {
                        m_uiPVPGroup.gameObject.SetActive(true);
                        m_uiButton.gameObject.SetActive(false);
                        m_uiReceiveButton.gameObject.SetActive(true);
                        m_uiRewardGroup.SetActive(false);
                        m_uiPVPBox.SetActive(true);

                        m_uiLabelPVPMoney.text = json["coin"].Value;
                        m_uiLabelPVPGold.text = json["cash"].Value;
                        m_uiLabelPVPTip.text = m_strBaseTip.Replace("%d", json["fightCount"].Value);
                    }
                    break;
                // Code 5 shows the rewards at once, with the OK button and no box.
                case 5:
                    {
                        m_uiPVPGroup.gameObject.SetActive(true);
                        m_uiButton.gameObject.SetActive(true);
                        m_uiReceiveButton.gameObject.SetActive(false);
                        m_uiRewardGroup.SetActive(true);
                        m_uiPVPBox.SetActive(false);

                        m_uiLabelPVPMoney.text = json["coin"].Value;
                        m_uiLabelPVPGold.text = json["cash"].Value;
                        m_uiLabelPVPTip.text = string.Empty;
                    }
                    break;
                default:
                    break;
            }
            m_uiLabelPVPMoney.text = json["coin"].Value;
            m_uiLabelPVPGold.text = json["cash"].Value;

            // Unlike CrusadeOver, money is added as deltas from coin and cash rather than replaced
            // by totals.
            CPlayerInfo.Instance.AddMoney(json["coin"].AsInt);
            CPlayerInfo.Instance.AddGold(json["cash"].AsInt);

            Play(bWin);
            base.gameObject.SetActive(true);
        }));
    }

    #region CallBack
    /// <summary>
    /// Works only once per result. It plays the cover tween from its start pose, then reveals the
    /// rewards and the OK button when the tween finishes.
    /// </summary>
    private void OnOpenBox(GameObject go)//receive
    {
        if (m_bIsOpened == false)
        {
            m_uiReceiveButton.gameObject.SetActive(false);
            m_uiBoxCover.delay = 0;
            m_uiBoxCover.Reset();
            m_uiBoxCover.Play();
            m_uiBoxCover.onFinished.Add(new EventDelegate(delegate()
                {
                    m_uiRewardGroup.SetActive(true);
                    m_uiPVPBox.SetActive(false);
                    this.m_uiButton.gameObject.SetActive(true);
                }));
            m_bIsOpened = true;
        }
    }

    /// <summary>
    /// Shows the income that PVEOver stored, unpacked, and hides the box. It shares m_bIsOpened
    /// with OnOpenBox.
    /// </summary>
    private void OnOpenPVEBox(GameObject go)
    {
        if (!m_bIsOpened)
        {
            CUIIncomeShow.Show(CIncomeManager.unpackIncome(this.m_dataIncome), false);
            m_uiPVEBox.SetActive(false);
            m_bIsOpened = true;
        }
    }

    /// <summary>
    /// On a win, loads the effect prefab and places it under m_uiEffPoint at its local origin. In
    /// both cases, either the win or the lose object is shown and the other hidden.
    /// </summary>
    private void Play(bool bWin)
    {
        PlaySound(bWin);
        if (bWin)
        {
            GameObject objDefEff = (GameObject)Resources.Load("Effects/UI/Eff_BattleWin");
            GameObject objClone = null;
            objClone = (GameObject)Instantiate(objDefEff);
            objClone.transform.parent = m_uiEffPoint;
            objClone.transform.localPosition = Vector3.zero;


            NGUITools.SetActive(m_objWin, true);
            NGUITools.SetActive(m_objLose, false);
        }
        else
        {
            NGUITools.SetActive(m_objWin, false);
            NGUITools.SetActive(m_objLose, true);
        }
    }

    /// <summary>
    /// 设置战斗结果
    /// </summary>
    /// <param name="nMoney"></param>
    /// <param name="nPoint"></param>
    public void SetBattleResult(int nMoney, int nPoint)
    {
        m_uiLabelMoney.text = string.Empty + nMoney;
        m_uiLabelPoint.text = string.Empty + nPoint;
    }

    /// <summary>
    /// Needs a scene object named "UISimRock" with a CUISimRocker. It stops the music and start
    /// sound, hides this panel and loads "MainMenu". PVPOver code 2 also calls it.
    /// </summary>
    private void OnClickOK(GameObject go)
    {
        GameObject objSimRock = GameObject.Find("UISimRock");
        CUISimRocker battleControl = objSimRock.GetComponent<CUISimRocker>();
        battleControl.PlayBgm(false);
        battleControl.PlayStart(false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_BattleResult, false);
        CSceneMgr.Instance.LoadScene("MainMenu");
    }

    public void PlaySound(bool bWin)
    {
        if (bWin)
        {
            CAudioManager.Inst.PlaySound(m_audioWin);
        }
        else
        {
            CAudioManager.Inst.PlaySound(m_audioLose);
        }
    }
    #endregion
}
