/*
 * A short-lived laser that never moves: OnInit skips the rigidbody impulse, OnMove does nothing,
 * and Update counts fDesTime down and calls Destory at zero. SetFrom ray-casts against the Border
 * layer to pick the beam's end point, hands both ends to pCtrll and places the explosion there.
 * ProcCollision never destroys the beam; it only damages enemy tanks and unshielded towers it
 * touches.
 */
using UnityEngine;

public class CBulletBeam : CBullet 
{
    public CS_LaserController pCtrll;

    /// <summary>
    /// Seconds the beam lives; at 1.0 it is removed on the first frame where the summed deltaTime
    /// reaches one second.
    /// </summary>
    public float fDesTime = 1.0f;

    public override void Destory()
    {
        Destroy(gameObject);

        if (m_pTank != null)
        {
            m_pTank.m_listBullets.Remove(this);
        }
    }
    protected override void OnInit()
    {
        transform.parent = BattleScene.Instance.ObjParent.transform;
        m_vDirection = Constants.GetDirectionByInt(m_nDirection);
        //出炮效果
        if (m_pMuzzleFire != null)
        {
            GameObject objExp = (GameObject)GameObject.Instantiate(m_pMuzzleFire, transform.position, transform.rotation);
            objExp.transform.parent = BattleScene.Instance.ObjParent.transform;
        }
        transform.transform.rotation = Quaternion.Euler(90, m_nDirection * 90 + 90, 0);

        CAudioManager.Inst.PlaySound(m_pSound);
    }
    void Update()
    {
        fDesTime -= Time.deltaTime;
        if (fDesTime <= 0)
        {
            Destory();
        }
    }
    protected override void OnMove()
    {
    }

    /// <summary>
    /// Like MakeEffect but at a given point, so the blast can sit on the struck tank or at the
    /// beam's end rather than at the beam's own origin.
    /// </summary>
    public void MakeEffectByPos(Vector3 pos)
    {
        GameObject objExp = (GameObject)GameObject.Instantiate(m_pExplosion, pos, transform.rotation);
        objExp.transform.parent = BattleScene.Instance.ObjParent.transform;
    }
    protected override void ProcCollision(Collision collisionInfo)
    {
        bool bDestroy = false;
        //碰撞到子弹销毁
        CBullet pBullet = collisionInfo.gameObject.GetComponent<CBullet>();
        bDestroy = pBullet != null;
        //碰撞到墙销毁
        CTerrainBase pTerrain = collisionInfo.gameObject.GetComponent<CTerrainBase>();
        bDestroy = bDestroy || pTerrain != null;

        //碰撞到空
        bDestroy = bDestroy || collisionInfo.gameObject.GetComponent<Empty>() != null;

        if (!bDestroy)
        {
            //碰撞坦克
            CTankBase pTank = null;
            bDestroy = (pTank = collisionInfo.gameObject.GetComponent<CTankBase>()) != null;
            bDestroy = bDestroy && (int)pTank.m_emType != (int)m_emBulletType; //阵营分别
            if (bDestroy)
            {
                pTank.OnHit(this);

                MakeEffectByPos(pTank.transform.position);
            }
            else
            {
                
            }
        }

        if (bDestroy)
        {
            // Reached for bullets, terrain and Empty objects too, but only a CTerrainTower with no
            // shield time left takes m_nDamage.
            CTerrainTower tower = collisionInfo.gameObject.GetComponent<CTerrainTower>();
            if(tower != null && tower.m_fShieldTime <= 0)
                tower.OnHit(m_nDamage);
        }
    }


    public void SetFrom(Vector3 from, Vector3 dir, float fLength)
    {
        // Mask with only the Border layer's bit set, so the ray ignores tanks, bullets and other
        // terrain.
        int layerMask = 1 << LayerMask.NameToLayer("Border");
        RaycastHit hit;
        Vector3 dir_n = dir.normalized;
        if (Physics.Raycast(from, dir_n, out hit, fLength, layerMask))
        {
            if (hit.collider != null)
            {
                Vector3 vHitPos = hit.point;
                if (pCtrll != null)
                {
                    pCtrll.SetFromToPos(from, vHitPos);

                    MakeEffectByPos(vHitPos);
                }
            }
        }
        else
        {
            // Nothing was hit within fLength, so the beam runs its full length along the
            // normalised direction.
            Vector3 vHitPos = from + dir_n * (fLength);
            pCtrll.SetFromToPos(from, vHitPos);

            MakeEffectByPos(vHitPos);
        }
    }
}
