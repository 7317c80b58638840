/*
 * Saves objects whose type fits SLClassDataAddion<> as one JSON object and loads them back. The
 * object holds the concrete type name under "_tn", the chosen fields and properties under keys
 * such as "Hp|F" or "Hp|P", then a helper object from GetSaveData, whose short type name goes
 * under "_dn" and whose data goes under "_hd". ReadJson reads the same keys back. "_tn" creates
 * the instance, member keys are set on it by reflection, and "_hd" is deserialized into the
 * XiaWorld.SaveLoad type named by "_dn". That helper is then passed to LoadSaveData, except in an
 * old load. Reflection lookups are cached in per-instance dictionaries, so one converter instance
 * reuses them across calls. When reading, "_tn" must come before member keys and "_dn" before
 * "_hd".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using XiaWorld;
using XiaWorld.SaveLoad;

/// <summary>
/// 非机能性解析
/// </summary>
namespace XiaWorld.JsonConver
{
    public class ClassHelperConverter : JsonConverter
    {
        /// <summary>
        /// Flags for every cached member lookup in ReadJson; non-public and static are included so
        /// members written under OptIn, private ones too, can be found again.
        /// </summary>
        static BindingFlags flag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        //反射字典
        Dictionary<int, Dictionary<string, FieldInfo>> fieldinfo = new Dictionary<int, Dictionary<string, FieldInfo>>();
        Dictionary<int, Dictionary<string, PropertyInfo>> propertyinfo = new Dictionary<int, Dictionary<string, PropertyInfo>>();
        Dictionary<int, Dictionary<string, MethodInfo>> methodinfo = new Dictionary<int, Dictionary<string, MethodInfo>>();
        /// <summary>
        /// CanConvert results, keyed by the type's hash code.
        /// </summary>
        Dictionary<int, bool> typecheck = new Dictionary<int, bool>();
        /// <summary>
        /// Resolved types, keyed by the exact name string read from "_tn" or built from "_dn".
        /// </summary>
        Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>
        /// JsonObjectAttribute arrays per type hash code; the key does not include the attribute
        /// type, so each attribute kind has its own dictionary.
        /// </summary>
        Dictionary<int, object[]> attrJsonObj = new Dictionary<int, object[]>();
        /// <summary>
        /// JsonPropertyAttribute arrays per field or property hash code.
        /// </summary>
        Dictionary<int, object[]> attrJsonProp = new Dictionary<int, object[]>();

        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return true; } }
        public override bool CanConvert(Type objectType)
        {
            // 检查是不是SL类型的
            bool hash = false;
            // The generic-assignability check runs once per type; later calls answer from
            // typecheck.
            int hc = objectType.GetHashCode();
            if (!typecheck.TryGetValue(hc, out hash))
            {
                hash = GameUlt.IsAssignableToGenericType(objectType, typeof(SLClassDataAddion<>));
                typecheck[hc] = hash;
            }
            return hash;
        }

        Type GetType(string t)
        {
            Type type = null;
            if (types.TryGetValue(t, out type))
            {
                return type;
            }

            // Type.GetType with these arguments throws when the name is not found and ignores
            // case; the result is cached under the original string.
            type = Type.GetType(t, true, true);
            types[t] = type;
            return type;
        }

        /// <summary>
        /// Two-level cache: the outer key is the type's hash code, the inner key the member name.
        /// gett is the lookup bound to that type, such as objectType.GetField, called with flag. A
        /// null result is stored too, so a missing member is only looked up once.
        /// </summary>
        T MemberInfo<T>(Type t, string name, Func<string, BindingFlags, T> gett, Dictionary<int, Dictionary<string, T>> dic) where T : MemberInfo
        {
            int hash = t.GetHashCode();
            Dictionary<string, T> dc = null;
            if (!dic.TryGetValue(hash, out dc))
            {
                dc = new Dictionary<string, T>();
                dic[hash] = dc;
            }

            T mi = null;
            if (!dc.TryGetValue(name, out mi))
            {
                mi = gett(name, flag);
                dc[name] = mi;
            }

            return mi;
        }

        /// <summary>
        /// Caches GetCustomAttributes(typeof(T), false) per member hash code; with inherit false,
        /// only attributes declared on that member itself count.
        /// </summary>
        object[] Attr<T>(MemberInfo t, Dictionary<int, object[]> dict) where T : Attribute
        {
            int hash = t.GetHashCode();
            object[] oa = null;
            if (!dict.TryGetValue(hash, out oa))
            {
                oa = t.GetCustomAttributes(typeof(T), false);
                dict[hash] = oa;
            }

            return oa;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null returns null without reading further.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            string hpdn = null;
            object jsonhelper = null;
            object obj = null;

            // Moves from StartObject to the first property name; the loop runs while each step
            // lands on a property name and stops at EndObject.
            reader.Read();
            while (reader.TokenType == JsonToken.PropertyName)
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    if ((string)reader.Value == "_tn")
                    {
                        // ReadAsString moves onto the value. The named type must be assignable to
                        // the declared type and pass CanConvert, so a field declared as a base
                        // class can hold a subclass named here.
                        Type t = GetType(reader.ReadAsString());
                        if (!objectType.IsAssignableFrom(t) || !CanConvert(t))
                        {
                            throw new JsonSerializationException("Type mismatch: " + t.FullName + " for " + objectType.FullName);
                        }
                        objectType = t;
                        // Members read later are set on this instance, built by its parameterless
                        // constructor.
                        obj = Activator.CreateInstance(objectType);
                        // Moves past the string value to the next key or EndObject.
                        reader.Read();
                    }
                    else if ((string)reader.Value == "_dn")
                    {
                        // Only the short type name is stored, so the namespace is prefixed before
                        // lookup.
                        hpdn = "XiaWorld.SaveLoad." + reader.ReadAsString();
                        reader.Read();
                    }
                    else if ((string)reader.Value == "_hd")
                    {
                        // The helper type comes from "_dn", so "_hd" read first ends the load with
                        // an exception.
                        if (string.IsNullOrEmpty(hpdn))
                        {
                            throw new JsonSerializationException("No HelperDataName");
                        }

                        Type t = GetType(hpdn);
                        // Moves onto the helper's first token; Deserialize leaves the reader on
                        // its last token, and the next Read moves past it.
                        reader.Read();
                        jsonhelper = serializer.Deserialize(reader, t);
                        reader.Read();
                    }
                    else
                    {
                        // A key such as "Hp|F" splits into ["Hp", "F"]; the second part picks
                        // field or property handling.
                        string[] arr = ((string)reader.Value).Split('|');
                        // Moves onto the value token, which Deserialize or Skip consumes up to its
                        // last token.
                        reader.Read();
                        if (arr[1] == "F")
                        {
                            FieldInfo field = MemberInfo(objectType, arr[0], objectType.GetField, fieldinfo);
                            if (field != null)
                            {
                                object v = serializer.Deserialize(reader, field.FieldType);
                                // A field that is no longer found is logged and its value skipped,
                                // so the rest of the object still loads.
                                field.SetValue(obj, v);
                            }
                            else
                            {
                                KLog.Warn("CantFind:" + arr[0]);
                                reader.Skip();
                            }
                        }
                        else if (arr[1] == "P")
                        {
                            PropertyInfo pro = MemberInfo(objectType, arr[0], objectType.GetProperty, propertyinfo);
                            // Taken from the class that declares it, where its private setter is seen.
                            if (pro != null && pro.DeclaringType != objectType)
                            {
                                pro = pro.DeclaringType.GetProperty(arr[0], flag);
                            }
                            if (pro != null)
                            {
                                // A property without a setter has its value skipped, leaving what
                                // the constructor set.
                                if (pro.CanWrite)
                                {
                                    object v = serializer.Deserialize(reader, pro.PropertyType);
                                    pro.SetValue(obj, v, null);
                                }
                                else
                                {
                                    reader.Skip();
                                }
                            }
                            else
                            {
                                KLog.Warn("CantFind:" + arr[0]);
                                reader.Skip();
                            }

                        }
                        // Moves from the member value's last token to the next key or EndObject.
                        reader.Read();
                    }
                }
            }

            reader.Skip();

            //清除tempdata
            if (!GameWatch.Instance.OldLoad)
            {
                // LoadSaveData is found by name through the method cache and given the helper,
                // which stays null when no "_hd" key was read.
                MethodInfo LoadSaveDataInfo = MemberInfo(objectType, "LoadSaveData", objectType.GetMethod, methodinfo);
                LoadSaveDataInfo.Invoke(obj, new object[] { jsonhelper });
            }
            else
            {
                //not set, in loadcontroller
                if (objectType == typeof(ItemThing))
                {
                    (obj as Thing).tempdata = (SL_Thing)jsonhelper;
                }
            }

            return obj;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Type t = value.GetType();
            // Found with the default public-instance lookup and called with no arguments; a null
            // result throws before anything is written.
            MethodInfo GetSaveDataInfo = t.GetMethod("GetSaveData");
            //创建的非辅助对象
            object jsonhelper = GetSaveDataInfo.Invoke(value, null);
            if (jsonhelper == null)
            {
                throw new JsonSerializationException("GetSaveData Null " + t.ToString());
            }
            //类型 
            writer.WriteStartObject();
            writer.WritePropertyName("_tn");
            // The full name is what GetType resolves on reading.
            writer.WriteValue(value.GetType().FullName);

            bool SaveName = false;
            // Under JsonObject with MemberSerialization.OptIn, non-public members are also listed,
            // but only those carrying JsonProperty are written; otherwise every public instance
            // and static member is written.
            object[] att = Attr<JsonObjectAttribute>(t, attrJsonObj);
            if (att.Length > 0)
            {
                var jsonatt = att[0] as JsonObjectAttribute;
                SaveName = jsonatt.MemberSerialization == MemberSerialization.OptIn;
            }

            BindingFlags bf = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            if (SaveName)
            {
                bf |= BindingFlags.NonPublic;
            }

            FieldInfo[] fields = t.GetFields(bf);
            PropertyInfo[] properties = t.GetProperties(bf);
            // A new object, as reading builds one, holds the values an omitted member keeps.
            object init = Activator.CreateInstance(t);
            foreach (var f in fields)
            {
                if (SaveName)
                {
                    var oa = Attr<JsonPropertyAttribute>(f, attrJsonProp);
                    if (oa.Length == 0)
                    {
                        continue;
                    }
                }

                // Null values are not written, so reading leaves such members as the constructor
                // set them.
                var objv = f.GetValue(value);
                if (objv != null)
                {
                    Type v = objv.GetType();
                    if (v.IsValueType)
                    {
                        // Example: an int field holding 0 is skipped when a new object also holds
                        // 0, but written when the constructor sets it to 5.
                        object def = Activator.CreateInstance(v);
                        // Value-type fields equal to their default are skipped when a new
                        // object holds the default too, as reading leaves them as constructed.
                        if (Equals(def, objv) && Equals(def, f.GetValue(init)))
                        {
                            continue;
                        }
                    }

                    writer.WritePropertyName(f.Name + "|F");
                    // Serialized by its runtime type, so a subclass value keeps its own members.
                    serializer.Serialize(writer, objv, objv.GetType());
                }
            }

            foreach (var p in properties)
            {
                if (SaveName)
                {
                    var oa = Attr<JsonPropertyAttribute>(p, attrJsonProp);
                    if (oa.Length == 0)
                    {
                        continue;
                    }
                }

                var objv = p.GetValue(value, null);

                if (objv != null)
                {
                    if (p.PropertyType.IsValueType)
                    {
                        object def = Activator.CreateInstance(p.PropertyType);
                        // Properties compare defaults by ToString text, not by Equals, and are
                        // skipped only when a new object holds the default too.
                        if (def.ToString() == objv.ToString() && def.ToString() == p.GetValue(init, null).ToString())
                        {
                            continue;
                        }
                    }
                    writer.WritePropertyName(p.Name + "|P");
                    serializer.Serialize(writer, objv, objv.GetType());
                }
            }

            //辅助对象
            writer.WritePropertyName("_dn");
            // Only the short name is written, so ReadJson finds the helper type only inside
            // XiaWorld.SaveLoad.
            writer.WriteValue(jsonhelper.GetType().Name);

            writer.WritePropertyName("_hd");
            // The helper is written after every member, in the order ReadJson expects "_dn" and
            // "_hd".
            serializer.Serialize(writer, jsonhelper, jsonhelper.GetType());

            writer.WriteEndObject();
        }
    }
}
