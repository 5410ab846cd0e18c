/*
 * Plays a group of tweens together and disables the listed colliders while they run. When the main
 * tween finishes, the colliders are re-enabled and the caller's delegate is called.
 */
using UnityEngine;

public class CUITweenAnimeCtrl : MonoBehaviour
{
    public delegate void OnTweenOver();
    public UITweener uiMainTween;
    public UITweener[] uiTweens;
    public BoxCollider[] uiBox;

    public OnTweenOver onDlgOver;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// With no tweens, the delegate runs at once and the colliders are left alone. Without a main
    /// tween, the first tween is used and stays assigned for later calls. Its finish handlers are
    /// cleared so only this controller's handler fires.
    /// </summary>
    public void Play(bool foward = true, OnTweenOver dlg = null)
    {
        if (uiTweens.Length <= 0)
        {
            if (dlg != null)
            {
                dlg();
            }

            return;
        }
        SetBoxEnable(false);

        this.onDlgOver = dlg;
        foreach (UITweener uiTween in uiTweens)
        {
            uiTween.Play(foward);
        }

        if (uiMainTween != null)
        {
            uiMainTween.onFinished.Clear();
            uiMainTween.onFinished.Add(new EventDelegate(this.OnDlgTweenOver));
        }
        else
        {
            uiMainTween = uiTweens[0];
            uiMainTween.onFinished.Clear();
            uiMainTween.onFinished.Add(new EventDelegate(this.OnDlgTweenOver));
        }
    }

    private void SetBoxEnable(bool bEnable)
    {
        foreach (BoxCollider box in uiBox)
        {
            box.enabled = bEnable;
        }
    }

    private void OnDlgTweenOver()
    {
        SetBoxEnable(true);
        if (onDlgOver != null)
        {
            onDlgOver();
        }
    }
}
