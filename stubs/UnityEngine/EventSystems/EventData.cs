// Stand-in for UnityEngine.EventSystems BaseEventData/PointerEventData (Unity UI package): plain data passed to the handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = PointerInputModule.kMouseLeftId;
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
