// Stand-in for JsonFx.Json.JsonWriter (JsonFx library): object to JSON text, handed on to Newtonsoft.Json with JsonFx's member rules.
namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, JsonFxRules.Settings);
        }
    }
}
