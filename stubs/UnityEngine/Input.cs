// Stand-in for the Unity engine's Input: key, axis and pointer state set by the host, with down/up edges per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Members here number consecutively from 0, unlike Unity, where each key code has its own
        /// fixed value (Backspace is 8, A is 97), so casts to and from int differ.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, Delete,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift, RightShift, LeftControl, RightControl, Menu,
        Mouse0, Mouse1, Mouse2,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
        Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14,
        Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>(), s_released = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        private static Dictionary<string, float> s_axes = new Dictionary<string, float>();

        // A press and a release between two frames both show in the next frame.
        internal static void SetKey(KeyCode k, bool down)
        {
            if (down && s_held.Add(k))
                s_pressed.Add(k);
            else if (!down && s_held.Remove(k))
                s_released.Add(k);
        }

        internal static void SetAxis(string name, float v) { s_axes[name] = Mathf.Clamp(v, -1f, 1f); }

        internal static void NextFrame()
        {
            HashSet<KeyCode> d = s_down, u = s_up;
            s_down = s_pressed;
            s_up = s_released;
            s_pressed = d;
            s_released = u;
            s_pressed.Clear();
            s_released.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            // An axis never set gives 0 in this stub, unlike Unity, which throws an
            // ArgumentException for an axis name not set up in its input settings.
            return s_axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static Vector3 mousePosition { get { return Host.PointerPosition; } }

        // No touch screen here.
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
    }
}
