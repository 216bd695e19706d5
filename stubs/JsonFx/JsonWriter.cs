// Stands in for JsonFx's JsonWriter (JsonFx.Json): Serialize writes an object as JSON text through
// Newtonsoft.Json, with JsonFx's rules (see JsonFxSettings).
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxSettings.Settings);
        }
    }
}
