/*
 * Lists the player's equipment of one type as pages of reused grid rows, moved with left and right
 * buttons. Show filters the player's equipment dictionary by type, sorts it, clamps the page
 * index, fills the rows for that page and hides the rest. It then updates the page label and
 * passes the first row to the static SelectItemCallback. InitItems creates the rows only once, on
 * the first Show. Start adds SelectItem to that static callback, which each row also calls when it
 * is clicked, so selection always goes through the one delegate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CUIEquipList : MonoBehaviour {
    /// <summary>
    /// Puts active entries first, ordered among themselves by type. Inactive entries are ordered by
    /// the subclass's CompareOther, then by higher level, then by lower table id.
    /// </summary>
    protected abstract class SortEquip : IComparer<CPlayerInfo.ST_EquipInfo> {
        public abstract int CompareOther(CTBLInfo.ST_Equip equipA, CTBLInfo.ST_Equip equipB);

        public int Compare(CPlayerInfo.ST_EquipInfo x, CPlayerInfo.ST_EquipInfo y) {
            CTBLInfo.ST_Equip equipA = CTBLInfo.Inst.GetEquip(x.nEquipID);
            CTBLInfo.ST_Equip equipB = CTBLInfo.Inst.GetEquip(y.nEquipID);

            if (x.bIsActive == y.bIsActive) {
                if (x.bIsActive) {
                    return equipA.emType - equipB.emType;
                }
                else {
                    int nCompareResult = CompareOther(equipA, equipB);
                    if (nCompareResult == 0) {
                        if (x.nLevel != y.nLevel) {
                            // Higher level sorts first: for levels 5 and 3 this returns -2, so the
                            // level-5 entry goes ahead.
                            return y.nLevel - x.nLevel;
                        } else {
                            return equipA.nId - equipB.nId;
                        }
                    } else {
                        return nCompareResult;
                    }
                }
            }
            else {
                // Entries with different active flags are ordered only by that flag, and the
                // active one goes first.
                return x.bIsActive ? -1 : 1;
            }
        }
    }

    protected class SortOfZZJ : SortEquip {
        public override int CompareOther(CTBLInfo.ST_Equip equipA, CTBLInfo.ST_Equip equipB) {
            if (equipA.nSortID != equipB.nSortID) {
                // Larger nSortID goes first, then higher quality: for sort ids 4 and 2 the result
                // is -2, so equipA leads.
                return equipB.nSortID - equipA.nSortID;
            }
            else {
                if (equipA.nQuality != equipB.nQuality) {
                    return equipB.nQuality - equipA.nQuality;
                }
                else {
                    // Returning 0 hands the tie to the level and id checks in SortEquip.Compare.
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Show keeps the current page index between calls, so this is the only way back to the first
    /// page.
    /// </summary>
    public void ResetPage() {
        m_nNowPageIdx = 0;
    }

    public UIButton m_uiButtonLeft;
    public UIButton m_uiButtonRight;
    public UILabel m_uiLabelPageNum;
    public CUIEquipListItem m_pItem;
    public UIDraggablePanel m_uiDragPanel;
    public UIGrid m_uiGrid;
    /// <summary>
    /// Serves as both the rows per page and the number of rows InitItems creates.
    /// </summary>
    public int m_nMaxItem;
    private int m_nNowPageIdx;
    private SortEquip m_pSortType = new SortOfZZJ();
    public CUIEquipListItem m_pCurItem;
    private CTBLInfo.EM_EquipType m_emEquipType;

    public delegate void SelectItemDlg(CUIEquipListItem item);
    public static SelectItemDlg SelectItemCallback {get;set;}

    public void Show(CTBLInfo.EM_EquipType emEquipType) {
        m_emEquipType = emEquipType;
        if (m_uiGrid.GetItemCount() <= 0)
        {
            InitItems();
        }

        List<CPlayerInfo.ST_EquipInfo> list = new List<CPlayerInfo.ST_EquipInfo>(CPlayerInfo.Instance.m_dicEquips.Values);
        list = list.FindAll(delegate(CPlayerInfo.ST_EquipInfo equipInfo) {
            return equipInfo.emType == emEquipType;
        });
        list.Sort(m_pSortType);
        // Caps the index at the last page: 23 items at 10 per page is ceil(2.3) = 3 pages, so
        // index 2 at most. With no items this yields -1, and the next line raises it to 0.
        m_nNowPageIdx = Mathf.Min(m_nNowPageIdx, (int)Mathf.Ceil(list.Count / (float)m_nMaxItem) - 1);
        m_nNowPageIdx = Mathf.Max(m_nNowPageIdx, 0);
        int nItemIdx = 0;
        // Starts at the first item of the page and stops at the end of the list or at the last
        // grid row, whichever comes first.
        for (int i = m_nNowPageIdx * m_nMaxItem; i < list.Count && nItemIdx < m_uiGrid.GetItemCount(); ++i, ++nItemIdx) {
            NGUITools.SetActive(m_uiGrid.GetItemByIdx(nItemIdx).ele, true);
            CUIEquipListItem script = m_uiGrid.GetItemByIdx(nItemIdx).ele.GetComponent<CUIEquipListItem>();
            script.SetData(list[i]);
        }
        // Hides the rows left over on a short last page.
        for (; nItemIdx < m_uiGrid.GetItemCount(); ++nItemIdx) {
            NGUITools.SetActive(m_uiGrid.GetItemByIdx(nItemIdx).ele, false);
        }

        // Page index 1 with 23 items at 10 per page reads "2/3".
        m_uiLabelPageNum.text = m_nNowPageIdx + 1 + "/" + (int)Mathf.Ceil(list.Count / (float)m_nMaxItem);

        // Every redraw, including a page turn, moves the selection back to the first row.
        if (SelectItemCallback != null) {
            SelectItemCallback(m_uiGrid.GetItemByIdx(0).ele.GetComponent<CUIEquipListItem>());
        }

        // Asks the grid to lay out again and scrolls the drag panel back to its start.
        m_uiGrid.repositionNow = true;
        m_uiDragPanel.ResetPosition();
    }

    public void Refresh() {
        Show(m_emEquipType);
    }

    void InitItems() {
        for (int i = 0; i < m_nMaxItem; ++i) {
            // Each row is a copy of the template, added under the id i.
            CUIEquipListItem item = Instantiate(m_pItem) as CUIEquipListItem;

            m_uiGrid.AddItem(i, item.gameObject);
        }
        
        m_uiGrid.repositionNow = true;
    }

    void Start() {
        UIEventListener.Get(m_uiButtonLeft.gameObject).onClick += OnLeftBtn;
        UIEventListener.Get(m_uiButtonRight.gameObject).onClick += OnRightBtn;
        // The callback is static, so every list whose Start runs adds its own SelectItem, and each
        // one gets every selection.
        SelectItemCallback += SelectItem;
        if (SelectItemCallback != null) {
            SelectItemCallback(m_uiGrid.GetItemByIdx(0).ele.GetComponent<CUIEquipListItem>());
        }
    }

    /// <summary>
    /// Clears the previous row's border first, so only one row in this list shows as selected.
    /// </summary>
    void SelectItem(CUIEquipListItem item) {
        if (m_pCurItem != null) {
            m_pCurItem.Select(false);
        }
        m_pCurItem = item;
        m_pCurItem.Select(true);
    }

    void OnLeftBtn(GameObject go) {
        // No bounds check is needed here: Show clamps, so pressing left on page 0 gives -1, which
        // Show raises back to 0.
        --m_nNowPageIdx;
        Show(m_emEquipType);
    }

    void OnRightBtn(GameObject go) {
        ++m_nNowPageIdx;
        // Past the last page the index is capped by the Min step in Show.
        Show(m_emEquipType);
    }
}
