/*
 * Page indicator dot. Show activates exactly one of the on and off sprites, hiding the other.
 */
using UnityEngine;

public class CUIPagePoint : MonoBehaviour
{
    public UISprite m_uiPointOn;
    public UISprite m_uiPointOff;

    public void Show(bool show)
    {
        if (show == true)
        {
            NGUITools.SetActive(m_uiPointOn.gameObject, true);
            NGUITools.SetActive(m_uiPointOff.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_uiPointOn.gameObject, false);
            NGUITools.SetActive(m_uiPointOff.gameObject, true);
        }
    }
}
