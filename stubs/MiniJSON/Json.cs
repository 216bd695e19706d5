// Stands in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json): Deserialize reads JSON text
// through Newtonsoft.Json into plain values, as MiniJSON gives them: an object is a
// Dictionary<string, object>, an array a List<object>, a whole number a long, any other number a
// double, then string, bool or null. Text that is null or not JSON gives null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!reader.Read())
                    {
                        return null;
                    }
                    object value = ReadValue(reader);
                    if (reader.Read())
                    {
                        return null;
                    }
                    return value;
                }
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    Dictionary<string, object> obj = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                    {
                        string key = (string)reader.Value;
                        reader.Read();
                        obj[key] = ReadValue(reader);
                    }
                    return obj;
                case JsonToken.StartArray:
                    List<object> list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        list.Add(ReadValue(reader));
                    }
                    return list;
                case JsonToken.Integer:
                    return reader.Value is long ? reader.Value : (object)(double)(System.Numerics.BigInteger)reader.Value;
                default:
                    return reader.Value;
            }
        }
    }
}
