// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenRotation, TweenScale, TweenAlpha, TweenColor) and EventDelegate.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;        // removed from its list when called

    private Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public void Execute()
    {
        if (mCallback != null)
            mCallback();
    }

    // Calls each delegate still in the list; a callback may change the list.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (!list.Contains(d))
                continue;
            if (d.oneShot)
                list.Remove(d);
            d.Execute();
        }
    }
}

// Moves a factor from 0 to 1 (or back) over duration seconds after delay and applies it each frame.
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private int mDirection = 1;
    private bool mStarted;
    private float mWait;

    protected void Update()     // protected: found by reflection on the subclasses
    {
        float dt = Time.unscaledDeltaTime;     // UI tweens keep running while the game is paused
        if (!mStarted)
        {
            mStarted = true;
            mWait = delay;
        }
        if (mWait > 0f)
        {
            mWait -= dt;
            if (mWait > 0f)
                return;
            dt = -mWait;
        }
        mFactor += duration > 0f ? mDirection * dt / duration : mDirection;
        bool finished = false;
        if (mFactor > 1f || mFactor < 0f)
        {
            if (style == Style.PingPong)
            {
                mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
                mDirection = -mDirection;
            }
            else
            {
                mFactor = Mathf.Clamp(mFactor, 0f, 1f);
                finished = true;
            }
        }
        Apply(mFactor);
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected abstract void Apply(float f);

    public void Play()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    // Back to the start of the current direction (the delay too), with the start value applied.
    public void Reset()
    {
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Apply(mFactor);
    }

    // Runs back when it has moved from the start, forward otherwise.
    public void Toggle()
    {
        Play(!(mFactor > 0f));
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float f)
    {
        transform.localPosition = Vector3.Lerp(from, to, f);
    }

    // Starts (adding it if needed) a tween on go from its current position to pos.
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tp = go.GetComponent<TweenPosition>();
        if (tp == null)
            tp = go.AddComponent<TweenPosition>();
        tp.from = go.transform.localPosition;
        tp.to = pos;
        tp.duration = duration;
        tp.style = Style.Once;
        tp.Play(true);
        tp.Reset();
        return tp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float f)
    {
        Vector3 e = Vector3.Lerp(from, to, f);
        transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Apply(float f)
    {
        transform.localScale = Vector3.Lerp(from, to, f);
    }
}

// Fades the widget on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Apply(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
            w.color.a = Mathf.Lerp(from, to, f);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Apply(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
            w.color = Color.Lerp(from, to, f);
    }
}
