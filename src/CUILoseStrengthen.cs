/*
 * Gives three ways out of this panel: close it, or open the shop or the tank bag, where opening
 * either one also hides this panel.
 */
using UnityEngine;

public class CUILoseStrengthen : CUIBase
{
    public UIButton btn_Close;
    public UIImageButton btn_Shop;
    public UIImageButton btn_TankBag;

    // Use this for initialization
    void Start()
    {
        // Each button reference is optional; a missing one leaves that action unwired.
        if (btn_Close != null)
        {
            UIEventListener.Get(btn_Close.gameObject).onClick = new UIEventListener.VoidDelegate(OnClose);
        }
        if (btn_Shop != null)
        {
            UIEventListener.Get(btn_Shop.gameObject).onClick = new UIEventListener.VoidDelegate(OnGoShop);
        }
        if (btn_TankBag != null)
        {
            UIEventListener.Get(btn_TankBag.gameObject).onClick = new UIEventListener.VoidDelegate(OnGoTankBag);
        }
    }
    void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_LoseStrengthen, false);
    }
    void OnGoShop(GameObject go)
    {
        
        // The target UI is created before this panel hides itself.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Shop, true, null);
        OnClose(null);
    }

    void OnGoTankBag(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankBag, true, null);
        OnClose(null);
    }
}
