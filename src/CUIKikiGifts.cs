/*
 * Offers the player one random tank they don't own as a purchasable gift, shown as a spinning
 * model. CanShow picks the tank into the static showTankID and creates this UI. LoadComplete
 * builds the model and cost label from that same ID, and TankByCash later buys it. The tank bag's
 * model is hidden while this UI is up, and shown again when the close button is used, when a
 * purchase succeeds, or when a failure message box is dismissed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIKikiGifts : CUIBase
{
    public static bool bHide = false;
    public static int showTankID = 0;
    public UIButton btn_Close;
    public UIImageButton btn_TankBag;
    public Transform transfTankRoot;
    public UILabel txtCostDiamond;
    private GameObject showTank;

    public static bool CanShow()
    {
        // bHide is a one-shot skip: the call that sees it set also clears it, so only that one
        // check is suppressed.
        if (bHide)
        {
            bHide = false;
            return false;
        }
        //过虑掉新手引导的时候
        if (CStartHelperMgr.Instance.nStartHelpProgress <= 15)
        {
            return false;
        }

        //过虑掉已解锁坦克
        Dictionary<int, Dictionary<int, CTBLInfo.ST_Tank>> alltable = CTBLInfo.Inst.GetAllTankInfo();
        // Candidates are tank IDs the player does not own whose minimum quality is 3. For example,
        // with five tank IDs, of which two are owned and one has another quality, two candidates
        // remain.
        List<int> listUnUnlockTank = new List<int>();
        foreach (int tankID in alltable.Keys)
        {
            if (CPlayerInfo.Instance.HasTank(tankID))
                continue;
            //过虑掉非蓝色级别坦克
            int quality = CTBLInfo.Inst.GetTankMinQuality(tankID);
            if (quality == 3)
                listUnUnlockTank.Add(tankID);
        }
        // Random.Range with int arguments excludes its maximum, so with 3 candidates the index is
        // 0, 1 or 2.
        if (listUnUnlockTank.Count == 0) return false;

        //随机蓝色坦克
        showTankID = listUnUnlockTank[UnityEngine.Random.Range(0, listUnUnlockTank.Count)];

        //显示礼物界面
        CUITankBag.ShowTank(false);
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_KikiGifts, true);
        return true;
    }

    // Use this for initialization
    void Start()
    {
        if (btn_Close != null)
        {
            UIEventListener.Get(btn_Close.gameObject).onClick = new UIEventListener.VoidDelegate(OnClose);
        }
        if (btn_TankBag != null)
        {
            UIEventListener.Get(btn_TankBag.gameObject).onClick = new UIEventListener.VoidDelegate(OnGoTankBag);
        }
    }
    /// <summary>
    /// A null go marks the close that follows a purchase request. The UI only hides, and the bag
    /// model is left to the purchase reply. A real click also shows the bag model again once the
    /// close tween ends.
    /// </summary>
    void OnClose(GameObject go)
    {
        // 销毁坦克模型
        if(showTank != null)
            GameObject.Destroy(showTank);
        showTank = null;
        if (go == null)
            uiTweenCtrl.Play(false, this.CloseUI);
        else
            uiTweenCtrl.Play(false, this.TweenComplate);
    }
    void CloseUI()
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_KikiGifts, false);
    }
    void TweenComplate()
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_KikiGifts, false);
        CUITankBag.ShowTank(true);
    }
    void OnGoTankBag(GameObject go)
    {
        TankByCash();

        OnClose(null);
    }

    void TankByCash()
    {
        Server.Instance.SendToPlayer("tank_buyByCash",
            new object[]{
                    showTankID,
                    1
                },
            delegate(JSONNode json)
            {
                // Codes 1, 0 and 2 mean success, UI_PartsNoEnough and UI_BuyTankDiamondErr. Any
                // other code changes nothing, so the bag model stays hidden.
                switch(json["isSuccess"].AsInt)
                {
                    case 1:
                        // 更新本地数据
                        CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["nowCoin"].AsInt;
                        CPlayerInfo.Instance.m_pBaseInfo.nGold = json["nowCash"].AsInt;
                        // 增加道具箱子
                        int propID = json["propID"].AsInt;
                        int nNum = json["propNum"].AsInt;
                        CPlayerInfo.Instance.SetBagProp(propID, nNum);
                        // 刷新显示
                        CPlayerInfo.Instance.m_dlgBaseInfo();
                        // The bought tank is added at level 1 and made current before the bag
                        // model is turned back on.
                        CPlayerInfo.Instance.AddNewTank(showTankID, 1);
                        CPlayerInfo.Instance.m_nCurTankID = showTankID;
                        CUITankBag.ShowTank(true);
                        break;
                    case 0:
                        CUITankBag.ShowTank(false);
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_PartsNoEnough), true, OnCloseMsgBox);
                        break;
                    case 2:
                        CUITankBag.ShowTank(false);
                        CUIMsgBox.Show(CStringMgr.GetSString(CStringMgr.CONTENT.UI_BuyTankDiamondErr), true, OnCloseMsgBox);
                        break;
                    default:
                        break;
                }
            }
        );
    }

    public override void LoadComplete(object obj)
    {
        // Nothing is built when the tank has no level-1 table row. Otherwise any previous model is
        // destroyed first, so that reloading does not leave two models.
        CTBLInfo.ST_Tank pInfo = CTBLInfo.Inst.GetTank(showTankID, 1);
        if (pInfo != null)
        {
            // 销毁坦克模型
            if (showTank != null)
                GameObject.Destroy(showTank);
            showTank = null;

            // 显示花费
            txtCostDiamond.text = string.Format(CStringMgr.Instance.GetString(CStringMgr.CONTENT.UI_DiamondsUnlockTank), CTBLInfo.Inst.GetPlayerTank(showTankID).nCostCash);
            
            // 显示新坦克
            GameObject _Tank = (GameObject)Instantiate(Resources.Load(pInfo.strMaterial));
            // 禁用所有碰撞
            Collider[] collds = _Tank.GetComponentsInChildren<Collider>();
            foreach (Collider coll in collds)
                coll.enabled = false;
            CTankBase tankCtrl = _Tank.GetComponent<CTankBase>();
            tankCtrl.enabled = false;

            // 底板显示
            _Tank.layer = transfTankRoot.gameObject.layer;
            // Every active object of the model, root included, takes transfTankRoot's layer, so
            // the model draws on that layer instead of its prefab's layers.
            Transform[] trans = _Tank.GetComponentsInChildren<Transform>();
            foreach (Transform tran in trans)
            {
                tran.gameObject.layer = transfTankRoot.gameObject.layer;
            }

            showTank = _Tank;
            showTank.transform.parent = transfTankRoot;
            showTank.transform.localPosition = Vector3.zero;

            showTank.transform.localScale = Vector3.one * 250;
            showTank.transform.localRotation = Quaternion.identity;

            showTank.AddComponent<CRotationObj>().fSpeed = 80;
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            CUITankBag.ShowTank(false);
            uiTweenCtrl.Play(true);
        }
    }
    void CreateDone(object obj)
    {
        CUITankBag pUIComp = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
        pUIComp.RefreshTankInfo(CPlayerInfo.Instance.m_nCurTankID);
    }

    void OnCloseMsgBox(bool isOK)
    {
        CUITankBag.ShowTank(true);
        // Both failure dialogs end here. The bag model comes back first, and OK then leaves the
        // tank bag for the shop's cash page.
        if (isOK)
        {
            CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankBag, false);
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null, CUIShop.Page_Cash);
        }
    }
}
