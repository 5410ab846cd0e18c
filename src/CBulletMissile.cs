/*
 * Drives a shot that flies straight up, then comes down on a chosen spot. OnInit sets FLYUP,
 * points up and gives the rigidbody an upward impulse; OnMove rises until the local height passes
 * fMaxHigh, then moves the shot straight above the target, shows the warning sign through
 * CreateSign, switches to FLYDOWN and falls at fDownSpeed. At height zero it explodes and Destory
 * removes both the shot and the sign. GetTargetPos picks the target and, with bFollow, keeps the
 * falling shot over that target's x and z.
 */
using UnityEngine;

public class CBulletMissile : CBullet
{
    public enum EM_STATE
    {
        FLYUP,
        FLYDOWN,
    }
    public GameObject m_objEffectSign;//爆炸提示效果
    public bool bFollow;      //true：跟随追踪  false：不会追踪
    protected GameObject objFollowTarget;  //跟随的目标
    [HideInInspector]
    public bool m_bRandomPos;

    protected EM_STATE m_emState;
    public EM_STATE emState { get { return m_emState; } set { m_emState = value; } }
    protected Vector3 m_vTargetPos;
    public float fMaxHigh = 50;//固定升入高度
    public float fDownSpeed = 35; //掉落速度
    protected GameObject m_objCurSign;

    protected override void OnInit()
    {
        emState = EM_STATE.FLYUP;
        transform.parent = BattleScene.Instance.ObjParent.transform;
        m_vDirection = Vector3.up;
        //出炮效果
        if (m_pMuzzleFire != null)
        {
            GameObject objExp = (GameObject)GameObject.Instantiate(m_pMuzzleFire, transform.position, transform.rotation);
            objExp.transform.parent = BattleScene.Instance.ObjParent.transform;
        }

        rigidbody.AddForce(m_vDirection * m_fSpeed, ForceMode.Impulse);

        transform.transform.rotation = Quaternion.Euler(0, 0, 0);

        CAudioManager.Inst.PlaySound(m_pSound);
    }
    public override void Destory()
    {
        Destroy(gameObject);

        if (m_objCurSign != null)
        {
            Destroy(m_objCurSign);
            m_objCurSign = null;
        }
        if (m_pTank != null)
        {
            m_pTank.m_listBullets.Remove(this);
        }
    }
    protected override void OnMove()
    {
        if (Time.timeScale > 0)
        {
            // Flight waits while no player tank exists, since targeting reads it.
            if (CTankManager.Instance.Self == null)
            {
                return;
            }
            if (emState == EM_STATE.FLYUP) //上升
            {
                if (transform.localPosition.y > fMaxHigh) //固定高度
                {
                    if (m_bRandomPos) //随机位置
                    {
                        CTerrainManager.ST_TerrainPos pPos = CTerrainManager.Instance.GetRandomEmptyPos(); //随机位置
                        int X = pPos != null ? pPos.nX : 0;
                        int Y = pPos != null ? pPos.nY : 0;
                        // A missing empty cell or one in the home area falls back to GetTargetPos.
                        if (pPos == null || BattleScene.Instance.IsInHomePos(X, Y))
                        {
                            //获取随机失败
                            m_vTargetPos = GetTargetPos();
                            transform.localPosition = new Vector3(m_vTargetPos.x, fMaxHigh, m_vTargetPos.z);
                        }
                        else
                        {
                            // Grid X and Y become world x and z; m_vTargetPos is then read back in
                            // local coordinates.
                            transform.position = new Vector3(X, fMaxHigh, Y);//去掉半格偏移
                            m_vTargetPos = transform.localPosition;
                        }
                    }
                    else
                    {
                        m_vTargetPos = GetTargetPos();
                        transform.localPosition = new Vector3(m_vTargetPos.x, fMaxHigh, m_vTargetPos.z);
                    }
                    CreateSign(m_vTargetPos);

                    // From here the shot falls at fDownSpeed with its model turned nose-down.
                    emState = EM_STATE.FLYDOWN;
                    m_vDirection = Vector3.down;
                    m_fSpeed = fDownSpeed;
                    //调整方向
                    transform.up = Vector3.down;

                }
                else
                {

                    transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.deltaTime;
                }

            }

            else if (emState == EM_STATE.FLYDOWN) //下降
            {
                // Reaching or passing height zero clamps y to 0 so the explosion appears at ground
                // level.
                if (transform.localPosition.y <= 0)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                    MakeEffect();
                    Destory();
                }
                else
                {
                    transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.deltaTime;
                    if (bFollow && objFollowTarget != null)
                    {
                        // With bFollow the x and z are replaced by the target's each frame, so
                        // only the height follows the fall.
                        transform.localPosition = new Vector3(objFollowTarget.transform.localPosition.x, transform.localPosition.y, objFollowTarget.transform.localPosition.z);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 创建信号
    /// </summary>
    /// <param name="vPos"></param>
    protected virtual void CreateSign(Vector3 vPos)
    {
        if (m_objEffectSign != null)
        {
            // The sign sits at ground height under the target; Destory removes it together with
            // the missile.
            m_objCurSign = (GameObject)GameObject.Instantiate(m_objEffectSign, new Vector3(vPos.x, 0, vPos.z), Quaternion.identity);
        }
    }

    protected virtual Vector3 GetTargetPos()
    {
       
        // Enemy missiles always aim at the player's tank and follow it.
        if (m_emBulletType == EM_BulletType.EM_BulletType_Enemy)
        {
            objFollowTarget = CTankManager.Instance.Self.gameObject;
            return CTankManager.Instance.Self.transform.localPosition;
        }
        else
        {
            // Player missiles take the first non-null tank from the Enemys dictionary, in its
            // enumeration order.
            foreach(CTankBase enemy in CTankManager.Instance.Enemys.Values)
            {
                if(enemy != null)
                {
                    objFollowTarget = enemy.gameObject;
                    return enemy.transform.localPosition;
                }
            }
            // With no living enemy a random empty cell is used; its y of fMaxHigh is ignored
            // because callers only read x and z.
            CTerrainManager.ST_TerrainPos pPos = CTerrainManager.Instance.GetRandomEmptyPos(); //随机位置
            // With no empty cell either, the missile comes down where it is.
            return pPos != null ? new Vector3(pPos.nX, fMaxHigh, pPos.nY) : transform.localPosition;
        }
    }
}
