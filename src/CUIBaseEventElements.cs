/*
 * Drives a pointer-style touch tip over the NGUI interface from axis and key input, on the editor
 * and mobile players. Each frame, Update runs four steps in order. CheckInput reads the confirm
 * and drag-mode keys, RefreshTip moves either the tip or the current draggable panel by the axes,
 * CheckShow hides an idle tip after a countdown, and CheckTarget raycasts from the tip onto the
 * "2DUI" layer to pick the element under it. SetTarget fits the highlight sprite over that element
 * and records its kind in emEventType, which OnEvent later uses to send a click or focus an input.
 * The static bActive switch is shared by every instance.
 */
using UnityEngine;

	public class CUIBaseEventElements : MonoBehaviour
	{
		/// <summary>
		/// The kind of element under the tip. SetTarget sets it, and OnEvent reads it to decide how
		/// a confirm press is delivered.
		/// </summary>
		protected enum EventType
		{
			None,
			Button,
			ImgButton,
			ActToggle,
			Sprite,
			Input,
			EventListener,
		}

		/// <summary>
		/// Static, so clearing it through bActive turns off the tip on every instance at once.
		/// </summary>
		static protected bool m_bActive = true;
		static public bool bActive
		{
			get { return m_bActive; }
			set { m_bActive = value; }
		}

		/// <summary>
		/// Meaningful only while objTargetEle is non-null, because CheckTarget resets it to None
		/// whenever no target is kept.
		/// </summary>
		protected EventType emEventType = EventType.None;
		
		public GameObject		objTouchTip;
		public TweenAlpha		twnAlpha;
		public UISprite			uiEventActvie;
		
		public GameObject		objTargetEle;
		public UIDraggablePanel uiDragPanel;

		/// <summary>
		/// CheckInput sets this while the drag key is held. In this mode the axes scroll
		/// uiDragPanel instead of moving the tip.
		/// </summary>
		public bool				bDragMode = false;

		public float			fHSpeed = 1.0f;
		public float			fVSpeed = 1.0f;
		public float			fMoveSensation = 1.0f;
		/// <summary>
		/// Seconds the tip stays visible after axis input stops. CheckShow counts it down, and
		/// fCurWaitTime holds the remaining time.
		/// </summary>
		public float			fWaitTime = 5.0f;
		protected bool			bTipActive = false;
		protected float			fCurWaitTime = 0.0f;

		void Start()
		{
			DontDestroyOnLoad(this.gameObject);
		}

		void Update()
		{
			// While the switch is off, the tip and highlight are hidden and no input is processed
			// at all, including confirm presses.
			if (!bActive)
			{
				if (objTouchTip.activeSelf)
				{
					NGUITools.SetActive(objTouchTip, false);
				}
				if (uiEventActvie.gameObject.activeSelf)
				{
					NGUITools.SetActive(uiEventActvie.gameObject, false);
				}
				// Cleared with the pointer, so input after the switch comes back shows it again.
				bTipActive = false;
				return;
			}

			// Unscaled time keeps the pointer moving and the hide countdown running while
			// Time.timeScale is zero.
			float deltaTime = Time.unscaledDeltaTime;
			// On any other platform nothing below runs, so the tip neither moves nor targets
			// anything.
			if (Application.platform == RuntimePlatform.WindowsEditor
				|| Application.platform == RuntimePlatform.Android
				|| Application.platform == RuntimePlatform.IPhonePlayer 
				|| Application.platform == RuntimePlatform.WP8Player)
			{
				// Order matters here. Drag mode is updated before the move, and CheckTarget runs
				// last so it raycasts from the tip's new position.
				CheckInput(deltaTime);
				RefreshTip(deltaTime);
				CheckShow(deltaTime);
				CheckTarget(deltaTime);
			}

		}

		protected void RefreshTip(float delta)
		{
			bool bCheckH = false;
			bool bCheckV = false;
			// A dead zone of 0.1 on each raw axis; smaller readings count as no input.
			if (Input.GetAxisRaw("Horizontal") > 0.1f || Input.GetAxisRaw("Horizontal") < -0.1f)
				bCheckH = true;
			if (Input.GetAxisRaw("Vertical") > 0.1f || Input.GetAxisRaw("Vertical") < -0.1f)
				bCheckV = true;
			
			// The step is speed × delta × fMoveSensation with the axis sign, so only the axis
			// direction matters, not its magnitude. For example, with fHSpeed 1, fMoveSensation 1
			// and a 0.016 s frame, pushing right moves the tip 0.016 units per frame.
			float hDelta = (bCheckH ? fHSpeed * delta * fMoveSensation : 0.0f) *
							(Input.GetAxisRaw("Horizontal") > 0 ? 1 : -1);
			float vDelta = (bCheckV ? fVSpeed * delta * fMoveSensation : 0.0f) *
								(Input.GetAxisRaw("Vertical") > 0 ? 1 : -1);


			if (bDragMode)
			{
				if (uiDragPanel != null)
				{
					Vector3 tipNewPt = new Vector3(hDelta, vDelta, 0.0f);
					// The step is multiplied by the panel's scale before it is applied to the
					// panel.
					tipNewPt.Scale(uiDragPanel.scale);

					uiDragPanel.MoveRelative(tipNewPt);
					// Keeps the scrolled contents within the panel's bounds after each step.
					uiDragPanel.RestrictWithinBounds(true);
				}	
			}
			else
			{
				// The tip is moved in its parent's space, then converted to UI camera viewport
				// coordinates so it can be kept on screen.
				Vector3 newPt = objTouchTip.transform.localPosition + new Vector3(hDelta, vDelta, 0.0f);
				Vector3 worldPos = objTouchTip.transform.parent.TransformPoint(newPt);
				Vector3 finalPos = CUIManager.Inst.GetUICamera().WorldToViewportPoint(worldPos);
		
				// Only an axis that leaves the 0–1 viewport range is clamped, and its lower limit
				// is 0.02. A tip pushed to x = -0.3 lands at x = 0.02, while a y of 0.5 is kept.
				if (finalPos.x > 1.0f || finalPos.x < 0.0f || finalPos.y > 1.0f || finalPos.y < 0.0f)
				{
					if (finalPos.x > 1.0f || finalPos.x < 0.0f)
						finalPos = new Vector3(Mathf.Clamp(finalPos.x, 0.02f, 1.0f), finalPos.y, finalPos.z);
					if (finalPos.y > 1.0f || finalPos.y < 0.0f)
						finalPos = new Vector3(finalPos.x, Mathf.Clamp(finalPos.y, 0.02f, 1.0f), finalPos.z);
				}
				
				worldPos = CUIManager.Inst.GetUICamera().ViewportToWorldPoint(finalPos);
				newPt = objTouchTip.transform.parent.InverseTransformPoint(worldPos);
				objTouchTip.transform.localPosition = newPt;

				// Any axis input shows the tip and resets the countdown, and when input stops the
				// countdown starts from fWaitTime. bTipActive therefore means input is arriving,
				// not that the tip is visible.
				if (bCheckH || bCheckV)
				{
					if (!bTipActive)
					{
						NGUITools.SetActive(objTouchTip, true);
						bTipActive = true;
						fCurWaitTime = 0.0f;
					}
				}
				else
				{
					if (bTipActive)
					{
						bTipActive = false;
						fCurWaitTime = fWaitTime;
					}
				}
			}
			
		}

		protected void CheckShow(float delta)
		{
			// The countdown runs only while no input is arriving, drag mode is off and nothing is
			// targeted, so a tip resting on an element stays visible.
			if (!bTipActive && !bDragMode)
			{
				if (fCurWaitTime > 0.0f && objTargetEle == null)
				{
					fCurWaitTime -= delta;
					if (fCurWaitTime <= 0.0f)
					{
						NGUITools.SetActive(objTouchTip, false);
					}
				}
			}
		}

		protected void CheckInput(float delta)
		{
			// Confirm fires only on the frame a key goes down, and only when CheckTarget kept a
			// target on the previous frame.
			if (Input.GetKeyDown(KeyCode.Joystick1Button0) ||
			    Input.GetKeyDown(KeyCode.Space) ||
			    Input.GetKeyDown((KeyCode)10) ||
			    Input.GetKeyDown((KeyCode)28))
			{
				if (objTargetEle != null)
				{
					OnCurEvent();
				}
			}
			// Drag mode follows the key being held: pressing turns it on, releasing turns it off.
			if (Input.GetKeyDown(KeyCode.Joystick1Button1) ||
				Input.GetKeyDown(KeyCode.Z) ||
				Input.GetKeyDown(KeyCode.Menu)
				)
			{
				bDragMode = true;
			}
			if (Input.GetKeyUp(KeyCode.Joystick1Button1) ||
				Input.GetKeyUp(KeyCode.Z) ||
				Input.GetKeyUp(KeyCode.Menu)
				)
			{
				bDragMode = false;
			}
		}

		protected void CheckTarget(float delta)
		{
			// Only colliders on the "2DUI" layer are hit, by a ray cast along +Z from the tip's
			// world position for up to 10000 units.
			int layerMask = (1 << LayerMask.NameToLayer("2DUI"));

			Vector3 emitPt = objTouchTip.transform.position;
			
			bool bCheck = false;
			bool bDragPanel = false;

			RaycastHit hit;
			if (Physics.Raycast(emitPt, Vector3.forward, out hit, 10000, layerMask))
			{
				if (hit.collider != null)
				{
					// SetTarget fits the highlight and sets emEventType as a side effect, even
					// when the result is discarded below.
					bCheck = SetTarget(hit.transform.gameObject);
					
					// Hitting draggable contents makes their panel the one drag mode scrolls. If
					// the hit point lies outside the panel's visible area, the element is dropped
					// as a target, so clipped items cannot be confirmed.
					UIDragPanelContents dragPanelcontents = hit.transform.GetComponent<UIDragPanelContents>();
					if (dragPanelcontents != null)
					{
						uiDragPanel = dragPanelcontents.draggablePanel;
						bDragPanel = true;

						if (uiDragPanel != null && !uiDragPanel.panel.IsVisible(hit.point))
						{
							bCheck = false;
							SetTarget(null);
						}

					}

					
				}
			}

			// Anything not confirmed this frame is reset: the target, the drag panel and the event
			// type. The highlight's visibility follows bCheck.
			objTargetEle = (bCheck ? hit.transform.gameObject : null);
			uiDragPanel = (bDragPanel ? uiDragPanel : null);
			emEventType = (bCheck ? emEventType : EventType.None);
			NGUITools.SetActive(uiEventActvie.gameObject, bCheck);

		}

		/// <summary>
		/// Tests the target's components in a fixed order, and the first match wins: button, image
		/// button, input, toggle, scroll bar child, sprite with listener, then bare listener.
		/// Matched widgets get the highlight sized over them, drawn 5 depth units above where depth
		/// is set. Returns false for null, for a scroll bar's child and for an object with none of
		/// these components.
		/// </summary>
		public bool SetTarget(GameObject target)
		{
			if (target == null)
			{
				return false;
			}

			UIButton tmpBtn = target.GetComponent<UIButton>();
			if (tmpBtn != null)
			{
				GameObject tmpTarget = tmpBtn.tweenTarget;
				UIWidget tmpPic = tmpTarget.GetComponent<UIWidget>();
				uiEventActvie.width = tmpPic.width;
				uiEventActvie.height = tmpPic.height;
				uiEventActvie.depth = tmpPic.depth + 5;
				uiEventActvie.transform.position = tmpPic.transform.position;
				uiEventActvie.transform.localScale = Vector3.one;
				emEventType = EventType.Button;

				return true;
			}

			UIImageButton tmpImgBtn = target.GetComponent<UIImageButton>();
			if (tmpImgBtn != null)
			{
				GameObject tmpTarget = tmpImgBtn.target.gameObject;
				UIWidget tmpPic = tmpTarget.GetComponent<UIWidget>();
				uiEventActvie.width = tmpPic.width;
				uiEventActvie.height = tmpPic.height;
				uiEventActvie.depth = tmpPic.depth + 5;
				uiEventActvie.transform.position = tmpPic.transform.position;
				uiEventActvie.transform.localScale = Vector3.one;
				emEventType = EventType.ImgButton;

				return true;
			}

			

			UIInput tmpInput = target.GetComponent<UIInput>();
			if (tmpInput != null)
			{
				// Either branch below overwrites these defaults.
				int width = 1;
				int height = 1;
				int depth = 1;
				Vector3 pos = tmpInput.transform.position;
				// The highlight covers the first child sprite found, or the input's label when
				// there is no sprite.
				UISprite tmpUiSpr = tmpInput.GetComponentInChildren<UISprite>();
				if (tmpUiSpr == null)
				{
					UILabel tmpUILabel = tmpInput.label;
					width = tmpUILabel.width;
					height = tmpUILabel.height;
					depth = tmpUILabel.depth;
					pos = tmpUILabel.transform.position;
				}
				else
				{
					width = tmpUiSpr.width;
					height = tmpUiSpr.height;
					depth = tmpUiSpr.depth;
					pos = tmpUiSpr.transform.position;
				}
				
				uiEventActvie.width = width;
				uiEventActvie.height = height;
				uiEventActvie.depth = depth + 5;
				uiEventActvie.transform.position = pos;
				uiEventActvie.transform.localScale = Vector3.one;
				emEventType = EventType.Input;

				return true;
			}
			
			CUIAcToggle tmpBtnTog = target.GetComponent<CUIAcToggle>();
			if (tmpBtnTog != null)
			{
				UISprite tmpTarget = tmpBtnTog.m_uiToggle;
				uiEventActvie.width = tmpTarget.width;
				uiEventActvie.height = tmpTarget.height;
				uiEventActvie.depth = tmpTarget.depth + 5;
				uiEventActvie.transform.position = tmpTarget.transform.position;
				uiEventActvie.transform.localScale = Vector3.one;
				emEventType = EventType.ActToggle;

				return true;
			}


			// A scroll bar's children are refused before the sprite check, so scroll bar parts
			// never become targets.
			if (target.transform.parent != null)
			{
				UIScrollBar tmpParentScrollBar = target.transform.parent.GetComponent<UIScrollBar>();
				if (tmpParentScrollBar != null)
				{
					emEventType = EventType.None;
					return false;
				}
			}


			UISprite tmpUiSper = target.GetComponent<UISprite>();
			if (tmpUiSper != null)
			{
				UIEventListener tmpListener = tmpUiSper.GetComponent<UIEventListener>();
				if (tmpListener != null)
				{
					uiEventActvie.width = tmpUiSper.width;
					uiEventActvie.height = tmpUiSper.height;
					uiEventActvie.transform.localScale = Vector3.one;
					uiEventActvie.transform.position = tmpUiSper.transform.position;
					emEventType = EventType.Sprite;

					return true;
				}
			}


			UIEventListener tmpListener1 = target.GetComponent<UIEventListener>();
			if (tmpListener1 != null)
			{
				// A bare listener gets a zero-size, zero-scale highlight, so it becomes a target
				// without showing an outline.
				uiEventActvie.width = 0;
				uiEventActvie.height = 0;
				uiEventActvie.transform.localScale = Vector3.zero;
				uiEventActvie.transform.position = tmpListener1.transform.position;
				emEventType = EventType.ActToggle;
				
				return true;
			}

			return false;
		}

		/// <summary>
		/// Public entry for a confirm press, delivered to the target kept by the last CheckTarget.
		/// </summary>
		public virtual void OnCurEvent()
		{
			OnEvent(objTargetEle);
		}

		protected virtual void OnEvent(GameObject ele)
		{
			if (ele == null)
			{
				return ;
			}
			// Inactive objects are ignored, so a hidden element kept from the last raycast cannot
			// be triggered.
			if (!NGUITools.GetActive(ele))
			{
				return ;
			}
			switch (emEventType)
			{
				case EventType.Button:
				case EventType.ImgButton:
				case EventType.ActToggle:
				case EventType.Sprite:
				case EventType.EventListener:
					{
						// Clickable kinds receive NGUI's "OnClick" message, so the same handlers
						// run as for a tap.
						objTargetEle.SendMessage("OnClick");
					}
					break;
				case EventType.Input:
					{
						UIInput tmpInput = objTargetEle.GetComponent<UIInput>();
						// An input is focused rather than clicked, so it starts taking text.
						tmpInput.selected = true;
					}
					break;
			}
		}
	}
