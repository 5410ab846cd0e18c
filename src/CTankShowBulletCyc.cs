/*
 * Reverses the bullet's direction and calls OnHit whenever it strikes a CTankShowTerrain, so it
 * bounces back.
 */
using UnityEngine;

public class CTankShowBulletCyc : CTankShowBullet{
    void OnCollisionEnter(Collision collisionInfo) {
        CTankShowTerrain terrain = collisionInfo.gameObject.GetComponent<CTankShowTerrain>();
        if (terrain!=null) {
            m_vDirection = m_vDirection * -1;
            terrain.OnHit();
        }
    }
}
