// Stands in for JsonFx's JsonReader (JsonFx.Json): Deserialize<T> reads JSON text into a T through
// Newtonsoft.Json, with JsonFx's rules (see JsonFxSettings). Text that is not JSON throws.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, JsonFxSettings.Settings);
        }
    }
}
