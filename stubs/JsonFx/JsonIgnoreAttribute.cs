// Stands in for JsonFx's JsonIgnore attribute (JsonFx.Json): a field or property marked with it is
// neither written by JsonWriter nor read by JsonReader.
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
