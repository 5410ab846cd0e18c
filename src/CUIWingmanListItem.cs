using UnityEngine; 

/// <summary>
/// Has no behaviour; it is the component type of the wingman list's item prefab.
/// </summary>
public class CUIWingmanListItem : MonoBehaviour {
	
    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
