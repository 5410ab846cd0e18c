/*
 * A purchase confirmation dialog. Show stores the price, currency type and both callbacks in
 * statics and creates the dialog. LoadComplete writes the price onto the OK button, and each
 * button calls its stored callback.
 */
using UnityEngine;

public class CUIMsgBoxForCharge : CUIBase 
{
    public UIImageButton m_uiOkBtn;
    public UIButton m_uiCancelBtn;
    public UILabel m_uiTextPrice;

	// Use this for initialization
	void Start () 
    {
        // Unassigned button references are found by fixed child paths under Anchor/Panel, so
        // renaming those objects breaks the lookup.
        if (m_uiOkBtn == null)
        {
            m_uiOkBtn = this.transform.FindChild("Anchor").FindChild("Panel").FindChild("down").FindChild("BtnOK").GetComponent<UIImageButton>();
        }

        if (m_uiCancelBtn == null)
        {
            m_uiCancelBtn = this.transform.FindChild("Anchor").FindChild("Panel").FindChild("Button_BACK").GetComponent<UIButton>();
        }

        UIEventListener.Get(m_uiOkBtn.gameObject).onClick = OnClickBuy;
        UIEventListener.Get(m_uiCancelBtn.gameObject).onClick = OnClickCancel;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    void OnClickBuy(GameObject go)
    {
        // Buy passes the stored price, for example 50 after Show(..., 50, ...), while Cancel
        // always passes 0. Neither handler hides the dialog itself.
        if (m_dlgBuy != null)
        {
            m_dlgBuy(nPrice);
        }
    }

    void OnClickCancel(GameObject go)
    {
        if (m_dlgCancel != null)
        {
            m_dlgCancel(0);
        }
    }

    public override void LoadComplete(System.Object obj)
    {
        // obj must be a string or this cast throws. The price label is found by its path only when
        // it is unassigned, then kept.
        string strMsg = (string)obj;
        if (m_uiTextPrice == null)
        {
            m_uiTextPrice = this.transform.FindChild("Anchor").FindChild("Panel").FindChild("down").FindChild("BtnOK").FindChild("Price").GetComponent<UILabel>();
            m_uiTextPrice.text = string.Empty + nPrice;
        }
        else
        {
            m_uiTextPrice.text = string.Empty + nPrice;
        }
        SetBuyType(m_emType);
    }

    public delegate void OnDlgClick(int value);
    public enum EMType
    {
        MONEY,
        DIAMOND,
    }

    /// <summary>
    /// These are shared by every instance, so a later Show overwrites the callbacks and price of a
    /// dialog that is still open.
    /// </summary>
    public static EMType m_emType = EMType.DIAMOND;
    public static int nPrice;
    public static OnDlgClick m_dlgBuy;
    public static OnDlgClick m_dlgCancel;

    void SetBuyType(EMType type)
    {
        switch (type)
        {
            case EMType.MONEY:
                break;
            case EMType.DIAMOND:
                break;
            default:
                break;
        }
    }

    public static void Show(string szText, int price, EMType type, OnDlgClick dlg = null, OnDlgClick dlgClose = null)
    {
        m_dlgBuy = dlg;
        m_dlgCancel = dlgClose;
        m_emType = type;
        nPrice = price;
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MsgBoxForCharge, true, null, szText);
    }
}
