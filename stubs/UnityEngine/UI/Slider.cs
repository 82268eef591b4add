// Stand-in for Unity's UnityEngine.UI.Slider (not Unity's code): value is kept between minValue and
// maxValue (whole numbers when wholeNumbers) and raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue = 0f;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private bool m_WholeNumbers;

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float value
        {
            get { return Limit(m_Value); }
            set { Set(value); }
        }

        private float Limit(float input)
        {
            float result = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                result = Mathf.Round(result);
            }
            return result;
        }

        /// <summary>
        /// Updates no fill or handle, unlike Unity's Slider, which redraws them on each change.
        /// </summary>
        private void Set(float input)
        {
            float newValue = Limit(input);
            if (newValue == m_Value)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
