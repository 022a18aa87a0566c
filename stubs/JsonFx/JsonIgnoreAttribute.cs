// Stand-in for JsonFx.Json.JsonIgnoreAttribute (JsonFx library): marks a field or property that JsonWriter/JsonReader skip.
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
