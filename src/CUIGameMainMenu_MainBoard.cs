/*
 * Drives the main menu's lower board. Start hooks the music, sound, help and player-icon controls
 * to their handlers, fills the money, gold, icon and name displays from CPlayerInfo.Instance, and
 * then passes RefreshBaseInfo to RegisterBaseInfoDlg. SwitchMode takes one of four modes and shows
 * or hides five areas to match it. In both PVE modes it also syncs the toggles with
 * CAudioManager.Inst and slides the button area up from its hidden position. TankBag slides that
 * area down and deactivates it through HideButton once the tween ends, while PVPMain only switches
 * visibility with no tween.
 */
using UnityEngine;

public class CUIGameMainMenu_MainBoard : MonoBehaviour {

    /// <summary>
    /// Each value selects its own mix of the five areas in SwitchMode.
    /// </summary>
    public enum EM_Type
    {
        EM_Type_PVEMain,
        EM_Type_PVEShop,
        EM_Type_PVPMain,
        EM_Type_TankBag
    }


    public GameObject m_objAreaButton;
    public GameObject m_objAreaPKButton;
    public GameObject m_objAreaInfo;
    public GameObject m_objAreaStageInfo;

    public GameObject m_objAreaRecharge;

    /// <summary>
    /// Local positions of m_objAreaButton; the hidden one is 125 units below the shown one, and the
    /// slide tweens run between the two.
    /// </summary>
    public Vector3 m_vButtonShow = new Vector3(0f,0f,0f);
    public Vector3 m_vButtonHide = new Vector3(0f,-125f, 0f);

    public CUIAcToggle m_uiButtonMusic;
    public UIButton m_uiButtonHelp;
    public CUIAcToggle m_uiButtonAudio;

    public UILabel m_uiLabelMoney;
    public UILabel m_uiLabelGold;
    public UILabel m_uiLabelMoney2;
    public UILabel m_uiLabelGold2;

    public UISprite m_uiSpritePlayerIcon;
    public UILabel m_uiLabelPlayerName;

	// Use this for initialization
	void Start () {
         // The toggles report their new on/off state through m_dlgActive, and the handlers store
         // it in CAudioManager.
         m_uiButtonMusic.m_dlgActive = OnClickMusic;
         m_uiButtonAudio.m_dlgActive = OnClickAudio;
         UIEventListener.Get(m_uiButtonHelp.gameObject).onClick = OnClickHelp;
         UIEventListener.Get(m_uiSpritePlayerIcon.gameObject).onClick = OnClickPlayerIcon;

         // Called once before registering so the labels are filled right away instead of staying
         // empty until base info is next refreshed.
         RefreshBaseInfo();
         CPlayerInfo.Instance.RegisterBaseInfoDlg(RefreshBaseInfo, true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void InitInfo()
    {
    }

    public void SwitchMode(EM_Type type)
    {
        switch (type)
        {
            case EM_Type.EM_Type_PVEMain: 
                NGUITools.SetActive(m_objAreaButton, true);
                NGUITools.SetActive(m_objAreaPKButton, false);
                NGUITools.SetActive(m_objAreaInfo, false);
                NGUITools.SetActive(m_objAreaStageInfo, true);
                NGUITools.SetActive(m_objAreaRecharge, false);

                // Sets the toggles from the stored audio flags each time a PVE mode is entered.
                m_uiButtonAudio.DoActive(CAudioManager.Inst.bOpenSound);
                m_uiButtonMusic.DoActive(CAudioManager.Inst.bOpenMusic);

                // Snapping to the hidden position first makes the 0.1 s slide always start from
                // below, even if the area was already showing.
                m_objAreaButton.transform.localPosition = m_vButtonHide;
                TweenPosition t5 =  TweenPosition.Begin(m_objAreaButton, 0.1f, m_vButtonShow);
                // Begin can hand back the same tween a TankBag switch set up, and a HideButton
                // callback left on it would deactivate the area as soon as this show slide ends.
                t5.onFinished.Clear();

                break;
            case EM_Type.EM_Type_PVEShop:
                NGUITools.SetActive(m_objAreaButton, true);
                NGUITools.SetActive(m_objAreaPKButton, false);
                NGUITools.SetActive(m_objAreaInfo, true);
                NGUITools.SetActive(m_objAreaStageInfo, false);
                NGUITools.SetActive(m_objAreaRecharge, false);


                m_uiButtonAudio.DoActive(CAudioManager.Inst.bOpenSound);
                m_uiButtonMusic.DoActive(CAudioManager.Inst.bOpenMusic);
                m_objAreaButton.transform.localPosition = m_vButtonHide;
                TweenPosition t2 =  TweenPosition.Begin(m_objAreaButton, 0.1f, m_vButtonShow);
                t2.onFinished.Clear();
                
                break;
            case EM_Type.EM_Type_TankBag:
                NGUITools.SetActive(m_objAreaButton, true);
                NGUITools.SetActive(m_objAreaPKButton, false);
                NGUITools.SetActive(m_objAreaInfo, false);
                NGUITools.SetActive(m_objAreaStageInfo, false);
                NGUITools.SetActive(m_objAreaRecharge, true);

                // No snap here: the area slides down from wherever it is now, and it stays active
                // until the tween finishes.
                TweenPosition t3 =  TweenPosition.Begin(m_objAreaButton, 0.1f, m_vButtonHide);
                t3.onFinished.Clear();
                t3.onFinished.Add(new EventDelegate(HideButton));

                InitInfo();
                break;

           // No tween and no toggle sync in this mode; the button area is deactivated immediately.
           case EM_Type.EM_Type_PVPMain: 
                NGUITools.SetActive(m_objAreaButton, false);
                NGUITools.SetActive(m_objAreaPKButton, true);
                NGUITools.SetActive(m_objAreaInfo, true);
                NGUITools.SetActive(m_objAreaStageInfo, false);
                NGUITools.SetActive(m_objAreaRecharge, false);

                break;
        }
    }

    /// <summary>
    /// Stores the music flag and has the start-screen UI component start or stop the music to
    /// match.
    /// </summary>
    public void OnClickMusic(bool go)
    {
        CAudioManager.Inst.bOpenMusic = go;
        CUIStartGame start = CUIManager.Inst.GetUIComponent<CUIStartGame>(CUIManager.EM_UIList.EM_UIList_Start);
        start.PlayMusic(go);
    }

    public void OnClickHelp(GameObject go)
    { 
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Help, true, null, null);
    }

    public void OnClickAudio(bool go)
    {
        CAudioManager.Inst.bOpenSound = go;
    }

    /// <summary>
    /// Opens the icon selection UI and hides the 3D tank model behind it.
    /// </summary>
    public void OnClickPlayerIcon(GameObject go)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_SelectIcon, true, null, null);
        CUIGameMainMenu.Show3DTank(false);
    }

    void HideButton()
    {
        NGUITools.SetActive(m_objAreaButton, false);
    }

    public void RefreshBaseInfo()
    {
        // Both money/gold label pairs receive the same values; concatenating with "" turns the
        // numbers into text.
        m_uiLabelMoney.text = "" + CPlayerInfo.Instance.Money;
        m_uiLabelGold.text = "" + CPlayerInfo.Instance.Gold;
        m_uiLabelMoney2.text = "" + CPlayerInfo.Instance.Money;
        m_uiLabelGold2.text = "" + CPlayerInfo.Instance.Gold;
        m_uiSpritePlayerIcon.spriteName = CPlayerInfo.Instance.Icon;
        m_uiLabelPlayerName.text = CPlayerInfo.Instance.Name;

    }

}
