/*
 * Turns a UI widget into a virtual joystick slot that is grabbed by a touch or left mouse press
 * and released when that press ends. While free, each frame scans for a new press: a press on this
 * object grabs it, and in FOLLOW mode a press on empty space also moves the slot under the finger
 * and grabs it. While grabbed, it watches only the grabbing finger (or mouse button) and, on
 * release, re-centres the knob and returns the slot to its starting position.
 */
using UnityEngine;

public class CUISimRockerSlot : MonoBehaviour
{
    public GameObject m_objRockArea;
    public Transform m_objRockPoint;

	[HideInInspector]
	public bool m_bPressed;
	[HideInInspector]
	public int m_nTouchID = -1;
	[HideInInspector]
	public Vector3 vOriginPos;

    void Start()
    {
        vOriginPos = transform.position;
    }

    void Update()
    {
		if (!m_bPressed)
		{
			Vector3 vScreenPos = Vector3.zero;
			GameObject objClicked = null;
			RaycastHit hit;

			// Touch input is read only on these mobile players; every other platform, including
			// the editor, uses the left mouse button.
			if (Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				for (int nTouchIdx = 0; nTouchIdx < Input.touchCount; nTouchIdx++)
				{
					Touch touch = Input.GetTouch(nTouchIdx);
					if (touch.phase == TouchPhase.Began)
					{
						vScreenPos = touch.position;
						// A null result means the touch hit no UI collider, which is the only case
						// where FOLLOW mode may move the slot.
						objClicked = UICamera.Raycast(vScreenPos, out hit) ? hit.collider.gameObject : null;
						if (objClicked == null)
						{
							if (CUISimRocker.emSimRockerType == CUISimRocker.EM_SIMROCKER.FOLLOW)
							{
								Vector3 vPos = CUIManager.Inst.GetUICamera().ScreenToWorldPoint(vScreenPos);
								transform.position = vPos;
								m_bPressed = true;
								m_nTouchID = touch.fingerId;
							}
							// Leaves the loop on the first touch that hit nothing, so later new
							// touches in the same frame are not checked.
							break;
						}
						else if (objClicked == gameObject)
						{
							m_bPressed = true;
							m_nTouchID = touch.fingerId;
							break;
						}
					}
				}
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.Mouse0))
				{
					vScreenPos = Input.mousePosition;
					objClicked = UICamera.Raycast(vScreenPos, out hit) ? hit.collider.gameObject : null;
					if (objClicked == null)
					{
						if (CUISimRocker.emSimRockerType == CUISimRocker.EM_SIMROCKER.FOLLOW)
						{
							Vector3 vPos = CUIManager.Inst.GetUICamera().ScreenToWorldPoint(vScreenPos);
							transform.position = vPos;
							m_bPressed = true;
						}
						// Returns early so that an empty-space click outside FOLLOW mode does
						// nothing.
						return;
					}
					
					if (objClicked == gameObject)
					{
						m_bPressed = true;
					}
				}
			}
			
		}
		else
		{
			if (Application.platform == RuntimePlatform.WP8Player  || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				for (int nTouchIdx = 0; nTouchIdx < Input.touchCount; nTouchIdx++)
				{
					Touch touch = Input.GetTouch(nTouchIdx);
					// Only the finger that grabbed the slot can release it; other touches are
					// ignored.
					if (touch.fingerId == m_nTouchID)
					{
						if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
						{
							// Puts the knob back at the slot centre and keeps its z depth.
							m_objRockPoint.localPosition = new Vector3(0,0,m_objRockPoint.localPosition.z);
							m_bPressed = false;
							m_nTouchID = -1;
							transform.position = vOriginPos;
						}
						break;
					}
				}
			}
			else
			{
				if (Input.GetKeyUp(KeyCode.Mouse0))
				{
					m_objRockPoint.localPosition = new Vector3(0,0,m_objRockPoint.localPosition.z);
					m_bPressed = false;
					m_nTouchID = -1;
					transform.position = vOriginPos;
				}
			}
		}
    }

	void OnPress(bool isPressed)
	{
		Debug.Log(isPressed);
	}
}
