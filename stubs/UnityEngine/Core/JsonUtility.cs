// Stand-in for UnityEngine.JsonUtility (Unity engine): Unity's field rules (public or [SerializeField]) over Newtonsoft's JSON text.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Serializer.Write(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var value = Serializer.NewInstance(type);
            Serializer.ReadInto(value, Parse(json), null);
            return value;
        }

        static JObject Parse(string json)
        {
            try { return JObject.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}
