// Stand-in for the engine's player loop and devices: the host (example, tests) drives scenes, frames and input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    /// <summary>The one finger the host moves; the touch stand-in reads it each frame.</summary>
    internal sealed class FingerState
    {
        public Vector2 ScreenPosition;
        public bool WentDown, IsDown, WentUp, OverGui;
    }

    public static class Host
    {
        internal static Dictionary<string, Action> Scenes = new();
        internal static HashSet<KeyCode> PressedKeys = new(), KeysThisFrame = new();
        static string dataPath;

        internal static FingerState Fingers { get; private set; } = new FingerState();
        public static string LastLoadedScene { get; internal set; }
        internal static string DataPath => dataPath ??= NewDataFolder();

        static string NewDataFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Destroys everything without messages, gives a new empty data folder, resets time and devices.</summary>
        public static void Reset()
        {
            Engine.Clear();
            if (dataPath != null) try { Directory.Delete(dataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            dataPath = null;
            Scenes.Clear(); PressedKeys.Clear(); KeysThisFrame.Clear();
            Fingers = new FingerState();
            LastLoadedScene = null;
            Time.Reset();
            PlayerPrefs.Unload();
            Application.Reset();
        }

        /// <summary>Objects made until <see cref="EndScene"/> get Awake/OnEnable only then, as a loaded scene.</summary>
        public static void BeginScene() => Engine.Loading = true;
        public static void EndScene() => Engine.EndLoading();

        /// <summary>Makes an object an asset: it and its children get no lifecycle; their Instantiate copies do.</summary>
        public static void MarkPrefab(GameObject prefab) => Engine.MarkPrefab(prefab);

        public static void RunFrame(float seconds = 1f / 60) => Engine.RunFrame(seconds);
        public static void RunFrames(int n, float seconds = 1f / 60) { for (int i = 0; i < n; i++) Engine.RunFrame(seconds); }

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) => PressedKeys.Add(key);

        public static void SetInternetReachability(NetworkReachability reachability) => Application.internetReachability = reachability;
        public static void SetStreamingAssetsPath(string path) => Application.streamingAssetsPath = path;
        /// <summary>Keeps the data (persistentDataPath) in that folder, so that a later run finds it.</summary>
        public static void SetDataPath(string path) => dataPath = Directory.CreateDirectory(path).FullName;

        public static void FingerDown(Vector2 screen, bool overGui = false)
        {
            Fingers.ScreenPosition = screen; Fingers.OverGui = overGui;
            Fingers.WentDown = Fingers.IsDown = true;
        }
        public static void FingerMove(Vector2 screen) => Fingers.ScreenPosition = screen;
        public static void FingerUp()
        {
            if (!Fingers.IsDown) return;
            Fingers.IsDown = false; Fingers.WentUp = true;
        }

        /// <summary>Finger down over the GUI, onClick if the button is active and interactable, finger up.</summary>
        public static bool Click(Button button)
        {
            FingerDown(Fingers.ScreenPosition, true);
            bool ok = button && button.gameObject.activeInHierarchy && button.enabled && button.interactable;
            if (ok) button.onClick.Invoke();
            FingerUp();
            return ok;
        }

        /// <summary>SceneManager.LoadSceneAsync(name) runs this builder between BeginScene and EndScene.</summary>
        public static void RegisterScene(string name, Action build) => Scenes[name] = build;

        /// <summary>Loads a registered scene now (what LoadSceneAsync does at the end of the frame).</summary>
        public static void LoadScene(string name) => Engine.LoadScene(name);

        internal static void EndFrameInput()
        {
            Fingers.WentDown = Fingers.WentUp = false;
            KeysThisFrame.Clear();
        }
    }
}
