using UnityEngine;

/// <summary>
/// Lists the supplies that apply to a battle type, one CUISupplySlot each (grid id = supply id).
/// </summary>
public class CUISupplyBoards : MonoBehaviour
{
    public UIGrid m_uiGrid;
    public CUICommonRoot m_uiSlotRoot;

    public void InitSupplys(CPlayerInfo.EM_SupplyBattleType emType)
    {
        m_uiGrid.CleanUp();
        foreach (CTBLInfo.ST_Supply supply in CTBLInfo.Inst.GetSupplysByType(emType))
        {
            GameObject obj = Instantiate(m_uiSlotRoot.objTarget) as GameObject;
            NGUITools.SetActive(obj, true);
            obj.GetComponent<CUISupplySlot>().SetInfo(supply.nID);
            m_uiGrid.AddItem(supply.nID, obj);
        }
        m_uiGrid.Reposition();
    }
}
