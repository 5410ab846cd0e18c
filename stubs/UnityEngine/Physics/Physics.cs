// Stand-in for the Unity engine's Physics, RaycastHit, Collision, ControllerColliderHit and LayerMask: box raycasts and per-frame overlap messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collision
    {
        public Collider collider;   // the other collider

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class ControllerColliderHit
    {
        public Collider collider;

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct LayerMask
    {
        private int m_value;

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(Host.LayerNames, layerName);
        }

        public static implicit operator int(LayerMask mask) { return mask.m_value; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_value = intVal; return m; }
    }

    public static class Physics
    {
        // Pairs touching after the last step, with whether the pair is a trigger pair.
        private static Dictionary<(Collider, Collider), bool> s_pairs = new Dictionary<(Collider, Collider), bool>();

        // Enabled colliders of active objects in the scene (prefabs outside the scene are not found).
        private static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject root in Host.Roots)
                foreach (Collider c in root.GetComponentsInChildren<Collider>())
                    if (c.enabled)
                        list.Add(c);
            return list;
        }

        // Nearest collider whose box the ray enters within distance; a ray starting inside a box does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0f)
                return false;
            Vector3 d = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, dv = { d.x, d.y, d.z };
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Vector3 min, max;
                c.GetBox(out min, out max);
                float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                float tIn = float.MinValue, tOut = float.MaxValue;
                for (int k = 0; k < 3 && tIn <= tOut; k++)
                {
                    if (dv[k] == 0f)
                    {
                        if (o[k] < lo[k] || o[k] > hi[k])
                            tOut = float.MinValue;
                        continue;
                    }
                    float t1 = (lo[k] - o[k]) / dv[k], t2 = (hi[k] - o[k]) / dv[k];
                    tIn = System.Math.Max(tIn, System.Math.Min(t1, t2));
                    tOut = System.Math.Min(tOut, System.Math.Max(t1, t2));
                }
                if (tIn > tOut || tIn < 0f || tIn > distance || (hitInfo.collider != null && tIn >= hitInfo.distance))
                    continue;
                hitInfo.collider = c;
                hitInfo.distance = tIn;
                hitInfo.point = origin + d * tIn;
            }
            return hitInfo.collider != null;
        }

        // One physics step, run by the frame loop after Update: moves bodies by their velocity, then sends
        // OnCollisionEnter / OnTriggerEnter when an overlap starts and OnTriggerExit when a trigger pair parts
        // (also when one side is disabled or destroyed). A pair needs a Rigidbody or a CharacterController on
        // at least one side. Nothing happens while game time is paused.
        internal static void Simulate(float dt)
        {
            if (dt <= 0f)
                return;
            foreach (GameObject root in Host.Roots)
                foreach (Rigidbody rb in root.GetComponentsInChildren<Rigidbody>())
                    if (!rb.isKinematic)
                        rb.transform.position = rb.transform.position + rb.velocity * dt;

            List<Collider> cols = LiveColliders();
            int n = cols.Count;
            Vector3[] min = new Vector3[n], max = new Vector3[n];
            bool[] moves = new bool[n];
            for (int i = 0; i < n; i++)
            {
                cols[i].GetBox(out min[i], out max[i]);
                moves[i] = cols[i] is CharacterController || HasBody(cols[i].transform);
            }

            Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (!moves[i] && !moves[j])
                        continue;
                    if (min[i].x > max[j].x || min[j].x > max[i].x || min[i].y > max[j].y || min[j].y > max[i].y
                        || min[i].z > max[j].z || min[j].z > max[i].z)
                        continue;
                    Collider a = cols[i], b = cols[j];
                    if (IsUnder(a.transform, b.transform) || IsUnder(b.transform, a.transform))
                        continue;
                    (Collider, Collider) key = s_pairs.ContainsKey((b, a)) ? (b, a) : (a, b);
                    bool trigger = a.isTrigger || b.isTrigger;
                    now[key] = trigger;
                    if (s_pairs.ContainsKey(key))
                        continue;
                    if (trigger)
                    {
                        Send(a, "OnTriggerEnter", b);
                        Send(b, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Send(a, "OnCollisionEnter", new Collision { collider = b });
                        Send(b, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }

            foreach (KeyValuePair<(Collider, Collider), bool> p in s_pairs)
            {
                if (p.Value && !now.ContainsKey(p.Key))
                {
                    Send(p.Key.Item1, "OnTriggerExit", p.Key.Item2);
                    Send(p.Key.Item2, "OnTriggerExit", p.Key.Item1);
                }
            }
            s_pairs = now;
        }

        // A Rigidbody on the object or on one of its parents.
        private static bool HasBody(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() != null)
                    return true;
            return false;
        }

        // Colliders of one object, or of an object and its own children, do not touch each other.
        private static bool IsUnder(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
                if (t == ancestor)
                    return true;
            return false;
        }

        private static void Send(Collider to, string message, object arg)
        {
            if (to != null)
                to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
