// Stand-in for the Parse SDK: ParseConfig, the server's settings, fetched from ParseStore.Config.
// Until a fetch succeeds the current config is empty, so the code's defaults apply; the last one fetched is kept on the device.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public class ParseConfig
    {
        static ParseConfig currentConfig;

        /// <summary>
        /// The config last fetched. As the SDK does, it is kept on the device (PlayerPrefs "CurrentConfig")
        /// and read back at the next start.
        /// </summary>
        internal static ParseConfig current
        {
            get
            {
                if (currentConfig == null)
                {
                    string kept = PlayerPrefs.GetString("CurrentConfig");
                    if (!string.IsNullOrEmpty(kept))
                        currentConfig = new ParseConfig(JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(kept)
                            .ToDictionary(v => v.Key, v => Value(v.Value)));
                }
                return currentConfig;
            }
            set
            {
                currentConfig = value;
                PlayerPrefs.SetString("CurrentConfig", value == null ? "" : JsonSerializer.Serialize(value.values));
            }
        }

        static object Value(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long whole) ? whole : (object)element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return element.GetRawText();
            }
        }
        readonly Dictionary<string, object> values;

        ParseConfig(Dictionary<string, object> values)
        {
            this.values = values;
        }

        /// <summary>The config last fetched (empty before the first fetch).</summary>
        public static ParseConfig CurrentConfig
        {
            get { return current ?? (current = new ParseConfig(new Dictionary<string, object>())); }
        }

        public static Task<ParseConfig> GetAsync()
        {
            return ParseStore.Run(() => current = new ParseConfig((Dictionary<string, object>)ParseStore.Encode(ParseStore.Config)));
        }

        /// <summary>False when the key is absent or its value is not a T.</summary>
        public bool TryGetValue<T>(string key, out T result)
        {
            object value;
            if (values.TryGetValue(key, out value) && value != null)
            {
                try
                {
                    result = ParseStore.Convert<T>(value);
                    return true;
                }
                catch (System.Exception) { }
            }
            result = default(T);
            return false;
        }
    }
}
