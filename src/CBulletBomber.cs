/*
 * A shot that ignores straight flight: OnMove counts bBomberTime down and, once it reaches zero,
 * spawns its explosion lifted 0.3 units and destroys itself.
 */
using UnityEngine;

public class CBulletBomber : CBullet
{
    public float bBomberTime = 0.1f;

    protected override void OnMove()
    {
        bBomberTime -= Time.deltaTime;
        if (bBomberTime <= 0)
        {
            MakeBoomEffect();
            Destory();
        }
    }

    void MakeBoomEffect()
    {
        GameObject objExp = (GameObject)GameObject.Instantiate(m_pExplosion, transform.position, transform.rotation);
        objExp.transform.parent = BattleScene.Instance.ObjParent.transform;

        objExp.transform.position += Vector3.up*0.3f;
    }

}
