// Stand-in for NGUI's controls (UIButton, UIImageButton, UIToggle, UISlider, UIScrollBar, UIInput) and UIEventListener.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    private bool mEnabled = true;

    // The object whose widget shows the button: the button's own.
    public GameObject tweenTarget
    {
        get { return gameObject; }
    }

    // A disabled button turns its collider off, so pointer rays (and the Player's clicks) pass it by.
    public bool isEnabled
    {
        get
        {
            Collider c = collider;
            return enabled && mEnabled && (c == null || c.enabled);
        }
        set
        {
            mEnabled = value;
            Collider c = collider;
            if (c != null)
                c.enabled = value;
        }
    }
}

public class UIImageButton : MonoBehaviour
{
    public UISprite target
    {
        get { return GetComponentInChildren<UISprite>(); }
    }
}

// A check box or tab. Toggles with the same non-zero group under the same root object are exclusive.
public class UIToggle : MonoBehaviour
{
    public int group;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mSet;
    private bool mValue;

    public bool value
    {
        get { return mSet ? mValue : startsActive; }
        set
        {
            bool old = this.value;
            mSet = true;
            mValue = value;
            if (value && group != 0)
            {
                Transform root = transform;
                while (root.parent != null)
                    root = root.parent;
                foreach (UIToggle t in root.GetComponentsInChildren<UIToggle>(true))
                    if (t != this && t.group == group && t.value)
                        t.value = false;
            }
            if (old != value)
                EventDelegate.Execute(onChange);
        }
    }

    // A click flips the toggle; the selected one of a group stays on.
    void OnClick()
    {
        if (enabled && !(group != 0 && value))
            value = !value;
    }
}

// A bar from 0 to 1: the foreground widget's width follows the value.
public class UISlider : MonoBehaviour
{
    private float mValue = 1f;
    private int mFullWidth = -1;

    // The child named "foreground".
    public Transform foreground
    {
        get { return transform.FindChild("foreground"); }
    }

    public float value
    {
        get { return mValue; }
        set
        {
            mValue = Mathf.Clamp(value, 0f, 1f);
            Transform f = foreground;
            UIWidget w = f != null ? f.GetComponent<UIWidget>() : null;
            if (w == null)
                return;
            if (mFullWidth < 0)
                mFullWidth = w.width;
            w.width = Mathf.RoundToInt(mFullWidth * mValue);
        }
    }
}

public class UIScrollBar : MonoBehaviour
{
}

// A text field: the value is shown in its label; the Player types into it by setting value.
public class UIInput : MonoBehaviour
{
    public bool selected;

    private string mValue;

    public UILabel label
    {
        get { return GetComponentInChildren<UILabel>(); }
    }

    public string value
    {
        get { return mValue ?? ""; }
        set
        {
            mValue = value ?? "";
            UILabel l = label;
            if (l != null)
                l.text = mValue;
        }
    }
}

// Hands the pointer messages of its object to the delegates the game sets.
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        if (l == null)
            l = go.AddComponent<UIEventListener>();
        return l;
    }

    void OnClick()
    {
        if (onClick != null)
            onClick(gameObject);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
            onPress(gameObject, isPressed);
    }
}
