/*
 * Runs the online-present cycle. Each time the panel becomes visible, it fetches the remaining
 * wait from the server and starts the OnlinePresent timer; when that timer ends, the target object
 * appears and plays its tween. Clicking the target claims the present with argument 1 and either
 * opens the pay panel or shows the income. Letting the tween finish sends the claim with argument
 * 0 instead. Every server reply stores the new wait in lOlpresentTime and restarts the same timer,
 * so the cycle repeats.
 */
using UnityEngine;

public class CUIOnlinePresent : CUIBase
{
    public GameObject   m_objTarget;
    public UILabel      m_uiLabelTime;

    public UITweener    m_pTargetTweener;

    void Start()
    {
        UIEventListener.Get( m_objTarget ).onClick = OnClickTarget;
    }

    void Update()
    {
    }

    public override void OnVisibleChange(bool visible)
    {
        if ( visible )
        {
            
            // Any running OnlinePresent timer is stopped before the request, since the reply
            // starts it again.
            CTimeCtrlManager.Instance.StopTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent );
            // leftTime arrives in milliseconds and is stored as is, while the timer gets whole
            // seconds. For example, 90500 becomes 90.5f and truncates to 90. The config value is
            // divided the same way.
            Server.Instance.SendToPlayer( "dailyOL_getInfo", new object[0], delegate( JSONNode json )
            {  
                CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime = (long)(json["leftTime"].AsDouble);
                CTimeCtrlManager.Instance.StartTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent,
                    (int)(CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime/ 1000.0f),
                    (int)(CGlobalConfig.GetConfigAsInt( Constants.SZOLPRESENTTIME ) / 1000.0f),
                    delegate() {
                        CTimeCtrlManager.Instance.StopTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent );
                        StartMove();
                    } );
            } );

        }
    }

    protected void StartMove()
    {
        NGUITools.SetActive( m_objTarget, true );
        // Reset then Play(true) runs the tween forward from its start. onFinished is cleared
        // before adding, so only one OnTweenOver is attached however often StartMove runs.
        m_pTargetTweener.Reset();
        m_pTargetTweener.Play( true );
        m_pTargetTweener.onFinished.Clear();
        m_pTargetTweener.onFinished.Add( new EventDelegate( OnTweenOver ) );
    }

    protected void StopMove()
    {
        NGUITools.SetActive( m_objTarget, false );
    }

    void OnTweenOver()
    {
        // Reached when the tween ends without a click. It claims with argument 0, ignores the
        // reply code and any income, and uses only dailyOLRewardTime to restart the timer.
        Server.Instance.SendToPlayer( "dailyOL_getReward", new object[] { 0 }, delegate( JSONNode json )
        {
            CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime  = (long)(json["dailyOLRewardTime"].AsDouble);

            CTimeCtrlManager.Instance.StartTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent,
                (int)(CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime/ 1000.0f),
                (int)(CGlobalConfig.GetConfigAsInt( Constants.SZOLPRESENTTIME ) / 1000.0f),
                delegate() {
                    CTimeCtrlManager.Instance.StopTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent );
                    StartMove();
                });
        } );
    }

    void OnClickTarget( GameObject obj )
    {
        // The target is hidden before the request, so it cannot be clicked again for the same
        // present.
        StopMove();

        CEffectMgr.Instance.CreateClickEff( m_objTarget.transform, false );

        Server.Instance.SendToPlayer( "dailyOL_getReward", new object[] { 1 }, delegate( JSONNode json )
        {
            int code                                = json["code"].AsInt;
            CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime  = (long)(json["dailyOLRewardTime"].AsDouble);
            if ( code == 1 )
            {
                // Code 1 carries income. A positive price passes it to the pay panel, whose load
                // callback sets the price, item id and price label; a zero or negative price shows
                // the income at once.
                CIncomeObj incomeObj        = CIncomeManager.unpackIncome( json["income"] );

                int nPrice                  = json["price"].AsInt;
                int nItemID                 = json["itemID"].AsInt;
                if ( nPrice > 0 )
                {
                    CUIManager.Inst.CreateUI( 
                        CUIManager.EM_UIList.EM_UIList_OLPresentPay, true, 
                        delegate( object data )
                        {
                            CUIOLPresentPay uiPay = CUIManager.Inst.GetUIComponent<CUIOLPresentPay>( CUIManager.EM_UIList.EM_UIList_OLPresentPay );
                            uiPay.nPrice = nPrice;
                            uiPay.nItemID = nItemID;
                            uiPay.m_uiLabelPrice.text = string.Empty + nPrice;
                        },
                        incomeObj );
                }
                else
                {
                    CUIIncomeShow.Show( incomeObj, false );
                }
               
                // Coin and cash totals are taken from the reply in both the paid and the free
                // branch.
                CPlayerInfo.Instance.Money      = json["nowCoin"].AsInt;
                CPlayerInfo.Instance.Gold       = json["nowCash"].AsInt;
            }

            // The timer restarts whatever the code, using the dailyOLRewardTime stored above.
            CTimeCtrlManager.Instance.StartTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent,
                (int)(CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime/ 1000.0f),
                (int)(CGlobalConfig.GetConfigAsInt( Constants.SZOLPRESENTTIME ) / 1000.0f),
                delegate() {
                    CTimeCtrlManager.Instance.StopTimer( CTimeCtrlManager.EM_TimerType.EM_TimerType_OnlinePresent );
                    StartMove();
                });
        } );
    }
}
