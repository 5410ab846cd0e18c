/*
 * Runs the main board's settings corner: music and sound toggles, help, a notice button, and a
 * settings button that expands or collapses the option buttons. Start sets both toggles from
 * CAudioManager's stored state. Toggle changes are written back to CAudioManager. SetList plays
 * each option button's tween forward or in reverse and records the open state that OnClickSet
 * flips.
 */
using UnityEngine;

public class CUIMainboard_Config : MonoBehaviour 
{
    public GameObject m_objConfigSet;
    public CUIAcToggle m_uiButtonMusic;
    public UIButton m_uiButtonHelp;
    public CUIAcToggle m_uiButtonAudio;
    public UIButton m_uiButtonNotice;

    protected bool bActiveConfig;

	void Start () 
    {
        // These toggle delegates receive the new on or off state as a bool.
        m_uiButtonMusic.m_dlgActive = OnClickMusic;
        m_uiButtonAudio.m_dlgActive = OnClickAudio;
        UIEventListener.Get(m_uiButtonHelp.gameObject).onClick = OnClickHelp;
        UIEventListener.Get(m_objConfigSet.gameObject).onClick = OnClickSet;
        UIEventListener.Get(m_uiButtonNotice.gameObject).onClick = OnClickNotice;

        m_uiButtonAudio.DoActive(CAudioManager.Inst.bOpenSound);
        m_uiButtonMusic.DoActive(CAudioManager.Inst.bOpenMusic);
	}

    public void OnClickMusic(bool go)
    {
        CAudioManager.Inst.bOpenMusic = go;
        CUIStartGame startGame = CUIManager.Inst.GetUIComponent<CUIStartGame>(CUIManager.EM_UIList.EM_UIList_Start);
        // Music is also started or stopped through the start-game UI, so that UI must be available
        // from CUIManager.
        startGame.PlayMusic(go);
    }

    public void OnClickHelp(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Help, true, null);
    }

    public void OnClickAudio(bool go)
    {
        CAudioManager.Inst.bOpenSound = go;
    }

    public void OnClickSet(GameObject go)
    {
        SetList(!bActiveConfig);
    }

    public void OnClickNotice(GameObject go)
    {
        // The gift step runs before the billboard UI is created.
        CUIMainBoard.OpenGift();
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Billboard, true, null);
    }

    /// <summary>
    /// Forward tweens open the list and reverse tweens close it. Only the music, help and sound
    /// buttons are animated; the notice button is not.
    /// </summary>
    public void SetList(bool bEnable)
    {
        bActiveConfig = bEnable;
        if (bEnable)
        {
            UITweener uiMusic = m_uiButtonMusic.GetComponent<UITweener>();
            UITweener uiHelp = m_uiButtonHelp.GetComponent<UITweener>();
            UITweener uiAudio = m_uiButtonAudio.GetComponent<UITweener>();

            uiMusic.Play();
            uiHelp.Play();
            uiAudio.Play();
        }
        else
        {
            UITweener uiMusic = m_uiButtonMusic.GetComponent<UITweener>();
            UITweener uiHelp = m_uiButtonHelp.GetComponent<UITweener>();
            UITweener uiAudio = m_uiButtonAudio.GetComponent<UITweener>();

            uiMusic.Play(false);
            uiHelp.Play(false);
            uiAudio.Play(false);
        }
    }

    protected void OnTweenOverClose()
    {
    }
}
