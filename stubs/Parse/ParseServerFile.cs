// Stand-in for the Parse server's database: the in-process store (ParseStore) is kept in the file
// ParseServer.json beside the device's data (persistentDataPath), so the server still knows its users,
// objects and config when the game starts again, and its setting "error" (ParseStore.Error: 100, every
// call fails for want of a connection; 155, for the request limit). Values are written as Parse's JSON
// writes them: plain JSON, pointers as they are stored, and {"__type": ...} objects for dates, bytes,
// files, ACLs and floating-point numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Parse
{
    static class ParseServerFile
    {
        static string Path
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "ParseServer.json"); }
        }

        /// <summary>The classes and the config last written, or null when there is none.</summary>
        internal static Dictionary<string, object> Read()
        {
            if (!File.Exists(Path)) return null;
            using (var document = JsonDocument.Parse(File.ReadAllText(Path)))
                return (Dictionary<string, object>)Value(document.RootElement);
        }

        internal static void Write(Dictionary<string, List<Dictionary<string, object>>> classes, Dictionary<string, object> config, long error)
        {
            using (var stream = File.Create(Path))
            using (var writer = new Utf8JsonWriter(stream))
            {
                writer.WriteStartObject();
                writer.WritePropertyName("classes");
                Write(writer, classes.ToDictionary(c => c.Key, c => (object)c.Value.Cast<object>().ToList()));
                writer.WritePropertyName("config");
                Write(writer, config);
                writer.WriteNumber("error", error);
                writer.WriteEndObject();
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null) writer.WriteNullValue();
            else if (value is string) writer.WriteStringValue((string)value);
            else if (value is bool) writer.WriteBooleanValue((bool)value);
            else if (value is long) writer.WriteNumberValue((long)value);
            else if (value is double) Tagged(writer, "Double", "value", ((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is DateTime) Tagged(writer, "Date", "iso", ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            else if (value is byte[]) Tagged(writer, "Bytes", "base64", Convert.ToBase64String((byte[])value));
            else if (value is ParseFile)
            {
                writer.WriteStartObject();
                writer.WriteString("__type", "File");
                writer.WriteString("name", ((ParseFile)value).Name);
                writer.WriteString("url", ((ParseFile)value).Url.AbsoluteUri);
                writer.WriteEndObject();
            }
            else if (value is ParseACL)
            {
                var acl = (ParseACL)value;
                writer.WriteStartObject();
                // Parse's JSON gives an ACL as an object keyed by user objectId or "*" with read
                // and write flags, but this file writes its own "__type" ACL form holding one
                // owner id and the two public flags.
                writer.WriteString("__type", "ACL");
                writer.WriteString("owner", acl.OwnerId);
                writer.WriteBoolean("read", acl.PublicReadAccess);
                writer.WriteBoolean("write", acl.PublicWriteAccess);
                writer.WriteEndObject();
            }
            else if (value is Dictionary<string, object>)
            {
                writer.WriteStartObject();
                foreach (var field in (Dictionary<string, object>)value)
                {
                    writer.WritePropertyName(field.Key);
                    Write(writer, field.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is List<object>)
            {
                writer.WriteStartArray();
                foreach (var item in (List<object>)value) Write(writer, item);
                writer.WriteEndArray();
            }
            else writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static void Tagged(Utf8JsonWriter writer, string type, string name, string text)
        {
            writer.WriteStartObject();
            writer.WriteString("__type", type);
            writer.WriteString(name, text);
            writer.WriteEndObject();
        }

        static object Value(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.GetInt64();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array: return element.EnumerateArray().Select(Value).ToList();
                case JsonValueKind.Object:
                    {
                        var fields = element.EnumerateObject().ToDictionary(f => f.Name, f => Value(f.Value));
                        switch (fields.TryGetValue("__type", out object type) ? type as string : null)
                        {
                            case "Double": return double.Parse((string)fields["value"], CultureInfo.InvariantCulture);
                            case "Date": return DateTime.Parse((string)fields["iso"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                            case "Bytes": return Convert.FromBase64String((string)fields["base64"]);
                            case "File": return new ParseFile((string)fields["name"], new Uri((string)fields["url"]));
                            case "ACL": return new ParseACL((string)fields["owner"]) { PublicReadAccess = (bool)fields["read"], PublicWriteAccess = (bool)fields["write"] };
                            default: return fields;
                        }
                    }
                default: return null;
            }
        }
    }
}
