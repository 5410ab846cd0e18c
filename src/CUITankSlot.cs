/*
 * Shows a display copy of a tank under m_tranTankRoot and turns horizontal swipes on its collider
 * into left or right steps of the tank bag. SetTankInfo clears the old model, loads the prefab
 * named in the tank table, disables its colliders and CTankBase, and moves it onto the root's
 * layer. When the root has a CTankShow, it hands over the shoot point and shoot effect and
 * restarts the show.
 */
using UnityEngine;

public class CUITankSlot : MonoBehaviour
{
    #region 成员变量
    public int nTankID;
    public Transform m_tranTankRoot;
    public Transform m_tranEffectRoot;
    public UILabel  m_uiLabelName;
    public GameObject m_objBoxCollider;
    protected Vector3 vPressDownPos;
    protected Vector3 vPressUpPos;
    /// <summary>
    /// Minimum horizontal distance, in touch position units, between press and release for a swipe.
    /// </summary>
    protected float fDragMinLerp = 15.0f;

    #endregion

    #region 成员方法

    // Use this for initialization
    void Start()
    {
        if (m_objBoxCollider != null)
        {
            UIEventListener.Get(m_objBoxCollider.gameObject).onPress = OnPressSlot;
        }
    }

    public void ClearTank()
    {
        int nCount = m_tranTankRoot.childCount;
        // Children are destroyed from the last index down. This also removes a StoragePos that
        // SetTankInfo moved up to the root.
        for (int nIndex = nCount - 1; nIndex >= 0; nIndex--)
        {
            Destroy(m_tranTankRoot.GetChild(nIndex).gameObject);
        }
    }

    public void SetTankInfo(int nID, int nLev = 1)
    {
        this.ClearTank();

        nTankID = nID;
        CTBLInfo.ST_Tank pInfo = CTBLInfo.Inst.GetTank(nID, nLev);
        if (pInfo != null)
        {
            GameObject pTank = Instantiate(Resources.Load(pInfo.strMaterial)) as GameObject;
            // Passing true includes inactive children, so no part of the copy keeps collisions,
            // and the tank behaviour is switched off below.
            Collider[] objCodis = pTank.GetComponentsInChildren<Collider>(true);
            foreach (Collider codi in objCodis)
            {
                codi.enabled = false;
            }
            CTankBase pTankFire = pTank.GetComponent<CTankBase>();
            pTankFire.enabled = false;

            // Every descendant takes the root's layer, so the whole model shares the slot's layer
            // rather than its prefab layers.
            pTank.layer = m_tranTankRoot.gameObject.layer;
            Transform[] objTrans = pTank.GetComponentsInChildren<Transform>(true);
            foreach (Transform tran in objTrans)
            {
                tran.gameObject.layer = m_tranTankRoot.gameObject.layer;
            }

            pTank.transform.parent = m_tranTankRoot;
            pTank.transform.localPosition = Vector3.zero;
            pTank.transform.localScale = Vector3.one;
            pTank.transform.localRotation = Quaternion.identity;                  
            if (m_uiLabelName != null)
            {
                m_uiLabelName.text = pInfo.strName;
            }

            CTankShow pShow = m_tranTankRoot.GetComponent<CTankShow>();

            if (pShow != null)
            {
                int nPos = pTank.transform.childCount;
                for (int nIndex = 0; nIndex < nPos; nIndex++)
                {
                    Transform tansPos = pTank.transform.GetChild(nIndex);
                    if (tansPos.name == "StoragePos")
                    {
                        // StoragePos is moved to the root and the loop stops at once. Moving it
                        // lowers childCount, so going on would skip children.
                        tansPos.parent = m_tranTankRoot;
                        pShow.shootPoint = tansPos;
                        break;
                    }
                }
                pShow.goShootEff = pTankFire.m_objShootEff;
                pShow.SetTank(pInfo);
                pShow.ReStart();
            }
        }
    }

    public void ShowRoot(bool bOpen)
    {
        NGUITools.SetActive(m_objBoxCollider.gameObject, bOpen);
        NGUITools.SetActive(m_tranTankRoot.gameObject, bOpen);
    }

    public void OnPressSlot(GameObject go, bool state)
    {
        if (state)           // 鼠标按下
        {
            vPressDownPos = UICamera.currentTouch.pos;
        }
        else
        {
            vPressUpPos = UICamera.currentTouch.pos;
            // Positive when the release is right of the press. Pressing at x 100 and releasing at
            // 120 gives 20, which passes the 15 threshold and calls OnClickLeft; releasing at 110
            // gives 10 and does nothing.
            float val = vPressUpPos.x - vPressDownPos.x;
            Debug.Log(val);

            if (Mathf.Abs(val) >= fDragMinLerp)
            {
                CUITankBag pTankBag = CUIManager.Inst.GetUIComponent<CUITankBag>(CUIManager.EM_UIList.EM_UIList_TankBag);
                if (val > 0)            // 向左滑动
                {
                    pTankBag.OnClickLeft(null);
                }
                else
                {
                    pTankBag.OnClickRight(null);
                }
            }
        }
    }
    #endregion
}
