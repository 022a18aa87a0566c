// Stand-in for Unity's Object.Instantiate copying (Unity engine): copies a hierarchy's serialized state, remapping references that point inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> stubFields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original is ScriptableObject ? ScriptableObject.CreateRaw(original.GetType()) : (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { EngineHost.Call(copy, "Awake"); EngineHost.Call(copy, "OnEnable"); }
                return copy;
            }

            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            EngineHost.BeginHold();
            GameObject result;
            try
            {
                result = CopyHierarchy(srcGo, map);
                foreach (var kv in map.ToList())
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
                result.name = srcGo.name + "(Clone)";
                var t = result.transform;
                var src = srcGo.transform;
                if (position.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    if (worldPositionStays) { t.localPosition = src.position; t.localRotation = src.rotation; t.localScale = src.lossyScale; t.SetParent(parent, true); }
                    else t.SetParent(parent, false);
                }
                else if (src.m_Parent != null) { t.localPosition = src.position; t.localRotation = src.rotation; t.localScale = src.lossyScale; }
            }
            finally { EngineHost.EndHold(); }
            return original is GameObject ? (Object)result : map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_Active = src.m_Active;
            map[src] = go;
            if (src.transform is RectTransform srt)
            {
                RectTransform.Promote(go);
                var rt = (RectTransform)go.transform;
                rt.m_AnchorMin = srt.m_AnchorMin; rt.m_AnchorMax = srt.m_AnchorMax; rt.m_Pivot = srt.m_Pivot;
                rt.m_SizeDelta = srt.m_SizeDelta; rt.m_AnchoredPosition = srt.m_AnchoredPosition;
            }
            var t = go.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.components.Add(copy);
                EngineHost.ComponentAdded(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        // Stand-in components (UI etc.) keep their state in private fields: copy those too, except the engine's own bookkeeping.
        static FieldInfo[] FieldsToCopy(Type type)
        {
            if (stubFields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            var names = new HashSet<string>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            var serialized = new HashSet<FieldInfo>(Serializer.SerializedFields(type));
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For stub types, every field that is not readonly and not a delegate is
                    // copied, private unserialized ones included, unlike Unity's Instantiate,
                    // which copies only serialized fields.
                    bool take = t.Assembly == Serializer.StubAssembly
                        ? !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly
                        : serialized.Any(s => s.Name == f.Name && s.DeclaringType == f.DeclaringType);
                    if (take && names.Add(t.FullName + "." + f.Name)) list.Add(f);
                }
            return stubFields[type] = list.ToArray();
        }

        // UnityEvents hold runtime listeners, which Unity does not copy: the copy keeps its own fresh event.
        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if ((t.Namespace ?? "") == "UnityEngine.Events") return true;
            return false;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsToCopy(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, 0);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Delegate _: return Skip;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return value;
            if (t.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) { var v = CopyValue(src.GetValue(i), map, depth + 1); arr.SetValue(v == Skip ? null : v, i); }
                return arr;
            }
            if (Serializer.IsListType(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) { var v = CopyValue(item, map, depth + 1); list.Add(v == Skip ? null : v); }
                return list;
            }
            if (t.Assembly == Serializer.StubAssembly) return IsEvent(t) ? Skip : value;
            if (Serializer.IsPlainSerializable(t) && depth < 8)
            {
                var copy = Serializer.NewInstance(t);
                foreach (var f in Serializer.SerializedFields(t))
                {
                    var v = CopyValue(f.GetValue(value), map, depth + 1);
                    if (v != Skip) f.SetValue(copy, v);
                }
                return copy;
            }
            return value;
        }
    }
}
