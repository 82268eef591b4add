namespace DZTimeScale
{
    /// <summary>
    /// One cap on the game's time scale. While it is registered with TimeScaleManager, changing
    /// MaxTimeScale applies at once.
    /// </summary>
    public class TimeScaleLimit
    {
        private float _maxTimeScale;

        public TimeScaleLimit(float maxTimeScale)
        {
            _maxTimeScale = maxTimeScale;
        }

        public float MaxTimeScale
        {
            get { return _maxTimeScale; }
            set
            {
                _maxTimeScale = value;
                TimeScaleManager.OnLimitChanged(this);
            }
        }
    }
}
