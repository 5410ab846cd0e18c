/*
 * A missile variant that drops a new enemy tank where it lands. It rises until above fMaxHigh,
 * jumps above either a random empty cell or the player's tank, places the warning sign, then falls
 * at a fixed 35 units per second; on reaching height zero it explodes, destroys itself and spawns
 * enemy nCapsuleID there. Destory also removes the warning sign.
 */
using UnityEngine;

public class CBulletCapsule : CBulletMissile
{
    public int nCapsuleID;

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
            // No player tank means no target, so flight pauses until one exists.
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
                        // Falls back to the player's position when no empty cell exists or the
                        // chosen cell lies in the home area.
                        if (pPos == null || BattleScene.Instance.IsInHomePos(X, Y))
                        {
                            //获取随机失败
                            m_vTargetPos = CTankManager.Instance.Self.transform.localPosition;
                            transform.localPosition = new Vector3(m_vTargetPos.x, fMaxHigh, m_vTargetPos.z);
                        }
                        else
                        {
                            // Grid X and Y map to world x and z; the target is then read back in
                            // local coordinates.
                            transform.position = new Vector3(X, fMaxHigh, Y);//去掉半格偏移
                            m_vTargetPos = transform.localPosition;
                        }
                    }
                    else
                    {
                        m_vTargetPos = CTankManager.Instance.Self.transform.localPosition;
                        transform.localPosition = new Vector3(m_vTargetPos.x, fMaxHigh, m_vTargetPos.z);
                    }
                    CreateSign(m_vTargetPos);

                    emState = EM_STATE.FLYDOWN;
                    m_vDirection = Vector3.down;
                    m_fSpeed = 35;

                }
                else
                {

                    transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.fixedDeltaTime;
                }

            }
                
            else if (emState == EM_STATE.FLYDOWN) //下降
            {
                if (transform.localPosition.y <= 0)
                {
                    Vector3 vLocalPos = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                        transform.localPosition = vLocalPos;
                    MakeEffect();
                    // Unity defers object destruction to the end of the frame, so CreateCapsule
                    // below still runs.
                    Destory();

                    CreateCapsule(vLocalPos);
                }
                else
                {
                    transform.localPosition = transform.localPosition + m_vDirection * m_fSpeed * Time.fixedDeltaTime;
                }
            }
        }
    }

    protected virtual void CreateCapsule(Vector3 vPos)
    {
        // Caps spawning at three over the stage's enemy limit: with nEnemyLimit 5 a capsule adds a
        // tank only while fewer than 8 enemies exist.
        if (CTankManager.Instance.CurEnemyCount() < BattleScene.Instance.m_objCurStage.nEnemyLimit + 3)
        {
            CTankManager.Instance.AddEnemy(nCapsuleID, 1, vPos,
                CTankBase.EM_TankType.EM_TankType_Enemy, null, false);
        }
    }
}
