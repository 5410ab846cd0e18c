/*
 * Shows a paid reward box. On load it takes the income object passed in, plays the box-cover sound
 * and tween, and when the tween finishes it swaps the box panel for the income panel filled from
 * that income. The pay button checks the price against the player's Gold, then asks the server to
 * buy item nItemID. Every message result closes this panel first. nPrice and nItemID are set by
 * whoever creates the panel, and OnVisibleChange hides the tank display for as long as the panel
 * is visible.
 */
using UnityEngine;

public class CUIOLPresentPay : CUIBase
{
    public UIPanel      m_uiPanelIncome;
    public UIPanel      m_uiPanelBox;

    public UIImageButton m_uiButtonPay;
    public UIButton     m_uiButtonClose;

    public UILabel      m_uiLabelPrice;

    public CUIIncomeShowItem        m_uiShowItem;

    public GameObject               m_uiBox;
    public TweenRotation            m_uiBoxCover;

    /// <summary>
    /// Set by CUIOnlinePresent when it creates this panel; OnClickPay compares it against
    /// CPlayerInfo.Gold.
    /// </summary>
    [HideInInspector]
    public int                      nPrice;
    /// <summary>
    /// Item id sent as the only argument of the dailyOL_buyReward request.
    /// </summary>
    [HideInInspector]
    public int                      nItemID;

    public AudioClip                m_pAudio;

    protected CIncomeObj            m_incomeObj;
    /// <summary>
    /// Guards OnOpenBox so the sound, cover tween and finish handler start only once per load;
    /// LoadComplete resets it to false.
    /// </summary>
    protected bool                  m_bIsOpened;


    void Start()
    {
        UIEventListener.Get( m_uiButtonPay.gameObject ).onClick = OnClickPay;
        UIEventListener.Get( m_uiButtonClose.gameObject).onClick = OnClickClose;
    }

    public override void LoadComplete( object obj )
    {
        // obj must be a CIncomeObj, because SetIncomeInfo reads it without a null check once the
        // cover tween ends.
        m_incomeObj = obj as CIncomeObj;

        m_bIsOpened = false;
        OnOpenBox();
    }

    /// <summary>
    /// Adds one row per reward. Coin, cash and SP each get a row only when above zero, with the
    /// fixed first arguments 200, 201 and 202. Each equip entry gets a row with a count of 1, and
    /// each prop and supply gets a row with its table icon id and the entry's num.
    /// </summary>
    void SetIncomeInfo( CIncomeObj income )
    {
        if( income.nCoin > 0 )
        {
            m_uiShowItem.SetData( 200, CStringMgr.GetSString( CStringMgr.CONTENT.Common_Money ), income.nCoin );
        }

        if( income.nCash > 0 )
        {
            m_uiShowItem.SetData( 201, CStringMgr.GetSString( CStringMgr.CONTENT.Common_Diamond ), income.nCash );
        }

        if( income.nSP > 0 )
        {
            m_uiShowItem.SetData( 202, CStringMgr.GetSString( CStringMgr.CONTENT.Common_Sp ), income.nSP );
        }

        for( int i=0; i<income.listEquips.Count; ++i )
        {
            JSONNode json       = income.listEquips[i];
            // The table entry supplies only the name; the JSON equipID itself is passed as the
            // first argument, unlike props and supplies, which pass nIconID.
            CTBLInfo.ST_Equip stEquip  = CTBLInfo.Inst.GetEquip( json["equipID"].AsInt );

            m_uiShowItem.SetData( json["equipID"].AsInt, stEquip.strName, 1 );
        }

        for( int i=0; i<income.listProps.Count; ++i )
        {
            JSONNode json       = income.listProps[i];
            CTBLInfo.ST_BagProp stBagProp     = CTBLInfo.Inst.GetBagProp( json["propID"].AsInt );
            m_uiShowItem.SetData( stBagProp.nIconID, stBagProp.strName, json["num"].AsInt  );
        }

        for( int i=0; i<income.listSupplys.Count; ++i )
        {
            JSONNode json               = income.listSupplys[i];
            CTBLInfo.ST_Supply stSupply = CTBLInfo.Inst.GetSupply( json["supplyID"].AsInt );

            m_uiShowItem.SetData( stSupply.nIconID, stSupply.strName, json["num"].AsInt );
        }
    }

