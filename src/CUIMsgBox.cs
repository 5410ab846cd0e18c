/*
 * A shared message dialog driven by static state. Show stores the button mode, labels and callback
 * in statics, then asks CUIManager to create the dialog with the text. LoadComplete lays out the
 * buttons from those statics. Any button hides the dialog and passes the stored callback true for
 * OK, or false for Cancel or Close.
 */
using UnityEngine;

public class CUIMsgBox : CUIBase 
{
    public UIImageButton m_uiOkBtn;
    public UIImageButton m_uiCancelBtn;
    public UIButton m_uiCloseBtn;

    public UILabel m_uiTextLabel;
    public UILabel m_uiOkBtnDes;
    public UILabel m_uiCancelBtnDes;

	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiOkBtn.gameObject).onClick += OnOkBtn;
        UIEventListener.Get(m_uiCancelBtn.gameObject).onClick += OnCancelBtn;
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnCloseBtn;
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    public override void LoadComplete(System.Object obj)
    {
        m_uiTextLabel.text = obj.ToString();
        // Mode 1 centers a single OK button, and mode 2 puts OK at x=-120 and Cancel at x=120.
        // Mode 0 shows no buttons and allows eight text lines instead of six. Any other mode
        // leaves the buttons as they were last laid out.
        if (s_bConfirm == 1)
        {
            Vector3 vecPos = m_uiOkBtn.transform.localPosition;
            vecPos.x = 0;
            m_uiOkBtn.transform.localPosition = vecPos;
            m_uiOkBtnDes.text = s_strOkBtnDes;
            m_uiOkBtn.gameObject.SetActive(true);
            m_uiCancelBtn.gameObject.SetActive(false);
            m_uiTextLabel.maxLineCount = 6;
        }
        else if (s_bConfirm == 2)
        {
            Vector3 vecPos = m_uiOkBtn.transform.localPosition;
            vecPos.x = -120;
            m_uiOkBtn.transform.localPosition = vecPos;
            m_uiOkBtnDes.text = s_strOkBtnDes;

            // Cancel reuses the OK button's y and z, so both buttons sit on one row.
            vecPos.x = 120;
            m_uiCancelBtn.transform.localPosition = vecPos;
            m_uiCancelBtnDes.text = s_strCancelBtnDes;

            m_uiOkBtn.gameObject.SetActive(true);
            m_uiCancelBtn.gameObject.SetActive(true);
            m_uiTextLabel.maxLineCount = 6;
        }
        else if (s_bConfirm == 0)
        {
            m_uiOkBtn.gameObject.SetActive(false);
            m_uiCancelBtn.gameObject.SetActive(false);
            m_uiTextLabel.maxLineCount = 8;
        }
    }

    void OnOkBtn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Msg, false);
        // The callback is cleared before it runs, so a later close cannot invoke it twice and a
        // dialog that it shows keeps its own callback.
        CloseDlg dlg = s_dlgCallback;
        s_dlgCallback = null;
        if (dlg != null)
        {
            dlg(true);
        }
    }

    void OnCancelBtn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Msg, false);
        CloseDlg dlg = s_dlgCallback;
        s_dlgCallback = null;
        if (dlg != null)
        {
            dlg(false);
        }
    }

    void OnCloseBtn(GameObject go)
    {
        // Close reports false just like Cancel, so a callback cannot tell the two apart.
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Msg, false);
        CloseDlg dlg = s_dlgCallback;
        s_dlgCallback = null;
        if (dlg != null)
        {
            dlg(false);
        }
    }

    public delegate void CloseDlg(bool isOK);

    /// <summary>
    /// The statics hold one pending dialog. A second Show before the first is answered replaces its
    /// labels, mode and callback.
    /// </summary>
    static string s_strOkBtnDes = string.Empty;
    static string s_strCancelBtnDes = string.Empty;
    static int s_bConfirm;
    static CloseDlg s_dlgCallback;

    public static void Show(string content, bool Confirm, CloseDlg dlg = null)
    {
        // The bool form maps true to mode 1 with the standard OK label, and false to mode 0 with
        // no buttons.
        Show(content, Confirm ? 1 : 0, CStringMgr.GetSString(CStringMgr.CONTENT.Common_OK), string.Empty, dlg);
    }

    public static void Show(string content, int selectCount = 0, string okDes = "", string cancelDes = "", CloseDlg dlg = null)
    {
        s_strOkBtnDes = okDes;
        s_strCancelBtnDes = cancelDes;
        s_bConfirm = selectCount;
        s_dlgCallback = dlg;
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Msg, true, null, content);
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            
        }
    }
}
