// Stand-in for the Unity engine's Debug, Application, Screen, platform enums and editor attributes.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, OSXEditor, OSXPlayer, LinuxPlayer, IPhonePlayer, Android, WP8Player }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    // Log lines go to standard error and to the handler the game registered.
    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log, ""); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
        public static void LogError(object message) { Write(message, LogType.Error, ""); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace ?? ""); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }   // editor gizmo: nothing is drawn here

        private static void Write(object message, LogType type, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack.Length > 0 ? "\n" + stack : ""));
            if (Application.s_logCallback != null)
                Application.s_logCallback(text, stack, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback s_logCallback;
        internal static string s_loadedLevelName = "";

        public static RuntimePlatform platform { get { return Host.Platform; } }
        public static string loadedLevelName { get { return s_loadedLevelName; } }

        public static void Quit() { Host.QuitRequested = true; }
        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

        // Builds Assets/Scenes/<name>.scene at the end of the frame (at once outside a frame).
        public static void LoadLevel(string name) { Host.LoadLevel(name); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 in this stub, unlike Unity, where Screen reports the
        /// size of the current window or display.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        /// <summary>
        /// The value is only stored here; unlike Unity, setting it changes nothing about when the
        /// device dims or sleeps.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}
