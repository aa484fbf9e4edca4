// Stand-in for the Unity engine (UnityEngine.UI.Toggle): an on/off control. Setting isOn to a new value raises
// onValueChanged(bool); a click while active and interactable flips it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (onValueChanged != null) onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }
}
