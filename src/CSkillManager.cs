/*
 * Holds the current list of table skills and evaluates them when game code reports a trigger
 * event. InitSkill replaces the list and clears the record of used skills. TriggerSkill walks the
 * skills in order and rolls each matching one against its percentage rate. It then checks the
 * trigger's own condition and either changes tank state directly or writes into the returned
 * ST_Result, whose nDamage starts as the damage passed in.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CSkillManager
{
    public enum EM_TriggerType
    { 
        EM_TriggerType_BeAtk = 1,   //触发条件被攻击
        EM_TriggerType_Combo = 2,   //触发条件连击
        EM_TriggerType_HPRate = 3,  //触发条件血量
        EM_TriggerType_Time = 4,    //触发条件时间
        EM_TriggerType_End,
    }

    public enum EM_SkillType
    {
        EM_SkillType_DamageRate     = 1,    //提升被攻击者的伤害
        EM_SkillType_Buff           = 2,    //buff
        EM_SkillType_RevHPRate      = 3,    //修复被攻击者
        EM_SkillType_RevDmgRate     = 4,    //修复攻击者
        EM_SkillType_DamageLimit    = 5,    //在特定的血量以上时以最小化来攻击，也就是剪掉X滴血
        EM_SkillType_DamageAdt      = 6,    //增加伤害
        EM_SkillType_ScoreRate      = 7,    //设置分数倍率
        EM_SkillType_CoinRate       = 8,    //设置金币倍率
    }

    public class ST_Param
    {
        //施放技能的类
        public CTankBase pMainTank;
        //作用的其他类
        public CTankBase pOtherTank;
        //伤害.
        public int nDamage;
        //连击.
        public int nCombo;
        //当前的血量.
        public float fHPRate;
        //当前经过的时间.
        public float fTimeRate;
    }

    /// <summary>
    /// The outcome of one trigger: nDamage starts as the incoming damage, and both rates stay at 1
    /// unless a skill sets them.
    /// </summary>
    public class ST_Result
    {
        public int nDamage;
        public float fScoreRate = 1;
        public float fCoinRate = 1;
    }

    /// <summary>
    /// Both lists are static, so skills and their used state persist across triggers until the next
    /// InitSkill.
    /// </summary>
    private static List<CTBLInfo.ST_Skill> listSkills = new List<CTBLInfo.ST_Skill>();
    //保存使用过的技能，避免二次使用.
    private static List<int> listUsedSkills = new List<int>();

    //各个地方可以添加技能的方法.
    public static void InitSkill(List<CTBLInfo.ST_Skill> _listSkills)
    {
        listSkills.Clear();
        listSkills.AddRange(_listSkills);

        listUsedSkills.Clear();
    }

    //在各个地方可以进行事件的触发
    public static ST_Result TriggerSkill(EM_TriggerType emTriggerType, ST_Param pParam)
    {
        ST_Result pResult = new ST_Result()
        {
            nDamage = pParam == null ? 0 : pParam.nDamage
        };
        foreach (var skill in listSkills)
        {
            if (skill.emTriggerType != emTriggerType)
            {
                continue;
            }
            // fRate is a percentage: 25 gives roughly a one-in-four chance, and 100 always passes.
            bool bCanTrigger = Random.Range(0f, 1f) <= skill.fRate / 100f;
            switch (emTriggerType)
            {
                //被攻击
                case EM_TriggerType.EM_TriggerType_BeAtk:
                    {
                        // BeAtk, Combo and HPRate fire only when pOtherTank is the player's tank.
                        bCanTrigger = bCanTrigger && pParam.pOtherTank.Guid == CTankManager.Instance.Self.Guid;
                    }
                    break;
                //连击
                case EM_TriggerType.EM_TriggerType_Combo:
                    {
                        bCanTrigger = bCanTrigger && pParam.pOtherTank.Guid == CTankManager.Instance.Self.Guid;
                        // Combo fires on each multiple of the parameter; with 5 it fires on combos
                        // 5, 10, 15 and so on.
                        bCanTrigger = bCanTrigger && pParam.nCombo % int.Parse(skill.strTriggerParam) == 0;
                    }
                    break;
                //HP百分比
                case EM_TriggerType.EM_TriggerType_HPRate:
                    {
                        float fRate = float.Parse(skill.strTriggerParam) / 100f;
                        // A positive parameter means above and a negative one means below: '50'
                        // fires when fHPRate > 0.5, and '-30' fires when it is < 0.3.
                        var bRateMatch = fRate > 0 ? pParam.fHPRate > Mathf.Abs(fRate) : pParam.fHPRate < Mathf.Abs(fRate);
                        bCanTrigger = bCanTrigger && pParam.pOtherTank.Guid == CTankManager.Instance.Self.Guid;
                        bCanTrigger = bCanTrigger && bRateMatch;
                    }
                    break;
                //时间百分比
                case EM_TriggerType.EM_TriggerType_Time:
                    {
                        float fRate = float.Parse(skill.strTriggerParam) / 100f;
                        var bRateMatch = fRate > 0 ? pParam.fTimeRate > Mathf.Abs(fRate) : pParam.fTimeRate < Mathf.Abs(fRate);
                        bCanTrigger = bCanTrigger && bRateMatch;
                        // Only Time-triggered skills check the used list, so each of them fires at
                        // most once per InitSkill, while the other triggers can repeat.
                        bCanTrigger = bCanTrigger && !listUsedSkills.Contains(skill.nId);
                    }
                    break;
            }

            if(!bCanTrigger)
            {
                continue;
            }

            //应用技能
            listUsedSkills.Add(skill.nId);
            // strParams is comma-separated. Buff reads its rate from the first field and its
            // duration and target kind from the last two, so it needs at least two fields.
            string[] info = skill.strParams.Split(',');
            if (skill.emType == EM_SkillType.EM_SkillType_Buff)
            {
                //条件允许，可以产生技能
                float fRate = float.Parse(info[0]) / 100f;
                int nDelay = int.Parse(info[info.Length - 2]);
                nDelay = nDelay == 0 ? 999999 : nDelay;//定义如果maxTime为0，则说明buff应该一直延续下去.
                int nTargetType = int.Parse(info[info.Length - 1]);
                if (nTargetType == 1)//无敌状态
                {
                    pParam.pOtherTank.Shield(nDelay);
                }
                else if (nTargetType == 2)//攻击力增加
                {
                    pParam.pOtherTank.PowerUp(nDelay, fRate + 1);
                }
                else if (nTargetType == 3)//坦克速度提升
                {
                    pParam.pOtherTank.SpeedUp(nDelay, fRate);
                }
            }
            else if (skill.emType == EM_SkillType.EM_SkillType_DamageLimit)
            {
                int nLimit = int.Parse(info[0]);//兼容血量为0的情况
                // When the hit would kill, damage becomes current HP minus the limit: HP 30,
                // damage 50 and limit 1 give 29 and leave 1 HP. A non-lethal hit is unchanged.
                // This case and DamageRate end the loop at once.
                pResult.nDamage = pParam.pOtherTank.m_fHP <= pParam.nDamage ? (int)pParam.pOtherTank.m_fHP - nLimit : pParam.nDamage;
                break;
            }
            else if (skill.emType == EM_SkillType.EM_SkillType_DamageRate)
            {
                float fRate = float.Parse(info[0]) / 100f;
                // The rate is in percent, so 150 turns 40 damage into 60.
                pResult.nDamage = (int)(pParam.nDamage * fRate);
                break;
            }
            else if (skill.emType == EM_SkillType.EM_SkillType_RevDmgRate)
            {
                // Here the parameter is a plain multiplier, and the result is negated and capped
                // by the missing HP: damage 20, rate 0.5 and 6 missing HP give -6.
                float fRate = float.Parse(info[0]);
                pResult.nDamage = (int)(pParam.nDamage * fRate);
                pResult.nDamage = -(int)Mathf.Min(pResult.nDamage, pParam.pOtherTank.m_fMaxHP - pParam.pOtherTank.m_fHP);//修复必须在血量正常的情况下.
            }
            else if (skill.emType == EM_SkillType.EM_SkillType_RevHPRate)
            {
                // Heals pOtherTank by a percentage of its max HP, clamps the result to max HP and
                // refreshes the HP display directly.
                float fRate = float.Parse(info[0]) / 100f;
                //回复，总血量的百分比
                pParam.pOtherTank.m_fHP += pParam.pOtherTank.m_fMaxHP * fRate;
                pParam.pOtherTank.m_fHP = Mathf.Min(pParam.pOtherTank.m_fHP, pParam.pOtherTank.m_fMaxHP);
                GameObject uiObj = GameObject.Find("UISimRock");
                //更新自己的血量UI
                CUISimRocker pUIRocker = uiObj.GetComponent<CUISimRocker>();
                pUIRocker.OnHPChg(pParam.pOtherTank.m_fHP, pParam.pOtherTank.m_fMaxHP);
            }
            else if (skill.emType == EM_SkillType.EM_SkillType_DamageAdt)
            {
                //伤害增加X，不能超过最大幅度.
                pParam.pOtherTank.m_nSkillDamageAdt += int.Parse(info[0]);
                // The bonus builds up on the tank across triggers and is capped by the second
                // field.
                pParam.pOtherTank.m_nSkillDamageAdt = Mathf.Min(int.Parse(info[1]), pParam.pOtherTank.m_nSkillDamageAdt);
            }
            else if(skill.emType == EM_SkillType.EM_SkillType_ScoreRate)
            {
                //设置结算的时候增加X%的积分.
                pResult.fScoreRate = float.Parse(info[0]) / 100f;
            }
            else if (skill.emType == EM_SkillType.EM_SkillType_CoinRate)
            {
                //设置结算的时候增加X%的金币.
                pResult.fCoinRate = float.Parse(info[0]) / 100f;
            }

            // Without bCanTriggerNext, the first skill that fires stops the walk, so list order
            // decides which later skills get a chance.
            if (!skill.bCanTriggerNext)
            {
                break;
            }
        }

        return pResult;
    }
}
