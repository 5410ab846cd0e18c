using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads levels and runs their scene script. CMNGlobalUpdate fills m_dicSceneInfo (level name to
/// CSceneBase class name) and calls Update every frame.
/// </summary>
public class CSceneMgr
{
    public class ST_SceneInfo
    {
        public string szSceneName;
        public string szSceneScript;
    }

    private static CSceneMgr m_Instance = new CSceneMgr();
    public static CSceneMgr Instance
    {
        get { return m_Instance; }
    }

    private CSceneMgr()
    {
    }

    public Dictionary<string, ST_SceneInfo> m_dicSceneInfo = new Dictionary<string, ST_SceneInfo>();

    protected CSceneBase m_pCurScene;
    protected ST_SceneInfo m_stLoading;
    /// <summary>
    /// An object of the level being left; it is destroyed with that level, which tells that the
    /// new one is up even when the same level is loaded again.
    /// </summary>
    protected GameObject m_objOldLevel;

    public void LoadScene(string szName)
    {
        ST_SceneInfo stInfo = null;
        if (!m_dicSceneInfo.TryGetValue(szName, out stInfo))
        {
            Debug.LogError("Unknown scene: " + szName);
            return;
        }

        if (m_pCurScene != null)
        {
            m_pCurScene.OnSceneLeave();
            m_pCurScene = null;
        }

        m_objOldLevel = new GameObject("SceneLoadMark");
        m_stLoading = stInfo;
        Application.LoadLevel(stInfo.szSceneName);
        CheckLoaded();
    }

    public void Update()
    {
        if (m_stLoading != null)
        {
            CheckLoaded();
        }
        else if (m_pCurScene != null)
        {
            m_pCurScene.OnSceneUpdate();
        }
    }

    protected void CheckLoaded()
    {
        if (m_objOldLevel != null || Application.loadedLevelName != m_stLoading.szSceneName)
        {
            return;
        }

        GameObject obj = new GameObject(m_stLoading.szSceneScript);
        m_pCurScene = obj.AddComponent(System.Type.GetType(m_stLoading.szSceneScript)) as CSceneBase;
        m_stLoading = null;
        m_pCurScene.OnSceneStart();
    }
}
