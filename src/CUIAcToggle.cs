/*
 * A click-driven on/off toggle that starts active. Each click flips the state, recolors the sprite
 * with the open or close color and reports the new state through m_dlgActive.
 */
using UnityEngine;

public class CUIAcToggle : MonoBehaviour
{
    public UISprite m_uiToggle;

    public Color m_pOpen;
    public Color m_pClose;
    public delegate void OnActiveDlg(bool bActive);
    public OnActiveDlg m_dlgActive;

    protected bool m_bActive = true;
	// Use this for initialization
	void Start () {
        UIEventListener.Get(gameObject).onClick = OnClickToggle;	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Can also be called directly to force a state. The sprite color is applied only here, not in
    /// Start.
    /// </summary>
    public void DoActive(bool bActive)
    {
        m_bActive = bActive;
        m_uiToggle.color = m_bActive ? m_pOpen : m_pClose;
        if (m_dlgActive != null)
        {
            m_dlgActive(m_bActive);
        }
    }

    private void OnClickToggle(GameObject go)
    {
       DoActive(!m_bActive);
    }
}
