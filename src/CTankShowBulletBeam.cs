/*
 * Shows a stationary showcase laser: pCtrl draws it between two points, an explosion spawns at the
 * far end, and the object destroys itself after fDesTime seconds.
 */
using UnityEngine;

public class CTankShowBulletBeam : CTankShowBullet {
    public CS_LaserController pCtrl;
    public GameObject m_pExplosion;
    public float fDesTime = 1f;
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        fDesTime -= Time.deltaTime;
        if (fDesTime <= 0) Destroy(gameObject);
	}

    protected override void OnMove() {}

    public void SetFrom(Vector3 from, Vector3 to) {
        pCtrl.SetFromToPos(from, to);
        MakeEffectByPos(to);
    }

    public void MakeEffectByPos(Vector3 pos) {
        GameObject explosion = Instantiate(m_pExplosion, pos, transform.rotation) as GameObject;
        // The explosion takes the beam's parent rather than becoming a child of the beam.
        explosion.transform.parent = transform.parent;
    }
}
