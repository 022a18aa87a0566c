// Stand-in for UnityEngine.UI.ScrollRect (Unity UI package): keeps the scroll position as a normalized value; nothing moves by itself.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public void StopMovement() { }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                // Unity moves the content and raises onValueChanged in LateUpdate; this stub moves
                // nothing and raises it here.
                if (m_NormalizedPosition == value) return;
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