    void OnOpenBox()
    {
        // The box panel is shown and the income panel hidden on every call, even when the box was
        // already opened.
        NGUITools.SetActive( m_uiPanelIncome.gameObject, false );
        NGUITools.SetActive( m_uiPanelBox.gameObject, true );

        if ( !m_bIsOpened )
        {
            if ( m_pAudio != null )
            {
                CAudioManager.Inst.PlaySound( m_pAudio );
            }

            m_uiBox.SetActive( true );
            // The delay is zeroed and Reset runs before Play, so the cover rotates from its start
            // pose straight away each time.
            m_uiBoxCover.delay = 0.0f;
            m_uiBoxCover.Reset();
            m_uiBoxCover.Play();
            // Cleared first so that each open runs one handler, not one for every earlier open.
            m_uiBoxCover.onFinished.Clear();
            m_uiBoxCover.onFinished.Add( new EventDelegate( delegate() { 
                // Runs when the cover rotation finishes: switches to the income panel, hides the
                // box and fills the rows from m_incomeObj as it is at that moment.
                NGUITools.SetActive( m_uiPanelIncome.gameObject, true );
                NGUITools.SetActive( m_uiPanelBox.gameObject, false );
                m_uiBox.SetActive( false );
                SetIncomeInfo( m_incomeObj );
            }) );

            m_bIsOpened = true;
        }
    }

    void OnClickPay( GameObject go )
    {
        // This is a local check only. A price above the cached Gold shows the no-diamond message
        // without contacting the server, and a price equal to Gold passes.
        if ( nPrice > CPlayerInfo.Instance.Gold )
        {
            // The panel is hidden before ShowCheck(false), so the tank display ends up off while
            // the message box is up; the box callback turns it back on whichever button is
            // pressed.
            CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_OLPresentPay, false );
            CTankShowMgr.Instance.ShowCheck( false );
            CUIMsgBox.Show(
                CStringMgr.GetSString( CStringMgr.CONTENT.Common_NoDiamond ), true, delegate( bool isOK )
                {
                    CTankShowMgr.Instance.ShowCheck( true );
                } );
        }
        else
        {
            Server.Instance.SendToPlayer( "dailyOL_buyReward", new object[] { nItemID }, delegate( JSONNode json )
            {
                int code        = json["code"].AsInt;
                // Code 1 is a successful purchase. The returned income goes to
                // CIncomeManager.sendIncome, and the reply's coin and cash totals overwrite the
                // cached Money and Gold.
                if ( code == 1 )
                {
                    CIncomeObj income   = CIncomeManager.sendIncome( json["income"] );
                    CPlayerInfo.Instance.Money  = json["nowCoin"].AsInt;
                    CPlayerInfo.Instance.Gold   = json["nowCash"].AsInt;

                    CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_OLPresentPay, false );
                    CTankShowMgr.Instance.ShowCheck( false );
                    CUIMsgBox.Show(CStringMgr.GetSString( CStringMgr.CONTENT.Common_BuySuc ),
                        true, delegate( bool isOK )
                    {
                        CTankShowMgr.Instance.ShowCheck( true );
                    } );
                }
                else if ( code == 2 )
                {
                    // Code 2 gets the same no-diamond handling as the local check; any other code
                    // does nothing and leaves the panel open.
                    CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_OLPresentPay, false );
                    CTankShowMgr.Instance.ShowCheck( false );
                    CUIMsgBox.Show(
                        CStringMgr.GetSString( CStringMgr.CONTENT.Common_NoDiamond ), true, delegate( bool isOK )
                        {
                            CTankShowMgr.Instance.ShowCheck( true );
                        } );
                }
            } );
        }
    }

    void OnClickClose( GameObject go )
    {
        CUIManager.Inst.SetUIVisible( CUIManager.EM_UIList.EM_UIList_OLPresentPay, false );
    }

    public override void OnVisibleChange(bool visible)
    {
        // The tank display stays hidden while this panel shows and is restored when it hides.
        if ( visible )
        {
            CTankShowMgr.Instance.ShowCheck( false );
        }
        else
        {
            CTankShowMgr.Instance.ShowCheck( true );
        }
    }
}
