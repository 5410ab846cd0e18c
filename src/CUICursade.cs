/*
 * Crusade progress screen. On load it asks the server for the stage list and state, builds one
 * numbered item per stage, and places a display-only copy of the current tank model. Update
 * redraws the path line, the fight button label and the tank marker every frame from that state.
 * The fight button either opens PVP ready or, when fighting is blocked, offers a paid
 * crusade_clear that unblocks it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUICursade : CUIBase
{
    public UIImageButton m_uiFightBtn;
    public UIImageButton m_uiBackBtn;
    public UIGrid m_uiGrid;
    public GameObject m_uiItem;
    public UISprite m_uiLine;
    public GameObject m_uiTank;
    public GameObject m_objTank;

    [HideInInspector]
    public List<GameObject> m_listItems = new List<GameObject>();
    [HideInInspector]
    public int m_curProgress = -1;
    [HideInInspector]
    public bool m_bCanFight;

    /// <summary>
    /// Cost shown in the buy prompt, taken from the server's need field.
    /// </summary>
    int m_nNeedCash;
	void Start () 
    {
        m_listItems.Add(m_uiItem);
        UIEventListener.Get(m_uiBackBtn.gameObject).onClick += OnBackBtn;
        UIEventListener.Get(m_uiFightBtn.gameObject).onClick += OnFightBtn;	
	}

    void OnFightBtn(GameObject go)
    {
        if( m_bCanFight )
        {
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PVPReady);
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Crusade, false);
        }
        else
        {
            // The UI_BuyLife string is formatted with the cost as argument 0.
            CUIMsgBox.Show(string.Format(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BuyLife), m_nNeedCash),
                true, (bool isOK) =>
                {
                    if (isOK)
                    {
                        Server.Instance.SendToPlayer("crusade_clear", null,
                            delegate(JSONNode json)
                            {
                                switch (json["code"].AsInt)
                                {
                                    // Codes 0 and 1 both unblock fighting and refresh gold; code 2
                                    // shows the not-enough-diamond message; other codes change
                                    // nothing.
                                    case 0:
                                    case 1:
                                        m_bCanFight = true;
                                        CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                                        if (CPlayerInfo.Instance.m_dlgBaseInfo != null)
                                        {
                                            CPlayerInfo.Instance.m_dlgBaseInfo();
                                        }
                                        break;

                                    case 2:
                                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_NoDiamond), 0, string.Empty, string.Empty, null);
                                        break;
                                }
                            });
                    }
                });
        }
    
    }

    void OnBackBtn(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Crusade, false);
    }

    void Update()
    {
        if( m_listItems.Count > 0 )
        {
            m_uiLine.transform.position = m_listItems[0].transform.position;
            // The line starts at the first item, and its width is the local distance to the last
            // item; e.g. items at local x 0 and 300 give a width of 300.
            m_uiLine.width = (int)(m_listItems[m_listItems.Count - 1].transform.localPosition - m_listItems[0].transform.localPosition).magnitude;
        }

        m_uiFightBtn.GetComponentInChildren<UILabel>().text = m_bCanFight? CStringMgr.GetSString(CStringMgr.CONTENT.Common_BattleStart):CStringMgr.GetSString(CStringMgr.CONTENT.Common_Recure);

        // Index 0 leaves the tank marker where it is; otherwise only its x follows the current
        // item, and it keeps its own y and z.
        if (m_curProgress > 0)
        {

            if (m_curProgress < m_listItems.Count )
            {
                m_uiTank.transform.position = new Vector3(m_listItems[m_curProgress].transform.position.x,
                    m_uiTank.transform.position.y, m_uiTank.transform.position.z); 
            }
            if (m_curProgress > 2)
            {
                m_uiGrid.transform.localPosition = new Vector3(m_uiGrid.transform.localPosition.x - m_uiTank.transform.localPosition.x,
                    m_uiGrid.transform.localPosition.y,m_uiGrid.transform.localPosition.z);
            }
        }
        
    }

    public override void LoadComplete(object obj)
    {

        Server.Instance.SendToPlayer("crusade_getInfo", null,
             delegate(JSONNode json)
             {

                 JSONArray itemConfigs = json["configs"].AsArray;
                 for (int i = 0; i < itemConfigs.Count; ++i)
                 {
                     // Items already present (the template at index 0) are reused; only missing
                     // indexes get a clone, labelled with i + 1.
                     if (i >= m_listItems.Count)
                     {
                         GameObject cloneObject = (GameObject)Instantiate(m_uiItem);
                         cloneObject.transform.parent = m_uiGrid.transform;
                         cloneObject.transform.localScale = Vector3.one;
                         cloneObject.transform.localPosition = m_uiItem.transform.localPosition;
                         cloneObject.GetComponentInChildren<UILabel>().text = (i + 1).ToString();
                         m_listItems.Add(cloneObject);
                     }
                     if (json["info"]["curCrusadeID"].AsInt == itemConfigs[i]["id"].AsInt)
                     {
                         m_curProgress = i;
                     }
                 }


                 m_uiGrid.repositionNow = true;

                 // An isFighting value of 0 allows fighting; any other value makes the fight
                 // button offer the paid reset.
                 m_bCanFight = json["info"]["isFighting"].AsInt == 0;

                 m_nNeedCash = json["need"].AsInt;
                 
             });
        // This runs right away without waiting for the server reply; the model comes from the
        // level 1 entry of the current tank.
        var stTankInfo = CTBLInfo.Inst.GetTank(CPlayerInfo.Instance.CurTank , 1);
        GameObject objTank = (GameObject)Instantiate(Resources.Load(stTankInfo.strMaterial));
        Collider[] colliders = objTank.GetComponentsInChildren<Collider>();
       
        // Colliders and the CTankBase component are disabled so the model is only displayed; it is
        // scaled by 150 and placed on the 2DUI layer.
        foreach(var collider in colliders)
        {
            collider.enabled = false;
        }
        CTankBase tankBase = objTank.GetComponent<CTankBase>();
        tankBase.enabled = false;

        objTank.transform.parent = m_objTank.transform;
        objTank.transform.localPosition = Vector3.zero;
        objTank.transform.localScale = Vector3.one* 150;
        objTank.layer = LayerMask.NameToLayer("2DUI");
    }
}
