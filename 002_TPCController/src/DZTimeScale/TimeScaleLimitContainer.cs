using UnityEngine;

namespace DZTimeScale
{
    /// <summary>
    /// Holds time to at most _maxTimeScale while the component is enabled (0 pauses).
    /// </summary>
    public class TimeScaleLimitContainer : MonoBehaviour
    {
        [SerializeField]
        private float _maxTimeScale = 0f;

        private TimeScaleLimit _limit;

        private void OnEnable()
        {
            _limit = new TimeScaleLimit(_maxTimeScale);
            TimeScaleManager.Add(_limit);
        }

        private void OnDisable()
        {
            TimeScaleManager.Remove(_limit);
            _limit = null;
        }
    }
}
