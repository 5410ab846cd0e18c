/*
 * Passes each collision with a CTankShowTerrain to that terrain's OnHit.
 */
using UnityEngine;

public class CTankShowBulletBoom : MonoBehaviour {

    void OnCollisionEnter(Collision collisionInfo) {
        CTankShowTerrain terrain = collisionInfo.gameObject.GetComponent<CTankShowTerrain>();
        if (terrain != null) {
            terrain.OnHit();
        }
    }
}
