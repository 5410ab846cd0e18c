/*
 * Displays a tank model on a preview screen. SetInfo removes any earlier model and instantiates
 * the tank's display prefab under m_tranTankShowRoot. When that prefab has a CTankShowSlot, the
 * tank model is placed inside it with its behaviour and colliders switched off before the show
 * starts. Clicking the backdrop hides the screen.
 */
using UnityEngine; 

public class CUITankShow : CUIBase {

    public Transform m_tranTankShowRoot;
    public GameObject m_objBox;

	// Use this for initialization
	void Start () {
        UIEventListener.Get(m_objBox).onClick = OnClickBox;
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Nothing is taken from the load data; callers pass the tank through SetInfo.
    /// </summary>
    public override void LoadComplete(object obj)
    {
    }

    public void SetInfo(int nID, int nLev = 1)
    {
        ClearTank();
        CTBLInfo.ST_Tank data = CTBLInfo.Inst.GetTank(nID, nLev);
        GameObject pRes = Resources.Load(data.strShow) as GameObject;
        if (pRes != null)
        {
            GameObject go = UnityEngine.Object.Instantiate(pRes) as GameObject;
            go.transform.parent = m_tranTankShowRoot;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            // Without a CTankShowSlot the display prefab stays, but no tank model is added.
            CTankShowSlot ts = go.GetComponent<CTankShowSlot>();
            if(ts != null)
            {
                GameObject pMatRes = Resources.Load(data.strMaterial) as GameObject;
                GameObject tank = UnityEngine.Object.Instantiate(pMatRes) as GameObject;
                tank.transform.parent = ts.m_tranTankRoot;
                tank.transform.localPosition = Vector3.zero;
                tank.transform.localScale = Vector3.one;
                tank.transform.localRotation = Quaternion.identity;
                CTankBase tub = tank.GetComponent<CTankBase>();
                tub.enabled = false;
                // Passing true also reaches inactive children, so no collider or layer is missed.
                Collider[] cs = tank.GetComponentsInChildren<Collider>(true);
                foreach (Collider c in cs)
                {
                    c.enabled = false;
                }
                Transform[] ts1 = tank.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in ts1)
                {
                    // Each transform takes the show root's layer, so the whole model sits on the
                    // same layer as the preview.
                    t.gameObject.layer = m_tranTankShowRoot.gameObject.layer;
                }
                ts.StartShow();
            }
        }
        else
        {
            Debug.LogError("Error Tank Show Info");
        }
    }

    public void ClearTank()
    {
        int nChildCount = m_tranTankShowRoot.childCount;
        // Children are destroyed from the last index down. Destroy takes effect at the end of the
        // frame, so the old model briefly exists beside the new one.
        for(int i = nChildCount - 1; i >= 0; --i)
        {
            Destroy(m_tranTankShowRoot.GetChild(i).gameObject);
        }
    }

    protected void OnClickBox(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_TankShow, false);
    }
}
