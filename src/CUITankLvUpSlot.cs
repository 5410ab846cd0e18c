/*
 * Fills one panel of the level-up screen with a tank's table data at a given level: name, special
 * icon, five stat bars, the embedded tank slot and the quality stars. An ID of 0 or less hides the
 * panel instead. The ID and level are kept so a click on the special button can open the tank show
 * screen for them. That screen's load callback hides the level-up screen's tank models, and its
 * close callback shows them again.
 */
using UnityEngine; 

public class CUITankLvUpSlot : MonoBehaviour
{
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelSpecial;
    public UISprite m_uiIconSpecial;
    public UIButton m_uiButtonSpecial;
    public UISlider m_uiSliderHP;
    public UISlider m_uiSliderDamega;
    public UISlider m_uiSliderAtkSpeed;
    public UISlider m_uiSliderMoveSpeed;
    public UISlider m_uiSliderBulletCount;
    public CUITankSlot m_uiObjTankSlot;
    // 该素材的预置根节点
    public GameObject m_uiObjRoot;
    // 星星
    public GameObject[] m_ojbStar;

    // 战车信息
    protected int nTankID;
    protected int nTankLev;

	// Use this for initialization
	void Start ()
    {
        UIEventListener.Get(m_uiButtonSpecial.gameObject).onClick = OnClickSpecial;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetTankInfo(int nID, int nLev)
    {
        if(nID > 0)
        {
            NGUITools.SetActive(m_uiObjRoot, true);

            nTankID = nID;
            nTankLev = nLev;
            CTBLInfo.ST_Tank info = CTBLInfo.Inst.GetTank(nTankID, nTankLev);
            // The special icon comes from the common-icon table by nSpecial. Its sprite changes
            // only when the named atlas is found; otherwise the previous sprite stays.
            CTBLInfo.ST_CommonIcon icon_info = CTBLInfo.Inst.GetCommonIcon(info.nSpecial);

            m_uiLabelName.text = info.strName;
            m_uiLabelSpecial.text = icon_info.szName;
            UIAtlas special_atlas = CUIManager.Inst.GetUIAltas(icon_info.szAltas);
            if (special_atlas != null)
            {
                m_uiIconSpecial.atlas = special_atlas;
                m_uiIconSpecial.spriteName = icon_info.szIcon;
            }


            float fHpRate = info.fHPRate;
            float fDamage = info.fDMGRate;
            float fAtkRate = info.fASRate;
            float fSpeed = info.fMSRate;
            float fBullet = info.fATKCDRate;

            // Each bar is the table rate divided by Constants.MAX_COMMON_PRORATE, so a rate equal
            // to that constant fills the bar and half of it gives 0.5.
            m_uiSliderHP.value = fHpRate / Constants.MAX_COMMON_PRORATE;
            m_uiSliderDamega.value = fDamage / Constants.MAX_COMMON_PRORATE;
            m_uiSliderAtkSpeed.value = fAtkRate / Constants.MAX_COMMON_PRORATE;
            m_uiSliderMoveSpeed.value = fSpeed / Constants.MAX_COMMON_PRORATE;
            m_uiSliderBulletCount.value = fBullet / Constants.MAX_COMMON_PRORATE;

            m_uiObjTankSlot.SetTankInfo(nTankID, nTankLev);

            CTBLInfo.ST_PlayerTank player_tank = CTBLInfo.Inst.GetPlayerTank(nID);
            if (player_tank != null)
            {
                for (int i = 0; i < m_ojbStar.Length; ++i)
                {
                    // The first nQuality star objects are shown and the rest are hidden: with 5
                    // stars and quality 3, stars 0 to 2 show while 3 and 4 hide. The stars are
                    // left untouched when there is no player-tank row.
                    if (i < info.nQuality)
                    {
                        NGUITools.SetActive(m_ojbStar[i], true);
                    }
                    else
                    {
                        NGUITools.SetActive(m_ojbStar[i], false);
                    }
                }
            }
        }
        else
        {
            NGUITools.SetActive(m_uiObjRoot, false);
        }
    }

    public void ShowTank(bool show)
    {
        NGUITools.SetActive(m_uiObjTankSlot.gameObject, show);
    }

    public void OnClickSpecial(GameObject go)
    {
        CTBLInfo.ST_Tank info = CTBLInfo.Inst.GetTank(nTankID, nTankLev);
        if (info == null)
        {
            return;
        }
        // The table row itself is passed as the load data and read back in OnLoadSpecialOver.
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TankShow, true, OnLoadSpecialOver, info);
    }

    protected void OnLoadSpecialOver(object data)
    {
        CTBLInfo.ST_Tank info = data as CTBLInfo.ST_Tank;
        CUITankShow ui = CUIManager.Inst.GetUIComponent<CUITankShow>(CUIManager.EM_UIList.EM_UIList_TankShow);
        CUITankLvUp ui2 = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
        ui.RegisterCloseDlg(OnCloseSpecial, true);
        ui.SetInfo(info.nID, info.nStar);

        ui2.ShowTank(false);
    }

    protected void OnCloseSpecial()
    {
        CUITankLvUp ui = CUIManager.Inst.GetUIComponent<CUITankLvUp>(CUIManager.EM_UIList.EM_UIList_TankLvUp);
        ui.ShowTank(true);
    }
}
