// Stand-in for NGUI's UICamera: the UI cameras, the current touch and a ray into the UI colliders.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public bool allowMultiTouch = true;

    // The touch being handled; the Player sets it before it sends a press or click.
    public static MouseOrTouch currentTouch = new MouseOrTouch();

    // The camera of the first active UICamera in the scene.
    public static Camera mainCamera
    {
        get
        {
            UICamera ui = First();
            return ui != null ? ui.GetComponent<Camera>() : null;
        }
    }

    public static Camera currentCamera
    {
        get { return mainCamera; }
    }

    private static UICamera First()
    {
        foreach (GameObject root in Host.Roots)
        {
            if (root == null || !root.activeSelf)
                continue;
            UICamera[] cams = root.GetComponentsInChildren<UICamera>(false);
            if (cams.Length > 0)
                return cams[0];
        }
        return null;
    }

    // Casts from well in front of the screen point along the UI camera's view (+Z) into the colliders on the
    // UI camera's layer; the nearest (the top screen's) wins.
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        UICamera ui = First();
        Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
        if (cam == null)
            return false;
        Vector3 p = cam.ScreenToWorldPoint(new Vector3(inPos.x, inPos.y, 0f));
        Vector3 origin = new Vector3(p.x, p.y, p.z - 10000f);
        return Physics.Raycast(origin, Vector3.forward, out hit, 20000f, 1 << ui.gameObject.layer);
    }
}
