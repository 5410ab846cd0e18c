/*
 * Drives a crusade screen that shows opponent cards for the previous, current and next crusade
 * entries and starts the current fight. LoadComplete builds the cards once from a template at
 * marker positions. On every call it then refreshes the tank board and requests crusade_getInfo,
 * which loads the crusade table before reading the current entry's coin and cash rewards. The
 * start button sends crusade_fight, and the reply code decides the outcome: show a message, store
 * the opponent in PVPScene's static fields and load that scene, or show the income and re-run
 * LoadComplete.
 */
using UnityEngine;
using System;

public class CUIRandomReady : CUIBase
{

    protected bool bInited;

    public CUIMainBoard_BaseInfo m_pBaseInfo;
    public CUICommonTankInfo m_pTankInfo;

    public UIButton m_uiCloseBtn;
    public UILabel m_uiLabelCoin;
    public UILabel m_uiLabelCash;
    public UIImageButton m_uiButtonCall;

    public CUIRandomReadyItem m_pItemTemp;
    public Transform m_pItemParent;
    public Transform[] m_arrPos;
    /// <summary>
    /// Holds one card per m_arrPos entry, created by Init; CreateItem indexes it directly with
    /// posIdx.
    /// </summary>
    private CUIRandomReadyItem[] m_arrItems;

    /// <summary>
    /// -1 until the first crusade_getInfo reply; after that it is the ID used to look up the shown
    /// rewards.
    /// </summary>
    private int m_nCurID = -1;

    // Use this for initialization
    void Start()
    {
        m_pBaseInfo.InitBaseInfo();
        // The close handler is added with +=, while the start handler replaces any onClick on the
        // tank board's start button.
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnClose;
        UIEventListener.Get(m_pTankInfo.m_uiButtonStart.gameObject).onClick = OnClickStart;
    }

    void OnClickStart(GameObject go)
    {
        Server.Instance.SendToPlayer("crusade_fight", null,
        (JSONNode json) =>
        {
            switch (json["code"].AsInt)
            {
                case 0://服务器检测不通过
                    {
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_BattleUnable));
                        break;
                    }
                case 1://通过
                    {
                        Guid uuid = Guid.Empty;
                        // An opponent ID equal to Guid.Empty's text counts as no opponent: a
                        // message is shown and no scene loads.
                        if (uuid.ToString().Equals(json["otherPlayerID"].Value))
                        {
                            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_UnknownObj));
                        }
                        else
                        {
                            // These static fields carry the battle type and the opponent into the
                            // next scene, so they are set before LoadScene is called.
                            BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Random;
                            PVPScene.m_strOtherPlayerID = json["otherPlayerID"].Value;
                            PVPScene.m_nOtherTankID = json["otherTankID"].AsInt;
                            PVPScene.m_nOtherTankLevel = json["otherTankLevel"].AsInt;
                            // PVPScene gives the rival tank these equips.
                            PVPScene.m_jsonEnemyEquips = json["equips"].AsArray;
                            // The reply's SP and last-recovery time overwrite the local values,
                            // then the base-info delegate is invoked so that header views update.
                            CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
                            CPlayerInfo.Instance.SP = json["sp"].AsInt;
                            CPlayerInfo.Instance.m_dlgBaseInfo();
                            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_RandomReady, false);
                            CSceneMgr.Instance.LoadScene("PVPScene");
                        }

                        break;
                    }
                case 2://胜利
                    {
                        CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                        // No scene loads here: the income is shown, and when the message box
                        // invokes its callback, LoadComplete(null) re-requests crusade info so the
                        // cards and rewards reflect the new state.
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_Get) + income.ToString(), false, _isOk =>
                        {
                            LoadComplete(null);
                        });
                        break;
                    }
                case 4:
                    {
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoSp));
                        break;
                    }

                // Code 3 and any code not listed are ignored.
                default:
                    break;
            }
        });
    }

    private void Init()
    {
        // Creates one hidden card per marker. The world position is set before reparenting, and
        // the parent setter keeps it; the scale is then copied from the marker, which has the same
        // parent.
        m_arrItems = new CUIRandomReadyItem[m_arrPos.Length];
        for (int i = 0; i < m_arrPos.Length; i++)
        {
            Transform trans = m_arrPos[i];
            CUIRandomReadyItem eleItem = (CUIRandomReadyItem)GameObject.Instantiate(m_pItemTemp);
            eleItem.transform.position = trans.position;
            eleItem.transform.parent = trans.parent;
            eleItem.transform.localScale = trans.localScale;
            m_arrItems[i] = eleItem;
            NGUITools.SetActive(eleItem.gameObject, false);
        }
    }


    #region BaseUIImplement
    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            m_pTankInfo.RegisterDlg();
            Init();
            bInited = true;
        }
        m_pTankInfo.InitTankBoard();
        Server.Instance.SendToPlayer("crusade_getInfo", null,
            (JSONNode json) =>
            {
                JSONNode cruInfo = json["info"];
                // The table is reloaded from the reply's configs before GetCrusade is used, so the
                // lookups below read the server's data.
                CTBLInfo.Inst.LoadCrusadeFromJSON(json["configs"].AsArray);
                int curCruID = cruInfo["curCrusadeID"].AsInt;
                // Cards 1, 2 and 3 get the previous, current and next opponents; card 0 is never
                // filled here.
                CreateItem(cruInfo["preEnemy"], 1);
                CreateItem(cruInfo["curEnemy"], 2);
                CreateItem(cruInfo["nextEnemy"], 3);
                m_nCurID = curCruID;
                CTBLInfo.ST_Crusade cruData = CTBLInfo.Inst.GetCrusade(m_nCurID);
                // A missing table entry blanks both reward labels instead of failing.
                m_uiLabelCoin.text = cruData != null ? cruData.nCoin.ToString() : string.Empty;
                m_uiLabelCash.text = cruData != null ? cruData.nCash.ToString() : string.Empty;
            }
        );
    }

    /// <summary>
    /// posIdx从1开始
    /// </summary>
    /// <param name="json"></param>
    /// <param name="posIdx"></param>
    private void CreateItem(JSONNode json, int posIdx)
    {
        var item = m_arrItems[posIdx];
        // An empty JSON object for a position hides that card; otherwise the card is filled and
        // shown.
        if (json.AsObject.Count > 0)
        {
            item.SetData(json);
            NGUITools.SetActive(item.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(item.gameObject, false);
        }
    }
    #endregion

    private void OnClose(GameObject go)
    {
        // Hides this screen and makes the main board visible again through SetUIVisible rather
        // than CreateUI.
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_RandomReady, false);
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MainBoard, true);
    }

    // Update is called once per frame
    void Update()
    {
    }


}
