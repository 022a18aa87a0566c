// Stand-in for UnityEngine.EventSystems BaseEventData/PointerEventData (Unity UI package): plain data passed to the handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only Left and Right exist here; Unity's enum also has Middle = 2.
        /// </summary>
        public enum InputButton { Left = 0, Right = 1 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = PointerInputModule.kMouseLeftId;
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public bool dragging { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
