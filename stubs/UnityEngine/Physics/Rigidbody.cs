// Stand-in for the Unity engine's Rigidbody and ForceMode: a velocity that Physics.Simulate adds to the position each step.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;    // set in a view: not moved, forces ignored, still a body for overlap tests

        // An impulse on a body of mass 1 changes its velocity by the force.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
                velocity = velocity + force;
        }
    }
}
