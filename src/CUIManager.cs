/*
 * A singleton that loads, instantiates, shows and layers the game's UI screens on one shared UI
 * camera. CreateUI reads a screen's path and layer from CTBLInfo, caches the loaded prefab in
 * m_dicResUI and the live instance in m_dicUI, and records each widget's original depth once. It
 * then calls SetUIVisible. Showing a screen appends it to its layer's visible list and gives every
 * visible screen a depth index from its list position. InitUIDepth turns the index and layer into
 * a panel Z offset and a widget depth offset, so later screens and higher layers draw on top.
 * Atlases are loaded once per path and cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIManager
{
    //UI预制
    public enum EM_UIList
    {
        EM_UIList_Null = 0,
        EM_UIList_Start,
        EM_UIList_GameMainMenu,
        EM_UIList_RimRocker,
        EM_UIList_BattleResult,
        EM_UIList_Pause,
        EM_UIList_Help,
        EM_UIList_StartHelp,
        EM_UIList_Msg,
        EM_UIList_CreateChar,
        EM_UIList_SelectIcon,
        EM_UIList_SelectMode,
        EM_UIList_PVPRankList,
        EM_UIList_PVPRecord,
        EM_UIList_PVPRuleDes,
        EM_UIList_PVPReady,
        EM_UIList_Crusade,            
        EM_UIList_Wingman,              // 僚机界面
        EM_UIList_Loading,            
        EM_UIList_MainBoard,
        EM_UIList_Equip,            
        EM_UIList_EquipCompose,
        EM_UIList_TankBag,            
        EM_UIList_Friend,
        EM_UIList_Mail,
        EM_UIList_PVEReady,
        EM_UIList_RandomReady,
        EM_UIList_PVPModle,
        EM_UIList_EndlessReady,         //无尽模式准备
        EM_UIList_Shop,
        EM_UIList_TankLvUp,             //升级坦克界面
        EM_UIList_CommonRankList,       //通用排行榜
        EM_UIList_PVEReadyStart,
        EM_UIList_IncomeShow,
        EM_UIList_WingmanList,          //观看可以替换的僚机列表
        EM_UIList_MsgBoxForCharge,		//充值提示
        EM_UIList_TankShow,
        EM_UIList_LoseStrengthen,       //破坏提示
        EM_UIList_AutoWar,
        EM_UIList_CharRewrad,           //奖励
        EM_UIList_Billboard,            //告示牌
        EM_UIList_CombatPoor,           //战力不足提示
        EM_UIList_TankSpecial,          //坦克强化说明
        EM_UIList_EndlessRank,          //无尽模式排行
        EM_UIList_OnlinePresent,        //在线礼包 
        EM_UIList_RechargeTank,          //充值赠送坦克
        EM_UIList_PayGift,              //充值礼包
        EM_UIList_BuyGift,              //赠送礼包
		EM_UIList_FirstReward,          //首充奖励
        EM_UIList_TotalReward,          //总课奖励
        EM_UIList_OLPresentPay,         //充值获得金币
        EM_UIList_KikiGifts,
        EM_UIList_PayGiftJump,

		EM_UIList_Max
    }
	
	/// <summary>
	/// Callback passed to CreateUI. It is called with the caller's data before the screen's layer
	/// and type are set and before the screen is shown.
	/// </summary>
	public delegate void LoadComplete(object obj);

    private GameObject m_uiCamera = null;
    private GameObject m_uiEffCamera = null;

    // 已经加载过的界面
    protected Dictionary<EM_UIList, CUIBase> m_dicResUI = new Dictionary<EM_UIList, CUIBase>();

    // 已经存在的界面
    protected Dictionary<EM_UIList, CUIBase> m_dicUI = new Dictionary<EM_UIList, CUIBase>();

    // 可见界面排序
    public List<CUIBase> m_listVisibleUI = new List<CUIBase>();

    // 按层划分的可见界面排序
    public Dictionary<int, List<CUIBase>> m_dicVisibelUI = new Dictionary<int, List<CUIBase>>(); 

    /// <summary>
    /// Z step between screens. Each position in a layer's visible list moves panels 10 units along
    /// -Z, and each layer moves them 150 more.
    /// </summary>
    protected float UIZPOSLERP = 10;
    protected float UILAYERZPOSLERP = 150;

    /// <summary>
    /// Depth step per list position (100) and per layer (5000). A screen at index 2 on layer 1 gets
    /// 2 × 100 + 1 × 5000 = 5200 added to each widget's original depth.
    /// </summary>
    protected int UIDEPTHLERP = 100;
    protected int UILAYERLERP = 5000;

    protected Dictionary<string, UIAtlas> m_dicUIAltas = new Dictionary<string, UIAtlas>();

    private CUIManager()
    {
    }
    
    /// <summary>
    /// Created on the first read of Inst and kept in this static field from then on.
    /// </summary>
    private static CUIManager m_Instance = null;
    public static CUIManager Inst
    {
        get
        {
            if ( m_Instance == null )
            {
                m_Instance = new CUIManager( );
            }

            return m_Instance;
        }
    }

    public void Init( GameObject camera )
    {
        // Only the first camera passed in is kept; later calls are ignored.
        if ( m_uiCamera == null )
        {
            m_uiCamera = camera;
            MonoBehaviour.DontDestroyOnLoad( m_uiCamera );
        }
    }

    public void InitEff(GameObject camera)
    {
        if (m_uiEffCamera == null)
        {
            m_uiEffCamera = camera;
            MonoBehaviour.DontDestroyOnLoad(m_uiEffCamera);
        }
    }

    public Camera GetUICamera()
    {
        // Falls back to instantiating the camera prefab from Resources when Init has not supplied
        // one.
        if ( m_uiCamera == null )
        {
            CreateUICamera( );
        }
        
        return m_uiCamera.GetComponent<Camera>( );
    }

    public void RefreshCamera()
    {
        // Switching the camera object off and on reruns the enable and disable callbacks of its
        // components.
        m_uiCamera.SetActive(false);
        m_uiCamera.SetActive(true);
    }
    //创建ui摄像头
    public void CreateUICamera()
    {
        // create UI Camera
        GameObject UICameraPre = Resources.Load("UI/Global/UICamera") as GameObject;
        if (UICameraPre != null)
        {
            m_uiCamera = MonoBehaviour.Instantiate(UICameraPre) as GameObject;
            MonoBehaviour.DontDestroyOnLoad(m_uiCamera);
        }
    }
    //创建UI
    public void CreateUI(EM_UIList type, bool bFirstVisible = true, LoadComplete dlg = null, object data = null)
    {
        CUIBase uiSp = null;
        CUIBase uiPrefabSp = null;

        CTBLInfo.ST_UIInfo stInfo = CTBLInfo.Inst.GetUIInfo(type);

        // A failed load is cached too, as a null entry, so a missing prefab is not retried until
        // ClearUIRes empties the cache.
        if (!m_dicResUI.TryGetValue(type, out uiPrefabSp))
        {
            Debug.Log(stInfo.strPath);
            GameObject temp = Resources.Load(stInfo.strPath) as GameObject;

            uiPrefabSp = temp != null ? temp.GetComponent<CUIBase>() : null;
            m_dicResUI.Add(type, uiPrefabSp);

        }

        if (uiPrefabSp != null)
        {
            bool bInst = false;
            // 防止重复加载
            if (!m_dicUI.TryGetValue(type, out uiSp))
            {
                // A second CreateUI call for the same type reuses the existing instance. It only
                // re-runs the callback, the layer and type assignment, the visibility step and
                // LoadComplete.
                GameObject temp = MonoBehaviour.Instantiate(uiPrefabSp.gameObject) as GameObject;
                uiSp = temp.GetComponent<CUIBase>();
                m_dicUI.Add( type, uiSp );

                // anchor to this camera
                Transform anchor = uiSp.transform.FindChild("Anchor");
                if (anchor != null)
                {
                    UIAnchor anchorScript = anchor.GetComponent<UIAnchor>();
                    // Points the screen's anchor at the shared UI camera so the screen lays out
                    // against that camera's view.
                    anchorScript.uiCamera = GetUICamera().camera;
                }
                if (stInfo.bStayInSence)
                {
                    // Screens flagged in their table entry survive scene loads.
                    MonoBehaviour.DontDestroyOnLoad(uiSp);
                }
                bInst = true;
            }
            CUIBase tempSp = uiSp.GetComponent<CUIBase>();
            if (bInst)
            {
                // Original positions and depths are captured only for a fresh instance, before any
                // offset is added. Capturing them later would bake the offsets into the baseline.
                InitUIOriginDepth(tempSp);
            }

            if (dlg != null)
                dlg(data);

            // Layer and type must be set before SetUIVisible, because the visible sort groups
            // screens by nUILayer and matches duplicates by m_emType.
            tempSp.nUILayer = stInfo.nLayer;
            tempSp.m_emType = type;

            SetUIVisible(type, bFirstVisible);
            tempSp.LoadComplete(data);

            Debug.Log("UI Load Complete: " + type.ToString());
        }
        else
        {
            Debug.LogWarning("加载UI：" + type + "失败");
        }
    }

    public CUIBase GetUI( EM_UIList type )
    {
        CUIBase uiSp = null;
        m_dicUI.TryGetValue( type, out uiSp );

        return uiSp;
    }

    public void DestroyUI( EM_UIList type )
    {
        // Only drops the dictionary entry without destroying the GameObject, so a later CreateUI
        // for this type makes a new instance.
        m_dicUI.Remove(type);
    }

    public void ClearUI()
    {
        foreach( CUIBase ui in m_dicUI.Values )
        {
            MonoBehaviour.Destroy( ui.gameObject );
        }
        // The cached prefabs in m_dicResUI are kept; only live instances and the per-layer visible
        // lists are cleared.
        m_dicUI.Clear();
        m_dicVisibelUI.Clear();
    }

    public void ClearUIRes()
    {
        m_dicResUI.Clear();
    }

    public bool GetUIVisible( EM_UIList type )
    {
        bool bVisible = false;

        CUIBase obj = GetUI( type );
        bVisible = ( obj != null ) && obj.gameObject.activeSelf;

        return bVisible;
    }

    public void SetUIVisible( EM_UIList type, bool visible )
    {
        CUIBase obj = GetUI(type);
        if (obj != null)
        {
            // The close callback and the removal from the visible lists run only when hiding,
            // while the depth callback below runs on either change.
            NGUITools.SetActive( obj.gameObject, visible );
            obj.OnVisibleChange( visible );

            if (visible) 
            {
                OnVisibleSort(obj);
            }
            else                                 
            {
                if(obj.onCloseDlg != null)
                {
                    obj.onCloseDlg();

                    // A once-only callback is unregistered after its first call.
                    if (obj.bCloseDlgOnce)
                    {
                        obj.UnRegisterCloseDlg();
                    }
                }
                OnUnVisibleSort(obj);
            }

            if (obj.onDepthDlg != null)
            {
                obj.onDepthDlg();

                if (obj.bDepthDlgOnce)
                {
                    obj.UnRegisterDepthDlg();
                }
            }
        }  
    }

    public T GetUIComponent<T>( EM_UIList type ) where T : Component
    {
        CUIBase obj = GetUI(type);
        if ( obj != null )
        {
            // Returns null when the screen has no live instance.
            return obj.gameObject.GetComponent<T>( );
        }

        return null;
    }

    public UIAtlas GetUIAltas( string szPath )
    {
        UIAtlas atlas = null;
        if ( m_dicUIAltas.TryGetValue( szPath, out atlas ) )
        {

        }
        else
        {
            // Only successful loads are cached, so a bad path is loaded again and logged on each
            // call.
            GameObject uiAltas = Resources.Load( szPath ) as GameObject;
            if ( uiAltas == null )
            {
                Debug.LogError( "Error Atlas Path: " + szPath );
                return null;
            }

            atlas = uiAltas.GetComponent<UIAtlas>( );
            if ( atlas != null )
            {
                m_dicUIAltas.Add( szPath, atlas );
            }
        }

        return atlas;
    }

    public void SetSprite( ref UISprite uiSprite, string szAtlasPath, string szName )
    {
        UIAtlas altas = GetUIAltas( szAtlasPath );
        if ( altas != null )
        {
            // The sprite is left unchanged when the atlas cannot be loaded.
            uiSprite.atlas = altas;
            uiSprite.spriteName = szName;
        }
    }
    //可视ui排序
    protected bool CheckVisibleUI( CUIBase pUI )
    {
        List<CUIBase> listUI = null;

        // Matches either the same instance or another instance of the same screen type within the
        // same layer.
        if (m_dicVisibelUI.TryGetValue(pUI.nUILayer, out listUI))
        {
            foreach (CUIBase ui in listUI)
            {
                if (ui == pUI || ui.m_emType == pUI.m_emType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected void AddVisibelUI(CUIBase pUI)
    {
        List<CUIBase> listUI = null;

        if (m_dicVisibelUI.TryGetValue(pUI.nUILayer, out listUI))
        {
            listUI.Add(pUI);
        }
        else
        {
            listUI = new List<CUIBase>();
            listUI.Add(pUI);

            m_dicVisibelUI.Add(pUI.nUILayer, listUI);
        }

    }

    protected void RemoveVisibelUI(CUIBase pUI)
    {
        List<CUIBase> listUI = null;

        if (m_dicVisibelUI.TryGetValue(pUI.nUILayer, out listUI))
        {
            listUI.Remove(pUI);
        }
    }

    protected void OnVisibleSort( CUIBase pUI )
    {
        // Removing and then re-adding moves an already visible screen to the end of its layer's
        // list, which brings it to the front.
        if ( CheckVisibleUI( pUI ) )
        {
            RemoveVisibelUI(pUI);
        }

        AddVisibelUI(pUI);

        // Every visible screen in every layer is re-indexed, not just the changed layer. For
        // example, showing C on a layer holding A and B gives A index 0, B index 1 and C index 2.
        foreach (List<CUIBase> listUI in m_dicVisibelUI.Values)
        {
            for (int i = 0; i < listUI.Count; i++)
            {
                InitUIDepth(listUI[i], i);
            }
        }
    }

    /// <summary>
    /// Hiding does not re-index. The remaining screens keep their old indices until the next screen
    /// is shown.
    /// </summary>
    protected void OnUnVisibleSort( CUIBase pUI )
    {
        RemoveVisibelUI(pUI);
    }

    private void InitUIOriginDepth( CUIBase pUI )
    {
        UIRoot panel = pUI.GetComponent<UIRoot>();
        // Expects a UIRoot on the screen's root and at least one UIAnchor below it. Only panels
        // under the first anchor found are handled.
        UIAnchor[] anchors = panel.GetComponentsInChildren<UIAnchor>( true );

        UIPanel[] panels = anchors[0].GetComponentsInChildren<UIPanel>(true);

        foreach (UIPanel item in panels)
        {
            // mOriginPos and OriginDepth are the baselines that InitUIDepth and RefreshUIDepth add
            // their offsets to.
            item.mOriginPos = item.transform.position;
            SetWidgetsOriginDepth(item.gameObject);
        }
    }

    private void SetWidgetsOriginDepth( GameObject obj )
    {
        // Recurses depth-first through all descendants, whether active or not.
        int count = obj.transform.childCount;
        for( int i = 0; i < count; i++ )
        {
            SetWidgetsOriginDepth( obj.transform.GetChild( i ).gameObject );
        }

        UIWidget widget = obj.GetComponent< UIWidget >();
        if( widget != null )
        {
            widget.OriginDepth = widget.depth;
        }
    }

    private void InitUIDepth( CUIBase pUI, int nIdx )
    {
        pUI.nDepthIdx = nIdx;

        UIRoot panel = pUI.GetComponent<UIRoot>();
        UIAnchor[] anchors = panel.GetComponentsInChildren<UIAnchor>( true );

        UIPanel[] panels = anchors[0].GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel item in panels)
        {
            // Z is computed from the saved origin rather than the current position, so repeated
            // sorts do not pile up offsets, and x and y keep their current values. For example,
            // origin z 0 at index 2 on layer 1 gives 0 − 20 − 150 = −170.
            item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, item.mOriginPos.z - nIdx * UIZPOSLERP - (pUI.nUILayer * UILAYERZPOSLERP));
            SetWidgetsDepth(item.gameObject, (nIdx * UIDEPTHLERP) + (pUI.nUILayer * UILAYERLERP));
        }
    }

    private void SetWidgetsDepth( GameObject obj, int DepthLerp )
    {
        int count = obj.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            SetWidgetsDepth(obj.transform.GetChild(i).gameObject, DepthLerp);
        }

        UIWidget widget = obj.GetComponent<UIWidget>();
        if (widget != null)
        {
            // Depth is always the origin plus the offset, so applying the same offset again
            // changes nothing.
            widget.depth = widget.OriginDepth + DepthLerp;
        }
    }

    // 刷新（压入前进入，弹出后退出）
    public void RefreshUIDepth( CUIBase pUI )
    {
        // Reapplies the index stored by the last sort, restoring the offsets without changing the
        // stacking order.
        int nIdx = pUI.nDepthIdx;

        UIRoot panel = pUI.GetComponent<UIRoot>();
        UIAnchor[] anchors = panel.GetComponentsInChildren<UIAnchor>( true );

        UIPanel[] panels = anchors[0].GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel item in panels)
        {
            // Same offsets as InitUIDepth, the layer's included.
            item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, item.mOriginPos.z - nIdx * UIZPOSLERP - (pUI.nUILayer * UILAYERZPOSLERP));
            SetWidgetsDepth(item.gameObject, (nIdx * UIDEPTHLERP) + (pUI.nUILayer * UILAYERLERP));
        }
    }
}
