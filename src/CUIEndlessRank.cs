/*
 * Endless-mode leaderboard. LoadComplete requests "endlessRank_getInfo" and, on code 1, rebuilds
 * the grid with one CUIEndlessRankItem per list entry. It also fills selfRankItem with the
 * player's own rank and best level. OnVisibleChange does nothing, so the list is not requested
 * again when shown again.
 */
using UnityEngine;

public class CUIEndlessRank : CUIBase
{
    public CUIEndlessRankItem endlessRankItem;
    public UIButton m_uiBtnClose;
    public UIGrid m_uiGrid;
    public CUIEndlessRankItem selfRankItem;

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClose;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessRank, false);
    }

    public override void LoadComplete(object obj)
    {
        Server.Instance.SendToPlayer("endlessRank_getInfo", null, (JSONNode json) =>
        {
            if (json["code"].AsInt == 1)
            {
                m_uiGrid.CleanUp();
                for (int i = 0; i < json["list"].Count; i++)
                {
                    // Each entry gets a fresh copy of the endlessRankItem template, added at its
                    // list index.
                    CUIEndlessRankItem item = (CUIEndlessRankItem)Object.Instantiate(endlessRankItem);
                    item.InitData(i, json["list"][i]);
                    m_uiGrid.AddItem(i,item.gameObject);
                }
                m_uiGrid.Reposition();
                CUIManager.Inst.RefreshUIDepth(this);

                selfRankItem.InitSelfData(json["rank"].AsInt, json["endlessMaxLevel"].AsInt);
            }
        });
    }
    public override void OnVisibleChange(bool visible)
    {

    }
}
