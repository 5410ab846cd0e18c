// Stand-in for NGUI's UIPanel, UIRoot, UIAnchor, UIDraggablePanel and UIDragPanelContents: positions and a clip rectangle.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public Vector3 mOriginPos;  // the project's saved panel position (CUIManager)
    public Vector2 clipSize;    // clip rectangle centred on the panel's starting spot; zero: no clipping

    private bool mStarted;
    private Vector3 mStartPos;

    // Where the panel was first seen in its parent's space; dragging moves the panel, not its clip rectangle.
    public Vector3 StartPosition
    {
        get
        {
            if (!mStarted)
            {
                mStarted = true;
                mStartPos = transform.localPosition;
            }
            return mStartPos;
        }
    }

    void Awake()
    {
        Vector3 p = StartPosition;
    }

    public bool IsVisible(Vector3 worldPos)
    {
        if (clipSize.x <= 0f || clipSize.y <= 0f)
            return true;
        Vector3 p = transform.parent != null ? transform.parent.InverseTransformPoint(worldPos) : worldPos;
        Vector3 c = StartPosition;
        return Mathf.Abs(p.x - c.x) <= clipSize.x * 0.5f && Mathf.Abs(p.y - c.y) <= clipSize.y * 0.5f;
    }
}

public class UIRoot : MonoBehaviour
{
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera { get; set; }     // a property, so a view's binder leaves it alone
}

// Scrolls its panel by moving the panel's transform; scale locks the axes that may move.
public class UIDraggablePanel : MonoBehaviour
{
    public Vector3 scale = new Vector3(1f, 1f, 0f);

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
    }

    // Keeps the content covering the clip rectangle: the offset from the start is limited by the extent
    // of the active widgets below the panel (content smaller than the clip stays at the start).
    public void RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null || p.clipSize.x <= 0f || p.clipSize.y <= 0f)
            return;
        float minX = 0f, maxX = 0f, minY = 0f, maxY = 0f;
        bool any = false;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>(false))
        {
            Vector3 c = transform.InverseTransformPoint(w.transform.position);
            float hx = w.width * 0.5f, hy = w.height * 0.5f;
            if (!any || c.x - hx < minX) minX = c.x - hx;
            if (!any || c.x + hx > maxX) maxX = c.x + hx;
            if (!any || c.y - hy < minY) minY = c.y - hy;
            if (!any || c.y + hy > maxY) maxY = c.y + hy;
            any = true;
        }
        Vector3 start = p.StartPosition;
        Vector3 off = transform.localPosition - start;
        transform.localPosition = start + new Vector3(Limit(off.x, minX, maxX, p.clipSize.x), Limit(off.y, minY, maxY, p.clipSize.y), off.z);
    }

    private static float Limit(float off, float min, float max, float clip)
    {
        float h = clip * 0.5f;
        if (max - min <= clip)
            return 0f;
        return Mathf.Clamp(off, h - max, -h - min);
    }

    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p != null)
            transform.localPosition = p.StartPosition;
    }
}

public class UIDragPanelContents : MonoBehaviour
{
    // The nearest draggable panel above this object.
    public UIDraggablePanel draggablePanel
    {
        get
        {
            UIDraggablePanel p = null;
            for (Transform t = transform; p == null && t != null; t = t.parent)
                p = t.GetComponent<UIDraggablePanel>();
            return p;
        }
    }
}
