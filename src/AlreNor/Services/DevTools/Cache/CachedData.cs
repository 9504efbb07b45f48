using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.DevTools.Cache
{
    /// <summary>
    /// One cache entry: the data array, its duration and the time it was cached (both in ms). A
    /// negative duration never expires. ToString gives the stored text that CachedData(JSONObject)
    /// reads back.
    /// </summary>
    public class CachedData
    {
        public CachedData(JSONArray data, long duration, double timestamp)
        {
            Data = data;
            Duration = duration;
            Timestamp = timestamp;
        }

        public CachedData(JSONObject json) : this(json["data"].AsArray, json["duration"].AsLong, json["timestamp"].AsDouble)
        {
        }

        public JSONArray Data { get; private set; }
        private long Duration { get; }
        private double Timestamp { get; }

        public bool IsValid()
        {
            return Data != null && (Duration < 0 || DataCache.GetTimeStamp() - Timestamp < Duration);
        }

        public bool IsValid(out JSONNode data)
        {
            data = Data;
            return IsValid();
        }

        public JSONArray GetJSONArray()
        {
            return Data;
        }

        public List<T> ConvertToList<T>() where T : JSONBasedClass, new()
        {
            return Data.ConvertIntoList<T>();
        }

        /// <summary>The first element as a T (a single object is cached as a one-element list).</summary>
        public T Extract<T>() where T : JSONBasedClass, new()
        {
            return Data[0].AsObject.ConvertInto<T>(null);
        }

        public override string ToString()
        {
            return new JSONObject {{"data", Data}, {"duration", Duration}, {"timestamp", Timestamp}}.ToString();
        }
    }
}
