// Stand-in for the Unity engine: web requests, asset bundles, ping and system information.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// file:// URLs and plain paths are read at once; http(s) is a real GET in the background
    /// (short timeout). A coroutine that yields it resumes when it is done.
    public class WWW : YieldInstruction, IDisposable
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;
        Texture2D _texture;
        AssetBundle _assetBundle;

        public WWW(string url)
        {
            this.url = url;
            if (url == null) { Finish(null, "empty URL"); return; }
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => Get(url));
                return;
            }
            try
            {
                string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                Finish(File.ReadAllBytes(path), null);
            }
            catch (Exception e) { Finish(null, e.Message); }
        }

        async Task Get(string url)
        {
            try
            {
                using HttpResponseMessage response = await Http.GetAsync(url).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e) { Finish(null, e.Message); }
        }

        void Finish(byte[] data, string error)
        {
            _bytes = data ?? new byte[0];
            _error = error;
            _done = true;
        }

        internal override bool IsDone => _done;

        public string url { get; }
        public bool isDone => _done;
        public string error => _done ? _error : null;
        public byte[] bytes => _done ? _bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        /// Not decoded: a blank 1x1 texture that keeps the downloaded bytes.
        public Texture2D texture => _texture ??= new Texture2D(1, 1) { name = url ?? "", rawData = bytes };

        public AssetBundle assetBundle => _assetBundle ??= new AssetBundle { name = url ?? "" };

        /// Lets go of the downloaded bytes; a texture already taken keeps its own.
        public void Dispose() => _bytes = new byte[0];
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files[fieldName] = contents; }
    }

    /// An empty bundle: it holds no assets.
    public class AssetBundle : Object
    {
        internal AssetBundle() { }

        public string[] GetAllAssetNames() => new string[0];
        public T LoadAsset<T>(string name) where T : Object => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// A real ICMP echo, sent when the Ping is made and answered before the game's next look at it: the game times its
    /// pings on the virtual clock, which runs ahead of the wire. isDone turns true when a reply arrives within a second
    /// (never, if none does); time is the round trip in ms, -1 until then.
    public sealed class Ping
    {
        readonly int _time = -1;
        readonly bool _done;

        public Ping(string address)
        {
            try
            {
                using var ping = new System.Net.NetworkInformation.Ping();
                var reply = ping.Send(address, 1000);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    _time = (int)reply.RoundtripTime;
                    _done = true;
                }
            }
            catch (Exception) { }
        }

        public bool isDone => _done;
        public int time => _time;
    }

    /// Plain values of the machine the program runs on.
    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static string processorType => CpuName() ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static string graphicsDeviceName => "Null Device";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        static string CpuName()
        {
            try
            {
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                    if (line.StartsWith("model name")) return line.Substring(line.IndexOf(':') + 1).Trim();
            }
            catch (Exception) { }
            return null;
        }
    }
}
