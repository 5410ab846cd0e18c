using UnityEngine;

/// <summary>
/// Shop screen with three pages (lucky draws, coins, diamonds), one grid each, filled from
/// shop_getInfo every time the screen is opened. The page to open comes as the load data
/// (default the lucky page). bLockItem, set just before opening, keeps the screen on that page.
/// </summary>
public class CUIShop : CUIBase
{
    public const int Page_Lucky = 0;
    public const int Page_Coin = 1;
    public const int Page_Cash = 2;

    public static bool bLockItem = false;

    public UIGrid[] m_uiGrid;
    public UIButton[] m_uiPageBtn;
    public UIButton m_uiCloseBtn;
    public CUIShopItem m_pItem;

    protected int m_nCurPage = Page_Lucky;

    void Start()
    {
        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick = OnClickClose;
        foreach (UIButton btn in m_uiPageBtn)
        {
            UIEventListener.Get(btn.gameObject).onClick = OnClickPage;
        }
    }

    public override void LoadComplete(object obj)
    {
        bool bLock = bLockItem;
        bLockItem = false;
        ShowPage(obj is int ? (int)obj : Page_Lucky);
        for (int i = 0; i < m_uiPageBtn.Length; ++i)
        {
            NGUITools.SetActive(m_uiPageBtn[i].gameObject, !bLock || i == m_nCurPage);
        }
        Refresh();
    }

    public void ShowPage(int nPage)
    {
        m_nCurPage = nPage;
        for (int i = 0; i < m_uiGrid.Length; ++i)
        {
            NGUITools.SetActive(m_uiGrid[i].gameObject, i == m_nCurPage);
            m_uiPageBtn[i].isEnabled = i != m_nCurPage;
        }
    }

    /// <summary>
    /// Rebuilds every page from shop_getInfo: shopItems[i].pageNum 1..3 picks the grid, itemID is
    /// the grid id. The shop tutorial step starts once the items are there.
    /// </summary>
    public void Refresh()
    {
        Server.Instance.SendToPlayer("shop_getInfo", null, delegate(JSONNode json)
        {
            foreach (UIGrid grid in m_uiGrid)
            {
                grid.CleanUp();
            }

            JSONArray items = json["shopItems"].AsArray;
            for (int i = 0; i < items.Count; ++i)
            {
                CUIShopItem item = Instantiate(m_pItem) as CUIShopItem;
                NGUITools.SetActive(item.gameObject, true);
                item.SetInfo(items[i]);
                m_uiGrid[items[i]["pageNum"].AsInt - 1].AddItem(items[i]["itemID"].AsInt, item.gameObject);
            }

            foreach (UIGrid grid in m_uiGrid)
            {
                grid.Reposition();
            }

            CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPSHOP);
        });
    }

    void OnClickPage(GameObject go)
    {
        for (int i = 0; i < m_uiPageBtn.Length; ++i)
        {
            if (m_uiPageBtn[i].gameObject == go)
            {
                ShowPage(i);
            }
        }
    }

    void OnClickClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Shop, false);
    }
}
