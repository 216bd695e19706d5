// Part of the JsonFx stand-in (JsonFx.Json): the Newtonsoft.Json settings that make JsonReader and
// JsonWriter work as JsonFx did. Public instance fields, and public properties that can be both
// read and written, are kept, except those marked [JsonIgnore], and written properties first, then
// fields, as JsonFx's writer goes through them; [JsonName] renames one; enums are
// written by name; text that looks like a date stays text unless the target is a DateTime; and
// the Anti-Cheat Obscured* values are written and read as the plain numbers they hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    static class JsonFxSettings
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            DateParseHandling = DateParseHandling.None,
            Converters = { new StringEnumConverter(), new ObscuredConverter() },
        };

        class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return base.GetSerializableMembers(objectType).OrderBy(member => member is FieldInfo).ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                PropertyInfo info = member as PropertyInfo;
                if (info != null && !(info.CanRead && info.CanWrite))
                {
                    property.Ignored = true;
                }
                else if (info != null)
                {
                    property.Writable = true;
                }
                if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
                {
                    property.Ignored = true;
                }
                JsonNameAttribute name = member.GetCustomAttribute<JsonNameAttribute>(true);
                if (name != null)
                {
                    property.PropertyName = name.Name;
                }
                return property;
            }
        }

        class ObscuredConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong) || objectType == typeof(ObscuredULong)
                    || objectType == typeof(ObscuredFloat) || objectType == typeof(ObscuredDouble);
            }

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value is ObscuredInt) writer.WriteValue((int)(ObscuredInt)value);
                else if (value is ObscuredLong) writer.WriteValue((long)(ObscuredLong)value);
                else if (value is ObscuredULong) writer.WriteValue((ulong)(ObscuredULong)value);
                else if (value is ObscuredFloat) writer.WriteValue((float)(ObscuredFloat)value);
                else writer.WriteValue((double)(ObscuredDouble)value);
            }

            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return Activator.CreateInstance(objectType);
                if (objectType == typeof(ObscuredInt)) return (ObscuredInt)serializer.Deserialize<int>(reader);
                if (objectType == typeof(ObscuredLong)) return (ObscuredLong)serializer.Deserialize<long>(reader);
                if (objectType == typeof(ObscuredULong)) return (ObscuredULong)serializer.Deserialize<ulong>(reader);
                if (objectType == typeof(ObscuredFloat)) return (ObscuredFloat)serializer.Deserialize<float>(reader);
                return (ObscuredDouble)serializer.Deserialize<double>(reader);
            }
        }
    }
}
