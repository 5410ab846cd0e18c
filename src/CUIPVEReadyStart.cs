/*
 * Shows the stage-start dialog for BattleScene.ReadyStageID: stage number, rewards, as many enemy
 * types as there are icon slots, star requirements, targets and required combat. Start refuses
 * when the player's combat is below the stage's. Otherwise it spends SP on the server, offers to
 * buy SP when there is none, and on success closes this dialog and the PVE selection, then loads
 * the battle scene. Each show refills everything from the stage table, while delegate registration
 * happens only on the first load.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIPVEReadyStart : CUIBase
{
    public CUIMainBoard_BaseInfo    m_uiBaseInfo;

    public UILabel                  m_uiLabelStage;
    public UISprite[]               m_enemyIcon;
    public UILabel[]                m_enemyCount;
    public GameObject[]             m_Star;
    public UILabel[]                m_uiLabelTarget;
    public UILabel                  m_uiLabelGold;
    public UILabel                  m_uiLabelDiamond;
    public UILabel                  m_uiLabelCombat;

    public GameObject               m_uiIconGold;
    public GameObject               m_uiIconDiamond;

    public UIButton                 m_uiButtonStart;
    public UIButton                 m_uiButtonClose;

    public CUISupplyBoards          m_uiSupplyBoards;

    public TweenColor               tweenColor;

    protected bool                  bInited;
    /// <summary>
    /// The stage shown last; OnClickStart reads its nCombat.
    /// </summary>
    protected CTBLInfo.ST_Stage     stStageInfo;
	void Start () {
        UIEventListener.Get( m_uiButtonStart.gameObject ).onClick = OnClickStart;
        UIEventListener.Get( m_uiButtonClose.gameObject ).onClick = OnClickClose;
	}

    public void SetStageInfo( int nID )
    {
        stStageInfo = CTBLInfo.Inst.GetStageByID( nID );
        if ( stStageInfo != null )
        {
            int nChapter    = stStageInfo.nChapter;
            int nStage      = stStageInfo.nStage;

            m_uiLabelStage.text = string.Format(CStringMgr.GetSString( CStringMgr.CONTENT.UI_ChapterStage ), nChapter, nStage );

            int nGold       = stStageInfo.arrQuestInfo[0].nMoney;
            int nDiamond    = stStageInfo.arrQuestInfo[0].nGold;
            // A stage behind the player's progress pays a tenth of the coin, integer-divided, and
            // no diamonds. For example, 125 coins becomes 12.
            if (CPlayerInfo.Instance.m_pBaseInfo.nStageProgress > nID)
            {
                nGold = nGold / 10;
                nDiamond = 0;
            }
            m_uiLabelGold.text      = string.Empty + nGold;

            m_uiLabelDiamond.text   = string.Empty + nDiamond;

            int nEnemyIdx       = 0;
            // Enemies fill the slots in the dictionary's enumeration order, and the loop stops
            // once every icon slot is used. m_enemyCount must be at least as long as m_enemyIcon.
            foreach( KeyValuePair<int,int> pair in stStageInfo.enemyCount )
            {
                m_enemyIcon[nEnemyIdx].gameObject.SetActive( true );
                m_enemyIcon[nEnemyIdx].spriteName   = CTBLInfo.Inst.GetTank( pair.Key, 1 ).strMinIcon;
                m_enemyCount[nEnemyIdx].gameObject.SetActive( true );
                m_enemyCount[nEnemyIdx].text        = "*" + pair.Value;
                if ( ++nEnemyIdx >= m_enemyIcon.Length )
                {
                    break;
                }
            }

            // Leftover slots are hidden, so none keeps an enemy from a previous stage.
            for ( ; nEnemyIdx <m_enemyIcon.Length; nEnemyIdx++ )
            {
                m_enemyIcon[nEnemyIdx].gameObject.SetActive( false );
                m_enemyCount[nEnemyIdx].gameObject.SetActive( false );
            }

            int[] pReq;
            // Star i shows when pReq[i] is 1, so the entry must hold at least m_Star.Length
            // values.
            if (CUIPVEReady_New.stageTarget.TryGetValue(nID, out pReq))
            {
                for (int i = 0; i < this.m_Star.Length; i++ )
                {
                    m_Star[i].SetActive(pReq[i] == 1);
                }
            }
            else
            {
                // A stage with no entry shows no stars, not the previous stage's.
                for (int i = 0; i < this.m_Star.Length; i++ )
                {
                    m_Star[i].SetActive(false);
                }
            }
            for ( int i=0; i<stStageInfo.aryTarget.Length; ++i )
            {
                CTBLInfo.ST_StageTarget stTarget = CTBLInfo.Inst.GetStageTarget( stStageInfo.aryTarget[i] );
                if ( stTarget != null )
                {
                    // A positive rate is formatted into the description; otherwise the text is
                    // used as is. A missing target leaves label i unchanged, and m_uiLabelTarget
                    // needs at least aryTarget.Length labels.
                    if ( stTarget.nRate > 0 )
                    {
                        m_uiLabelTarget[i].text     = string.Format( stTarget.strTargetDes, stTarget.nRate );
                    }
                    else
                    {
                        m_uiLabelTarget[i].text     = stTarget.strTargetDes;
                    }
                }
            }

            m_uiLabelCombat.text        = stStageInfo.nCombat.ToString();
            // When combat is below the requirement, the colour tween plays. Otherwise the tween is
            // disabled and the label is set to white, replacing whatever colour the tween last
            // left.
            if ( CPlayerInfo.Instance.GetCurCombat() < stStageInfo.nCombat )
            {
                tweenColor.enabled          = true;
                tweenColor.Play();
            }
            else
            {
                tweenColor.enabled          = false;
                m_uiLabelCombat.color       = Color.white;
            }
        }
        else
        {
            Debug.LogError( "Error Stage Info!" );
        }
    }

    public void OnClickStart( GameObject go )
    {
        // This is the same combat check as the display: the CombatPoor UI opens and no request is
        // sent.
        if ( CPlayerInfo.Instance.GetCurCombat() < stStageInfo.nCombat )
        {
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_CombatPoor, true, null, null );
            return;
        }
        Server.Instance.SendToPlayer( "role_costSP", null, delegate( JSONNode json )
        {
            int code    = json["code"].AsInt;
            // Code 0 means no SP. A successful buy only refreshes the values and does not start
            // the battle, so Start must be pressed again.
            if ( code == 0 )
            {
                CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.UI_NoSpBuySp ), true, delegate( bool isOK )
                {
                    if ( isOK )
                    {
                        Server.Instance.SendToPlayer( "role_buySP", null, delegate( JSONNode json2 )
                        {
                            if ( json2["isSuccess"].AsInt == 1 )
                            {
                                // The fields are written directly, and m_dlgBaseInfo is then
                                // called explicitly to refresh the base-info display.
                                CPlayerInfo.Instance.m_pBaseInfo.nMoney = json2["nowCoin"].AsInt;
                                CPlayerInfo.Instance.m_pBaseInfo.nGold = json2["nowCash"].AsInt;
                                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)(json2["lastSpRecover"].AsDouble);

                                CPlayerInfo.Instance.SP         = json2["sp"].AsInt;
                                         
                                         
                                CPlayerInfo.Instance.m_dlgBaseInfo();
                            }
                            else
                            {
                                CUIMsgBox.Show( CStringMgr.GetSString( CStringMgr.CONTENT.Common_NoDiamond ), true );
                            }
                        });
                    }
                });
            }
            else if ( code == 1 )
            {
                CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)(json["lastSpRecover"].AsDouble);
                CPlayerInfo.Instance.SP                         = json["sp"].AsInt;

                // Both this dialog and the PVE selection panel are hidden before the scene load.
                CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_PVEReadyStart, false );
                CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_PVEReady, false );
                CSceneMgr.Instance.LoadScene( "BattleScene" );
            }
        } );
    }

    void OnClickClose( GameObject go )
    {
        CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_PVEReadyStart, false );
    }

    public override void OnVisibleChange(bool visible)
    {
        if ( visible )
        {
            m_uiBaseInfo.InitBaseInfo();
            // The stage id comes from BattleScene.ReadyStageID, which CUIPVEReady.SetStageSelect
            // sets for unlocked stages.
            SetStageInfo( BattleScene.ReadyStageID );

            m_uiSupplyBoards.InitSupplys( CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Normal );
        }
    }

    public override void LoadComplete( object obj )
    {
        if ( !bInited )
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg( m_uiBaseInfo.InitBaseInfo, true );
            bInited = true;
        }

        // Runs on every load, unlike the registration above.
        CStartHelperMgr.Instance.CheckHelp( CStartHelperMgr.EMSTEP.ENTERSTAGE );
    }
}
