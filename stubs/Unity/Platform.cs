// Stand-in for the Unity engine: Application, SystemInfo, PlayerPrefs, Input, Screen and RemoteSettings.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string dataPath;
        /// <summary>
        /// Settable here, with Android as the default; in Unity, platform is read-only and reports
        /// the running build, as are persistentDataPath, the SystemInfo values and Screen.width and
        /// height.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.dalravo.game";
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2019.4.40f1";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Default: env UNITY_PERSISTENT_DATA_PATH, else a fresh directory under the temp path for this process.
        // Setting it makes PlayerPrefs load again from the new place at their next use.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId) : env;
                }
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        // Calls back at once with the device id, tracking enabled and no error; a platform without advertising ids
        // (neither Android nor iOS) returns false and never calls back.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            if (platform != RuntimePlatform.Android && platform != RuntimePlatform.IPhonePlayer)
                return false;
            delegateMethod(SystemInfo.deviceUniqueIdentifier, true, string.Empty);
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "5d1c0ae1e0a44c3f9b2d7e6f8a9b0c1d";
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
        public static string deviceModel { get; set; } = "StandIn Phone";
    }

    // Kept in memory, loaded at first use from PlayerPrefs.json under persistentDataPath, written there by Save.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps PlayerPrefs in a store of the platform, such as the registry on Windows or a
        /// plist on macOS, not in a JSON file under persistentDataPath.
        /// </summary>
        static Dictionary<string, object> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                            data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                }
                catch (Exception e) { Debug.LogException(e); }
                return data;
            }
        }

        internal static void Reload() => data = null;
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    // SetMouseButton(b, true) between frames makes GetMouseButtonDown(b) true during the next frame.
    public static class Input
    {
        static readonly bool[] held = new bool[3];
        static readonly int[] downFrame = new int[3];
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && downFrame[button] == Time.frameCount;
        public static void SetMouseButton(int button, bool down)
        {
            if (held[button] == down) return;
            held[button] = down;
            if (down) downFrame[button] = Engine.inFrame ? Time.frameCount : Time.frameCount + 1;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class RemoteSettings
    {
        /// <summary>
        /// Values come only from SetString, which Unity's RemoteSettings does not have; in Unity
        /// they arrive from the remote service.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }
}
