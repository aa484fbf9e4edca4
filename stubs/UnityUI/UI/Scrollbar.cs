// Stand-in for the Unity engine (UnityEngine.UI.Scrollbar): keeps a value in 0..1 and the handle size (0..1); a changed
// value raises onValueChanged(float). Nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Mathf.Clamp01(value); }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // A ScrollRect sets its scrollbars' values this way when its content moves.
        internal void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback && m_OnValueChanged != null) m_OnValueChanged.Invoke(v);
        }
    }
}
