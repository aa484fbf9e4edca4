// Stand-in for the Unity engine (UnityEngine.UI.Slider): keeps a value kept between minValue and maxValue (rounded when
// wholeNumbers is set); a changed value raises onValueChanged(float). Nothing is drawn.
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

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value); } }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        void Set(float input)
        {
            // Reversed limits still bound the value here; with minValue 5 and maxValue 1, an input
            // of 3 stays 3. Unity's Slider clamps against minValue and maxValue as given, so the
            // same input becomes 5.
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) newValue = Mathf.Round(newValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (m_OnValueChanged != null) m_OnValueChanged.Invoke(newValue);
        }
    }
}
