/*
 * Equipment screen host: LoadComplete takes the equipment type as a boxed int, refreshes base
 * info, and shows the equipment list for that type from its first page. Selection in the list
 * drives the detail panel through a static callback that is hooked up once.
 */
using UnityEngine;


/// <summary>
/// 装备界面
/// </summary>
/// 
public class CUIEquip : CUIBase
{

    //! 装备类型
    [HideInInspector]
    public CTBLInfo.EM_EquipType m_emEquipType;

    //! 基本信息
    public CUIMainBoard_BaseInfo m_pBaseInfo;
    //! 装备列表
    public CUIEquipList m_pEquipList;
    //! 装备信息
    public CUIEquipData m_pEquipData;
    //! 返回按钮
    public GameObject m_uiBackBtn = null;

    protected bool bInited = false;

    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            //由UIEquipList 触发 刷新UIEquipData
            CUIEquipList.SelectItemCallback += m_pEquipData.RefreshFromItem;
            bInited = true;
        }
        // The argument must be a boxed int, or this unboxing cast throws.
        m_emEquipType = (CTBLInfo.EM_EquipType)((int)obj);
        m_pBaseInfo.InitBaseInfo();
        m_pEquipList.ResetPage();
        m_pEquipList.Show(m_emEquipType);
        CUIManager.Inst.RefreshUIDepth(this);
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPEQUIPLVUP);
    }

    public void Refresh()
    {
        m_pEquipList.Refresh();
    }

    void Start()
    {
        UIEventListener.Get(m_uiBackBtn).onClick += this.OnBack;
    }

    void OnBack(GameObject obj)
    {
        // The gifts flag is set before the screen is hidden, the same as when equipping an item
        // closes it.
        CUIKikiGifts.bHide = true;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Equip, false);
    }
}
