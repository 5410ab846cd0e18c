using UnityEngine;

/// <summary>
/// Tints a charge effect by its charge: gradient 0 gives m_colorFrom, m_fMaxGradient and above
/// give m_colorTo.
/// </summary>
public class StorageEffectColor : MonoBehaviour
{
    public float gradient;
    public float m_fMaxGradient = 1.0f;
    public Color m_colorFrom = Color.white;
    public Color m_colorTo = Color.red;

    void Update()
    {
        if (renderer != null)
        {
            renderer.material.color = Color.Lerp(m_colorFrom, m_colorTo, Mathf.Clamp01(gradient / m_fMaxGradient));
        }
    }
}
