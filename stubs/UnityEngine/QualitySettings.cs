// Stand-in for Unity's UnityEngine.QualitySettings and SystemInfo (not Unity's code): the quality level
// is a kept index into a list of level names; the machine's memory and core count come from .NET,
// unless a host sets them.
using System;

namespace UnityEngine
{
    public static class QualitySettings
    {
        private static readonly string[] DefaultNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        private static string[] _names = DefaultNames;
        private static int _level = DefaultNames.Length - 1;

        static QualitySettings()
        {
            EngineHost.Resetting += () => SetNamesForHost(DefaultNames);
        }

        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        // An index outside the list is clamped into it.
        public static void SetQualityLevel(int index)
        {
            _level = Math.Max(0, Math.Min(index, _names.Length - 1));
        }

        // Host-facing: the project's quality levels; the current level becomes the highest.
        public static void SetNamesForHost(params string[] levelNames)
        {
            _names = (string[])levelNames.Clone();
            _level = _names.Length - 1;
        }
    }

    public static class SystemInfo
    {
        private static int? _systemMemorySize;
        private static int? _processorCount;

        static SystemInfo()
        {
            EngineHost.Resetting += () =>
            {
                _systemMemorySize = null;
                _processorCount = null;
            };
        }

        // Megabytes of memory available to the process.
        public static int systemMemorySize
        {
            get { return _systemMemorySize ?? (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static int processorCount
        {
            get { return _processorCount ?? Environment.ProcessorCount; }
        }

        // Host-facing: pretend to run on a machine with this memory (MB) and core count.
        public static void SetForHost(int systemMemorySize, int processorCount)
        {
            _systemMemorySize = systemMemorySize;
            _processorCount = processorCount;
        }
    }
}
