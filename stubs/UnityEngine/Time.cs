// Stand-in for Unity's UnityEngine.Time (not Unity's code): the clocks EngineHost.Step advances.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unity exposes timeAsDouble, fixedTimeAsDouble and unscaledTimeAsDouble as public
        /// read-only properties. Here they are internal fields that only this assembly can read or
        /// set.
        /// </summary>
        internal static double timeAsDouble;
        internal static double fixedTimeAsDouble;
        internal static double unscaledTimeAsDouble;
        internal static float frameDeltaTime;
        internal static float frameUnscaledDeltaTime;
        internal static bool inFixedStep;
        private static float _timeScale = 1f;
        private static float _fixedDeltaTime = 0.02f;

        // Inside FixedUpdate, time and deltaTime are those of the fixed step.
        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeAsDouble : timeAsDouble); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? _fixedDeltaTime : frameDeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeAsDouble; }
        }

        public static float unscaledDeltaTime
        {
            get { return frameUnscaledDeltaTime; }
        }

        public static float fixedTime
        {
            get { return (float)fixedTimeAsDouble; }
        }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeAsDouble = 0;
            fixedTimeAsDouble = 0;
            unscaledTimeAsDouble = 0;
            frameDeltaTime = 0f;
            frameUnscaledDeltaTime = 0f;
            inFixedStep = false;
            _timeScale = 1f;
            _fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
