/*
 * Turns a screen touch into one of four directions around a centre point, which is projected to
 * screen space through the UI camera. It shows only the matching arrow and sends the direction to
 * the tank manager when a player tank exists.
 */
using UnityEngine;

public class CUISimArrowBoard : MonoBehaviour {

    public Transform m_tranCenter;

    public GameObject[] m_objArrows;

    void Start()
    {

    }

    void Update() 
    {
    }

    public void SetTouchPos(Vector3 vPos)
    {
        Vector3 vCenter = CUIManager.Inst.GetUICamera().WorldToScreenPoint(m_tranCenter.position);

        Vector3 vDir = (vPos - vCenter).normalized;

        // The larger axis wins, and a tie counts as vertical. Screen y grows upward, so 0 is
        // right, 1 is down, 2 is left and 3 is up. Example: a direction of (0.8, -0.6) gives 0.
        if (Mathf.Abs(vDir.x) > Mathf.Abs(vDir.y))
        {
            if (vDir.x > 0)
            {
                SetDir(0);
            }
            else
            {
                SetDir(2);
            }
        }
        else
        {
            if (vDir.y > 0)
            {
                SetDir(3);
            }
            else
            {
                SetDir(1);
            }
        }
    }

    public void SetDir(int nDir)
    {
        // An index with no matching arrow hides every arrow but is still sent to the tank manager.
        for (int i = 0; i < m_objArrows.Length; i++)
        {
            if (i == nDir)
            {
                NGUITools.SetActive(m_objArrows[i], true);
            }
            else
            {
                NGUITools.SetActive(m_objArrows[i], false);
            }
        }

        if (CTankManager.Instance.Self != null)
        {
            CTankManager.Instance.InputDirection(nDir);
        }
    }
}
