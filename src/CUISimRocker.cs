/*
 * Runs the battle HUD. Each frame, Update reads a drag on the on-screen rocker slot, or keyboard
 * and gamepad axes when the rocker is idle. It turns that input into one of four tank directions
 * or a stop, and passes it to CTankManager. While the weapon button or a fire key is held, Update
 * keeps calling ContinueInputFire. Update also switches from the one-shot start clip to looping
 * battle music once the clip ends, and counts the combo and buff timers down, hiding their widgets
 * at zero. Other battle code calls the public methods to show tips, warnings, HP and storage bars,
 * buffs, enemy counts and position markers.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class CUISimRocker : CUIBase
{
    /// <summary>
    /// Only FOLLOW changes behaviour in RefreshSimRocker, where it moves the rocker frame once the
    /// touch passes fActiveRadius. FIXED and FIXEDPOINT leave the frame in place, and MAX matches
    /// no branch, so it behaves like them.
    /// </summary>
    public enum EM_SIMROCKER
    {
        FIXED,          // 固定摇杆，摇杆中点为摇杆中心
        FIXEDPOINT,     // 固定定点，摇杆中点为固定转心
        FOLLOW,         // 跟随，摇杆中心永远跟随杆心

        MAX,
    }

    public UISprite m_uiArrow;
    public GameObject m_objTarget;
    /// <summary>
    /// Static, so the mode is shared by every instance and outlives scene reloads; SetSimRockerType
    /// is the setter that also resets the rocker position.
    /// </summary>
    public static EM_SIMROCKER emSimRockerType = EM_SIMROCKER.FIXED;     // 变量控制摇杆的工作方式

    public CUISimRockerSlot m_uiRocker;			// 在这根归控制的摇杆
    public CUISimArrowBoard m_uiArrowBoard;
	public GameObject m_objMainWeapon;			// 主武器
    /// <summary>
    /// True on frames where the rocker slot is pressed; RefreshJoyStick returns early then, so
    /// keyboard axes cannot override or cancel the touch direction.
    /// </summary>
    protected bool bSimRocker = false;
    /// <summary>
    /// Both flags are recomputed on every RefreshJoyStick call, and at most one is true because the
    /// vertical test sits in an else branch.
    /// </summary>
    private bool bHMove = false;
    private bool bVMove = false;
    public GameObject m_objPause;
    public GameObject[] m_objArrow;
    /// <summary>
    /// Indexed directly by ShowArrowTip, so callers must pass an index inside this array.
    /// </summary>
    public GameObject[] m_objArrowTips;     // 当与大本营的射线上有建筑物时的警告标记

    public TweenPosition m_uiSelfText;
    public TweenPosition m_uiEnemyText;
    public TweenPosition m_uiWarrning1;
    public TweenPosition m_uiWarrning2;
    public TweenPosition m_uiTipText1;
    public TweenPosition m_uiTipText2;
    public TweenPosition m_uiEndlessTip;

    public GameObject m_objPosTipParent;
    public GameObject m_objPosTipRoot;

    /// <summary>
    /// Measured in the local space of the rocker area's parent; the knob is clamped to this
    /// distance from the area centre.
    /// </summary>
    public float fActiveRadius = 60.0f;				// 这个半径内摇杆会运动 用来限制摇杆的
    /// <summary>
    /// A touch closer than this to the area centre puts the knob back at the centre and sends no
    /// direction that frame.
    /// </summary>
    public float fDeathRadius;						// 这个半径外摇杆不动 用来限制摇杆的

    public UISlider m_uiHPBar;
    public UISlider m_uiStorageBar;

    public GameObject m_uiComboPanel;

    public UISlider m_uiComboProgress;
    public UISprite m_uiComboNum1;
    public UISprite m_uiComboNum2;
    /// <summary>
    /// Set to m_fMaxComboTime by SetCombo and counted down to zero by Update; the combo slider
    /// shows the ratio, so 2.5 seconds left of 5 reads 0.5.
    /// </summary>
    public float m_fNowComboTime;
    public float m_fMaxComboTime = 5.0f;

    public GameObject m_objBoard;

    protected bool m_bPressed = false;      //  摇杆控制拖拽
    protected int m_nTouchID = -1;
    /// <summary>
    /// Set by pressing the weapon button or a fire key; while true, Update calls ContinueInputFire
    /// every frame, and clearing it always comes with OverContinueInputFire.
    /// </summary>
    protected bool m_bWeaponPress = false;  // 主武器控制拖拽

    public AudioClip[] m_pBattleStartMusic;
    public AudioClip[] m_pBattleMusic;
    public AudioClip m_pBattleBossStart;
    public AudioClip m_pBattleBossMusic;
    public UIButton m_uiButtonShowPro;
    public GameObject m_objProBoard;
    public static bool bShadowOpen = true;

    public Transform m_uiHPBarParent;
    public GameObject m_uiHPBarInstance;

    /// <summary>
    /// Non-null only while the start clip from PlayStart is playing; Update polls it, starts the
    /// looping music once it stops, then clears it so the switch happens once.
    /// </summary>
    private AudioSource m_pStartAudio;      // 开始音乐播完前需要暂停bgm

    /// <summary>
    /// Keyed by tank ID, with one slot per enemy type showing its icon and remaining count;
    /// AddEnemyInfo and RemoveEnemyInfo keep the dictionary and the grid children in step.
    /// </summary>
    protected Dictionary<int, CUISimEnemySlot> m_dicEnemyList = new Dictionary<int, CUISimEnemySlot>();

    /// <summary>
    /// The arrow slot that currently shows hover, kept so it can be unhovered when a finger moves
    /// to a different slot.
    /// </summary>
    protected CUISimArrowSlot m_pPreArrow = null;

    /// <summary>
    /// Finger ID tracked by the arrow and arrow-board logic; -1 means no finger is tracked.
    /// </summary>
    protected int nArrowTouchID = -1;

    public UIGrid m_uiBuffGrid;
    public GameObject[] m_uiBuffItems;
    /// <summary>
    /// Parallel to m_uiBuffItems and allocated in Start; m_fBuffTimes holds the seconds left and
    /// m_fBuffMaxTimes the starting seconds, and a zero max marks an inactive slot.
    /// </summary>
    private float[] m_fBuffTimes;
    private float[] m_fBuffMaxTimes;
    public UIGrid m_uiGridEnemyList;
    public GameObject m_uiEnemySlotRoot;

    public GameObject m_objShowShadow;
    public UISprite m_uiShadow;


	// Use this for initialization
	void Start () 
	{
	    // NGUI event hooks for the weapon, pause, shadow and info-board buttons.
	    UIEventListener.Get(m_objMainWeapon).onClick = OnClickMainWeapon;
	    UIEventListener.Get(m_objMainWeapon).onPress = OnPressMainWeapon;
	    UIEventListener.Get(m_objPause).onClick = OnClickPause;
	    UIEventListener.Get(m_objShowShadow).onClick = OnClickShadow;

        UIEventListener.Get(m_uiButtonShowPro.gameObject).onClick = OnClickShowPro;

	    // Gives each arrow slot a back reference to this HUD.
	    for (int i = 0; i < m_objArrow.Length; i++)
	    {
	        m_objArrow[i].GetComponent<CUISimArrowSlot>().uiRocker = this;
	    }
        m_uiComboPanel.SetActive(false);

        // Sized to match the buff widgets, so Update and SetBuffStart can use the same index in
        // all three arrays.
        m_fBuffTimes = new float[m_uiBuffItems.Length];
        m_fBuffMaxTimes = new float[m_uiBuffItems.Length];

        // If a pause UI already exists, its exit button is enabled again.
        CUIPause uiPause = CUIManager.Inst.GetUIComponent<CUIPause>(CUIManager.EM_UIList.EM_UIList_Pause);
        if (uiPause != null)
        {
            uiPause.m_uiExit.isEnabled = true;
        }
	}


    public void InitShow()
    {
        NGUITools.SetActive(m_objMainWeapon.gameObject, true);
        NGUITools.SetActive(m_uiRocker.gameObject, true);
    }

	// Update is called once per frame
	void Update () 
	{

        // Each frame, a rocker drag takes priority; RefreshJoyStick below still runs but exits at
        // once while bSimRocker is true.
        if (m_uiRocker.m_bPressed)
        {
            RefreshSimRocker();
            bSimRocker = true;
        }
        else
        {
            // 如果没点到摇杆 则方向不变，如果是弹飞结束 会让停下来的
            bSimRocker = false;
        }

        RefreshJoyStick();

        if (m_bWeaponPress)
        {
            CTankManager.Instance.ContinueInputFire();
        }

        // When the start clip finishes, the looping battle or boss music starts in its place.
        if (m_pStartAudio != null && m_pStartAudio.isPlaying == false)
        {
            PlayBgm(true);
            m_pStartAudio = null;
        }

        // The timer is clamped at zero, so the panel hides on the first frame it runs out and the
        // slider never goes negative.
        m_fNowComboTime -= Time.deltaTime;
        m_fNowComboTime = Mathf.Max(m_fNowComboTime, 0);
        m_uiComboProgress.value = m_fNowComboTime/m_fMaxComboTime;
        if (m_fNowComboTime <= 0)
        {
            m_uiComboPanel.SetActive(false);
        }

        // Trace: SetBuffStart(2, 10) sets both values to 10. After 4 seconds the slider reads 0.6.
        // Once the time is no longer positive, the max is zeroed, the item is hidden and the grid
        // is re-laid out.
        for (int i = 0; i < m_uiBuffItems.Length; i++)
        {
            if (m_fBuffTimes[i] > 0)
                m_fBuffTimes[i] -= Time.deltaTime;
            else
                m_fBuffMaxTimes[i] = 0;

            if (m_fBuffMaxTimes[i] > 0)
            {
                UISlider slider = m_uiBuffItems[i].GetComponentInChildren<UISlider>();
                slider.value = m_fBuffTimes[i]/m_fBuffMaxTimes[i];
            }
            else
            {
                NGUITools.SetActive(m_uiBuffItems[i], false);
                m_uiBuffGrid.repositionNow = true;
            }
        }
	}


    /// <summary>
    /// Maps the rocker's touch into the rocker area's parent space, places the knob with the
    /// dead-zone and radius limits, may move the whole rocker in FOLLOW mode, and sends the
    /// resulting direction.
    /// </summary>
    private void RefreshSimRocker()
    {
        int uiLayer = 1 << (LayerMask.NameToLayer("2DUI"));
        RaycastHit hit;


        // Starts from the mouse position. On mobile it is replaced by the touch whose finger ID
        // matches the rocker's, and if no touch matches, the mouse value stays.
        Vector3 vTouchPos = Input.mousePosition;
        if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player))
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.fingerId == m_uiRocker.m_nTouchID)
                {
                    Vector2 pos = touch.position;
                    vTouchPos = new Vector3(pos.x, pos.y, 0);
                    break;
                }
            }
        }

        // -- 屏幕坐标到本地化的3D坐标
        // 当GUI的Camera是正交摄像机的时候，这种转化是相对当前屏幕直接的空间位置计算的，和摄像机位置无关
        // 所以，只要你能让摄像机位置等于屏幕中心，这样算出来的结果就可以是以摄像机为原点的相对位置
        Camera uiCamera = CUIManager.Inst.GetUICamera();
        Vector3 touchPos = uiCamera.ScreenToWorldPoint(vTouchPos);
        // Converted into the area's parent space so it can be compared directly with the area's
        // localPosition.
        Vector3 localpos = m_uiRocker.m_objRockArea.transform.parent.InverseTransformPoint(touchPos);
        Vector3 dir = (localpos - m_uiRocker.m_objRockArea.transform.localPosition).normalized;

        // -- 计算移动的有效区域
        float factDis = (localpos - m_uiRocker.m_objRockArea.transform.localPosition).magnitude;
        // Inside the dead zone CheckDirection is skipped, and RefreshJoyStick is skipped too, so
        // the tank keeps the last direction it was given.
        if (factDis < fDeathRadius)
        {
            m_uiRocker.m_objRockPoint.localPosition = Vector3.zero;
        }
        else
        {
            // Example: with fActiveRadius 60, a touch 90 units right of centre puts the knob at
            // centre plus (60, 0, 0).
            if (factDis >= fActiveRadius)        // 控制摇杆只能在特定摇杆范围内移动
            {
                factDis = fActiveRadius;

                // -- 指针的具体位置应该是杆心的中心坐标 + 其在当前摇杆框中指向的方向向量*摇杆的有效半径
                Vector3 vLocalRockPanCenter = m_uiRocker.m_objRockArea.transform.localPosition + dir * factDis;
                // Only x and y follow the touch; the knob keeps its own z.
                m_uiRocker.m_objRockPoint.localPosition = new Vector3(vLocalRockPanCenter.x, vLocalRockPanCenter.y, m_uiRocker.m_objRockPoint.localPosition.z);

                // -- 摇杆如果超出框了 则摇杆框，跟随运动
                if (emSimRockerType == EM_SIMROCKER.FOLLOW)
                {
                    // addDis is the world-space gap between the finger and the clamped knob, and
                    // addDir points from the knob toward the finger. Moving the frame by that
                    // amount drags the rocker along behind the finger.
                    float addDis = (touchPos - m_uiRocker.m_objRockPoint.transform.position).magnitude;
                    Vector3 addDir = (localpos - m_uiRocker.m_objRockPoint.transform.localPosition).normalized;

                    // -- 在增加或者减少摇杆外框的距离，这样不会导致摇杆朝一个不好的方向移动.
                    m_uiRocker.transform.position = m_uiRocker.transform.position + addDis * addDir;
                }
                else if (emSimRockerType == EM_SIMROCKER.FIXED)
                {
                    // NULL
                }
                else if (emSimRockerType == EM_SIMROCKER.FIXEDPOINT)
                {

                }
            }
            else
            {
                // Within the active radius, the knob sits exactly under the finger.
                m_uiRocker.m_objRockPoint.localPosition = new Vector3(localpos.x, localpos.y, m_uiRocker.m_objRockPoint.localPosition.z);
            }


            // The direction is sent whether or not the knob was clamped; only the dead zone
            // suppresses it.
            CheckDirection(dir);
        }
    }
    /// <summary>
    /// Raycasts the UI under the mouse (Windows editor) or under each touch (mobile). A hit
    /// CUISimArrowBoard gets the screen position, and SetDir(-1) goes to m_uiArrowBoard when the
    /// release condition holds.
    /// </summary>
    private void RefreshSimRocker_New()
    {
        bSimRocker = false;
        Vector3 vTouchPos = Vector3.zero;
        GameObject touchObj = null;
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            vTouchPos = Input.mousePosition;
            RaycastHit hit;
            touchObj = UICamera.Raycast(vTouchPos, out hit) ? hit.collider.gameObject : null;
            if (touchObj != null)
            {
                CUISimArrowBoard hitArrowBoard = touchObj.GetComponent<CUISimArrowBoard>();
                if (hitArrowBoard != null)
                {
                    hitArrowBoard.SetTouchPos(vTouchPos);
                    bSimRocker = true;
                }
            }
            else
            {
                m_uiArrowBoard.SetDir(-1);
            }

        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
        {
            // Ends as the outcome of the last touch that hit a board (false) or hit nothing
            // (true). A touch on another collider leaves it unchanged, and with no touches it
            // stays true.
            bool hitRelease = true;
            for (int i = 0; i < Input.touchCount; ++i)
            {
                RaycastHit hit;
                Touch touch = Input.GetTouch(i);
                vTouchPos = touch.position;
                touchObj = UICamera.Raycast(vTouchPos, out hit) ? hit.collider.gameObject : null;
                if (touchObj != null)
                {
                    CUISimArrowBoard hitArrowBoard = touchObj.GetComponent<CUISimArrowBoard>();
                    if (hitArrowBoard != null)
                    {
                        hitRelease = false;
                        hitArrowBoard.SetTouchPos(vTouchPos);
                        nArrowTouchID = touch.fingerId;
                        bSimRocker = true;
                    }
                }
                else
                {
                    hitRelease = true;
                }

            }
            if (hitRelease)
            {
                m_uiArrowBoard.SetDir(-1);
            }
        }

    }
    /// <summary>
    /// Works in two phases. With no tracked finger, it scans every touch for one over an arrow slot
    /// and adopts that finger. Once a finger is tracked, only that finger is followed. Either way
    /// the slot under the finger is hovered and the previous one unhovered.
    /// </summary>
    private void RefreshSimArrows()
    {
        Vector3 vTouchPos = Vector3.zero;
        GameObject touchObj = null;

        bool hitNoArrow = true;
        // Search phase: hitNoArrow ends as the result of the last touch that hit an arrow slot or
        // hit nothing, and stays true when there are no touches.
        if (nArrowTouchID < 0)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                RaycastHit hit;
                Touch touch = Input.GetTouch(i);
                vTouchPos = touch.position;
                touchObj = UICamera.Raycast(vTouchPos, out hit) ? hit.collider.gameObject : null;
                if (touchObj != null)
                {
                    CUISimArrowSlot checkArrow = touchObj.GetComponent<CUISimArrowSlot>();
                    if (checkArrow != null)
                    {
                        hitNoArrow = false;
                        if (m_pPreArrow != null && m_pPreArrow != checkArrow)
                        {
                            m_pPreArrow.DoHover(false);
                        }
                        m_pPreArrow = checkArrow;

                        checkArrow.DoHover(true);
                        nArrowTouchID = touch.fingerId;
                    }
                }
                else
                {
                    hitNoArrow = true;
                }

            }

        }
        else
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                // Tracked phase: hitNoArrow becomes true only if the tracked finger is no longer
                // among the touches.
                if (touch.fingerId == nArrowTouchID)
                {
                    hitNoArrow = false;
                    vTouchPos = touch.position;
                    RaycastHit hit;
                    touchObj = UICamera.Raycast(vTouchPos, out hit) ? hit.collider.gameObject : null;
                    if (touchObj != null)
                    {
                        CUISimArrowSlot checkArrow = touchObj.GetComponent<CUISimArrowSlot>();
                        if (checkArrow != null)
                        {
                            hitNoArrow = false;
                            if (m_pPreArrow != null && m_pPreArrow != checkArrow)
                            {
                                m_pPreArrow.DoHover(false);
                            }
                            m_pPreArrow = checkArrow;

                            checkArrow.DoHover(true);
                            nArrowTouchID = touch.fingerId;
                        }
                    }
                    else
                    {
                        // When the tracked finger is over no collider, the last arrow stays
                        // hovered, so sliding off a slot does not drop the selection.
                        if (m_pPreArrow != null)
                            m_pPreArrow.DoHover(true);
                    }

                }
            }

        }


        // Clears hover and finger tracking together, so the next call starts a new search.
        if (hitNoArrow)
        {
            if (m_pPreArrow != null)
            {
                nArrowTouchID = -1;
                m_pPreArrow.DoHover(false);
                m_pPreArrow = null;
            }
        }


    }

    /// <summary>
    /// Keyboard and gamepad path. It does nothing while the rocker is dragged, outside a battle or
    /// without the player's tank, and otherwise sends a direction or a stop every frame.
    /// </summary>
    private void RefreshJoyStick()
    {
        if (bSimRocker)
            return;

        if (BattleScene.Instance == null)
            return;

        if (CTankManager.Instance.Self == null)
            return;

        bHMove = false;
        bVMove = false;

        // 光标驱动 只控制自己
        // keyboard															
        if (Input.GetAxisRaw("Horizontal") > 0.1 || Input.GetAxisRaw("Horizontal") < -0.1)
        {
            bHMove = true;
        }
        else if (Input.GetAxisRaw("Vertical") > 0.1 || Input.GetAxisRaw("Vertical") < -0.1)
        {
            bVMove = true;
        }

        float x = 0f;
        float y = 0f;
        if (bHMove)
        {
            x = Input.GetAxisRaw("Horizontal");
        }

        if (bVMove)
        {
            y = Input.GetAxisRaw("Vertical");
        }

        // With no axis input a NULL action is sent, which is how releasing the keys stops the
        // tank.
        if (!bHMove && !bVMove)
        {
            CTankManager.Instance.InputDirection((int)EM_TankActionType.EM_TankType_NULL);
        }
        else
        {
            Vector3 dir = new Vector3(x, y, 0);
            CheckDirection(dir);
        }

        // 武器发射
        if (Input.GetKeyDown(KeyCode.Joystick1Button0) || Input.GetKeyDown(KeyCode.Joystick1Button1)
            || Input.GetKeyDown(KeyCode.Joystick1Button2) || Input.GetKeyDown(KeyCode.Joystick1Button3)
            || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown((KeyCode)10)
            || Input.GetKeyDown((KeyCode)28))
        {
            m_bWeaponPress = true;
        }
        else if (Input.GetKeyUp(KeyCode.Joystick1Button0) || Input.GetKeyUp(KeyCode.Joystick1Button1)
            || Input.GetKeyUp(KeyCode.Joystick1Button2) || Input.GetKeyUp(KeyCode.Joystick1Button3)
            || Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp((KeyCode)10)
            || Input.GetKeyUp((KeyCode)28))
        {
            m_bWeaponPress = false;
            CTankManager.Instance.OverContinueInputFire();
        }

        // 暂停
        if (Input.GetKeyDown(KeyCode.Joystick1Button9) || Input.GetKeyDown(KeyCode.Joystick1Button10)
            || Input.GetKeyDown(KeyCode.Joystick1Button11) || Input.GetKeyDown(KeyCode.Joystick1Button12)
            || Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.Menu))
        {
            CUIBaseEventElements.bActive = true;
            CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Pause);
        }
    }

    /// <summary>
    /// Builds the count from two digit sprites: 23 gives "2" and "3" with the second shown, while 7
    /// gives "7" with the second hidden. The timer and scale tween then restart, so each new combo
    /// refreshes the panel.
    /// </summary>
    public void SetCombo(int nCombo)
    {
        if (nCombo < 10)
        {
            m_uiComboNum1.spriteName = nCombo.ToString();
        }
        else
        {
            m_uiComboNum1.spriteName = (nCombo/10).ToString();
        }
        m_uiComboNum2.gameObject.SetActive(nCombo >= 10);
        m_uiComboNum2.spriteName = (nCombo%10).ToString();
        m_fNowComboTime = m_fMaxComboTime;
        m_uiComboPanel.SetActive(true);
        TweenScale ts = m_uiComboPanel.GetComponent<TweenScale>();
        ts.Reset();
        ts.Play();
    }

    /// <summary>
    /// Picks the dominant axis. A tie such as (0.6, 0.6) goes to the vertical branch, and a zero or
    /// negative y there gives Down; for example, (0.6, -0.8) sends Down.
    /// </summary>
    private void CheckDirection(Vector3 dir)
    {
        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
        {
            if (dir.x > 0)
            {
                CTankManager.Instance.InputDirection((int)EM_TankActionType.EM_TankType_Inpute_Right);
            }
            else
            {
                CTankManager.Instance.InputDirection((int)EM_TankActionType.EM_TankType_Inpute_Left);
            }
        }
        else
        {
            if (dir.y > 0)
            {
                CTankManager.Instance.InputDirection((int)EM_TankActionType.EM_TankType_Inpute_Up);
            }
            else
            {
                CTankManager.Instance.InputDirection((int)EM_TankActionType.EM_TankType_Inpute_Down);
            }
        }
    }

    private void OnClickMainWeapon(GameObject go)
    {
        // 现在不需要点击回转了
    }

    public void OnClickPause(GameObject go)
    {
        // The static flag is set before the pause UI is created.
        CUIBaseEventElements.bActive = true;
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Pause);
    }

    private void OnClickShowPro(GameObject go)
    {
        // Closing the board also ends helper mode through ShowProBoard before the next helper step
        // is checked.
        ShowProBoard(false);
        CStartHelperMgr.Instance.CheckHelp(CStartHelperMgr.EMSTEP.HELPBATTLE_2);
    }

    private void OnClickShadow(GameObject go)
    {
        // The toggled state lives in the static flag, so it carries over to later battles.
        bShadowOpen = !bShadowOpen;
        SetShadow(bShadowOpen);
    }

    protected void SetShadow(bool show)
    {
        // The light is looked up by name on each call. If it is missing, neither the shadows nor
        // the button sprite change.
        GameObject objGlobaLigth = GameObject.Find("GlobalLight");
        if (objGlobaLigth != null)
        {
            Light light = objGlobaLigth.GetComponent<Light>();
            if (show)
            {
                light.shadows = LightShadows.Soft;
                m_uiShadow.spriteName = "tanke1-pic314";
            }
            else
            {
                light.shadows = LightShadows.None;
                m_uiShadow.spriteName = "tanke1-pic315";
            }
        }
    }

    public void ShowProBoard(bool show)
    {
        NGUITools.SetActive(m_objProBoard, show);
        // Hiding the board ends helper mode; showing it leaves helper mode untouched.
        if (CStartHelperMgr.Instance.bStartHelping && show == false)
        {
            CStartHelperMgr.Instance.bStartHelping = false;
        }
    }

    private void OnPressMainWeapon(GameObject go, bool state)
    {
        // Press and release of the weapon button drive the same flag as the fire keys in
        // RefreshJoyStick.
        if (state)
        {
            m_bWeaponPress = true;
        }
        else
        {
            m_bWeaponPress = false;
            CTankManager.Instance.OverContinueInputFire();
        }
    }

    public void PlayLeft(string spriteName)
    {
        m_uiSelfText.gameObject.SetActive(true);
        // Reset before Play restarts the tween from its start, even if a previous run is still
        // playing.
        m_uiSelfText.Reset();
        m_uiSelfText.GetComponent<UISprite>().spriteName = spriteName;
        m_uiSelfText.Play();
    }

    public void PlayWarning()
    {
        m_uiWarrning1.gameObject.SetActive(true);
        m_uiWarrning1.Reset();
        m_uiWarrning1.Play();

        m_uiWarrning2.gameObject.SetActive(true);
        m_uiWarrning2.Reset();
        m_uiWarrning2.Play();
    }

    public void PlayRight(string spriteName)
    {
        Debug.Log(spriteName);
        m_uiEnemyText.gameObject.SetActive(true);
        m_uiEnemyText.Reset();
        m_uiEnemyText.GetComponent<UISprite>().spriteName = spriteName;
        // Unlike PlayLeft, this reverses the tween's direction before playing.
        m_uiEnemyText.Toggle();
        m_uiEnemyText.Play();
    }

    public void PlayLeftTip(string spriteName)
    {
        m_uiTipText1.gameObject.SetActive(true);
        m_uiTipText1.Reset();
        m_uiTipText1.GetComponent<UISprite>().spriteName = spriteName;
        // The sprite is sized to its native pixels first, then scaled to 0.9 of that.
        m_uiTipText1.GetComponent<UISprite>().MakePixelPerfect();
        m_uiTipText1.transform.localScale = Vector3.one*0.9f;
        m_uiTipText1.Play();
        EventDelegate eventDelegate = new EventDelegate(OnTip1TweenOver);
        // One-shot, so the handler that hides the tip is removed after it fires and repeated calls
        // do not pile up handlers.
        eventDelegate.oneShot = true;
        m_uiTipText1.onFinished.Add(eventDelegate);
    }

    public void PlayRightTip(string spriteName)
    {
        m_uiTipText2.gameObject.SetActive(true);
        m_uiTipText2.Reset();
        m_uiTipText2.GetComponent<UISprite>().spriteName = spriteName;
        m_uiTipText2.GetComponent<UISprite>().MakePixelPerfect();
        m_uiTipText2.transform.localScale = Vector3.one * 0.9f;
        m_uiTipText2.Play();
        EventDelegate eventDelegate = new EventDelegate(OnTip2TweenOver);
        eventDelegate.oneShot = true;
        m_uiTipText2.onFinished.Add(eventDelegate);
    }

    private void OnTip1TweenOver()
    {
        m_uiTipText1.gameObject.SetActive(false);
    }

    private void OnTip2TweenOver()
    {
        m_uiTipText2.gameObject.SetActive(false);
    }

    /// <summary>
    /// The left tip is the same for all four battle types, and the right tip depends on the type
    /// and, for PVE, on whether the stage is a boss stage. Any other type shows nothing.
    /// </summary>
    public void PlayTip(BattleScene.EM_BattleType emBattleType)
    {
        switch (emBattleType)
        {
            case BattleScene.EM_BattleType.EM_BattleType_PVE:
                PlayLeftTip("w3");
                if (BattleScene.Instance.m_objCurStage.emType == CTBLInfo.EM_StageType.BOSS)
                {
                    PlayRightTip("w10");
                }
                else
                {
                    PlayRightTip("w5");
                }
                break;
            case BattleScene.EM_BattleType.EM_BattleType_Endless:
                PlayLeftTip("w3");
                PlayRightTip("w11");
                break;
            case BattleScene.EM_BattleType.EM_BattleType_Random:
                PlayLeftTip("w3");
                PlayRightTip("w6");
                break;
            case BattleScene.EM_BattleType.EM_BattleType_TopBoard:
                PlayLeftTip("w3");
                PlayRightTip("w7");
                break;
        }
    }

    /// <summary>
    /// A boss stage uses the boss track. Otherwise m_pBattleMusic is indexed by the battle type's
    /// enum value, so the array order must match that enum.
    /// </summary>
    public void PlayBgm(bool bPlay)
    {
        if (bPlay)
        {
            if (BattleScene.Instance.m_objCurStage.emType == CTBLInfo.EM_StageType.BOSS)
            {
                CAudioManager.Inst.PlayMusic(m_pBattleBossMusic, true);
            }
            else
            {
                CAudioManager.Inst.PlayMusic(m_pBattleMusic[(int)BattleScene.m_emBattleType], true);
            }
        }
        else
        {
            if (BattleScene.Instance.m_objCurStage.emType == CTBLInfo.EM_StageType.BOSS)
            {
                CAudioManager.Inst.StopMusic(m_pBattleBossMusic);
            }
            else
            {
                CAudioManager.Inst.StopMusic(m_pBattleMusic[(int)BattleScene.m_emBattleType]);
            }
        }
    }

    /// <summary>
    /// Plays without looping and keeps the returned source, which lets Update detect when the clip
    /// ends and switch to PlayBgm.
    /// </summary>
    public void PlayStart(bool bPlay)
    {
        if (bPlay)
        {
            if (BattleScene.Instance.m_objCurStage.emType == CTBLInfo.EM_StageType.BOSS)
            {
                m_pStartAudio = CAudioManager.Inst.PlayMusic(m_pBattleBossStart, false);
            }
            else
            {
                m_pStartAudio = CAudioManager.Inst.PlayMusic(m_pBattleStartMusic[(int)BattleScene.m_emBattleType], false);
            }
        }
        else
        {
            if (BattleScene.Instance.m_objCurStage.emType == CTBLInfo.EM_StageType.BOSS)
            {
                CAudioManager.Inst.StopMusic(m_pBattleBossStart);
            }
            else
            {
                CAudioManager.Inst.StopMusic(m_pBattleStartMusic[(int)BattleScene.m_emBattleType]);
            }
        }
    }

    public void OnHPChg(float fCurHP, float fMaxHP)
    {
        // Callers should pass a positive fMaxHP, because float division by zero gives NaN or
        // infinity rather than throwing.
        m_uiHPBar.value = fCurHP/fMaxHP;
    }

    public void Close()
    {
        // Clearing the start source first keeps Update from starting the looping music after the
        // HUD has stopped it.
        m_pStartAudio = null;
        PlayBgm(false);
        PlayStart(false);
    }

    public void ShowArrowTip(int nIdx, bool show)
    {
        NGUITools.SetActive(m_objArrowTips[nIdx], show);
    }

    public void ShowStorageBar(bool bShow)
    {
        NGUITools.SetActive(m_uiStorageBar.gameObject, bShow);
    }

    public void SetStorageBarValue(float fValue)
    {
        // Only the upper bound is clamped; values below zero pass through unchanged.
        fValue = Mathf.Min(1.0f, fValue);
        m_uiStorageBar.value = fValue;
    }

    /// <summary>
    /// The time is in seconds; calling it again for an active slot restarts the countdown from the
    /// new value.
    /// </summary>
    public void SetBuffStart(int nIdx, int nSecond)
    {
        m_fBuffTimes[nIdx] = nSecond;
        m_fBuffMaxTimes[nIdx] = nSecond;
        NGUITools.SetActive(m_uiBuffItems[nIdx], true);
        m_uiBuffGrid.repositionNow = true;
    }

    public void DoReloadScene()
    {
        m_uiEndlessTip.gameObject.SetActive(true);
        m_uiEndlessTip.Reset();
        m_uiEndlessTip.Play();
        EventDelegate eventDelegate = new EventDelegate(OnEndlessTipTweenOver);
        eventDelegate.oneShot = true;
        m_uiEndlessTip.onFinished.Add(eventDelegate);

        // The pause button is hidden so the game cannot be paused during the reload delay.
        NGUITools.SetActive(m_objPause, false);

        // Invoke looks the method up by name, so the string must keep matching ReloadScene.
        Invoke("ReloadScene", 3);
    }

    private void OnEndlessTipTweenOver()
    {
        m_uiEndlessTip.gameObject.SetActive(false);
    }

    private void ReloadScene()
    {
        CSceneMgr.Instance.LoadScene("BattleScene");
    }

    /// <summary>
    /// Clones the marker template under its parent, resets position and scale, and points it at the
    /// target. The clone is returned so the caller can later remove it.
    /// </summary>
    public GameObject AddPosTip(Transform target)
    {
        GameObject objPosTip = null;
        objPosTip = GameObject.Instantiate(m_objPosTipRoot) as GameObject;
        objPosTip.transform.parent = m_objPosTipParent.transform;
        objPosTip.transform.localPosition = Vector3.zero;
        objPosTip.transform.localScale = Vector3.one;
        NGUITools.SetActive(objPosTip, true);

        CUISimPosTip uiPosTip = objPosTip.GetComponent<CUISimPosTip>();
        uiPosTip.m_tranTarget = target;
        uiPosTip.Show(false);

        return objPosTip;
    }

    /// <summary>
    /// Reparents the bar and resets its scale to one under the HUD's parent transform.
    /// </summary>
    public void AddHPBar(CHPBar hpBar)
    {
        hpBar.gameObject.transform.parent = m_uiHPBarParent;
        hpBar.gameObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// A known tank ID adds add to its count; a new ID creates a slot from the template with the
    /// tank's table icon and starts its count at add.
    /// </summary>
    public void AddEnemyInfo(int nTankID, int add = 1)
    {
        if (m_dicEnemyList.ContainsKey(nTankID))
        {
            m_dicEnemyList[nTankID].SetNum(m_dicEnemyList[nTankID].m_nNum + add);
        }
        else
        {
            GameObject go = (GameObject) GameObject.Instantiate(m_uiEnemySlotRoot);
            go.transform.parent = m_uiGridEnemyList.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            CUISimEnemySlot slot = go.GetComponent<CUISimEnemySlot>();
    
            CTBLInfo.ST_Tank tankTBL = CTBLInfo.Inst.GetTank(nTankID);
            slot.SetIcon(tankTBL.strIcon);
            slot.SetNum(add);
            m_dicEnemyList.Add(nTankID, slot);
        }
    }

    /// <summary>
    /// Each call lowers the count by one. At zero or below, the slot is destroyed, its key removed
    /// and the grid re-laid out. Unknown IDs are ignored.
    /// </summary>
    public void RemoveEnemyInfo(int nTankID, int add = 1)
    {
        if (m_dicEnemyList.ContainsKey(nTankID))
        {
            m_dicEnemyList[nTankID].SetNum(m_dicEnemyList[nTankID].m_nNum - 1);
            if (m_dicEnemyList[nTankID].m_nNum <= 0)
            {
                GameObject.Destroy(m_dicEnemyList[nTankID].gameObject);
                m_dicEnemyList.Remove(nTankID);
                RefreshEnemyList();
            }
        }
    }

    public void RefreshEnemyList()
    {
        m_uiGridEnemyList.repositionNow = true;
    }

    public void SetSimRockerType(EM_SIMROCKER rockerType)
    {
        emSimRockerType = rockerType;
        // Putting the rocker back at its original position undoes any drift from FOLLOW mode when
        // the mode changes.
        m_uiRocker.transform.position = m_uiRocker.vOriginPos;
    }
}
