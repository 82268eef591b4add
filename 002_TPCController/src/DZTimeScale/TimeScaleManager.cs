using System.Collections.Generic;
using UnityEngine;

namespace DZTimeScale
{
    /// <summary>
    /// Time.timeScale follows the lowest registered limit, 1 with none. Example: limits 0.3 and 0.1
    /// give 0.1; removing the 0.1 gives 0.3.
    /// </summary>
    public static class TimeScaleManager
    {
        private static List<TimeScaleLimit> _limits = new List<TimeScaleLimit>();

        public static void Add(TimeScaleLimit limit)
        {
            if (limit == null || _limits.Contains(limit))
                return;

            _limits.Add(limit);
            Apply();
        }

        /// <summary>
        /// Removing null or a limit that was never added changes nothing.
        /// </summary>
        public static void Remove(TimeScaleLimit limit)
        {
            if (_limits.Remove(limit))
                Apply();
        }

        internal static void OnLimitChanged(TimeScaleLimit limit)
        {
            if (_limits.Contains(limit))
                Apply();
        }

        private static void Apply()
        {
            float scale = 1f;
            foreach (TimeScaleLimit limit in _limits)
            {
                if (limit.MaxTimeScale < scale)
                    scale = limit.MaxTimeScale;
            }
            Time.timeScale = scale;
        }
    }
}
