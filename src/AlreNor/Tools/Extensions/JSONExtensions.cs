using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;

namespace AlreNor.Tools.Extensions
{
    /// <summary>Conversions between models (JSONBasedClass) and JSON nodes.</summary>
    public static class JSONExtensions
    {
        /// <summary>Each object of the array made into a T; a null array gives an empty list.</summary>
        public static List<T> ConvertIntoList<T>(this JSONArray array) where T : JSONBasedClass, new()
        {
            return array == null ? new List<T>() : array.Select(node => node.AsObject.ConvertInto<T>(null)).ToList();
        }

        /// <summary>Builds a T from the object, or gives defaultValue when there is no object.</summary>
        public static T ConvertInto<T>(this JSONObject json, T defaultValue) where T : JSONBasedClass, new()
        {
            if (json == null) return defaultValue;
            T item = new T();
            item.Init(json);
            return item;
        }

        public static JSONArray ConvertIntoJSONArray<T>(this List<T> list) where T : JSONBasedClass
        {
            JSONArray array = new JSONArray();
            foreach (T item in list) array.Add(item.ToJSON());
            return array;
        }

        /// <summary>Like ConvertIntoJSONArray, but null when the list is null or empty (nothing to store).</summary>
        public static JSONArray SetIntoJSONArray<T>(this List<T> list) where T : JSONBasedClass
        {
            return list == null || list.Count == 0 ? null : list.ConvertIntoJSONArray();
        }

        public static JSONObject ConvertToJSON<T>(this Dictionary<string, T> dictionary) where T : JSONBasedClass
        {
            JSONObject json = new JSONObject();
            foreach (var pair in dictionary) json.Add(pair.Key, pair.Value.ToJSON());
            return json;
        }

        public static JSONObject ConvertToJSON<T>(this Dictionary<string, List<T>> dictionary) where T : JSONBasedClass
        {
            JSONObject json = new JSONObject();
            foreach (var pair in dictionary) json.Add(pair.Key, pair.Value.ConvertIntoJSONArray());
            return json;
        }

        public static Dictionary<string, T> ConvertIntoDictionary<T>(this JSONObject json) where T : JSONBasedClass, new()
        {
            return json.ToDictionary(pair => pair.Key, pair => pair.Value.AsObject.ConvertInto<T>(null));
        }

        public static Dictionary<string, List<T>> ConvertIntoListedDictionary<T>(this JSONObject json) where T : JSONBasedClass, new()
        {
            return json.ToDictionary(pair => pair.Key, pair => pair.Value.AsArray.ConvertIntoList<T>());
        }
    }
}
