/*
 * One friend row in the main board list. SetInfo fills the avatar, name and tank icon, shows rank
 * or endless score by tab type, and shows the send button when "canSendSP" is 1. Sending calls
 * "friend_sendSP" and, on code 1, reports success and calls m_dlgRefresh(false) so the owner
 * reloads.
 */
using UnityEngine;

public class CUIMainBoardListInfo : MonoBehaviour
{
    private int nIdx = -1;
    private int m_nRank = -1;
    private int m_nScore;
    private string m_strFriendID;
    private int m_nStage = 1;

    public UILabel m_uiLabelName;
    public UILabel m_uiLabelStage;
    public UILabel m_uiLabelNum;
    public UISprite m_uiPlayerIcon;
    public UISprite m_uiTankIcon;
    public UIButton m_uiButtonSend;

    public delegate void RefreshCallback(bool bReset);
    public RefreshCallback m_dlgRefresh;

    /// <summary>
    /// Rank and Score expose the values from the last SetInfo, and both stay -1 and 0 until it
    /// runs.
    /// </summary>
    public int Rank { get { return m_nRank; } }
    public int Score { get { return m_nScore; } }
    public int Stage { get { return m_nStage; } }
	// Use this for initialization
    void Start ()
    {
        UIEventListener.Get(m_uiButtonSend.gameObject).onClick += OnClickSend;
	}
	
    /// <summary>
    /// 设置信息
    /// </summary>
    public void SetInfo(JSONNode json,int idx,CUIMainBoard_List.EM_TabType type)
    {
        nIdx = idx;
        // The tank is looked up with a fixed second argument of 1, and only its icon is used.
        CTBLInfo.ST_Tank tank = CTBLInfo.Inst.GetTank(json["tankID"].AsInt,1);
        m_strFriendID = json["friendID"].Value;
        m_uiPlayerIcon.spriteName = json["avatar"].Value;
        m_uiLabelName.text = json["name"].Value;
        m_uiTankIcon.spriteName = tank.strIcon;

        // Both values are stored whatever the tab type, so Rank and Score are always set from the
        // row.
        m_nRank = json["topNum"].AsInt;
        m_nScore = json["endlessScore"].AsInt;


        // Rank shows for EM_PK and score for EM_EndLess. Other tab types leave the label
        // unchanged.
        if (type == CUIMainBoard_List.EM_TabType.EM_PK)
        {
            m_uiLabelNum.text = "" + m_nRank;
        }
        else if(type == CUIMainBoard_List.EM_TabType.EM_EndLess)
        {
            m_uiLabelNum.text = "" + m_nScore;
        }

        NGUITools.SetActive(m_uiButtonSend.gameObject, json["canSendSP"].AsInt == 1);

    }

    private void OnClickSend(GameObject go)
    {
        Server.Instance.SendToPlayer("friend_sendSP", new object[] { m_strFriendID }, (json) =>
        {
            // Only code 1 gets a response. Other codes show no message and leave the list as it
            // is.
            if (json["code"].AsInt == 1)
            {
                CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_GivingSuc), 0, string.Empty, string.Empty, null);
                if (m_dlgRefresh != null)
                {
                    m_dlgRefresh(false);
                }
            }
        });
    }
}
