/*
 * Stores a Vector2 as a two-element JSON array [x, y] and reads the same shape back. Components
 * are written as floats, read as doubles and cast back to float.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// 对象为非对象， Vector2
/// </summary>
namespace XiaWorld.JsonConver
{
    public class Vector2Converter : JsonConverter
    {
        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return true; } }
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector2);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Each ReadAsDouble advances one token, from StartArray onto the first element and
            // then onto the second.
            double? x = (double?)reader.ReadAsDouble();

            double? y = (double?)reader.ReadAsDouble();

            // Moves onto EndArray, the token the caller expects the converter to end on.
            reader.Read();

            // A null element becomes 0.
            return new UnityEngine.Vector2((float)(x != null ? x.Value : 0f), (float)(y != null ? y.Value : 0f));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            UnityEngine.Vector2 Vector2 = (UnityEngine.Vector2)value;
            writer.WriteStartArray();
            writer.WriteValue(Vector2.x);
            writer.WriteValue(Vector2.y);
            writer.WriteEndArray();
        }
    }
}
