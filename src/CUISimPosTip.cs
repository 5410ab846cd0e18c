using UnityEngine;

public class CUISimPosTip : MonoBehaviour 
{

    public GameObject m_objSprite;
    [HideInInspector]
    public Transform m_tranTarget;
    protected  bool bActive = false;
    private void Update()
    {
        if (BattleScene.Instance == null)
        {
            return;
        }
        // While enemies remain, nothing is updated, so the arrow keeps its last state.
        if (BattleScene.Instance.GetEnemyRemainCount() > 0)
        {
            return;
        }
        if (m_tranTarget != null)
        {
            Vector3 _v1;
            Vector3 _v2;
            if (IsInScreen(m_tranTarget.gameObject, out _v1, out _v2))
            {
                Show(false);
            }
            else
            {
                transform.position = UICamera.currentCamera.ViewportToWorldPoint(_v1);

                Show(true);
                _v2 = UICamera.currentCamera.ViewportToWorldPoint(_v2);
                // Keeping the arrow's own z makes the direction lie in the UI plane, so setting
                // right only turns it within that plane.
                _v2.z = transform.position.z;
                Vector3 _v3 = (_v2 - transform.position).normalized;
                transform.right = _v3;

            }
        }
    }
    public void Show(bool show )
    {
        if (m_objSprite.activeSelf != show)
        {
            NGUITools.SetActive(m_objSprite, show);
        }

    }
    bool IsInScreen(GameObject go , out Vector3 intersection,out Vector3 gameObjectPos)
    {
        // A missing object counts as on screen, so the arrow hides.
        if (go == null)
        {
            intersection = Vector3.zero;
            gameObjectPos = Vector3.zero;
            return true;
        }
        Resolution resolution = Screen.currentResolution;
        Vector3 viewport = Camera.main.WorldToViewportPoint(go.transform.position);
        // After the flip on the next line, the result is true only when the target lies inside the
        // central band from 0.02 to 0.98 on both viewport axes.
        bool _bInScreen = !((viewport.x < 0.98f && viewport.x > 0.02f) && (viewport.y < 0.98f && viewport.y > 0.02f));
        _bInScreen = !_bInScreen;
        Vector3 _v3 = Camera.main.WorldToViewportPoint(go.transform.position);
        intersection = Vector2.zero;
        gameObjectPos = _v3;
        if (!_bInScreen && CTankManager.Instance.Self != null)
        {
            Vector3 _v1 = Camera.main.WorldToViewportPoint(CTankManager.Instance.Self.transform.position);
            // The arrow goes where the line from the player tank to the target crosses the top line
            // (0.93) when the target is above the player tank in the viewport, else the bottom
            // line (0.07).
            Vector3 aStart = new Vector3(0, _v3.y > _v1.y ? 0.93f : 0.07f, 0);
            Vector3 bStart = new Vector3(resolution.width, _v3.y > _v1.y ? 0.93f : 0.07f, 0);
            intersection = GetIntersection(_v1, _v3, aStart, bStart);
            // A target off to the side reaches a side line first, at 7% or 93% of viewport width.
            if (!(intersection.x >= 0.07f && intersection.x <= 0.93f))
            {
                Vector3 side = new Vector3(_v3.x > _v1.x ? 0.93f : 0.07f, 0, 0);
                intersection = GetIntersection(_v1, _v3, side, side + Vector3.up);
            }
        }
        return _bInScreen;
        
    }
    Vector2 GetIntersection(Vector3 aStart, Vector3 aEnd, Vector3 bStart, Vector3 bEnd)
    {
        // This is the intersection of two infinite lines through the given point pairs, not of
        // bounded segments.
        float xItem = ((aStart.x - aEnd.x) * (bStart.x * bEnd.y - bEnd.x * bStart.y) - (bStart.x - bEnd.x) * (aStart.x * aEnd.y - aEnd.x * aStart.y))
             / ((bStart.x - bEnd.x) * (aStart.y - aEnd.y) - (aStart.x - aEnd.x) * (bStart.y - bEnd.y));
        float yItem =
           ((aStart.y - aEnd.y) * (bStart.x * bEnd.y - bEnd.x * bStart.y) - (aStart.x * aEnd.y - aEnd.x * aStart.y) * (bStart.y - bEnd.y))
           / ((aStart.y - aEnd.y) * (bStart.x - bEnd.x) - (aStart.x - aEnd.x) * (bStart.y - bEnd.y));
        return new Vector3(xItem, yItem, 0);
    }
}
