/*
 * Drives an NGUI guide overlay with two modes. Dialog mode pages through lines of text on each
 * background click, then fires a completion callback. Content mode shows a text box and points a
 * hand (one target) or two arrows (two targets) at objects, with click colliders placed over them.
 * SwitchDialogState and SwitchContentState each start by clearing every registered callback and
 * hiding all markers, so callers must register callbacks after switching. While in content mode,
 * LateUpdate re-aims the markers each frame so they follow moving targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIStartHelp : CUIBase
{
    public enum EM_STATE
    { 
        EM_STATE_Dialog,
        EM_STATE_Content,
    }

    /// <summary>
    /// UICAMERA targets are already in UI space; MAINCAMERA targets are projected through the main
    /// camera into UI space.
    /// </summary>
    public enum EM_TRANTYPE
    {
        MAINCAMERA,
        UICAMERA,
    }

    /// <summary>
    /// Parameterless callback used for dialog completion, background clicks and target-collider
    /// clicks.
    /// </summary>
    public delegate void OnStartHelpDlg();

    public GameObject m_uiPanelDialog;
    public GameObject m_uiPanelHelpContent;
    
    #region Dialog
    public UILabel m_uiLabelDialog;
    #endregion
    
    #region Content
    public UILabel m_uiLabelContent;
    public UISprite m_uiSpriteContent;
    #endregion

    #region Hand
    public GameObject m_objHand;
    #endregion

    #region Arrow
    /// <summary>
    /// Parallel to m_objCollider by index; two-target content mode uses entries 0 and 1.
    /// </summary>
    public GameObject[] m_objArrow;
    #endregion

    #region Collider
    public GameObject m_objBackCollider;
    /// <summary>
    /// Start wires entries 0 and 1, so the array needs at least two elements.
    /// </summary>
    public GameObject[] m_objCollider;
    #endregion

    #region Member
    protected EM_STATE emType;
    protected List<string> m_listContent = new List<string>();
    /// <summary>
    /// Index of the next line to show, not the one on screen.
    /// </summary>
    protected int m_nCurDialogIdx;
    /// <summary>
    /// Set only by SwitchContentState; while it is true, Update resizes the content box every
    /// frame.
    /// </summary>
    protected bool bRefreshContent;
    /// <summary>
    /// Stays null until the first SwitchContentState. LateUpdate reads it only in content mode, and
    /// emType starts as the dialog value.
    /// </summary>
    protected GameObject[] m_objTarget;
    protected Vector3 m_vContent;
    /// <summary>
    /// Target size. With zero targets, its x and y are used as the hand's position instead.
    /// </summary>
    protected Vector3 m_vBoxllider;
    protected EM_TRANTYPE m_emTrantype = EM_TRANTYPE.UICAMERA;
    protected OnStartHelpDlg m_dlgDlgOver;
    protected OnStartHelpDlg m_dlgBackBoard;
    /// <summary>
    /// One click callback per target collider, at index 0 or 1.
    /// </summary>
    protected OnStartHelpDlg[] m_dlgCollider = new OnStartHelpDlg[2];

    #endregion
    #region  Unity Function
    void Start()
    {
        // Plain assignment replaces any onClick handlers already on these objects.
        UIEventListener.Get(m_objBackCollider).onClick = OnClickBackCollider;
        UIEventListener.Get(m_objCollider[0]).onClick = OnClickCollider1;
        UIEventListener.Get(m_objCollider[1]).onClick = OnClickCollider2;
    }

    void Update()
    {
        if (bRefreshContent)
        {
            // Pads the box around the label; a 200x40 label gives a 248x100 box. MarkAsChanged
            // makes NGUI rebuild the sprite.
            m_uiSpriteContent.width = m_uiLabelContent.width + 48;
            m_uiSpriteContent.height = m_uiLabelContent.height + 60;
            m_uiSpriteContent.MarkAsChanged();
        }
    }

    void LateUpdate()
    {
        if (emType == EM_STATE.EM_STATE_Content)
        {
            // Runs after all Update calls, so targets that moved this frame are already in place
            // when the markers are re-aimed.
            RefreshHand(m_objTarget);
        }
    }
    #endregion

    #region Public Function

    /** @brief 切换到对白状态
     *  @param szContent 对白内容
     */
    public void SwitchDialogState(string[] szContent)
    {
        // Clears callbacks from the previous step so a stale handler cannot fire.
        ClearUp();
        bRefreshContent = false;

        NGUITools.SetActive(m_uiPanelDialog, true);
        NGUITools.SetActive(m_uiPanelHelpContent, false);

        emType = EM_STATE.EM_STATE_Dialog;
        m_nCurDialogIdx = 0;

        // Each background click advances one line.
        RegBackBoard(OnNextDialog);
        OnUnActiveCollider();
        m_listContent.Clear();

        foreach (string str in szContent)
        {
            m_listContent.Add(str);
        }

        // Shows the first line at once, leaving the index at 1. With an empty array, the
        // completion callback is still null here, so nothing fires until one is registered and the
        // background is clicked.
        OnNextDialog();
    }

    /** @brief 切换到内容状态
     *  @param szContent    介绍内容
     *  @param vContentLerp    介绍内容拉伸
     *  @param vTargetSize  介绍目标区域大小
     *  @param objTart  介绍目标
     */
    public void SwitchContentState(string szContent, Vector3 vContentLerp, Vector3 vTargetSize, EM_TRANTYPE emTranType, params GameObject[] objTart)
    {
        ClearUp();

        NGUITools.SetActive(m_uiPanelDialog, false);
        NGUITools.SetActive(m_uiPanelHelpContent, true);

        emType = EM_STATE.EM_STATE_Content;

        m_objTarget = objTart;
        m_vContent = vContentLerp;
        m_vBoxllider = vTargetSize;
        m_emTrantype = emTranType;

        m_uiLabelContent.text = szContent;
        bRefreshContent = true;

        // With no targets, the hand goes to vTargetSize's x and y, and no collider is activated.
        if (objTart.Length == 0)
        {
            OnActiveHand(true);

            m_uiSpriteContent.transform.localPosition = vContentLerp;
            m_objHand.transform.localPosition = new Vector3(vTargetSize.x, vTargetSize.y, m_objHand.transform.localPosition.z);
            // The hand bobs 12 units up and to the left; a hand at (100,50) tweens to (88,62).
            Vector3 vTarget = m_objHand.transform.localPosition + 12 * new Vector3(-1, 1, 0);
            TweenPosition tp = m_objHand.GetComponent<TweenPosition>();
            tp.from = m_objHand.transform.localPosition;
            tp.to = vTarget;
            
        }
        else if (objTart.Length == 1)
        {
            OnActiveHand(true);

            m_uiSpriteContent.transform.localPosition = vContentLerp;
            Debug.Log("Help :" + objTart[0].name + "  " + emTranType);
            // Converts the target into the help panel's local space so the hand can sit on it.
            Vector3 vConverPos = GetTargetObjPos(objTart[0], emTranType);
            m_objHand.transform.localPosition = new Vector3(vConverPos.x, vConverPos.y, m_objHand.transform.localPosition.z);
            Vector3 vTarget = m_objHand.transform.localPosition + 12 * new Vector3(-1, 1, 0);
            TweenPosition tp = m_objHand.GetComponent<TweenPosition>();
            tp.from = m_objHand.transform.localPosition;
            tp.to = vTarget;

            OnActiveCollider(1);

            m_objCollider[0].transform.localPosition = new Vector3(vConverPos.x, vConverPos.y, m_objCollider[0].transform.localPosition.z);
            // The collider is centred on the target and sized to vTargetSize, so only that area
            // triggers collider callback 0.
            SetColliderBoxSize(0, vTargetSize);
        }
        else if (objTart.Length == 2)
        {
            // Two targets get arrows instead of the hand. Three or more targets match no branch,
            // so only the text box is shown.
            OnActiveArrow(objTart.Length);
            OnActiveCollider(objTart.Length);

            m_uiSpriteContent.transform.localPosition = vContentLerp;
            Vector3[] vWorldPos = new Vector3[2];
            for (int i = 0; i < vWorldPos.Length; i++)
            {
                vWorldPos[i] = GetTargetObjPos(objTart[i], emTranType);
                Debug.Log(vWorldPos[i]);
                m_objArrow[i].transform.localPosition = new Vector3(vWorldPos[i].x, vWorldPos[i].y, m_objArrow[i].transform.localPosition.z);
                // Each arrow bobs 15 units down; (100,50) tweens to (100,35). Both colliders share
                // the same size.
                Vector3 vTarget = m_objArrow[i].transform.localPosition + 15 * new Vector3(0, -1, 0);
                TweenPosition tp = m_objArrow[i].GetComponent<TweenPosition>();
                tp.from = m_objArrow[i].transform.localPosition;
                tp.to = vTarget;

                m_objCollider[i].transform.localPosition = new Vector3(vWorldPos[i].x, vWorldPos[i].y, m_objCollider[i].transform.localPosition.z);
                SetColliderBoxSize(i, vTargetSize);
            }
        }
    }

    /// <summary>
    /// Repeats SwitchContentState's placement using the stored offset, size and transform type. It
    /// only updates the tween endpoints and collider positions, so the running TweenPosition is
    /// what actually moves the hand and arrows.
    /// </summary>
    protected void RefreshHand(GameObject[] objTart)
    {
        Vector3 vContentLerp = m_vContent;
        Vector3 vTargetSize = m_vBoxllider;

        if (objTart.Length == 0)
        {
            OnActiveHand(true);

            m_uiSpriteContent.transform.localPosition = vContentLerp;
            Vector3 vInversePos = new Vector3(vTargetSize.x, vTargetSize.y, m_objHand.transform.localPosition.z);

            Vector3 vTarget = vInversePos + 12 * new Vector3(-1, 1, 0);
            TweenPosition tp = m_objHand.GetComponent<TweenPosition>();
            tp.from = vInversePos;
            tp.to = vTarget;
        }
        else if (objTart.Length == 1)
        {
            OnActiveHand(true);

            m_uiSpriteContent.transform.localPosition = vContentLerp;
            Vector3 vWorldPos = GetTargetObjPos(objTart[0], m_emTrantype);
            Vector3 vInversePos = new Vector3(vWorldPos.x, vWorldPos.y, m_objHand.transform.localPosition.z);

            Vector3 vTarget = vInversePos + 12 * new Vector3(-1, 1, 0);
            TweenPosition tp = m_objHand.GetComponent<TweenPosition>();
            tp.from = vInversePos;
            tp.to = vTarget;

            OnActiveCollider(1);

            m_objCollider[0].transform.localPosition = new Vector3(vWorldPos.x, vWorldPos.y, m_objCollider[0].transform.localPosition.z);
            SetColliderBoxSize(0, vTargetSize);
        }
        else if (objTart.Length == 2)
        {
            OnActiveArrow(objTart.Length);
            OnActiveCollider(objTart.Length);

            m_uiSpriteContent.transform.localPosition = vContentLerp;
            Vector3[] vWorldPos = new Vector3[2];
            for (int i = 0; i < vWorldPos.Length; i++)
            {
                vWorldPos[i] = GetTargetObjPos(objTart[i], m_emTrantype);
                Vector3 vInversePos = new Vector3(vWorldPos[i].x, vWorldPos[i].y, m_objArrow[i].transform.localPosition.z);

                Vector3 vTarget = vInversePos + 15 * new Vector3(0, -1, 0);
                TweenPosition tp = m_objArrow[i].GetComponent<TweenPosition>();
                tp.from = vInversePos;
                tp.to = vTarget;

                m_objCollider[i].transform.localPosition = new Vector3(vWorldPos[i].x, vWorldPos[i].y, m_objCollider[i].transform.localPosition.z);
                SetColliderBoxSize(i, vTargetSize);
            }
        }
    }

    /// <summary>
    /// UI targets map straight into panel-local space. Scene targets go world to screen through
    /// Camera.main, then screen to world through the UI camera, keeping the screen depth as z, and
    /// then into panel-local space.
    /// </summary>
    private Vector3 GetTargetObjPos(GameObject objTart, EM_TRANTYPE emType = EM_TRANTYPE.UICAMERA)
    {
        Vector3 vReturn = Vector3.zero;
        if (emType == EM_TRANTYPE.UICAMERA)
        {
            vReturn = m_uiPanelHelpContent.transform.InverseTransformPoint(objTart.transform.position);
        }
        else
        {
            Vector3 vScreenPos = Camera.main.WorldToScreenPoint(objTart.transform.position);
            Vector3 vWorldPos = CUIManager.Inst.GetUICamera().ScreenToWorldPoint(vScreenPos);
            vReturn = m_uiPanelHelpContent.transform.InverseTransformPoint(vWorldPos);
        }

        return vReturn;
    }
    #endregion

    #region Dialog Function
    /// <summary>
    /// Once past the last line, the index stops growing, so every further call fires the completion
    /// callback again.
    /// </summary>
    public void OnNextDialog()
    {
        if (m_nCurDialogIdx < m_listContent.Count)
        {
            m_uiLabelDialog.text = m_listContent[m_nCurDialogIdx];
            m_nCurDialogIdx++;
        }
        else
        {
            if (m_dlgDlgOver != null)
            {
                m_dlgDlgOver();
            }
        }
    }
    #endregion

    #region Help Object Function
    /// <summary>
    /// Turns on only the first nNum colliders and leaves the rest as they are; ClearUp is what
    /// hides them all.
    /// </summary>
    private void OnActiveCollider(int nNum)
    {
        for (int i = 0; i < m_objCollider.Length; i++)
        {
            if (i < nNum)
            {
                NGUITools.SetActive(m_objCollider[i], true);
            }
        }
    }

    private void OnUnActiveCollider()
    {
        for (int i = 0; i < m_objCollider.Length; i++)
        {
            NGUITools.SetActive(m_objCollider[i], false);
        }
    }

    /// <summary>
    /// Sprite size is truncated to int, while the box collider keeps the float size and its own z
    /// depth.
    /// </summary>
    public void SetColliderBoxSize(int nIdx, Vector3 vSize)
    {
        UISprite sp = m_objCollider[nIdx].GetComponent<UISprite>();
        BoxCollider box = m_objCollider[nIdx].GetComponent<BoxCollider>();
        sp.width = (int)vSize.x;
        sp.height = (int)vSize.y;
        box.size = new Vector3(vSize.x, vSize.y, box.size.z);
    }

    public void OnActiveArrow(int nNum)
    {
        for (int i = 0; i < m_objCollider.Length; i++)
        {
            if (i < nNum)
            {
                NGUITools.SetActive(m_objArrow[i], true);
            }
        }
    }

    private void OnUnActiveArrow()
    {
        for (int i = 0; i < m_objArrow.Length; i++)
        {
            NGUITools.SetActive(m_objArrow[i], false);
        }
    }

    private void OnActiveHand(bool bShow)
    {
        NGUITools.SetActive(m_objHand, bShow);
    }

    #endregion

    #region CallBack Function
    public void RegDlgOver(OnStartHelpDlg dlg)
    {
        m_dlgDlgOver = dlg;
    }

    public void UnRegDlgOver()
    {
        m_dlgDlgOver = null;
    }

    public void RegBackBoard(OnStartHelpDlg dlg)
    {
        m_dlgBackBoard = dlg;
    }

    public void UnRegBackBoard()
    {
        m_dlgBackBoard = null;
    }

    /// <summary>
    /// nIdx must be 0 or 1, the only slots in m_dlgCollider.
    /// </summary>
    public void RegColliderDlg(int nIdx, OnStartHelpDlg dlg)
    {
        m_dlgCollider[nIdx] = dlg;
    }

    public void UnRegRegColliderDlg()
    {
        for (int i = 0; i < m_dlgCollider.Length; i++)
        {
            m_dlgCollider[i] = null;
        }
    }

    /// <summary>
    /// Each click handler does nothing when its callback is unregistered.
    /// </summary>
    private void OnClickBackCollider(GameObject go)
    {
        if (m_dlgBackBoard != null)
        {
            m_dlgBackBoard();
        }
    }

    private void OnClickCollider1(GameObject go)
    {
        if (m_dlgCollider[0] != null)
        {
            m_dlgCollider[0]();
        }
    }

    private void OnClickCollider2(GameObject go)
    {
        if (m_dlgCollider[1] != null)
        {
            m_dlgCollider[1]();
        }
    }
    #endregion

    #region Private Function
    /// <summary>
    /// Resets the overlay to a blank state: no callbacks, colliders, arrows or hand. Both state
    /// switches call it first.
    /// </summary>
    private void ClearUp()
    {
        UnRegBackBoard();
        UnRegDlgOver();
        UnRegRegColliderDlg();

        OnUnActiveCollider();
        OnUnActiveArrow();
        OnActiveHand(false);
    }
    #endregion
}
