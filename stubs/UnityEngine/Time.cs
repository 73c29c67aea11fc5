// Stands in for UnityEngine.Time: the clock that the host's frame loop advances.
namespace UnityEngine
{
    public static class Time
    {
        static float msTimeScale = 1f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return msTimeScale; }
            set { msTimeScale = value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // realtimeSinceStartup sums the given steps, unlike Unity, which reads the wall clock.
            realtimeSinceStartup += dt;
            deltaTime = dt * msTimeScale;
            time += deltaTime;
        }
    }
}
