// Stand-in for UnityEngine.UI.Toggle (Unity UI package): isOn is kept; a change invokes onValueChanged; a click or submit flips it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // The graphic always switches instantly here (duration 0), whereas Unity fades it over
            // 0.1 s unless toggleTransition is None.
            if (graphic != null) graphic.CrossFadeAlpha(value ? 1f : 0f, 0f, true);
            if (notify) onValueChanged.Invoke(value);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }
}
