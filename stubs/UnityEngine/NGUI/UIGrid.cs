// Stand-in for NGUI's UIGrid with the project's keyed item list (ST_GridItem, AddItem, GetItem …): lays children out in cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public class ST_GridItem
    {
        public int id;
        public GameObject ele;
    }

    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;      // cells per row (column when vertical); 0: one line
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;  // laid out at the end of the frame

    private List<ST_GridItem> mItems = new List<ST_GridItem>();
    private OnReposition mReposOver;

    // Appends ele under the grid at scale one; it is placed by the next Reposition (or by the caller).
    public void AddItem(int id, GameObject ele)
    {
        ST_GridItem item = new ST_GridItem();
        item.id = id;
        item.ele = ele;
        mItems.Add(item);
        ele.transform.parent = transform;
        ele.transform.localScale = Vector3.one;
    }

    public ST_GridItem GetItem(int id)
    {
        return mItems.Find(delegate(ST_GridItem i) { return i.id == id; });
    }

    public ST_GridItem GetItemByIdx(int idx)
    {
        return idx >= 0 && idx < mItems.Count ? mItems[idx] : null;
    }

    public int GetItemCount()
    {
        return mItems.Count;
    }

    public int GetIdxById(int id)
    {
        return mItems.FindIndex(delegate(ST_GridItem i) { return i.id == id; });
    }

    public void RemoveByIdx(int idx)
    {
        RemoveByIdx(idx, true);
    }

    public void RemoveByIdx(int idx, bool bDestroy)
    {
        if (idx < 0 || idx >= mItems.Count)
            return;
        ST_GridItem item = mItems[idx];
        mItems.RemoveAt(idx);
        if (bDestroy)
            Kill(item.ele);
    }

    public void Remove(int id, bool bDestroy)
    {
        RemoveByIdx(GetIdxById(id), bDestroy);
    }

    public void CleanUp()
    {
        foreach (ST_GridItem item in mItems)
            Kill(item.ele);
        mItems.Clear();
    }

    // Hidden at once, so a layout in the same frame skips it; gone at the end of the frame.
    private static void Kill(GameObject go)
    {
        if (go == null)
            return;
        go.SetActive(false);
        Destroy(go);
    }

    public void SortList(IComparer<ST_GridItem> comparer)
    {
        mItems.Sort(comparer);
    }

    public void RegisterReposOver(OnReposition dlg)
    {
        mReposOver = dlg;
    }

    // Items take the first cells in list order (GetIdxById gives the cell), then the other active children.
    public void Reposition()
    {
        repositionNow = false;
        int n = 0;
        foreach (ST_GridItem item in mItems)
        {
            if (item.ele != null)
                Place(item.ele.transform, n);
            n++;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf && GetItemOf(t.gameObject) == null)
                Place(t, n++);
        }
        if (mReposOver != null)
            mReposOver();
    }

    private ST_GridItem GetItemOf(GameObject go)
    {
        return mItems.Find(delegate(ST_GridItem i) { return i.ele == go; });
    }

    private void Place(Transform t, int n)
    {
        int along = maxPerLine > 0 ? n % maxPerLine : n;
        int across = maxPerLine > 0 ? n / maxPerLine : 0;
        float x = arrangement == Arrangement.Horizontal ? along * cellWidth : across * cellWidth;
        float y = arrangement == Arrangement.Horizontal ? -across * cellHeight : -along * cellHeight;
        t.localPosition = new Vector3(x, y, t.localPosition.z);
    }

    void LateUpdate()
    {
        if (repositionNow)
            Reposition();
    }
}
