using UnityEngine;

/// <summary>
/// Short UI effects on a button: the effect prefab is cloned at the button and removes itself
/// after m_fLifeTime seconds.
/// </summary>
public class CEffectMgr
{
    protected const string EFF_CLICK = "Effects/UI/Eff_LvUp";
    protected const string EFF_EQUIPLVUP = "Effects/UI/Eff_LvUp";
    protected const string EFF_TANKUNLOCK = "Effects/UI/Eff_BattleWin";
    protected float m_fLifeTime = 1.5f;

    private static CEffectMgr m_Instance = new CEffectMgr();
    public static CEffectMgr Instance
    {
        get { return m_Instance; }
    }

    private CEffectMgr()
    {
    }

    /// <summary>
    /// bAttach keeps the effect under the button; otherwise it is placed beside it, so it stays
    /// when the button hides on the click.
    /// </summary>
    public void CreateClickEff(Transform tran, bool bAttach = false)
    {
        CreateEff(EFF_CLICK, tran, bAttach);
    }

    public void CreateEquipLvUp(Transform tran, bool bAttach)
    {
        CreateEff(EFF_EQUIPLVUP, tran, bAttach);
    }

    public void CreateTankUnLock(Transform tran)
    {
        CreateEff(EFF_TANKUNLOCK, tran, true);
    }

    protected void CreateEff(string szPath, Transform tran, bool bAttach)
    {
        GameObject eff = Object.Instantiate(Resources.Load(szPath)) as GameObject;
        eff.transform.parent = bAttach ? tran : tran.parent;
        eff.transform.position = tran.position;
        eff.transform.localScale = Vector3.one;
        eff.layer = tran.gameObject.layer;
        DestoryThinTimed timed = eff.AddComponent<DestoryThinTimed>();
        timed.m_fDestoryTime = m_fLifeTime;
    }
}
