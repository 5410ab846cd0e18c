/*
 * Base component for UI panels. It reports the panel's own type to CUIManager when its object is
 * destroyed, and keeps one close callback and one depth-sort callback, each with a once flag.
 * Subclasses override LoadComplete and OnVisibleChange, which do nothing here. Editor context-menu
 * entries collect the panel's tweens into a CUITweenAnimeCtrl and shift every widget's drawing
 * depth.
 */
using System;
using UnityEngine;

public class CUIBase : MonoBehaviour
{
    public delegate void OnCloseUIDlg();
    public delegate void OnDepthSortDlg();

    [HideInInspector]
    public CUIManager.EM_UIList	m_emType; // 用于UI被销毁的时候，能通过UI自己的类型发送消息给manager

    [HideInInspector]
    public int nUILayer;
    public CUITweenAnimeCtrl uiTweenCtrl;
    public  CUIBase.OnCloseUIDlg onCloseDlg;
    [HideInInspector]
    public   bool           bCloseDlgOnce = false;      //界面开了之后执行一次就取消
    public  CUIBase.OnDepthSortDlg onDepthDlg;
    [HideInInspector]
    public   bool           bDepthDlgOnce = false;      //界面开了之后执行一次就取消
    [HideInInspector]
    public int nDepthIdx = -1;

    public  CUIBase()
    {
    }

    virtual public void LoadComplete(System.Object obj)
    {
        
    }

    virtual public void OnVisibleChange(bool visible)
    {
    }

    public bool GetVisible()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// m_emType must be set before destruction, or the manager receives the enum's default value.
    /// </summary>
    void OnDestroy()
    {
        CUIManager.Inst.DestroyUI(m_emType);
        Debug.Log("Destroy UI: " + m_emType);
    }

    protected void FindCamera()
    {
        // Only a direct child named Anchor is looked up; a panel without one keeps its anchor
        // camera unchanged.
        Transform anchor = transform.FindChild("Anchor");
        if (anchor != null)
        {
            UIAnchor anchorScript = anchor.GetComponent<UIAnchor>();
            anchorScript.uiCamera = CUIManager.Inst.GetUICamera().camera;
        }
    }

    /// <summary>
    /// 注册关闭UI时回调事件
    /// </summary>
    /// <param name="dlg"></param>
   public void RegisterCloseDlg(OnCloseUIDlg dlg, bool once = true)
   {
      // Replaces any earlier callback instead of combining with it; once defaults to true.
      onCloseDlg = dlg;
      bCloseDlgOnce = once;
   }

   /// <summary>
   /// 撤销注册关闭UI时回调事件
   /// </summary>
   public void UnRegisterCloseDlg()
   {
       onCloseDlg = null;
   }

    /// <summary>
    /// 注册深度排序回调事件
    /// </summary>
    /// <param name="dlg"></param>
    public void RegisterDepthDlg(OnDepthSortDlg dlg, bool once = true)
    {
        // Like RegisterCloseDlg, this replaces the previous depth callback.
        onDepthDlg = dlg;
        bDepthDlgOnce = once;
    }

    /// <summary>
    /// 撤销注册深度排序回调事件
    /// </summary>
    public void UnRegisterDepthDlg()
    {
        onDepthDlg = null;
    }

    [ContextMenu("InitTweenCtrl")]
    protected void InitTweenCtrl()
    {
        if(uiTweenCtrl == null)
        {
            uiTweenCtrl = this.GetComponent<CUITweenAnimeCtrl>();
            if( uiTweenCtrl == null )
            {
                uiTweenCtrl = gameObject.AddComponent<CUITweenAnimeCtrl>();
            }
        }

        // Passing true includes tweens on inactive children, and the list is rebuilt in a fresh
        // array each run.
        UITweener[] tweens = gameObject.GetComponentsInChildren<UITweener>(true);
        Debug.Log(tweens.Length);
        uiTweenCtrl.uiTweens = new UITweener[tweens.Length];
        for (int i = 0; i < uiTweenCtrl.uiTweens.Length; ++i)
        {
            uiTweenCtrl.uiTweens[i] = tweens[i];
        }
    }

    [ContextMenu("Depth -10")]
    protected void Depth_10()
    {
        AddDepth(-10);
    }

    [ContextMenu("Depth -30")]
    protected void Depth_30()
    {
        AddDepth(-30);
    }

    [ContextMenu("Depth -50")]
    protected void Depth_50()
    {
        AddDepth(-50);
    }

    [ContextMenu("Depth +10")]
    protected void Depth10()
    {
        AddDepth(10);
    }

    [ContextMenu("Depth +30")]
    protected void Depth30()
    {
        AddDepth(30);
    }

    [ContextMenu("Depth +50")]
    protected void Depth50()
    {
        AddDepth(50);
    }

    private void AddDepth(int value)
    {
        // Inactive widgets are included too, and every depth moves by the same amount, keeping
        // their order; a widget at depth 5 ends at -5 after Depth -10.
        UIWidget[] widgets = this.gameObject.GetComponentsInChildren<UIWidget>(true);
        if (widgets == null)
        {
            return;
        }
        for (int i = 0; i < widgets.Length ; ++i )
        {
            widgets[i].depth += value;
        }
    }
}
