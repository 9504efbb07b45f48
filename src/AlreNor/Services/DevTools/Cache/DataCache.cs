using System;
using System.Collections.Generic;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Services.DevTools.Cache {
  public static class DataCache {
    #region Variables

    private static Dictionary<string, CachedData> _cacheData = new Dictionary<string, CachedData>();
    private static JSONArray _keysToRemove;
    /// <summary>
    /// Guards the memory cache and the removal list, which callers on other threads and the
    /// deferred main-thread writes both change.
    /// </summary>
    private static readonly object _lock = new object();
    /// <summary>
    /// Static initializers run on whichever thread first touches this class, so the first use must
    /// come from the main thread for ExecuteOnMainThread to work as intended.
    /// </summary>
    private static readonly Thread MainThread = Thread.CurrentThread;
    private static readonly DateTime JAN1_ST1970 =
      new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Reserved storage key holding the JSON array of keys that RemoveAll wipes at logout. Do not
    /// use it as an ordinary cache key.
    /// </summary>
    private const string KEY_FOR_KEYS = "key_for_keys";

    public static bool IsInitiliazed = false;

    #endregion

    #region PRIVATE_FUNCTIONS

    #region KEY DATA MANAGEMENT

    /// <summary>
    /// Loads the list of keys to remove on logout
    /// </summary>
    private static void Initialize() {
      // Runs once; the removal list is loaded from storage the first time any public call needs
      // it.
      if (_keysToRemove != null) return;
      _keysToRemove = new JSONArray();
      string data = GetData(KEY_FOR_KEYS);
      // A missing or empty stored list leaves the removal list empty rather than failing.
      if (String.IsNullOrEmpty(data) == false) {
        JSONNode json = JSON.Parse(data);
        if (json != null) {
          _keysToRemove = json.AsArray;
        }
      }
      IsInitiliazed = true;
    }

    #endregion

    #endregion

    #region PUBLIC_FUNCTIONS

    #region Simple Value

    /// <summary>
    /// Caches a simple value in datacache
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value to cache</param>
    /// <param name="time">Time in timeUnit, -1 for infinity</param>
    public static void CacheValue(string key, JSONNode value, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds,
      bool keepOnLogout = false) {
      JSONObject jsonValue = new JSONObject {{"value", value}};
      CacheJSONObject(key, jsonValue, time, timeUnit, keepOnLogout);
    }

    /// <summary>
    /// Returns a simple value from cache
    /// </summary>
    /// <param name="key">Key</param>
    /// <returns></returns>
    public static JSONNode GetValue(string key, JSONNode defaultValue = null, bool forceReset = false) {
      JSONObject jsonValue = GetJSONObject(key, forceReset);
      // Returns defaultValue only when the entry is missing or invalid. A stored null value still
      // comes back as the "value" field.
      return jsonValue != null ? jsonValue["value"] : defaultValue;
    }

    #endregion

    #region Dictionaries

    /// <summary>
    /// Caches Dictionary<string, T> list in datacache 
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dictionary"></param>
    /// <typeparam name="T"></typeparam>
    public static void CacheDictionary<T>(string key, Dictionary<string, T> dictionary, long time = -1,
      TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
      where T : JSONBasedClass {
      CacheJSONObject(key, dictionary.ConvertToJSON(), time, timeUnit, keepOnLogout);
    }

    /// <summary>
    /// Gets a Dictionary<string, T> list from cache
    /// </summary>
    /// <param name="key"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static Dictionary<string, T> GetDictionary<T>(string key, bool forceReset = false)
      where T : JSONBasedClass, new() {
      JSONObject jsonObject = GetJSONObject(key, forceReset);
      if (jsonObject == null) return null;

      return jsonObject.ConvertIntoDictionary<T>();
    }

    #endregion

    #region Listed Dictionaries

    /// <summary>
    /// Caches Dictionary<string, List<T>> list in datacache 
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dictionary"></param>
    /// <typeparam name="T"></typeparam>
    public static void CacheListedDictionary<T>(string key, Dictionary<string, List<T>> dictionary, long time = -1,
      TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
      where T : JSONBasedClass {
      CacheJSONObject(key, dictionary.ConvertToJSON(), time, timeUnit, keepOnLogout);
    }

    /// <summary>
    /// Gets a Dictionary<string, List<T>> list from cache
    /// </summary>
    /// <param name="key"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static Dictionary<string, List<T>> GetListedDictionary<T>(string key, bool forceReset = false)
      where T : JSONBasedClass, new() {
      JSONObject jsonObject = GetJSONObject(key, forceReset);
      if (jsonObject == null) return null;

      return jsonObject.ConvertIntoListedDictionary<T>();
    }

    #endregion

    #region One

    /// <summary>
    /// Caches one object in datacache
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="obj">Object to cache</param>
    /// <param name="time">Time in timeUnit, -1 for infinity</param>
    public static void CacheOne<T>(string key, T obj, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds,
      bool keepOnLogout = false) where T : JSONBasedClass, new() {
      List<T> list = new List<T> {obj};
      CacheList(key, list, time, timeUnit, keepOnLogout);
    }

    /// <summary>
    /// Returns a single object from cache
    /// </summary>
    /// <param name="key">Key</param>
    /// <typeparam name="T">Type to parse</typeparam>
    /// <returns></returns>
    public static T GetOne<T>(string key, bool forceReset = false) where T : JSONBasedClass, new() {
      CachedData cachedData;
      return GetOne<T>(key, out cachedData, forceReset);
    }

    /// <summary>
    /// Returns a single object from cache along with its CachedData
    /// </summary>
    /// <param name="key"></param>
    /// <param name="cachedData"></param>
    /// <param name="forceReset"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T GetOne<T>(string key, out CachedData cachedData, bool forceReset = false)
      where T : JSONBasedClass, new() {
      GetList<T>(key, out cachedData, forceReset);
      // A single object is stored as a one-element list, so reading it goes through the list path.
      return cachedData != null && cachedData.IsValid() ? cachedData.Extract<T>() : null;
    }

    #endregion

    #region List

    /// <summary>
    /// Caches list in datacache
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="list">List to cache</param>
    /// <param name="time">Time in timeUnit, -1 for infinity</param>
    public static void CacheList<T>(string key, List<T> list, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds,
      bool keepOnLogout = false) where T : JSONBasedClass {
      CheckIfInitialized();

      JSONArray array = list.SetIntoJSONArray();
      // A null array means there is nothing to store, so any existing entry for this key is
      // deleted instead of being written.
      if (array == null) {
        RemoveOne(key);
        return;
      }

      CacheJSONArray(key, array, time, timeUnit, keepOnLogout);
    }

    /// <summary>
    /// Gets a list from cache
    /// </summary>
    /// <param name="key"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static List<T> GetList<T>(string key, bool forceReset = false) where T : JSONBasedClass, new() {
      CachedData cachedData;
      return GetList<T>(key, out cachedData, forceReset);
    }

    /// <summary>
    /// Gets a list along with its CachedData from cache
    /// </summary>
    /// <param name="key"></param>
    /// <param name="cachedData"></param>
    /// <param name="forceReset"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static List<T> GetList<T>(string key, out CachedData cachedData, bool forceReset = false)
      where T : JSONBasedClass, new() {
      GetJSONArray(key, out cachedData, forceReset);
      return cachedData != null && cachedData.IsValid() ? cachedData.ConvertToList<T>() : null;
    }

    #endregion

    #region Json Stuff

    /// <summary>
    /// Caches JSON in datacache
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="jsonObj">JSON to cache</param>
    /// <param name="time">Time in timeUnit, -1 for infinity</param>
    public static void CacheJSONObject(string key, JSONObject jsonObj, long time = -1,
      TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false) {
      JSONArray jsonArray = new JSONArray {jsonObj};
      CacheJSONArray(key, jsonArray, time, timeUnit, keepOnLogout);
    }

    /// <summary>
    /// Returns a JSON from cache
    /// </summary>
    /// <param name="key">Key</param>
    /// <returns></returns>
    public static JSONObject GetJSONObject(string key, bool forceReset = false) {
      CachedData cachedData;
      return GetJSONObject(key, out cachedData, forceReset);
    }

    /// <summary>
    /// Returns a JSON along with its CachedData from cache
    /// </summary>
    /// <param name="key"></param>
    /// <param name="cachedData"></param>
    /// <param name="forceReset"></param>
    /// <returns></returns>
    public static JSONObject GetJSONObject(string key, out CachedData cachedData, bool forceReset = false) {
      GetJSONArray(key, out cachedData, forceReset);
      // Single objects and values are stored as the first element of a one-element array, set up
      // in CacheJSONObject.
      if (cachedData == null || cachedData.IsValid() == false || cachedData.Data.Count == 0) return null;
      return cachedData.Data[0].AsObject;
    }

    /// <summary>
    /// Caches JSONArray in datacache
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="array">JSON to cache</param>
    /// <param name="time">Time in timeUnit, -1 for infinity</param>
    public static void CacheJSONArray(string key, JSONArray array, long time = -1,
      TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false) {
      CheckIfInitialized();

      // Duration is stored in milliseconds: the time is multiplied by the enum's numeric value, so
      // TIME_UNIT members are expected to hold their size in milliseconds. A negative time such as
      // the default -1 is scaled the same way, giving -1 * unit.
      CachedData cachedData = new CachedData(array, time * (long)timeUnit, GetTimeStamp());
      lock (_lock) _cacheData[key] = cachedData;

      // The memory entry above is updated at once on the calling thread, while the PlayerPrefs
      // writes run in this deferred action. A read right after caching from a background thread
      // therefore sees the new value before it is on disk. The action stores the value it was
      // given, even if the memory cache was cleared in between.
      Action mainAction = (() => {
        // Add value to cache
        StoreData(key, cachedData.ToString());

        // Store key if needed
        if (keepOnLogout == false && _keysToRemove.Contains(key) == false) {
          _keysToRemove.Add(key);
          StoreData(KEY_FOR_KEYS, _keysToRemove.ToString());
        }
      });
      ExecuteOnMainThread(mainAction);
    }

    /// <summary>
    /// Returns JSONArray from cache
    /// </summary>
    /// <param name="key">Key</param>
    /// <returns></returns>
    public static JSONArray GetJSONArray(string key, bool forceReset = false) {
      CachedData cachedData;
      return GetJSONArray(key, out cachedData, forceReset);
    }

    /// <summary>
    /// Returns JSONArray along with its CachedData from cache
    /// </summary>
    /// <param name="key"></param>
    /// <param name="cachedData"></param>
    /// <param name="forceReset"></param>
    /// <returns></returns>
    public static JSONArray GetJSONArray(string key, out CachedData cachedData, bool forceReset = false) {
      CheckIfInitialized();
      cachedData = null;

      lock (_lock) {
        // forceReset skips the memory entry, so the value is read again from storage.
        if (forceReset == false && _cacheData.ContainsKey(key)) {
          cachedData = _cacheData[key];
          if (cachedData == null) {
            RemoveOne(key);
            return null;
          }

          JSONNode temp;
          // The valid payload is serialized and parsed again, so callers get a separate array and
          // cannot change the cached copy by editing the result.
          return cachedData.IsValid(out temp) ? JSON.Parse(temp.ToString()).AsArray : null;
        }

        if (HasDataKey(key) == false) return null;

        String jsonString = GetData(key);
        if (String.IsNullOrEmpty(jsonString)) return null;

        try {
          JSONObject parent = JSONNode.Parse(jsonString).AsObject;
          cachedData = new CachedData(parent);
          _cacheData[key] = cachedData;

          JSONNode temp;
          // Copied like the in-memory branch above, so editing the result leaves the cache as it is.
          return _cacheData[key].IsValid(out temp) ? JSON.Parse(temp.ToString()).AsArray : null;
        }
        catch (Exception exception) {
          Debug.LogError("Error : " + exception.Message);
        }

        // Reached only when parsing or loading threw. The broken stored entry is then deleted so
        // later reads do not fail on it again.
        RemoveOne(key);
        return null;
      }
    }

    #endregion

    #region Remove

    /// <summary>
    /// Clears cache from memory
    /// </summary>
    public static void ClearLists() {
      CheckIfInitialized();
      lock (_lock) _cacheData.Clear();
    }

    /// <summary>
    /// Clears cache from memory and storage
    /// </summary>
    public static void RemoveAll() {
      CheckIfInitialized();

      lock (_lock) {
        if (_keysToRemove == null || _keysToRemove.Count == 0) return;
        // Goes backwards because each RemoveOne call removes its own key from this list while the
        // loop is running.
        for (int i = _keysToRemove.Count - 1; i >= 0; i--) {
          try {
            RemoveOne(_keysToRemove[i].AsString);
          }
          catch (Exception e) {
            Debug.LogError(e.GetBaseException());
          }
        }
      }
    }

    /// <summary>
    /// Remove one key from the datacache
    /// </summary>
    /// <param name="key">Key to delete</param>
    public static void RemoveOne(string key) {
      CheckIfInitialized();

      lock (_lock) {
        // Keys that are only in memory and not yet in PlayerPrefs return here and are left in both
        // the memory cache and the removal list.
        if (HasDataKey(key) == false) return;

        for (int i = _keysToRemove.Count - 1; i >= 0; i--) {
          try {
            if (_keysToRemove[i].AsString.Equals(key) == false) continue;
            // Only the first match is removed. CacheJSONArray adds a key only when it is absent, so
            // no duplicates are expected.
            _keysToRemove.Remove(i);
            break;
          }
          catch (Exception e) {
            Debug.LogError(e.GetBaseException());
          }
        }

        if (_cacheData.ContainsKey(key)) _cacheData.Remove(key);

        // The stored removal list is rewritten in the same deferred action as the delete, so disk
        // and memory stay in step once the action has run.
        ExecuteOnMainThread(() => {
          DeleteKey(key);
          StoreData(KEY_FOR_KEYS, _keysToRemove.ToString());
        });
      }
    }

    #endregion

    /// <summary>
    /// Returns current timestamp in milliseconds
    /// </summary>
    /// <returns></returns>
    public static double GetTimeStamp() {
      // Whole milliseconds since the Unix epoch in UTC. For example, 1.5 s after the epoch gives
      // 1500.
      return Math.Truncate((DateTime.UtcNow - JAN1_ST1970).TotalMilliseconds);
    }

    #endregion

    #region DATA INTERFACE

    private static string GetData(string key) {
      key = GetCacheKey(key);
      // A null default lets callers tell a missing key apart from a stored empty string.
      string data = PlayerPrefs.GetString(key, null);
      return data;
    }

    private static void StoreData(string key, string value) {
      key = GetCacheKey(key);
      PlayerPrefs.SetString(key, value);
      PlayerPrefs.Save();
    }

    private static void DeleteKey(string key) {
      key = GetCacheKey(key);
      PlayerPrefs.DeleteKey(key);
      PlayerPrefs.Save();
    }

    public static bool HasDataKey(string key) {
      key = GetCacheKey(key);
      return PlayerPrefs.HasKey(key);
    }

    private static string GetCacheKey(string key) {
      return key;
    }

    #endregion

    #region Private Methods

    private static void CheckIfInitialized() {
      lock (_lock) {
        if (IsInitiliazed == false) Initialize();
      }
    }

    private static void ExecuteOnMainThread(Action action) {
      // On the main thread the writes happen now. From any other thread they are queued for the
      // next Update, because PlayerPrefs may only be called from the main thread.
      Action lockedAction = () => {
        lock (_lock) action.Invoke();
      };
      if (Equals(MainThread, Thread.CurrentThread)) {
        lockedAction.Invoke();
      }
      else {
        MainThreadExecutor.ExecuteInUpdate(lockedAction);
      }
    }

    #endregion
  }
}
