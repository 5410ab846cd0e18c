/*
 * Holds one integer, set in the Unity inspector, for other UI code to read.
 */
using UnityEngine;

public class CUIHelpUIVar : MonoBehaviour {

    public int nValue;

}
