/*
 * Runs a repeating countdown on real time. Start sets the remaining time and the period, and each
 * Update subtracts the wall-clock time since the previous Update. Each time the countdown crosses
 * zero, the callback runs and the countdown restarts from the period.
 */
using UnityEngine;

public class CTimerCtrl
{
    public delegate void OnTimerOver();
    protected float fInterval = 0.50f;
    protected float fCurLastTime;
    protected bool bActvie;
    protected float fIdleTime; 

    protected float fLastUpdate;
    protected OnTimerOver m_dlgOver; 
    public CTimerCtrl()
    {
    }

    /// <summary>
    /// A null dlg keeps the earlier callback. Resetting fLastUpdate here keeps time spent stopped
    /// out of the countdown.
    /// </summary>
    public void Start(float curLastTime, float interval, OnTimerOver dlg) 
    {
        fCurLastTime = curLastTime;
        fInterval = interval;
        bActvie = true;
        fLastUpdate = Time.realtimeSinceStartup;
        fIdleTime = 0;
        if (dlg != null)
        {
            m_dlgOver = dlg;
        }
    }

    public void Stop()
    {
        bActvie = false;
    }

    public void Update()
    {
        if (bActvie == true)
        {
            float fLerp = Time.realtimeSinceStartup - fLastUpdate;
            fLastUpdate = Time.realtimeSinceStartup;                                          
            // A gap longer than one period fires the callback once per whole period, then
            // subtracts the remainder. A 1 s period with a 2.5 s gap fires twice, then possibly
            // once more.
            if (fLerp <= fInterval)									
            {
                RefreshCurLastTime(fLerp);
            }
            else											
            {                                               
                int times = (int)(fLerp / fInterval);																		
                for (int i = 0; i < times; ++i)
                {
                    //触发Over
                    if (m_dlgOver != null)
                    {
                        m_dlgOver();
                    }
                }
                float value = (fLerp - times * fInterval);  
                RefreshCurLastTime(value);
            }

        }
        else
        {
            // Uses scaled frame time, unlike the countdown.
            fIdleTime += Time.deltaTime;  
        } 
    }
	
    private void RefreshCurLastTime(float fLerp)
    {
        // Overshoot carries into the next period: 0.3 s left and 0.5 s elapsed on a 1 s period
        // gives 0.8 and one callback.
        fCurLastTime -= fLerp;
        if (fCurLastTime <= 0)
        {

            float abs = Mathf.Abs(fCurLastTime);
            fCurLastTime = fInterval - abs;
            if( m_dlgOver != null )
            {
                m_dlgOver();
            }
        }
    }
    public float GetLastTime()
    {
        return fCurLastTime;
    }

    public bool IsActive()
    {
        return bActvie;
    }

    public float IdleTime
    {
        get { return fIdleTime; }
    }
}
