using UnityEngine;

/// <summary>
/// Stretches a beam object between two points: it sits at the midpoint, looks along the beam and
/// its z scale is the beam's length.
/// </summary>
public class CS_LaserController : MonoBehaviour
{
    public void SetFromToPos(Vector3 from, Vector3 to)
    {
        Vector3 dir = to - from;
        transform.position = (from + to) * 0.5f;
        if (dir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }
        Vector3 scale = transform.localScale;
        scale.z = dir.magnitude;
        transform.localScale = scale;
    }
}
