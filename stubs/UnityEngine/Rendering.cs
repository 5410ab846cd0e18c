// Stand-in for the Unity engine's Camera, Light, Renderer/Material, textures, meshes, particles, Animator, audio and TextAsset.
using System.Collections.Generic;

namespace UnityEngine
{
    // Maps world and viewport/screen points as an orthographic view along the camera's forward axis:
    // viewport (0,0)..(1,1) spans 2*orthographicSize*aspect by 2*orthographicSize, z is the depth.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first active, enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject root in Host.Roots)
                    foreach (Camera c in root.GetComponentsInChildren<Camera>(false))
                        if (c.enabled && c.tag == "MainCamera")
                            return c;
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3((l.x / w + 1f) * 0.5f, (l.y / h + 1f) * 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize, w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class Renderer : Component
    {
        private Material m_material;

        // This renderer's own material, made on first use.
        public Material material
        {
            get { if (m_material == null) m_material = new Material(); return m_material; }
            set { m_material = value; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
    }

    // Triggers are kept until the (absent) state machine would consume them.
    public class Animator : Behaviour
    {
        public HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class AudioClip : Object { }

    // No sound is output: a looping source plays until Stop, a one-shot one is over at once.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        private bool m_playing;

        public bool isPlaying { get { return m_playing && loop; } }

        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
        public void PlayOneShot(AudioClip c) { }   // no sound is output here; a one-shot leaves no state
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
}
