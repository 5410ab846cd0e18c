using UnityEngine;

/// <summary>
/// Marks a tank effect instance (the shield of CTankBase); the tank removes its object when the
/// effect ends.
/// </summary>
public class CTankEffectController : MonoBehaviour
{
}
