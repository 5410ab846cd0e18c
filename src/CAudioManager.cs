using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sounds and music from one object kept across levels. Music uses one source per clip so
/// each can be stopped by its clip. The two switches are saved with the game settings.
/// </summary>
public class CAudioManager
{
    private static CAudioManager m_Instance = new CAudioManager();
    public static CAudioManager Inst
    {
        get { return m_Instance; }
    }

    /// <summary>
    /// Starts from the saved switches; CGameDataMgr.SaveGameConfig saves them.
    /// </summary>
    private CAudioManager()
    {
        m_bOpenMusic = PlayerPrefs.GetInt(CGameDataMgr.KEY_MUSIC, 1) == 1;
        m_bOpenSound = PlayerPrefs.GetInt(CGameDataMgr.KEY_SOUND, 1) == 1;
    }

    protected bool m_bOpenMusic;
    protected bool m_bOpenSound;
    protected GameObject m_objAudio;
    protected AudioSource m_pSoundSource;
    protected Dictionary<AudioClip, AudioSource> m_dicMusic = new Dictionary<AudioClip, AudioSource>();

    public bool bOpenMusic
    {
        get { return m_bOpenMusic; }
        set
        {
            if (m_bOpenMusic != value)
            {
                m_bOpenMusic = value;
                CGameDataMgr.Instance.SaveGameConfig();
            }
        }
    }

    public bool bOpenSound
    {
        get { return m_bOpenSound; }
        set
        {
            if (m_bOpenSound != value)
            {
                m_bOpenSound = value;
                CGameDataMgr.Instance.SaveGameConfig();
            }
        }
    }

    protected GameObject AudioObject()
    {
        if (m_objAudio == null)
        {
            m_objAudio = new GameObject("AudioManager");
            Object.DontDestroyOnLoad(m_objAudio);
            m_pSoundSource = m_objAudio.AddComponent<AudioSource>();
        }
        return m_objAudio;
    }

    public void PlaySound(AudioClip clip)
    {
        if (m_bOpenSound && clip != null)
        {
            AudioObject();
            m_pSoundSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Returns the clip's source; it plays only while music is on.
    /// </summary>
    public AudioSource PlayMusic(AudioClip clip, bool bLoop)
    {
        if (clip == null)
        {
            return null;
        }
        AudioSource source = null;
        if (!m_dicMusic.TryGetValue(clip, out source))
        {
            source = AudioObject().AddComponent<AudioSource>();
            source.clip = clip;
            m_dicMusic.Add(clip, source);
        }
        source.loop = bLoop;
        if (m_bOpenMusic)
        {
            source.Play();
        }
        return source;
    }

    public void StopMusic(AudioClip clip)
    {
        AudioSource source = null;
        if (clip != null && m_dicMusic.TryGetValue(clip, out source))
        {
            source.Stop();
        }
    }
}
