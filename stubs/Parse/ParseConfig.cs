// Stand-in for the Parse SDK: ParseConfig, the server's settings, fetched from ParseStore.Config.
// Until a fetch succeeds the current config is empty, so the code's defaults apply.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseConfig
    {
        internal static ParseConfig current;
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
