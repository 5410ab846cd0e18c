using UnityEngine;

/// <summary>
/// Holds references for one side of the fight preview.
/// </summary>
public class CUIPVPReadyRole : MonoBehaviour 
{
    public UISprite m_uiAvatarIcon;
    public UILabel m_uiNickName;
    public UISprite m_uiTankIcon;
    public UILabel m_uiTankLevel;
    public UILabel m_uiTankName;
    public CUITankSlot m_pTankSlot;

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}
}
