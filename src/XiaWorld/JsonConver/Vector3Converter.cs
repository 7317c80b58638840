/*
 * Stores a Vector3 as a three-element JSON array [x, y, z] and reads the same shape back.
 * Components are written as floats, read as doubles and cast back to float.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// 对象为非对象， Vector3
/// </summary>
namespace XiaWorld.JsonConver
{
    public class Vector3Converter : JsonConverter
    {
        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return true; } }
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector3);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Each ReadAsDouble advances one token, from StartArray onto x, then y, then z.
            double? x = (double?)reader.ReadAsDouble();

            double? y = (double?)reader.ReadAsDouble();
            double? z = (double?)reader.ReadAsDouble();

            // Moves onto EndArray, the token the caller expects the converter to end on.
            reader.Read();

            // A null element becomes 0.
            return new UnityEngine.Vector3((float)(x != null ? x.Value : 0f), (float)(y != null ? y.Value : 0f), (float)(z != null ? z.Value : 0f));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            UnityEngine.Vector3 vector3 = (UnityEngine.Vector3)value;
            writer.WriteStartArray();
            writer.WriteValue(vector3.x);
            writer.WriteValue(vector3.y);
            writer.WriteValue(vector3.z);
            writer.WriteEndArray();
        }
    }
}
