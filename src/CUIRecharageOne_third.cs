/*
 * Shows a spinning preview and the diamond price of the tank chosen in CUITankBag.nShowTankID,
 * then buys it or levels it up through the server. LoadComplete previews level 1 if the tank is
 * not owned, or the next level if it is. It strips the colliders and the CTankBase script from the
 * model, moves it onto the root's layer and parents it under transfTankRoot. The confirm button
 * sends either a level-up or a buy request, then closes at once, which destroys the preview. Each
 * reply updates CPlayerInfo and then opens the tank bag or shows a message box. Confirming that
 * box hides the tank bag and opens the shop's cash page. Closing the shop shows the tank bag
 * again.
 */
using UnityEngine;

public class CUIRecharageOne_third : CUIBase {

    public UIButton btn_Close;
    public UIImageButton btn_TankBag;
    public Transform transfTankRoot;
    public UILabel txtCostDiamond;

    /// <summary>
    /// The preview instance belongs to this dialog; OnClose destroys it and resets the field.
    /// </summary>
    GameObject showTank;

    void Start()
    {
        // Null checks let a prefab leave out either button.
        if (btn_Close != null)
        {
            UIEventListener.Get(btn_Close.gameObject).onClick = OnClose;
        }
        if (btn_TankBag != null)
        {
            UIEventListener.Get(btn_TankBag.gameObject).onClick = OnGoTankBag;
        }
    }
    /// <summary>
    /// 关闭买坦克窗口
    /// </summary>
    /// <param name="go"></param>
    void OnClose(GameObject go)
    {
        // Destroy takes effect at the end of the frame. Nulling the field keeps later calls from
        // touching the dying object.
        if (showTank != null)
        {
            GameObject.Destroy(showTank);
        }
        showTank = null;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_RechargeTank, false);
    }
    /// <summary>
    /// 买坦克
    /// </summary>
    /// <param name="go"></param>
    void OnGoTankBag(GameObject go)
    {
        if (CPlayerInfo.Instance.HasTank(CUITankBag.nShowTankID))
        {
            TankLvupCash();
        }
        else
        {
            TankByCash();
        }
        // Closes without waiting for the reply. The server callbacks still run later on this
        // component.
        OnClose(null);
    }

    void TankLvupCash()
    {
        // Only the tank id is sent.
        Server.Instance.SendToPlayer("tank_lvupByCash", new object[] { CUITankBag.nShowTankID },
            (JSONNode json) =>
            {
                int isSuccess = json["isSuccess"].AsInt;
                // An isSuccess of 1 means success, 4 shows the diamond-shortage message, and any
                // other value shows the generic level-up failure.
                if (isSuccess == 1)
                {
                    // The local level goes up first. The bag prop count and gold are then replaced
                    // with the server's values.
                    CPlayerInfo.Instance.TankLvUp(CUITankBag.nShowTankID);
                    CPlayerInfo.CTankInfo tankInfo = CPlayerInfo.Instance.GetTankInfo(CUITankBag.nShowTankID);

                    int propId = json["propID"].AsInt;
                    int propnum = json["propNum"].AsInt;
                    int cash = json["nowCash"].AsInt;
                    CPlayerInfo.Instance.SetBagProp(propId, propnum);
                    CPlayerInfo.Instance.Gold = cash;

                    // Makes the upgraded tank current. The success box's callback is OpenTankBag,
                    // which opens the bag only when it receives true.
                    CPlayerInfo.Instance.m_nCurTankID = CUITankBag.nShowTankID;
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUpSuc), true, OpenTankBag);
                }
                else if (isSuccess == 4)
                {
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_TankLvupDiamondErr), true, OnCloseMsgBox);
                }
                else
                {
                    CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_FloorUpFailed), false, OnCloseMsgBox);
                }
            });

    }

    void TankByCash()
    {
        // Sends the tank id together with a fixed 0.
        Server.Instance.SendToPlayer("tank_buyByCash", new object[] { CUITankBag.nShowTankID, 0 },
            (JSONNode json) =>
            {
                // An isSuccess of 1 means success, 0 means not enough parts, 2 means not enough
                // diamonds, and anything else shows an unknown error.
                switch (json["isSuccess"].AsInt)
                {
                    case 1:
                        // The server's coin and cash totals overwrite the local ones. The
                        // base-info delegate is then invoked to refresh the displays.
                        CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                        CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;

                        int nPropId = json["propID"].AsInt;
                        int nPropNum = json["propNum"].AsInt;
                        CPlayerInfo.Instance.SetBagProp(nPropId, nPropNum);

                        //刷新基本信息
                        CPlayerInfo.Instance.m_dlgBaseInfo();
                        CPlayerInfo.Instance.AddNewTank((int)CUITankBag.nShowTankID);
                        CPlayerInfo.Instance.m_nCurTankID = CUITankBag.nShowTankID;
                        // After a purchase the tank bag opens directly, without a message box.
                        OpenTankBag(true);
                        break;
                    case 0:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_PartsNoEnough), true, OnCloseMsgBox);
                        break;
                    case 2:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BuyTankDiamondErr), true, OnCloseMsgBox);
                        break;
                    default:
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.Common_UnknownErr));
                        break;
                }
            });

    }

    public override void LoadComplete(object obj)
    {
        //显示坦克
        int nTankLevel = 1;
        bool bNotHas = true;
        if (CPlayerInfo.Instance.HasTank(CUITankBag.nShowTankID))
        {
            nTankLevel = CPlayerInfo.Instance.GetTankInfo(CUITankBag.nShowTankID).nLev + 1;
            bNotHas = false;
        }
        CTBLInfo.ST_Tank stTank = CTBLInfo.Inst.GetTank(CUITankBag.nShowTankID, nTankLevel);
        // If the table has no row for that level, no preview is built and the cost label keeps its
        // old text.
        if (null != stTank)
        {
            //Show Tank            
            txtCostDiamond.text = bNotHas ? CTBLInfo.Inst.GetPlayerTank(CUITankBag.nShowTankID).nCostDiamond.ToString() : CTBLInfo.Inst.GetTank(CUITankBag.nShowTankID, nTankLevel - 1).nLvUpCostDiamond.ToString();
            // The model prefab is loaded from Resources using the path in strMaterial.
            showTank = GameObject.Instantiate(Resources.Load(stTank.strMaterial)) as GameObject;

            //禁用碰撞器
            Collider[] lscols = showTank.GetComponentsInChildren<Collider>();
            foreach (Collider colItem in lscols)
            {
                colItem.enabled = false;
            }

            //禁用开枪和移动
            CTankBase tScript = showTank.GetComponent<CTankBase>();
            // The tank script is switched off so the preview does not drive itself.
            tScript.enabled = false;

            //设置层
            showTank.layer = transfTankRoot.gameObject.layer;
            Transform[] trans = showTank.GetComponentsInChildren<Transform>();
            for (int i = 0; i < trans.Length; i++)
            {
                trans[i].gameObject.layer = transfTankRoot.gameObject.layer;
            }

            // The preview is parented and reset to the root's origin, with no rotation, a uniform
            // local scale of 250 and a spin speed of 80.
            showTank.transform.parent = transfTankRoot;
            showTank.transform.localPosition = Vector3.zero;
            showTank.transform.localScale = Vector3.one * 250;
            showTank.transform.localRotation = Quaternion.identity;
            CRotationObj rotObj = showTank.AddComponent<CRotationObj>();
            rotObj.fSpeed = 80;
        }

    }

    /// <summary>
    /// Takes a bool so it can also serve as a message box callback.
    /// </summary>
    void OpenTankBag(bool isOpen)
    {
        if (isOpen)
        {
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankBag, true, CreateDone, null);
        }
    }

    private void CreateDone(object obj)
    {
        //新建UI
        CUITankBag tank = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
        // Fills the new tank bag with the shown tank's data once the UI has been created.
        tank.RefreshTankInfo(CUITankBag.nShowTankID);
    }

    void OnCloseMsgBox(bool isOK)
    {
        // The tank is always re-shown. Only a confirmed box hides the bag and opens the shop on
        // its cash page with items locked.
        CUITankBag.ShowTank(true);
        if (isOK)
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
            CUIShop.bLockItem = true;
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, OnLoadShopOver, CUIShop.Page_Cash);
        }
    }

    void OnLoadShopOver(object go)
    {
        CUIShop kUiShop = CUIManager.Inst.GetUIComponent<CUIShop>(CUIManager.EM_UIList.EM_UIList_Shop);
        // Registers OnCloseShopUI so that closing the shop brings the tank bag back.
        kUiShop.RegisterCloseDlg(OnCloseShopUI, true);
    }

    void OnCloseShopUI()
    {
        // The static origin flag is set before the bag is shown again.
        CUITankBag.bOpenByOrigin = true;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, true);
    }
}
