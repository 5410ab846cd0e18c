/*
 * One mail row. SetData fills the mail's id, icon, title, content and age label, and shows the
 * receive button unless its state is 1. Receiving sends "mail_receive", shows the result and calls
 * m_dlgReceive so the owning list reloads.
 */
using UnityEngine;


public class CUIMailItem : MonoBehaviour
{
    public delegate void ReceiveCallback(bool bReset = false);
    public ReceiveCallback m_dlgReceive;

    private string m_strMailID;
    public UISprite m_uiIcon;
    public UILabel m_uiLabelTitle;
    public UILabel m_uiLabelContent;
    public UILabel m_uiLabelTime;
    public UIButton m_uiButtonReceive;

    public void SetData(CUIMail.EM_Tab tab, JSONNode json, int idx)
    {
        m_strMailID = json["tid"].Value;
        m_uiIcon.spriteName = json["icon"].Value;
        m_uiLabelTitle.text = json["title"].Value;
        m_uiLabelContent.text = json["content"].Value;

        // createTime is divided by 1000 and then treated as seconds. For example, 7,200,000 gives
        // 7200, which is over 3600, so it shows "2" with the hour unit. 90,000,000 gives 90000 and
        // shows 1 day.
        int nTime = json["createTime"].AsInt / 1000;
        string strUnit = string.Empty;
        if (nTime > 86400)
        {
            nTime /= 86400;
            strUnit = CStringMgr.GetSString(CStringMgr.CONTENT.Common_DayBefore);
        }
        else if (nTime > 3600)
        {
            nTime /= 3600;
            strUnit = CStringMgr.GetSString(CStringMgr.CONTENT.Common_HourBefore);
        }
        else
        {
            nTime /= 60;
            strUnit = CStringMgr.GetSString(CStringMgr.CONTENT.Common_MinuteBefore);
        }

        // Small values round down to 0 minutes, for example 30 seconds. The floor keeps the label
        // at least 1.
        nTime = Mathf.Max(nTime, 1);
        m_uiLabelTime.text = nTime + strUnit;

        NGUITools.SetActive(m_uiButtonReceive.gameObject, json["state"].AsInt != 1);
    }

	void Start ()
    {
        UIEventListener.Get(m_uiButtonReceive.gameObject).onClick += OnReceive;
	}

    void OnReceive(GameObject go)
    {
        // The local receive count is checked before sending. At 0 the request is skipped and the
        // same notice as reply code 2 is shown.
        if(CPlayerInfo.Instance.m_pBaseInfo.nRecSpCount > 0)
        {
            Server.Instance.SendToPlayer("mail_receive", new object[] { m_strMailID }, (json) =>
            {
                if(json["code"].AsInt == 1)
                {
                    CIncomeObj income = CIncomeManager.sendIncome(json["income"]);
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_Get) + income.ToString(), 0, string.Empty, string.Empty, null);
                    // Lowered locally after a successful claim. Refreshing with false keeps the
                    // current tab selected.
                    CPlayerInfo.Instance.m_pBaseInfo.nRecSpCount--;
                    if (m_dlgReceive != null)
                    {
                        m_dlgReceive(false);
                    }
                    if (income.nCash != 0)
                    {
                        TDGAVirtualCurrency.OnReward(income.nCash, CStringMgr.GetSString(CStringMgr.CONTENT.Common_MailReceive));
                    }

                }
                else if(json["code"].AsInt == 2)
                {
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoReceiveNum), 0, string.Empty, string.Empty, null);
                }


                // Runs for every reply code, not only success, and then notifies base info
                // listeners.
                CPlayerInfo.Instance.m_pBaseInfo.nFriendPoint = json["friendPoint"].AsInt;
                CPlayerInfo.Instance.m_dlgBaseInfo();
            });
        }
        else
        {
            CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_NoReceiveNum), 0, string.Empty, string.Empty, null);
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}
