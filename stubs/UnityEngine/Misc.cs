// Stand-in for the engine's services: Debug, Application, PlayerPrefs, SystemInfo, Input, scene loading, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Internal here, while Unity's Debug.LogException is public; here it only writes the
        /// exception to the console.
        /// </summary>
        internal static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string _streamingAssetsPath;
        /// <summary>
        /// Stored but never read here, since the host drives each frame; in Unity it caps the frame
        /// rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed at local-area reachability unless the host sets it, whereas Unity reports the
        /// device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The last URL given to OpenURL.</summary>
        public static string LastOpenedURL { get; private set; }
        public static string streamingAssetsPath
        {
            get => _streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            internal set => _streamingAssetsPath = value;
        }
        public static string persistentDataPath => StandIn.Host.DataPath;
        /// <summary>
        /// Only records and logs the URL, while Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("Open URL: " + url); }

        internal static void Reset()
        {
            _streamingAssetsPath = null; LastOpenedURL = null; targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    /// <summary>Kept in a JSON file of the data folder: read at first use, written on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, JToken> Values => values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) : new();

        internal static void Unload() => values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    public static class SystemInfo
    {
        /// <summary>One identifier per data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path);
            }
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        /// <summary>True during the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => StandIn.Host.KeysThisFrame.Contains(key);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Names a field's former name for the engine's deserialiser; nothing is deserialised here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The host loads the registered scene at the end of the frame; null (with an error) if none has that name.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!StandIn.Host.Scenes.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.SceneLoads.Add((sceneName, op));
            return op;
        }
    }
}
