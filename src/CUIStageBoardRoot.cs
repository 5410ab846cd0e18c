using UnityEngine;

/// <summary>
/// Holds the chapter page template (a CUIStageBoard) that stage screens clone, set in the view.
/// </summary>
public class CUIStageBoardRoot : MonoBehaviour
{
    public GameObject objTarget;
}
