// Stand-in for Unity's UnityEngine.Screen and SleepTimeout (not Unity's code): screen size and sleep setting,
// settable by a host or test (default 1280 x 720).
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private const int DefaultWidth = 1280;
        private const int DefaultHeight = 720;

        static Screen()
        {
            EngineHost.Resetting += Reset;
        }

        // Settable by a host or test (Unity's are read-only).
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        private static void Reset()
        {
            width = DefaultWidth;
            height = DefaultHeight;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
