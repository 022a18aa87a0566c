// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): access to the owning GameObject and its components.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        /// <summary>
        /// Null without a GameObject here; Unity components always have one.
        /// </summary>
        public Transform transform => m_GameObject?.m_Transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) EngineHost.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled => this is MonoBehaviour mb ? mb.enableDelivered && !destroyed : m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !destroyed;
    }
}
