// Stand-in for the Unity engine's colliders (Collider, BoxCollider, CharacterController, PhysicMaterial): axis-aligned boxes.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        protected virtual Vector3 LocalCenter() { return Vector3.zero; }
        protected virtual Vector3 LocalSize() { return Vector3.one; }

        // World-space axis-aligned box around the local box turned and scaled like the object.
        internal void GetBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 h = Vector3.Scale(LocalSize(), t.lossyScale) * 0.5f;
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(h.x, 0f, 0f), ay = r * new Vector3(0f, h.y, 0f), az = r * new Vector3(0f, 0f, h.z);
            Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            Vector3 c = t.TransformPoint(LocalCenter());
            min = c - e;
            max = c + e;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        protected override Vector3 LocalCenter() { return center; }
        protected override Vector3 LocalSize() { return size; }
    }

    // A collider that makes its object take part in overlap tests without a Rigidbody. The game moves
    // its tanks through transform.position and never calls Move, so no OnControllerColliderHit is sent.
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;

        protected override Vector3 LocalCenter() { return center; }
        protected override Vector3 LocalSize() { return new Vector3(2f * radius, System.Math.Max(height, 2f * radius), 2f * radius); }
    }

    public class PhysicMaterial : Object
    {
    }
}
