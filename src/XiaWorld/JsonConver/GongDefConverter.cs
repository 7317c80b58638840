using Newtonsoft.Json;
using System;
using XiaWorld;

namespace XiaWorld.JsonConver
{
    /// <summary>
    /// A GongDef is saved by its name and looked up again on load, as ThingDefConverter does for
    /// thing defs.
    /// </summary>
    public class GongDefConverter : JsonConverter
    {
        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return true; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GongDef);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            string name = reader.Value as string;
            return string.IsNullOrEmpty(name) ? null : PracticeMgr.Instance.GetGongDef(name);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((GongDef)value).Name);
        }
    }
}
