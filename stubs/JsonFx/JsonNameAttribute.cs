// Stands in for JsonFx's JsonName attribute (JsonFx.Json): the name a field or property has in the
// JSON text.
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonNameAttribute : Attribute
    {
        public string Name { get; private set; }

        public JsonNameAttribute(string jsonName)
        {
            Name = jsonName;
        }
    }
}
