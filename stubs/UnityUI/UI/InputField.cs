// Stand-in for the Unity engine (UnityEngine.UI.InputField): keeps the entered text (cut to characterLimit when one is
// set) and shows it in its textComponent; a changed text raises onValueChanged(string), and ending an edit
// (DeactivateInputField after ActivateInputField) raises onEndEdit(string). No keyboard exists; the text is set by the
// game, the host or a test.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        bool m_Focused;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                text = m_Text;
            }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                UpdateLabel();
                if (m_OnValueChanged != null) m_OnValueChanged.Invoke(m_Text);
            }
        }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }

        public void ActivateInputField()
        {
            m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            if (m_OnEndEdit != null) m_OnEndEdit.Invoke(m_Text);
        }
    }
}
