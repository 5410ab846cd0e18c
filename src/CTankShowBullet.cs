/*
 * Moves a showcase bullet each frame along m_vDirection at m_fSpeed, in local or world space as
 * moveSpace selects, unless time is paused.
 */
using UnityEngine;

public class CTankShowBullet : MonoBehaviour {

    public float m_fSpeed;
    [HideInInspector]
    public Vector3 m_vDirection;
    public Space moveSpace = Space.Self;
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        OnMove();
    }

    protected virtual void OnMove() {
        if (Time.timeScale == 0) return;
        if (moveSpace == Space.Self) transform.localPosition += m_vDirection * m_fSpeed * Time.deltaTime;
        if (moveSpace == Space.World) transform.position += m_vDirection * m_fSpeed * Time.deltaTime;
    }
}
