/*
 * A mortar shell that climbs straight up from where it was fired, is moved above its landing point
 * once it passes fMaxHigh, and then falls at fDownSpeed until it reaches ground height. OnInit
 * starts the climb, and OnMove runs the two-phase state machine held in m_emState. On landing,
 * MakeMortarEffect spawns one, five or nine stationary blast bullets around the impact. Destory
 * then removes the shell, its ground marker and its entry in the owner tank's bullet list. The
 * landing point comes from GetTargetPos, or from a random empty terrain cell when m_bRandomPos is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBulletMortar : CBullet
{
    //子炮灰的Obj
    public GameObject m_objEffectSign;
    //第二个Effect的Obj，会产生多个
    public GameObject m_objBoomFire;

    public enum EM_STATE
    {
        FLYUP = 0,  //飞天到某个高度
        FLYDOWN = 1, //下降
    }

    //记录飞到天末的位置.
    [HideInInspector]
    public Vector3 vTargetPos;

    //记录目标坦克
    [HideInInspector]
    public Transform transfTarget;

    //判断是否是随机的飞机投弹
    [HideInInspector]
    public bool m_bRandomPos = false;

    //自身状态
    protected EM_STATE m_emState = EM_STATE.FLYUP;

    //子炮灰
    protected GameObject m_objCurSign = null;

    //飞弹下落时的目标点，可以动态的
    protected Vector3 m_vDownTargetPos;

    public enum EM_BOOMTYPE
    {
        ONE = 0,    //只有中间
        FIVE = 1,   //交叉5个
        NINE = 2,   //9个
    }

    /// <summary>
    /// Both limits are checked against the shell's local y under ObjParent: the climb ends above
    /// fMaxHigh and the fall ends at 0.
    /// </summary>
    public float      fMaxHigh        = 50f;     //飞弹飞达的最大高度
    public float      fDownSpeed      = 35f;     //飞弹下降的速度

    //产生的特效的类型
    public EM_BOOMTYPE emBoomType = EM_BOOMTYPE.FIVE;

    //对外的状态属性.
    public EM_STATE emState
    {
        get
        {
            return m_emState;
        }
        set
        {
            m_emState = value;
        }
    }

    //初始化的方法，生成所有的Effect，并控制方向
    protected override void OnInit()
    {
        //设置为飞天的方法.
        this.emState = EM_STATE.FLYUP;
        // The shell is reparented before it moves, so the localPosition checks in OnMove are
        // relative to ObjParent.
        transform.parent = BattleScene.Instance.ObjParent.transform;
        // Up is used both for the launch impulse and for the hand-applied movement of the climb
        // phase.
        m_vDirection = Vector3.up;
        //产生开火的effect
        if (m_pMuzzleFire != null)
        {
            GameObject objFire = (GameObject)GameObject.Instantiate(m_pMuzzleFire, transform.position, transform.rotation);
            objFire.transform.parent = BattleScene.Instance.ObjParent.transform;
        }

        //给子弹一个飞出去的方向的一个速度  
        rigidbody.AddForce(m_vDirection * m_fSpeed, ForceMode.Impulse);

        //设置开火子弹的初始方向.  
        transform.transform.rotation = Quaternion.Euler(0, 0, 0);

        //播放子弹发射的声音.  
        CAudioManager.Inst.PlaySound(m_pSound);
    }

    //函数结束自动删除子弹
    public override void Destory()
    {
        //删除烟雾和炸弹，所以两个类要单独写。
        GameObject.Destroy(this.gameObject);
        // The marker is a separate object, so it is destroyed here as well, and clearing the field
        // stops a second call from destroying it again.
        if (m_objCurSign != null)
        {
            GameObject.Destroy(m_objCurSign);
            m_objCurSign = null;
        }
        //从子弹列表中删除这个子弹
        if (m_pTank != null)
            m_pTank.m_listBullets.Remove(this);
    }

    protected override void OnMove()
    {
        // While the game is paused or the player's tank is absent, the shell hangs in place in
        // either phase.
        if (Time.timeScale > 0 && CTankManager.Instance.Self != null)
        {
            // In the climb phase the shell is teleported once local y passes fMaxHigh, so the
            // climb only sets the timing; the landing spot is decided at that moment.
            if (m_emState == EM_STATE.FLYUP)
            {
                //如果到达顶端的话，在随机赋值一个位置，重新的飞机机
                if (transform.localPosition.y > fMaxHigh)
                {
                    //如果是随机的飞机产生的随机弹.
                    if (m_bRandomPos)
                    {
                        var pPos = CTerrainManager.Instance.GetRandomEmptyPos();
                        int nX = pPos != null ? pPos.nX : 0;
                        int nY = pPos != null ? pPos.nY : 0;
                        Debug.Log("RandomPos: " + nX + "  " + nY);
                        // A missing random cell, or one inside the home area, falls back to the
                        // normal target, so a random drop never uses a home cell.
                        if (pPos == null || BattleScene.Instance.IsInHomePos(nX, nY))
                        {
                            m_vDownTargetPos = GetTargetPos();
                            transform.localPosition = new Vector3(m_vDownTargetPos.x, fMaxHigh, m_vDownTargetPos.z);
                        }
                        else
                        {
                            // The cell's nX and nY become world x and z, and the resulting local
                            // position is read back as the landing point.
                            transform.position = new Vector3(nX, fMaxHigh, nY);
                            m_vDownTargetPos = transform.localPosition;
                        }
                    }
                    else
                    {
                        m_vDownTargetPos = GetTargetPos();
                        transform.localPosition = new Vector3(m_vDownTargetPos.x, fMaxHigh, m_vDownTargetPos.z);
                    }
                    //产生地面提示.
                    if (transfTarget != null)
                    {
                        // The ground marker only appears when a target transform exists, and it
                        // marks where the shell comes down.
                        CreateSign(m_vDownTargetPos);
                    }
                    // From here on OnMove takes the fall branch, moving down at fDownSpeed instead
                    // of the launch speed.
                    emState = EM_STATE.FLYDOWN;
                    //重置一下速度，在自身移动的时候使用m_fSpeed值.
                    m_vDirection = Vector3.down;
                    m_fSpeed = fDownSpeed;
                }
                else
                {
                    transform.localPosition += m_vDirection * m_fSpeed * Time.deltaTime;
                }
            }
            else
            {
                // On landing, the shell is snapped to height 0 so that any overshoot from the last
                // frame is removed before the blasts and destruction.
                if (transform.localPosition.y <= 0)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                    MakeMortarEffect();
                    Destory();
                }
                else
                {
                    transform.localPosition += m_vDirection * m_fSpeed * Time.deltaTime;
                }
            }
        }
    }

    //产生地面提示
    public void CreateSign(Vector3 vPos)
    {
        if (m_objEffectSign != null)
        {
            m_objCurSign = (GameObject)GameObject.Instantiate(m_objEffectSign, new Vector3(vPos.x, 0, vPos.z), Quaternion.identity);
        }
    }

    //得到目标点，由于可能目标点的目标移动，所以动态的取得.
    protected virtual Vector3 GetTargetPos()
    {
        // Without a target transform, the stored vTargetPos is returned unchanged. With one, the
        // target's current world position is read at the apex, so a moving target is followed
        // until then, and x and z are rounded to whole units: (3.6, 0, -1.2) gives (4, 0, -1).
        if (transfTarget == null)
        {
            return vTargetPos;
        }

        Vector3 vRet = transfTarget.position;
        vRet.x = Mathf.RoundToInt(vRet.x);
        vRet.z = Mathf.RoundToInt(vRet.z);
        return vRet;
    }

    //产生炸弹的爆炸效果
    protected void MakeMortarEffect()
    {
        // The blasts are centred on the shell's x and z at ground level and offset from there by
        // whole units.
        Vector3 vPos = new Vector3(transform.position.x, 0, transform.position.z);
        switch (emBoomType)
        {
            case EM_BOOMTYPE.ONE:
                {
                    CreateBoom(vPos);
                    break;
                }
            case EM_BOOMTYPE.FIVE:
                {
                    CreateBoom(vPos);
                    for (int i = 0; i < 4; i++)
                    {
                        // For i = 0..3 this gives (0,0,1), (1,0,0), (0,0,-1) and (-1,0,0), a plus
                        // shape around the centre blast.
                        Vector3 vDelPos = new Vector3((2 - i) * (i % 2), 0, (1 - i) * (1 - i % 2));
                        CreateBoom(vPos + vDelPos);
                    }
                    break;
                }
            case EM_BOOMTYPE.NINE:
                {
                    for (int i = 0; i < 9; i++)
                    {
                        // i % 3 gives the columns -1..1 and i / 3 the rows 1..-1. So i = 0 is
                        // (-1,1), i = 4 is the centre and i = 8 is (1,-1), filling a 3×3 square.
                        int nXDel = -1 + i % 3;
                        int nZDel = 1 - i / 3;
                        Vector3 vDelPos = new Vector3(nXDel, 0, nZDel);
                        CreateBoom(vPos + vDelPos);
                    }
                    break;
                }

        }

    }

    //创建爆炸的方法.
    private void CreateBoom(Vector3 pos)
    {
        if (m_objBoomFire != null)
        {
            GameObject boomFire = (GameObject)GameObject.Instantiate(m_objBoomFire, pos, Quaternion.identity);
            // Each blast is itself a bullet that keeps the shell's direction, side and damage but
            // has speed 0 and no owner tank, so it stays where it spawned and sits in no tank's
            // bullet list.
            CBullet bullet = boomFire.GetComponent<CBullet>();

            //进行设置属性
            bullet.m_nDirection = m_nDirection;
            bullet.m_emBulletType = m_emBulletType;
            bullet.m_nLevel = 1;
            //不设置父亲不一定能删除bullet.
            bullet.m_pTank = null;
            bullet.m_nDamage = m_nDamage;
            bullet.m_fSpeed = 0f;
        }
    }
}
