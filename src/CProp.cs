/*
 * A pickup that applies its table-defined effect to whichever side's tank drives into it. InitData
 * must run first to copy the prop row, its type and its parameter string. OnTriggerEnter then
 * destroys the pickup, dispatches on the type to a Self* or Enemy* helper, shows the prop's text
 * on the left or right of the UISimRock panel and plays the sound. The helpers read m_strParam as
 * a duration or a repair amount and act on the player tank, on each enemy tank or, for Stop, also
 * on the terrain towers.
 */
using UnityEngine;
using System.Collections.Generic;

public class CProp : MonoBehaviour
{
    private CTBLInfo.EM_PropType m_emPropType;
    private string m_strParam;
    private CTBLInfo.ST_Prop m_pProp;

    public AudioClip m_pAudio;

    //赋这个道具的属性
    public void InitData(CTBLInfo.ST_Prop prop)
    {
        m_pProp = prop;
        m_emPropType = prop.emType;
        m_strParam = prop.strParam;
        Debug.Log("new prop~");
    }

    void OnTriggerEnter(Collider other)
    {
        CTankBase pTank;
        bool bOk = (pTank = other.gameObject.GetComponent<CTankBase>()) != null;
        //是坦克碰到了道具
        if (bOk)
        {
            // Bomb and Stop run the Self* effect when an enemy tank takes the pickup and the
            // Enemy* one for the player; the other props run the reverse.
            bool bIsEnemyTank = pTank.m_emType == CTankBase.EM_TankType.EM_TankType_Enemy;
            // In PVE, enemy tanks cannot collect props, and returning before the Destroy leaves
            // the pickup in place.
            if (bIsEnemyTank && BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_PVE)
            {
                return;
            }
            
            //销毁道具(不用延迟也没有关系，有了新的触发bool控制)
            GameObject.Destroy(this.gameObject);

            // Everything after the Destroy runs inside a catch-all. If a step fails, for example
            // when no UISimRock object is found, the rest of the effect, text and sound is
            // silently skipped.
            try
            {
                GameObject uiObj = GameObject.Find("UISimRock");
                CUISimRocker pUIRocker = uiObj.GetComponent<CUISimRocker>();

                bool bLeftShow;
                switch (m_emPropType)
                {
                    case CTBLInfo.EM_PropType.EM_PropType_Bomb:
                        bLeftShow = bIsEnemyTank ? SelfBomb(pTank) : EnemyBomb();
                        break;
                    case CTBLInfo.EM_PropType.EM_PropType_Stop:
                        bLeftShow = bIsEnemyTank ? SelfStop() : EnemyStop();
                        break;
                    case CTBLInfo.EM_PropType.EM_PropType_Shield:
                        bLeftShow = !bIsEnemyTank ? SelfShield() : EnemyShield();
                        break;
                    case CTBLInfo.EM_PropType.EM_PropType_Repair:
                        bLeftShow = !bIsEnemyTank ? SelfRepair() : EnemyRepair();
                        break;
                    case CTBLInfo.EM_PropType.EM_PropType_PowerUp:
                        bLeftShow = !bIsEnemyTank ? SelfPowerUp() : EnemyPowerUp();
                        break;
                    case CTBLInfo.EM_PropType.EM_PropType_SpeedUp:
                        bLeftShow = !bIsEnemyTank ? SelfSpeedUp() : EnemySpeedUp();
                        break;
                    case CTBLInfo.EM_PropType.EM_PropType_Steady:
                        // Steady has no helper: an enemy pickup clears it and a player pickup
                        // starts it with fixed arguments.
                        if (bIsEnemyTank)
                        {
                            BattleScene.Instance.ClearSteady();
                        }
                        else
                        {
                            //启动驻军，硬编码30秒
                            BattleScene.Instance.MakeSteady(30,3);
                        }
                        break;
                }
                // For every prop type, the player's text plays on the left and the enemy's on the
                // right.
                if (!bIsEnemyTank)
                {
                    pUIRocker.PlayLeft(m_pProp.strSelfText);
                }
                else
                {
                    pUIRocker.PlayRight(m_pProp.strEnemyText);
                }

                //播放声音
                CAudioManager.Inst.PlaySound(m_pAudio);

            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Runs when an enemy takes a Bomb. The blast effect appears 0.3 above the pickup, and the
    /// player tank's OnSelfBoom receives the enemy that picked it up.
    /// </summary>
    private bool SelfBomb(CTankBase pEnemy)
    {
        //释放道具的模型
        GameObject objFire = (GameObject)GameObject.Instantiate(Resources.Load("Effects/Supply/Supply_Boom"), transform.position + Vector3.up * 0.3f, Quaternion.identity);
        CTankManager.Instance.Self.OnSelfBoom(pEnemy);
        return true;
    }

    private bool EnemyBomb()
    {
        //释放道具的模型
        GameObject objFire = (GameObject)GameObject.Instantiate(Resources.Load("Effects/Supply/Supply_Boom"), transform.position + Vector3.up * 0.3f, Quaternion.identity);
        //所有敌方坦克爆炸
        List<CTankBase> enemyList = new List<CTankBase>();
        // Enemys is copied into a list before any Dead call, because changing a Dictionary while a
        // foreach walks it throws.
        foreach (var tTank in CTankManager.Instance.Enemys)
        {
            enemyList.Add(tTank.Value);
        }
        foreach (var tTank in enemyList)
        {
            tTank.Dead(false);
        }
        return true;
    }

    private bool SelfStop()
    {
        int nDelSecond = 0;
        // TryParse leaves 0 when m_strParam is not an integer, so a bad parameter gives a
        // zero-second stop.
        int.TryParse(m_strParam, out nDelSecond);
        CTankManager.Instance.Self.Stop(nDelSecond);
        return false;
    }

    private bool EnemyStop()
    {
        int nDelSecond = 0;
        // The base duration is scaled by the PropTime supply bonus and truncated to whole seconds:
        // 10 s with a value of 0.5 becomes 10 + 5 = 15 s. Only durations that favour the player
        // get this bonus.
        int.TryParse(m_strParam, out nDelSecond);
        //加成时间
        nDelSecond += (int)(nDelSecond * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_PropTime));
        //所有敌方坦克无法移动
        foreach (var tTank in CTankManager.Instance.Enemys)
        {
            tTank.Value.Stop(nDelSecond);
        }

        foreach (var terrainTower in CTerrainManager.Instance.TerrainTowers)
        {
            // Tower entries that are not CTerrainTower are skipped.
            CTerrainTower pTower = terrainTower.Value as CTerrainTower;
            if (pTower != null) pTower.Stop(nDelSecond);
        }
        return false;
    }

    private bool SelfShield()
    {
        int nDelSecond = 0;
        int.TryParse(m_strParam, out nDelSecond);
        //加成时间
        nDelSecond += (int)(nDelSecond * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_PropTime));
        CTankManager.Instance.Self.Shield(nDelSecond);
        return true;
    }

    private bool EnemyShield()
    {
        int nDelSecond = 0;
        int.TryParse(m_strParam, out nDelSecond);
        //所有敌方坦克开启无敌
        foreach (var tTank in CTankManager.Instance.Enemys)
        {
            tTank.Value.Shield(nDelSecond);
        }
        return true;
    }

    private bool SelfRepair()
    {
        float fHPDel = 0;
        // The player's repair amount is a float taken from m_strParam, while enemy repairs below
        // always use 1.
        float.TryParse(m_strParam, out fHPDel);
        CTankManager.Instance.Self.Repair(fHPDel);
        return true;
    }

    private bool EnemyRepair()
    {
        foreach (var tTank in CTankManager.Instance.Enemys)
        {
            tTank.Value.Repair(1);
        }
        return true;
    }

    private bool SelfPowerUp()
    {
        int nDelSecond = 0;
        int.TryParse(m_strParam, out nDelSecond);
        //加成时间
        nDelSecond += (int)(nDelSecond * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_PropTime));
        // Power-up uses a fixed factor of 2 for both sides.
        CTankManager.Instance.Self.PowerUp(nDelSecond, 2f);
        return true;
    }

    private bool EnemyPowerUp()
    {
        int nDelSecond = 0;
        int.TryParse(m_strParam, out nDelSecond);
        //所有敌方坦克攻击力提升
        foreach (var tTank in CTankManager.Instance.Enemys)
        {
            tTank.Value.PowerUp(nDelSecond, 2f);
        }
        return true;
    }

    private bool SelfSpeedUp()
    {
        // Speed-up ignores m_strParam and uses a 10 s base and 0.3 for both sides, with the bonus
        // added only for the player.
        int nDelSecond = 10;
        //加成时间
        nDelSecond += (int)(nDelSecond * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_PropTime));
        
        CTankManager.Instance.Self.SpeedUp(nDelSecond, 0.3f);
        return true;
    }

    private bool EnemySpeedUp()
    {
        //所有敌方坦克移动速度提升
        foreach (var tTank in CTankManager.Instance.Enemys)
        {
            tTank.Value.SpeedUp(10, 0.3f);
        }
        return true;
    }
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
