using System;
using System.IO;
using AlreNor.Libs.JSON;
using RSG;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
    /// <summary>Reads JSON files shipped under Application.streamingAssetsPath.</summary>
    public static class StreamingAssets
    {
        /// <summary>The file's array, or null when it holds no array; rejects when it cannot be read.</summary>
        public static IPromise<JSONArray> GetArray(string path)
        {
            return GetObject(path).Then(json => json.AsArray);
        }

        public static IPromise<JSONNode> GetObject(string path)
        {
            try
            {
                return Promise<JSONNode>.Resolved(JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, path))));
            }
            catch (Exception e)
            {
                return Promise<JSONNode>.Rejected(e);
            }
        }
    }

    /// <summary>A scene picked in the editor; reads as its scene name.</summary>
    [Serializable]
    public class SceneField
    {
        public string SceneName;

        public static implicit operator string(SceneField sceneField)
        {
            return sceneField.SceneName;
        }
    }

    public abstract class ASceneController
    {
        public static void LoadSceneAsync(string sceneName)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        }
    }
}
