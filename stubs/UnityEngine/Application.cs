// Stand-in for the Unity engine: Application (scenes, paths, quit), Time (virtual clock), Screen, PlayerPrefs (a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataPath;

        /// <summary>Env GAME_DATA_PATH, else &lt;program folder&gt;/GameData; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "GameData") : env;
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        public static bool isPlaying => true;
        /// <summary>
        /// Fixed to a local network, where Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Index of the current scene in EngineLoop.Scenes (0 if unknown).</summary>
        public static int loadedLevel => Math.Max(0, Array.IndexOf(EngineLoop.Scenes ?? new string[0], EngineLoop.SceneName));

        /// <summary>Loads at the end of this frame (or the start of the next one if called between frames).</summary>
        public static void LoadLevel(string name) => Load(name, null);

        public static void LoadLevel(int index)
        {
            if (EngineLoop.Scenes == null || index < 0 || index >= EngineLoop.Scenes.Length)
                Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
            else Load(EngineLoop.Scenes[index], null);
        }

        /// <summary>Like LoadLevel; the operation is done once the scene is built.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            Load(name, op);
            return op;
        }

        static void Load(string name, AsyncOperation op)
        {
            if (EngineLoop.Scenes != null && Array.IndexOf(EngineLoop.Scenes, name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            EngineLoop.RequestScene(name, op);
        }

        /// <summary>
        /// Only logs the address, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }
    }

    /// <summary>A virtual clock: each frame advances it by EngineLoop.FrameTime.</summary>
    public static class Time
    {
        internal static int frame;
        internal static int levelLoadFrame;

        public static float deltaTime => EngineLoop.FrameTime;
        public static float time => frame * EngineLoop.FrameTime;
        /// <summary>
        /// Counted in frames like time, not wall-clock time as in Unity, so it stands still between
        /// frames.
        /// </summary>
        public static float realtimeSinceStartup => frame * EngineLoop.FrameTime;
        public static float timeSinceLevelLoad => (frame - levelLoadFrame) * EngineLoop.FrameTime;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A portrait screen until the device is turned (Turn).</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        /// <summary>The stand-in's own: turns the device, portrait &lt;-&gt; landscape (width and height swap).</summary>
        public static void Turn() => (width, height) = (height, width);
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                    store ??= new Store();
                }
                return store;
            }
        }

        public static bool HasKey(string key) => Data.Int.ContainsKey(key) || Data.Float.ContainsKey(key) || Data.String.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.Int.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Data.Float.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key) => Data.String.TryGetValue(key, out string v) ? v : "";

        public static void SetInt(string key, int value) { Remove(key); Data.Int[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.Float[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.String[key] = value ?? ""; Save(); }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));

        static void Remove(string key) { Data.Int.Remove(key); Data.Float.Remove(key); Data.String.Remove(key); }
    }
}
