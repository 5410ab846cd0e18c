/*
 * Holds one GameObject reference in its public objTarget field.
 */
using UnityEngine;

public class CUITankSlotRoot : MonoBehaviour
{
    public GameObject objTarget;
}
