/*
 * A lazily created singleton that pools CTimerCtrl objects under string keys. The enum and int
 * overloads convert to that string, so EM_TimerType_SP and the int 10000 share the key "10000".
 * Callers start, stop and query timers by key. Update must be called regularly: it advances every
 * pooled timer and drops timers idle too long.
 */
using System;
using System.Collections.Generic;
public class CTimeCtrlManager
{
    public enum EM_TimerType
    {
        EM_TimerType_Login = 0x00,
        EM_TimerType_SP = 10000,
        EM_TimerType_ShopItem = 20000,
        EM_TimerType_OnlinePresent = 30000,
        
    }

    private static CTimeCtrlManager m_Instance;
    private CTimeCtrlManager() { }
    public static CTimeCtrlManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CTimeCtrlManager();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Idle limit checked against each timer's IdleTime in Update; a timer over it is removed from
    /// the pool.
    /// </summary>
    public readonly static int PoolClearSecond = 600;
    private Dictionary<string, CTimerCtrl> m_dicTimerPool = new Dictionary<string, CTimerCtrl>();

    public bool StartTimer(EM_TimerType emType, int nStart, int nInterval, CTimerCtrl.OnTimerOver dlgCallback)
    {        
        return StartTimer((int)emType, nStart, nInterval, dlgCallback);
    }

    public bool StartTimer(int nType, int nStart, int nInterval, CTimerCtrl.OnTimerOver dlgCallback)
    {        
        return StartTimer(nType.ToString(), nStart, nInterval, dlgCallback);
    }

    /// <summary>
    /// Creates the pool entry on first use. If the timer is already active, it keeps running and
    /// the new start, interval and callback are ignored, with false returned.
    /// </summary>
    public bool StartTimer(String strType, int nStart, int nInterval, CTimerCtrl.OnTimerOver dlgCallback)
    {        
        if (!m_dicTimerPool.ContainsKey(strType))
        {
            m_dicTimerPool.Add(strType, new CTimerCtrl());
        }
        CTimerCtrl pTimer = m_dicTimerPool[strType];

        if (!pTimer.IsActive())
        {
            pTimer.Start(nStart, nInterval, dlgCallback);
            return true;
        }
        return false;
    }

    public bool StopTimer(EM_TimerType emType)
    {
        return StopTimer((int)emType);
    }

    /// <summary>
    /// Stopping keeps the entry in the pool, so the same key can be started again or queried.
    /// </summary>
    public bool StopTimer(String strType)
    {
        if (m_dicTimerPool.ContainsKey(strType))
        {
            CTimerCtrl pTimer = m_dicTimerPool[strType];
            pTimer.Stop();
            return true;
        }
        return false;
    }
    public bool StopTimer(int nType)
    {
        return StopTimer(nType.ToString());
    }

    public float GetLastTime(EM_TimerType emType)
    {
        return GetLastTime((int)emType);
    }

    public float GetLastTime(int nType)
    {
        return GetLastTime(nType.ToString());
    }

    /// <summary>
    /// Returns -1 for a key not in the pool; for a known key, it returns whatever the timer
    /// reports.
    /// </summary>
    public float GetLastTime(String strType)
    {
        if (m_dicTimerPool.ContainsKey(strType))
        {
            return m_dicTimerPool[strType].GetLastTime();
        }

        return -1.0f;
    }

    public bool IsActive(EM_TimerType emType)
    {
        return IsActive((int)emType);
    }

    public bool IsActive(int nType)
    {
        return IsActive(nType.ToString());
    }

    public bool IsActive(String strType)
    {
        if (m_dicTimerPool.ContainsKey(strType))
        {
            return m_dicTimerPool[strType].IsActive();
        }

        return false;
    }
    public void Update()
    {
        // Keys are copied to an array first because removing from a Dictionary while enumerating
        // its keys would throw.
        String[] aryKeys = new String[m_dicTimerPool.Count];
        m_dicTimerPool.Keys.CopyTo(aryKeys, 0);
        for( int i=0; i<aryKeys.Length; ++i )
        {
            String strKey = aryKeys[i];
            CTimerCtrl pTimer = m_dicTimerPool[strKey];
            if (pTimer != null)
            {
                pTimer.Update();
            }

            if (pTimer == null || pTimer.IdleTime > PoolClearSecond)
            {
                m_dicTimerPool.Remove(strKey);
            }
        }
    }
}
