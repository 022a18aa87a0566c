// Stand-in for UnityEngine.EventSystems.EventSystem and input modules (Unity UI package): holds the current selection; reads no real input.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private GameObject m_CurrentSelected;

        // The first EventSystem that awoke and is not destroyed, as Unity's single active one.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (var m in GetComponents<BaseInputModule>())
                    if (m.isActiveAndEnabled) return m;
                return null;
            }
        }

        /// <summary>
        /// Unity tracks systems in OnEnable and OnDisable; here a disabled EventSystem stays
        /// current until it is destroyed.
        /// </summary>
        protected override void Awake() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected override void OnDestroy() { s_Systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == m_CurrentSelected) return;
            var old = m_CurrentSelected;
            // The selection changes before OnDeselect runs, so deselect handlers already see the
            // new object; Unity deselects first and rejects nested calls.
            m_CurrentSelected = selected;
            ExecuteEvents.Execute<IDeselectHandler>(old, pointer, (h, d) => h.OnDeselect(d));
            ExecuteEvents.Execute<ISelectHandler>(selected, pointer, (h, d) => h.OnSelect(d));
        }
    }

    public class BaseInput : UIBehaviour
    {
        public virtual Vector2 mousePosition => Input.mousePosition;
    }

    public class BaseInputModule : UIBehaviour
    {
        public BaseInput input
        {
            get
            {
                var i = GetComponent<BaseInput>();
                return i != null ? i : gameObject.AddComponent<BaseInput>();
            }
        }
    }

    public class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
    }

    public class StandaloneInputModule : PointerInputModule { }
}
