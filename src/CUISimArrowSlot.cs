/*
 * A directional slot that sends its CUIHelpUIVar value as the input direction and shows or hides
 * the rocker's arrow tip.
 */
using UnityEngine;

public class CUISimArrowSlot : MonoBehaviour
{
    public Color pHover;
    public Color pNormal;

    [HideInInspector]
    public CUISimRocker uiRocker;

    void Start()
    {

    }

    void Update() 
    {
    }

    public void DoHover(bool state)
    {
        CUIHelpUIVar uiVar = GetComponent<CUIHelpUIVar>();
        if (state)
        {
            // Only the start of a hover sends a direction; the end of a hover just hides the tip.
            CTankManager.Instance.InputDirection(uiVar.nValue);
        }

        if (uiRocker != null)
        {
            uiRocker.ShowArrowTip(uiVar.nValue, state);
        }
    }

}
