using UnityEngine;

/// <summary>
/// Script of one level. CSceneMgr adds it to a new object once its level is loaded, calls
/// OnSceneStart, then OnSceneUpdate every frame, and OnSceneLeave before the next level loads.
/// </summary>
public class CSceneBase : MonoBehaviour
{
    public virtual void OnSceneStart()
    {
    }

    public virtual void OnSceneLeave()
    {
    }

    public virtual void OnSceneUpdate()
    {
    }
}
