// Stand-in for the Unity engine's Time: simulated time that the frame loop advances (timeScale 0 pauses game time).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = Host.FrameDelta;
        public static float unscaledDeltaTime { get; private set; } = Host.FrameDelta;
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }
}
