// Stand-in for JsonFx's member rules (JsonFx library), as a Newtonsoft.Json contract resolver shared by JsonWriter and JsonReader.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    // JsonFx writes and reads public instance fields and public properties that have a getter and a setter,
    // skips [JsonIgnore] (and here also [NonSerialized]), writes enums by name, and replaces (never merges into) existing values.
    // Members declared by UnityEngine types are limited to their public fields (x, y, r, g...), plus Object.name.
    // An object whose type is not the member's declared type carries a type hint, as JsonFx's TypeHintName does.
    internal class JsonFxRules : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new JsonFxRules(),
            Converters = { new StringEnumConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            EqualityComparer = new SameObject(),
        };

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var members = new List<MemberInfo>();
            var names = new HashSet<string>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                const BindingFlags own = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                bool unity = IsUnity(t);
                foreach (var p in t.GetProperties(own))
                {
                    if (!p.CanRead || !p.CanWrite || p.GetGetMethod() == null || p.GetIndexParameters().Length > 0) continue;
                    if (unity && !(p.Name == "name" && t.FullName == "UnityEngine.Object")) continue;
                    if (!Skipped(p) && names.Add(p.Name)) members.Add(p);
                }
                foreach (var f in t.GetFields(own))
                    if (!Skipped(f) && names.Add(f.Name)) members.Add(f);
            }

            var list = new List<JsonProperty>();
            foreach (var m in members)
            {
                var jp = CreateProperty(m, MemberSerialization.OptOut);
                jp.Ignored = false;
                jp.Readable = true;
                jp.Writable = true;
                jp.ValueProvider = new ReflectionValueProvider(m);
                jp.ShouldSerialize = null;
                jp.GetIsSpecified = null;
                jp.SetIsSpecified = null;
                list.Add(jp);
            }
            return list;
        }

        static bool IsUnity(Type t) => t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));

        static bool Skipped(MemberInfo m) =>
            m.IsDefined(typeof(JsonIgnoreAttribute), true) || m.IsDefined(typeof(NonSerializedAttribute), false);

        class SameObject : System.Collections.IEqualityComparer
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
