/*
 * Shows an arrow at the screen edge that points toward a target, but only once no enemies remain.
 * Each frame, Update finds the target's viewport position in the main camera. If the target lies
 * inside the 2%–98% band, the sprite is hidden. Otherwise IsInScreen finds where the line from the
 * player tank to the target crosses an inset edge line. Update places the arrow there and turns it
 * toward the target.
 */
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
        // While any enemy remains, Update returns early, so the arrow keeps whatever state it last
        // had.
        if (BattleScene.Instance.GetEnemyRemainCount() > 0)
        {
            return;
        }
        if (m_tranTarget != null)
        {
            Vector3 intersection;
            Vector3 gameObjectPos;
            if (IsInScreen(m_tranTarget.gameObject, out intersection, out gameObjectPos))
            {
                Show(false);
            }
            else
            {
                // intersection is in main-camera viewport space, and mapping it through the UI
                // camera puts the arrow at the same relative screen spot.
                transform.position = UICamera.currentCamera.ViewportToWorldPoint(intersection);

                Show(true);
                gameObjectPos = UICamera.currentCamera.ViewportToWorldPoint(gameObjectPos);
                // Matching z to the arrow's depth keeps the direction in the UI plane, so the
                // arrow turns only about the view axis.
                gameObjectPos.z = transform.position.z;
                Vector3 direction = (gameObjectPos - transform.position).normalized;
                transform.right = direction;

            }
        }
    }
    public void Show(bool show )
    {
        // Toggling only on change avoids a SetActive call every frame.
        if (m_objSprite.activeSelf != show)
        {
            NGUITools.SetActive(m_objSprite, show);
        }

    }
    bool IsInScreen(GameObject go , out Vector3 intersection,out Vector3 gameObjectPos)
    {
        // A missing target counts as on-screen, which hides the arrow.
        if (go == null)
        {
            intersection = Vector3.zero;
            gameObjectPos = Vector3.zero;
            return true;
        }
        Resolution resolution = Screen.currentResolution;
        Vector3 viewport = Camera.main.WorldToViewportPoint(go.transform.position);
        // Both lines together make bInScreen true only when x and y lie strictly inside 0.02–0.98;
        // for example, viewport (0.5, 0.99) gives false.
        bool bInScreen = !((viewport.x < 0.98f && viewport.x > 0.02f) && (viewport.y < 0.98f && viewport.y > 0.02f));
        bInScreen = !bInScreen;
        Vector3 viewportPos = Camera.main.WorldToViewportPoint(go.transform.position);
        intersection = Vector2.zero;
        gameObjectPos = viewportPos;
        // Without a player tank, intersection stays zero.
        if (!bInScreen && CTankManager.Instance.Self != null)
        {
            Vector3 source = Camera.main.WorldToViewportPoint(CTankManager.Instance.Self.transform.position);
            // The arrow goes where the line from the player tank to the target crosses the top line
            // (0.93) when the target is above the player tank in the viewport, else the bottom
            // line (0.07).
            Vector3 aStart = new Vector3(0, viewportPos.y > source.y ? 0.93f : 0.07f, 0);
            Vector3 bStart = new Vector3(resolution.width, viewportPos.y > source.y ? 0.93f : 0.07f, 0);
            intersection = GetIntersection(source, viewportPos, aStart, bStart);
            // A target off to the side reaches a side line first, at 7% or 93% of viewport width.
            if (!(intersection.x >= 0.07f && intersection.x <= 0.93f))
            {
                Vector3 side = new Vector3(viewportPos.x > source.x ? 0.93f : 0.07f, 0, 0);
                intersection = GetIntersection(source, viewportPos, side, side + Vector3.up);
            }
        }
        return bInScreen;
        
    }
    Vector2 GetIntersection(Vector3 aStart, Vector3 aEnd, Vector3 bStart, Vector3 bEnd)
    {
        // Intersects the infinite lines through each point pair and ignores z; for example, the
        // line (0.5,0.5)→(0.5,1.5) against y=0.93 gives (0.5, 0.93).
        float xItem = ((aStart.x - aEnd.x) * (bStart.x * bEnd.y - bEnd.x * bStart.y) - (bStart.x - bEnd.x) * (aStart.x * aEnd.y - aEnd.x * aStart.y))
             / ((bStart.x - bEnd.x) * (aStart.y - aEnd.y) - (aStart.x - aEnd.x) * (bStart.y - bEnd.y));
        float yItem =
           ((aStart.y - aEnd.y) * (bStart.x * bEnd.y - bEnd.x * bStart.y) - (aStart.x * aEnd.y - aEnd.x * aStart.y) * (bStart.y - bEnd.y))
           / ((aStart.y - aEnd.y) * (bStart.x - bEnd.x) - (aStart.x - aEnd.x) * (bStart.y - bEnd.y));
        return new Vector3(xItem, yItem, 0);
    }
}
