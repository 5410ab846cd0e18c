/*
 * Shows PVP rules and rewards from top_info. Each label is filled by combining reply values with
 * the text that label held at Start.
 */
using UnityEngine;

public class CUIPVPRuleDes : CUIBase 
{
    public UIButton m_uiButtonExit;
    public UILabel m_uiRankReward;
    public UILabel m_uiRewardMoney;
    public UILabel m_uiRewardDiamond;
    public UILabel m_uiLabelHighestRank;

    string m_strBaseMin = string.Empty;
    string m_strBaseDetail = string.Empty;


	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiButtonExit.gameObject).onClick = OnClickExit;

        // The designer text is cached once as a template, so each Show rebuilds from it instead of
        // appending onto earlier results.
        m_strBaseMin = m_uiLabelHighestRank.text;
        m_strBaseDetail = m_uiRankReward.text;
        Show();
	}
	
	// Update is called once per frame
	void Update () 
    {}

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            CUIGameMainMenu.Show3DTank(false);
            Show();
        }
        else
        {
            CUIGameMainMenu.Show3DTank(true);
        }
    }

    public void Show()
    {
        Server.Instance.SendToPlayer("top_info", null, delegate(JSONNode json)
        {
            m_uiLabelHighestRank.text = m_strBaseMin + json["minTopNum"].Value;
            // A template "Ranks %1-%2" with rewardMin 1 and rewardMax 10 becomes "Ranks 1-10". The
            // highest rank label simply appends minTopNum to its template.
            m_uiRankReward.text = m_strBaseDetail.Replace("%1", json["rewardMin"].Value).Replace("%2", json["rewardMax"].Value);
            m_uiRewardMoney.text = json["rewardCoin"].Value;
            m_uiRewardDiamond.text = json["rewardCash"].Value;
        });
    }

    void OnClickExit(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_PVPRuleDes, false);
    }
}
