// Stand-in for UnityEngine.GameObject (Unity engine): components, activation and lookup; the host's loop runs the lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true;
        internal bool dontDestroyOnLoad;
        internal readonly bool m_IsPrefabAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        // prefabAsset: part of a prefab loaded by Resources, outside the scene: no lifecycle calls, not found by Find.
        internal GameObject(string name, bool prefabAsset)
        {
            m_Name = name;
            m_IsPrefabAsset = prefabAsset;
            if (!prefabAsset) EngineHost.RegisterGameObject(this);
            AttachTransform(new Transform());
        }

        internal void AttachTransform(Transform t)
        {
            t.m_GameObject = this;
            if (m_Transform == null) components.Insert(0, t);
            else components[components.IndexOf(m_Transform)] = t;
            m_Transform = t;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, unlike Unity, which only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            EngineHost.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform) || NeedsRectTransform(type)) RectTransform.Promote(this);
            if (type == typeof(RectTransform)) return m_Transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError($"AddComponent: cannot add '{type.Name}' to '{m_Name}'."); return null; }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            // DisallowMultipleComponent is not checked here, so a second instance of such a type
            // is added, unlike Unity, which refuses it.
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            if (!m_IsPrefabAsset) EngineHost.ComponentAdded(c);
            return c;
        }

        static bool NeedsRectTransform(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ns = t.Namespace ?? "";
                if (ns == "UnityEngine.UI" || ns == "TMPro" || ns == "UnityEngine.EventSystems" || t.FullName == "UnityEngine.Canvas") return true;
            }
            return type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .Any(r => r.m_Type0 == typeof(RectTransform) || r.m_Type1 == typeof(RectTransform) || r.m_Type2 == typeof(RectTransform));
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.m_Transform.children.ToArray()) Collect(child.m_GameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) result.AddRange(t.m_GameObject.GetComponents<T>());
            return result.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in EngineHost.LiveGameObjects().Where(g => g.m_Transform.m_Parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var found = parts.Length == 1 ? root.m_Transform : root.m_Transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return EngineHost.LiveGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
