// Stand-in for Unity's UnityEngine.UI.Dropdown (not Unity's code): a list of options and the chosen
// index; RefreshShownValue writes the chosen option's text into captionText.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private Text m_CaptionText;

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        [SerializeField]
        private int m_Value;

        /// <summary>
        /// Unity exposes this event through the public onValueChanged property. This stub has no
        /// accessor, so listeners cannot be added from outside the class, and a change of value
        /// reaches no one.
        /// </summary>
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; RefreshShownValue(); }
        }

        // Kept between 0 and the last option; a change shows the option and raises onValueChanged.
        public int value
        {
            get { return m_Value; }
            set
            {
                int newValue = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                if (newValue == m_Value)
                {
                    return;
                }
                m_Value = newValue;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText == null)
            {
                return;
            }
            m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
        }
    }
}
