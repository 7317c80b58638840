/*
 * Saves a ThingDef as a reference, an object {"N": name, "T": type as int}. Reading it resolves
 * the same definition through ThingMgr.Instance.GetDef, so saved data points to shared definitions
 * instead of copying their contents. Reading expects "N" before "T", exactly as WriteJson writes
 * them.
 */
using Newtonsoft.Json;
using System;
using XiaWorld;

/// <summary>
/// thingdef 类型解析
/// </summary>
namespace XiaWorld.JsonConver
{
    public class ThingDefConverter : JsonConverter
    {
        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return true; } }
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ThingDef);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            // Read moves onto the "N" key; ReadAsString then moves onto and returns its value.
            reader.Read();
            var name = reader.ReadAsString();
            //读N出来
            reader.Read();
            int? type = reader.ReadAsInt32();
            //读T出来
            reader.Read();
            return ThingMgr.Instance.GetDef((g_emThingType)type.Value, name);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ThingDef def = (ThingDef)value;
            writer.WriteStartObject();
            writer.WritePropertyName("N");
            writer.WriteValue(def.Name);
            writer.WritePropertyName("T");
            // The enum is stored as its integer and cast back to g_emThingType on reading.
            writer.WriteValue((int)def.Type);
            writer.WriteEndObject();
        }
    }
}
