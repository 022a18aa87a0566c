// Stand-in for Unity's serialization rules (Unity engine): which fields are serialized and how they map to JSON; shared by JsonUtility, Resources and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Nesting stops at 8 levels, below Unity's serialization depth limit of 10.
        /// </summary>
        const int MaxDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;
        internal const string RefPrefix = "m_Ref:";

        static bool IsCoreBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);

        // Fields Unity would serialize, base class fields first.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var chain = new List<Type>();
            for (var t = type; t != null && !IsCoreBase(t); t = t.BaseType) chain.Insert(0, t);
            var names = new HashSet<string>();
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableType(f.FieldType, true) || !names.Add(f.Name)) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        internal static bool IsListType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if ((t.IsArray && t.GetArrayRank() == 1) || IsListType(t))
                return allowCollection && IsSerializableType(ElementType(t), false);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.Assembly == StubAssembly) return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static bool IsPlainSerializable(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !IsListType(t)
            && !t.IsAbstract && !t.IsInterface && t.Assembly != StubAssembly && t.IsSerializable;

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        static IEnumerable<string> KeysFor(FieldInfo f) =>
            new[] { f.Name }.Concat(f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), true).Cast<FormerlySerializedAsAttribute>().Select(a => a.oldName));

        // ---- reading ----

        // resolve: loads a referenced asset from its path; null means references are skipped (JsonUtility).
        internal static void ReadInto(object target, JObject json, Func<string, Type, Object> resolve, int depth = 0)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                JToken token = null;
                foreach (var key in KeysFor(f)) if (json.TryGetValue(key, out token)) break;
                if (token == null)
                {
                    if (f.GetValue(target) == null && depth < MaxDepth) f.SetValue(target, EmptyValue(f.FieldType));
                    continue;
                }
                if (typeof(Object).IsAssignableFrom(f.FieldType) && resolve == null) continue;
                try { f.SetValue(target, Convert(token, f.FieldType, resolve, depth)); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
                {
                    Debug.LogWarning($"JSON: field '{f.Name}' of {target.GetType().Name}: {e.Message}");
                }
            }
            if (target is ISerializationCallbackReceiver r)
            {
                try { r.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Stand-in components keep their state behind public properties: set the ones the JSON names.
        internal static void ReadStubProperties(object target, JObject json, Func<string, Type, Object> resolve)
        {
            var t = target.GetType();
            if (t.Assembly != StubAssembly) return;
            foreach (var prop in json.Properties())
            {
                var p = t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == prop.Name && x.GetSetMethod() != null && x.GetIndexParameters().Length == 0);
                if (p == null) continue;
                try { p.SetValue(target, Convert(prop.Value, p.PropertyType, resolve, 1)); }
                catch (Exception e) { Debug.LogWarning($"JSON: property '{p.Name}' of {t.Name}: {(e.InnerException ?? e).Message}"); }
            }
        }

        // What Unity puts in a serialized field that has no data: empty containers and blank serializable objects.
        static object EmptyValue(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsListType(t)) return Activator.CreateInstance(t);
            if (t == typeof(string)) return "";
            if (IsPlainSerializable(t) && !t.IsValueType) return NewInstance(t);
            return null;
        }

        internal static object Convert(JToken token, Type t, Func<string, Type, Object> resolve, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (resolve != null && token is JObject r && r["m_Ref"] is JValue rv && rv.Type == JTokenType.String) return resolve(RefPrefix + (string)rv, t);
                if (resolve == null || token.Type != JTokenType.String) return null;
                var path = (string)token;
                return string.IsNullOrEmpty(path) ? null : resolve(path, t);
            }
            if (token.Type == JTokenType.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : EmptyValue(t);
            if (t == typeof(string)) return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
            if (t.IsEnum)
            {
                if (token.Type == JTokenType.String)
                {
                    var s = (string)token;
                    return long.TryParse(s, out var n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true);
                }
                return Enum.ToObject(t, token.ToObject<long>());
            }
            if (t == typeof(bool)) return token.Type == JTokenType.Boolean ? (bool)token : token.ToObject<double>() != 0;
            if (t.IsPrimitive) return token.ToObject(t);
            if (t.IsArray || IsListType(t))
            {
                var et = ElementType(t);
                var items = token is JArray arr ? arr.Select(x => Convert(x, et, resolve, depth + 1)).ToList() : new List<object>();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (!(token is JObject obj)) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.Assembly == StubAssembly) return ReadStubValue(obj, t, resolve, depth);
            var value = NewInstance(t);
            if (depth < MaxDepth) ReadInto(value, obj, resolve, depth + 1);
            return value;
        }

        // Unity's own value types (Vector2/3/4, Color, Rect, ...): public fields, else the settable properties named in the JSON.
        static object ReadStubValue(JObject obj, Type t, Func<string, Type, Object> resolve, int depth)
        {
            object value = NewInstance(t);
            foreach (var prop in obj.Properties())
            {
                var f = t.GetField(prop.Name, BindingFlags.Instance | BindingFlags.Public);
                if (f != null && !f.IsInitOnly) { f.SetValue(value, Convert(prop.Value, f.FieldType, resolve, depth + 1)); continue; }
                var p = t.GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(value, Convert(prop.Value, p.PropertyType, resolve, depth + 1));
            }
            return value;
        }

        // ---- writing ----

        internal static JObject Write(object source, int depth = 0)
        {
            if (source is ISerializationCallbackReceiver r)
            {
                try { r.OnBeforeSerialize(); } catch (Exception e) { Debug.LogException(e); }
            }
            var obj = new JObject();
            foreach (var f in SerializedFields(source.GetType()))
                obj[f.Name] = WriteValue(f.GetValue(source), f.FieldType, depth);
            return obj;
        }

        static readonly Dictionary<string, string[]> stubProps = new Dictionary<string, string[]>
        {
            ["Rect"] = new[] { "x", "y", "width", "height" },
            ["Vector2Int"] = new[] { "x", "y" },
            ["Vector3Int"] = new[] { "x", "y", "z" },
            ["Bounds"] = new[] { "center", "size" },
        };

        static JToken WriteValue(object value, Type t, int depth)
        {
            // Object references are written as null, where JsonUtility.ToJson writes an instanceID
            // object for them.
            if (typeof(Object).IsAssignableFrom(t)) return JValue.CreateNull();
            if (t == typeof(string)) return new JValue((string)value ?? "");
            if (t.IsEnum) return new JValue(System.Convert.ToInt64(value));
            if (t.IsPrimitive) return new JValue(value);
            if (t.IsArray || IsListType(t))
            {
                var arr = new JArray();
                if (value != null) foreach (var item in (IEnumerable)value) arr.Add(WriteValue(item, ElementType(t), depth + 1));
                return arr;
            }
            if (t.Assembly == StubAssembly)
            {
                if (value == null) return JValue.CreateNull();
                var o = new JObject();
                var fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                if (fields.Length > 0)
                    foreach (var f in fields) o[f.Name] = WriteValue(f.GetValue(value), f.FieldType, depth + 1);
                else if (stubProps.TryGetValue(t.Name, out var names))
                    foreach (var n in names) { var p = t.GetProperty(n); o[n] = WriteValue(p.GetValue(value), p.PropertyType, depth + 1); }
                return o;
            }
            if (depth >= MaxDepth) return new JObject();
            return Write(value ?? NewInstance(t), depth + 1);
        }
    }
}
