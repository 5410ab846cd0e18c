// Stand-in for the Unity engine's Time: simulated time that the frame loop advances (timeScale 0 pauses game time).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = Host.FrameDelta;
        public static float unscaledDeltaTime { get; private set; } = Host.FrameDelta;
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * s_timeScale;
            time += deltaTime;
        }
    }
}
