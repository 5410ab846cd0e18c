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
            foreach (GameObject root in Host.Roots)
            {
                if (!root.activeSelf)
                    continue;
                UICamera[] cams = root.GetComponentsInChildren<UICamera>(false);
                if (cams.Length > 0)
                    return cams[0].GetComponent<Camera>();
            }
            return null;
        }
    }

    public static Camera currentCamera
    {
        get { return mainCamera; }
    }

    // Casts from well in front of the screen point along the UI camera's view (+Z) into the colliders on the
    // UI camera's layer; the nearest (the top screen's) wins.
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        Camera cam = mainCamera;
        if (cam == null)
            return false;
        Vector3 p = cam.ScreenToWorldPoint(new Vector3(inPos.x, inPos.y, 0f));
        Vector3 origin = new Vector3(p.x, p.y, p.z - 10000f);
        return Physics.Raycast(origin, Vector3.forward, out hit, 20000f, 1 << cam.gameObject.layer);
    }
}
