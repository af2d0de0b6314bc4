using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Turns objects into JSON text and back, for FastJsonWrapper and JsonPackWrapper.
/// Public fields and public read-write properties are written under their own names; members
/// holding engine objects (textures and the like) and read-only properties are left out.
/// Dates are ISO 8601 text keeping their kind, byte arrays are base64 text, and a dictionary
/// whose keys are not plain values (a LevelData, say) is written as an array of
/// {"Key": ..., "Value": ...} pairs.
/// </summary>
public static class FastJson
{
    private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
    {
        ContractResolver = new MemberResolver(),
        Converters = new List<JsonConverter> { new PairDictionaryConverter() },
        DateFormatHandling = DateFormatHandling.IsoDateFormat,
        DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Culture = CultureInfo.InvariantCulture
    };

    /// <summary>
    ///  serializes an object into JSON text
    /// </summary>
    /// <param name="obj"> object to serialize </param>
    public static string Serialize(object obj)
    {
        return JsonConvert.SerializeObject(obj, _settings);
    }

    /// <summary>
    /// converts JSON text into the object it describes
    /// </summary>
    /// <param name="json"> JSON text written by Serialize </param>
    /// <typeparam name="T"> the object type to read </typeparam>
    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, _settings);
    }

    /// <summary>
    /// Keeps the members that can be read back: public fields and public read-write properties,
    /// except those holding engine objects.
    /// </summary>
    private class MemberResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization)
                .Where(property => property.Writable && !typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType))
                .ToList();
        }
    }

    /// <summary>
    /// Writes a Dictionary whose key type is not a plain value as an array of Key/Value pairs, and
    /// reads it back.
    /// </summary>
    private class PairDictionaryConverter : JsonConverter
    {
        private const string _KEY = "Key";
        private const string _VALUE = "Value";

        public override bool CanConvert(Type objectType)
        {
            if (!objectType.IsGenericType || objectType.GetGenericTypeDefinition() != typeof(Dictionary<,>))
            {
                return false;
            }

            Type keyType = objectType.GetGenericArguments()[0];
            return !(keyType == typeof(string) || keyType.IsPrimitive || keyType.IsEnum ||
                     keyType == typeof(decimal) || keyType == typeof(DateTime) || keyType == typeof(Guid));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                writer.WriteStartObject();
                writer.WritePropertyName(_KEY);
                serializer.Serialize(writer, entry.Key);
                writer.WritePropertyName(_VALUE);
                serializer.Serialize(writer, entry.Value);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            Type[] types = objectType.GetGenericArguments();
            IDictionary dictionary = (IDictionary)Activator.CreateInstance(objectType);

            reader.Read();
            while (reader.TokenType != JsonToken.EndArray)
            {
                object key = null;
                object item = null;

                reader.Read();
                while (reader.TokenType != JsonToken.EndObject)
                {
                    string name = (string)reader.Value;
                    reader.Read();
                    if (name == _KEY)
                    {
                        key = serializer.Deserialize(reader, types[0]);
                    }
                    else if (name == _VALUE)
                    {
                        item = serializer.Deserialize(reader, types[1]);
                    }
                    else
                    {
                        reader.Skip();
                    }
                    reader.Read();
                }

                dictionary.Add(key, item);
                reader.Read();
            }

            return dictionary;
        }
    }
}
