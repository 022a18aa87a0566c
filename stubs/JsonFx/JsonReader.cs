// Stand-in for JsonFx.Json.JsonReader (JsonFx library): JSON text to a typed object, handed on to Newtonsoft.Json with JsonFx's member rules.
namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value, JsonFxRules.Settings);
        }
    }
}
