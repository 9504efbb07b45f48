using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.CustomUserData
{
    /// <summary>
    /// The player's own data: one JSON object of ints and modules, stored through the DataCache
    /// (kept on logout) when Cache is called.
    /// </summary>
    public static class UserDataSaver
    {
        private const string CACHE_KEY = "USER_DATA";
        private static JSONObject _data;
        private static readonly Dictionary<string, JSONBasedClass> _modules = new Dictionary<string, JSONBasedClass>();

        private static JSONObject Data => _data ?? (_data = DataCache.GetJSONObject(CACHE_KEY) ?? new JSONObject());

        /// <summary>
        /// Returns the module stored under key, made from its saved JSON the first time, so every
        /// caller asking for the same key shares one instance.
        /// </summary>
        public static T AddModule<T>(string key) where T : JSONBasedClass, new()
        {
            if (_modules.TryGetValue(key, out var module)) return (T)module;
            var created = new T();
            created.Init(Data[key].AsObject ?? new JSONObject());
            _modules[key] = created;
            return created;
        }

        public static int GetInt(string key, int defaultValue) => Data.Has(key) ? Data[key].AsInt : defaultValue;

        public static void SetInt(string key, int value) => Data[key] = value;

        public static void Cache()
        {
            foreach (var module in _modules) Data[module.Key] = module.Value.ToJSON();
            DataCache.CacheJSONObject(CACHE_KEY, Data, keepOnLogout: true);
        }
    }
}
