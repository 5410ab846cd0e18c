/*
 * Holds a template object reference that other UIs clone, as CUICreateChar does.
 */
using UnityEngine;

public class CUICommonRoot : MonoBehaviour 
{
	public GameObject objTarget;
}
