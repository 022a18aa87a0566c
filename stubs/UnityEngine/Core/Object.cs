// Stand-in for UnityEngine.Object (Unity engine): names, ids, Instantiate/Destroy and Unity's "fake null" for destroyed objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = --nextId;
        internal string m_Name = "";
        internal bool destroyed;

        public Object() { if (!(this is GameObject) && !(this is Component)) EngineHost.RegisterObject(this); }

        public string name
        {
            // The name of a destroyed object can still be read and written here, unlike Unity,
            // which throws a MissingReferenceException.
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)ObjectCloner.Clone(original, null, false, position, rotation);

        public static void Destroy(Object obj) => EngineHost.ScheduleDestroy(obj, 0f);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its root here, unlike Unity, which only warns for an object
            // that is not a root.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => EngineHost.FindLive(type, false).ToArray();
    }
}
