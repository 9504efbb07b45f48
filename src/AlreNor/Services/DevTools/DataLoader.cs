/*
 * Fetches server data with fallbacks. A still-valid cache entry answers at once. Otherwise a
 * server request is started, and an expired cache entry or a StreamingAssets file may answer first
 * while that request refreshes the cache in the background. GetList and GetOne share GetData,
 * which turns the JSON array into typed objects; GetJSONArray runs the same flow on raw arrays,
 * and GetMap runs it on a JSON object converted into a dictionary. All server calls go through
 * GetInternetArray or GetInternetObject. These can first send the requests saved in the static
 * pool, and save a request there when it fails for lack of connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Logger;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace AlreNor.Services.DevTools 
{
    /// <summary>
    /// All members are static; the only state kept between calls is REQUESTS_POOL, plus whatever
    /// DataCache stores under the cache keys.
    /// </summary>
    public static class DataLoader
    {
        #region Public methods

        /// <summary>
        /// Holds requests that failed with the no-connection error while poolRequest was set. It is
        /// emptied through Flush before each pooled request and by FlushRequestsPool, so a request
        /// saved here goes out again on the next pooled call.
        /// </summary>
        private static readonly RequestsPool REQUESTS_POOL = new RequestsPool();
        
        /// <summary>
        /// Get a type object list from the server, cache or streaming assets
        /// </summary>
        /// <param name="route">The route to call in the API</param>
        /// <param name="parameters">The parameters to be sent to the server</param>
        /// <param name="dataKey">The key of the data array</param>
        /// <param name="cacheKey">The cache key to use (if defined, will return a cached list if available. 
        /// If there are no cache list corresponding to the key, it will be generated
        /// If no cacheKey is defined, the generation of a cached list will be forced)</param>
        /// <param name="pathInStreamingAssets">The path in streaming assets (if defined, will return a streaming assets list if it's available</param>
        /// <param name="adminUse">Define if you need to call the route as an Admin</param>
        /// <param name="poolRequest">Define if you want to add the request to the Requests Pool</param>
        /// <param name="forceReset">Define if you want to forcibly get the data from the server. If the server let you
        /// know that data cannot be returned, then it will be get from the cache and streaming assets.</param>
        /// <param name="needSDKInitialized">Define if you want to check if the SDK has been initialized
        /// before requesting this route (useful if you want to check our configuration before calling the route)</param>
        /// <param name="file">The file to be sent to the server</param>
        /// <param name="nbCacheTime">The number of TimeUnit to keep the cache</param>
        /// <param name="timeUnit">The time unit (check the TimeUnit file to know all values)</param>
        /// <typeparam name="T">The type object of the List it has to be a JSONBassedClass</typeparam>
        /// <returns>An IPromise of a List of objects of type T</returns>
        public static IPromise<List<T>> GetList<T>(string route, string dataKey, JSONObject parameters = null,
            string cacheKey = null, bool useAppSlug = true, string pathInStreamingAssets = null, bool adminUse = false,
            bool poolRequest = false, bool forceReset = false, bool needSDKInitialized = true, FormFile file = null,
            int nbCacheTime = 3, TIME_UNIT timeUnit = TIME_UNIT.Hours)
            where T : JSONBasedClass, new()
        {
            // Passes isList = true, so GetInternetArray reads Data[dataKey] as an array and the
            // promise rejects when dataKey is null.
            return GetData<T>(route, dataKey, parameters, cacheKey, useAppSlug, true, pathInStreamingAssets, adminUse, poolRequest, forceReset, needSDKInitialized, file, nbCacheTime, timeUnit);
        }

        /// <summary>
        /// Get an object of type T from the server, cache or streaming assets
        /// </summary>
        /// <param name="route">The route to call in the API</param>
        /// <param name="parameters">The parameters to be sent to the server</param>
        /// <param name="dataKey">The key of the data array</param>
        /// <param name="cacheKey">The cache key to use (if defined, will return a cached list if available. 
        /// If there are no cache list corresponding to the key, it will be generated
        /// If no cacheKey is defined, the generation of a cached list will be forced)</param>
        /// <param name="pathInStreamingAssets">The path in streaming assets (if defined, will return a streaming assets list if it's available</param>
        /// <param name="adminUse">Define if you need to call the route as an Admin</param>
        /// <param name="poolRequest">Define if you want to add the request to the Requests Pool</param>
        /// <param name="forceReset">Define if you want to forcibly get the data from the server. If the server let you
        /// know that data cannot be returned, then it will be get from the cache and streaming assets.</param>
        /// <param name="needSDKInitialized">Define if you want to check if the SDK has been initialized
        /// before requesting this route (useful if you want to check our configuration before calling the route)</param>
        /// <param name="file">The file to be sent to the server</param>
        /// <param name="nbCacheTime">The number of TimeUnit to keep the cache</param>
        /// <param name="timeUnit">The time unit (check the TimeUnit file to know all values)</param>
        /// <typeparam name="T">The type object it has to be a JSONBassedClass</typeparam>
        /// <returns>An IPromise of an object of type T</returns>
        public static IPromise<T> GetOne<T>(string route, string dataKey, JSONObject parameters = null,
            string cacheKey = null, bool useAppSlug = true, string pathInStreamingAssets = null, bool adminUse = false,
            bool poolRequest = false, bool forceReset = false, bool needSDKInitialized = true, FormFile file = null,
            int nbCacheTime = 3, TIME_UNIT timeUnit = TIME_UNIT.Hours)
            where T : JSONBasedClass, new()
        {
            // Passes isList = false, so the response object (Data[dataKey], or Data itself when
            // dataKey is null) is wrapped in a one-element array and every source yields a list.
            // The first element is returned, or null when the list is empty, for example a cached
            // empty list.
            return GetData<T>(route, dataKey, parameters, cacheKey, useAppSlug, false, pathInStreamingAssets, adminUse, poolRequest, forceReset, needSDKInitialized, file, nbCacheTime, timeUnit).Then(list =>
                {
                    return list.Count > 0 ? list[0] : null;
                }
            );
        }

        /// <summary>
        /// Get a JSONArray from the server, cache or streaming assets
        /// </summary>
        /// <param name="route">The route to call in the API</param>
        /// <param name="parameters">The parameters to be sent to the server</param>
        /// <param name="dataKey">The key of the data array</param>
        /// <param name="cacheKey">The cache key to use (if defined, will return a cached list if available. 
        /// If there are no cache list corresponding to the key, it will be generated
        /// If no cacheKey is defined, the generation of a cached list will be forced)</param>
        /// <param name="pathInStreamingAssets">The path in streaming assets (if defined, will return a streaming assets list if it's available</param>
        /// <param name="adminUse">Define if you need to call the route as an Admin</param>
        /// <param name="poolRequest">Define if you want to add the request to the Requests Pool</param>
        /// <param name="forceReset">Define if you want to forcibly get the data from the server. If the server let you
        /// know that data cannot be returned, then it will be get from the cache and streaming assets.</param>
        /// <param name="needSDKInitialized">Define if you want to check if the SDK has been initialized
        /// before requesting this route (useful if you want to check our configuration before calling the route)</param>
        /// <param name="file">The file to be sent to the server</param>
        /// <param name="nbCacheTime">The number of TimeUnit to keep the cache</param>
        /// <param name="timeUnit">The time unit (check the TimeUnit file to know all values)</param>
        /// <returns>An IPromise of a JSONArray</returns>
        public static IPromise<JSONArray> GetJSONArray(string route, string dataKey, JSONObject parameters = null,
            string cacheKey = null, bool useAppSlug = true, string pathInStreamingAssets = null, bool adminUse = false,
            bool poolRequest = false, bool forceReset = false, bool needSDKInitialized = true, FormFile file = null,
            int nbCacheTime = 3, TIME_UNIT timeUnit = TIME_UNIT.Hours)
        {
            // Declared outside the cache block so the expired-entry check further down can see
            // what was read. It stays null when cacheKey is null or forceReset is true, which
            // skips both cache paths.
            CachedData cachedData = null;
            
            // get from cache
            if (cacheKey != null && !forceReset)
            {
                DataCache.GetJSONArray(cacheKey, out cachedData);
                // Only an entry whose IsValid() is true returns here; an expired entry falls
                // through and is returned after the server request has been started.
                if (cachedData != null && cachedData.IsValid())
                {
                    return Promise<JSONArray>.Resolved(cachedData.GetJSONArray());
                }
            }
            
            // Shared with the final continuation: the server handler sets both, so StreamingAssets
            // content neither replaces the server array nor gets cached over it once the server
            // has answered.
            bool cachedInternetData = false;
            JSONArray dataArray = null;
            // The request is created before any fallback is chosen, so it is sent (after any pool
            // flush) even when an expired cache entry or a StreamingAssets file answers the
            // caller. Its handler stores the fresh array under cacheKey whenever one is given,
            // which refreshes the entry for later calls.
            IPromise<JSONArray> internetPromise = GetInternetArray(route, dataKey, parameters, useAppSlug, true, adminUse, poolRequest, needSDKInitialized, file).Then(jsonArray =>
            {
                dataArray = jsonArray;
                Debug.Log(dataArray);
                if (cacheKey != null)
                {
                    DataCache.CacheJSONArray(cacheKey, dataArray, nbCacheTime, timeUnit);
                }
                cachedInternetData = true;
                return jsonArray;
            });
            
            // expired cache: return it while the data is refreshed
            if (cachedData != null && !cachedData.IsValid())
            {
                // Stale data answers the caller at once, while the request started above keeps
                // running and overwrites the entry with nbCacheTime and timeUnit when it resolves.
                return Promise<JSONArray>.Resolved(cachedData.GetJSONArray());
            }
            
            // get from StreamingAssets
            
            var calls = pathInStreamingAssets != null && !forceReset
                ? StreamingAssets.GetArray(pathInStreamingAssets).Then(jsonArray =>
                    // Streaming assets available, return it
                    jsonArray != null ? Promise<JSONArray>.Resolved(jsonArray) : internetPromise
                ).Catch(error => internetPromise)
                : internetPromise;


            // Get from Internet if cache and streaming assets haven't return
            return calls.Then(jsonArray =>
            {
                // StreamingAssets is read only when a path is given and forceReset is false; a
                // null result or a read error falls back to the same internetPromise, so no second
                // request is sent. A server array that has already arrived wins over
                // StreamingAssets content.
                if (dataArray != null)
                {
                    return dataArray;
                }
                // Reaching here means the array came from StreamingAssets, or the server returned
                // null. It is cached unless the server handler already ran, so the next call can
                // use it until a server result overwrites the entry.
                dataArray = jsonArray;
                
                if (cacheKey != null && !cachedInternetData)
                {
                    DataCache.CacheJSONArray(cacheKey, dataArray, nbCacheTime, timeUnit);
                }

                return dataArray;
            }).Catch(Promise<JSONArray>.Rejected);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Same flow as GetJSONArray, except that arrays become List&lt;T&gt; through
        /// ConvertIntoList and are cached through DataCache.CacheList. isList only changes how
        /// GetInternetArray reads the response.
        /// </summary>
        private static IPromise<List<T>> GetData<T>(string route, string dataKey, JSONObject parameters = null, string cacheKey = null, bool useAppSlug = true, bool isList = true, string pathInStreamingAssets = null,
            bool adminUse = false, bool poolRequest = false, bool forceReset = false, bool needSDKInitialized = true, FormFile file = null,
            int nbCacheTime = 3, TIME_UNIT timeUnit = TIME_UNIT.Hours)
            where T : JSONBasedClass, new()
        {
            CachedData cachedData = null;
            if (cacheKey != null && !forceReset)
            {
                DataCache.GetList<T>(cacheKey, out cachedData);
                // A valid entry resolves at once through ConvertToList, without contacting the
                // server.
                if (cachedData != null && cachedData.IsValid())
                {
                    return Promise<List<T>>.Resolved(cachedData.ConvertToList<T>());
                }
            }
            
            bool cachedInternetData = false;
            List<T> dataList = null;
            // Converts and caches inside its own handler, so dataList already holds the typed
            // server result when the final continuation runs; the JSONArray itself is passed on
            // unchanged.
            IPromise<JSONArray> internetPromise = GetInternetArray(route, dataKey, parameters, useAppSlug, isList, adminUse, poolRequest, needSDKInitialized, file).Then(jsonArray =>
            {
                dataList = jsonArray.ConvertIntoList<T>();
                if (cacheKey != null)
                {
                    DataCache.CacheList(cacheKey, dataList, nbCacheTime, timeUnit);
                }
                cachedInternetData = true;
                return jsonArray;
            });
            
            // expired cache: return it while the data is refreshed
            if (cachedData != null && !cachedData.IsValid())
            {
                // Same stale-entry rule as in GetJSONArray: the old list answers now, and the
                // pending request replaces the cache entry later.
                return Promise<List<T>>.Resolved(cachedData.ConvertToList<T>());
            }
            
            
            // A StreamingAssets array answers only when it is non-null; a null array or a read
            // error waits on the request already sent.
            var calls = pathInStreamingAssets != null && !forceReset
                ? StreamingAssets.GetArray(pathInStreamingAssets).Then(jsonArray =>
                    // Streaming assets available, return it
                    jsonArray != null ? Promise<JSONArray>.Resolved(jsonArray) : internetPromise
                ).Catch(error => internetPromise )
                : internetPromise;
            
            // Get from Internet if cache and streaming assets haven't return
            return calls.Then(jsonArray =>
            {
                // A non-null dataList means the server answered first, and its converted result is
                // returned instead of the StreamingAssets array.
                if (dataList != null)
                {
                    return dataList;
                }
                // Otherwise the array is StreamingAssets content (or a null server array). It is
                // converted here and cached only if the server handler has not cached its own
                // list.
                dataList = jsonArray.ConvertIntoList<T>();
                if (cacheKey != null && !cachedInternetData)
                {
                    DataCache.CacheList(cacheKey, dataList, nbCacheTime, timeUnit);
                }
                return dataList;
            }).Catch(Promise<List<T>>.Rejected);
        }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Get a Map (Dictionary where value is an object of type T) from the server, cache or streaming assets
        /// </summary>
        /// <param name="route">The route to call in the API</param>
        /// <param name="parameters">The parameters to be sent to the server</param>
        /// <param name="dataKey">The key of the data object</param>
        /// <param name="cacheKey">The cache key to use (if defined, will return a cached list if available. 
        /// If there are no cache list corresponding to the key, it will be generated
        /// If no cacheKey is defined, the generation of a cached list will be forced)</param>
        /// <param name="pathInStreamingAssets">The path in streaming assets (if defined, will return a streaming assets list if it's available</param>
        /// <param name="adminUse">Define if you need to call the route as an Admin</param>
        /// <param name="poolRequest">Define if you want to add the request to the Requests Pool</param>
        /// <param name="forceReset">Define if you want to forcibly get the data from the server. If the server let you
        /// know that data cannot be returned, then it will be get from the cache and streaming assets.</param>
        /// <param name="needSDKInitialized">Define if you want to check if the SDK has been initialized
        /// before requesting this route (useful if you want to check our configuration before calling the route)</param>
        /// <param name="nbCacheTime">The number of TimeUnit to keep the cache</param>
        /// <param name="timeUnit">The time unit (check the TimeUnit file to know all values)</param>
        /// <typeparam name="T">The type object of the List it has to be a JSONBassedClass</typeparam>
        /// <returns>An IPromise of a Dictionary (with Object value of type T)</returns>
        public static IPromise<Dictionary<string, T>> GetMap<T>(string route, string dataKey, JSONObject parameters = null,
            string cacheKey = null, bool useAppSlug = true, string pathInStreamingAssets = null, bool adminUse = false,
            bool poolRequest = false, bool needSDKInitialized = true, bool forceReset = false,
            int nbCacheTime = 3, TIME_UNIT timeUnit = TIME_UNIT.Hours)
            where T : JSONBasedClass, new()
        {
            // get from cache
            if (cacheKey != null && !forceReset)
            {
                // Unlike the array paths, there is no IsValid check and no stale-entry branch: any
                // non-null dictionary DataCache returns is used as is. The parameter order also
                // differs (needSDKInitialized comes before forceReset, and there is no file),
                // which matters for positional callers.
                Dictionary<string, T> cachedDictionary = DataCache.GetDictionary<T>(cacheKey);
                if (cachedDictionary != null)
                {
                    return Promise<Dictionary<string, T>>.Resolved(cachedDictionary);
                }
            }

            
            // Set by the server handler, so the final continuation reads the dictionary back from
            // DataCache instead of converting again, and does not cache a second time.
            bool cachedInternetData = false;
            // Called without a file argument; the handler caches the converted dictionary but
            // passes the raw JSONObject on.
            IPromise<JSONObject> internetPromise = GetInternetObject(route, dataKey, parameters, useAppSlug, adminUse, poolRequest, needSDKInitialized).Then(jsonObject =>
            {
                // Convert JSONObject to Map
                Dictionary<string, T> dict = jsonObject.ConvertIntoDictionary<T>();
                if (cacheKey != null)
                {
                    DataCache.CacheDictionary(cacheKey, dict, nbCacheTime, timeUnit);
                }
                cachedInternetData = true;
                return jsonObject;
            });
            
            // A StreamingAssets node that is null, or whose AsObject is null, falls back to the
            // pending server request, and so does a read error.
            var calls = pathInStreamingAssets != null && !forceReset
                ? StreamingAssets.GetObject(pathInStreamingAssets).Then(jsonNode =>
                    // Streaming assets available, return it
                    jsonNode == null || jsonNode.AsObject == null ? internetPromise : Promise<JSONObject>.Resolved(jsonNode.AsObject)
                ).Catch(err => internetPromise)
                : internetPromise;
            
            // Get from Internet if cache and streaming assets haven't return
            return calls.Then(jsonObject =>
            {
                // When the server already cached its result, the dictionary is read back from
                // DataCache. Otherwise, for StreamingAssets content or when there is no cacheKey,
                // jsonObject is converted here.
                Dictionary<string, T> dict = cacheKey != null && cachedInternetData ? DataCache.GetDictionary<T>(cacheKey) : jsonObject.ConvertIntoDictionary<T>();
                // Caches StreamingAssets content, so later calls return it from the cache branch
                // at the top until the server response replaces it.
                if (cacheKey != null && !cachedInternetData)
                {
                    DataCache.CacheDictionary(cacheKey, dict, nbCacheTime, timeUnit);
                }

                return dict;
            });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Get a JSONArray from the server
        /// </summary>
        /// <param name="route">The route to call in the API</param>
        /// <param name="parameters">The parameters to be sent to the server</param>
        /// <param name="dataKey">The key of the data array (if null, you will get the data object directly)</param>
        /// <param name="useAppSlug">Define if you want to use the appSlug for the uri absolute path</param>
        /// <param name="isList">Define if you will receive a list or an object</param>
        /// <param name="adminUse">Define if you need to call the route as an Admin</param>
        /// <param name="poolRequest">Define if you want to add the request to the Requests Pool</param>
        /// <param name="needSDKInitialized">Define if you want to check if the SDK has been initialized
        /// before requesting this route (useful if you want to check our configuration before calling the route)</param>
        /// <param name="file">The file to be sent to the server</param>
        /// <returns>An IPromise of a JSONArray</returns>
        private static IPromise<JSONArray> GetInternetArray(string route, string dataKey, JSONObject parameters = null, bool useAppSlug = true, bool isList = true, bool adminUse = false, bool poolRequest = false, bool needSDKInitialized = true, FormFile file = null)
        {
            // With poolRequest, queued requests are sent first and this one waits for that flush.
            // Without it, an already resolved promise lets the request go out at once. The
            // succeeded value is not read, and a rejected flush skips the Post and goes straight
            // to the Catch below.
            var flushPromise = poolRequest ? FlushRequestsPool() : Promise<bool>.Resolved(true);
            // The admin path forwards useAppSlug and false, while the normal path forwards
            // needSDKInitialized. So useAppSlug only has an effect with adminUse, and
            // needSDKInitialized only without it.
            return flushPromise.Then(succeeded => adminUse ? RequestHandler.PostAsAdmin(route, parameters, useAppSlug, false, file) : RequestHandler.Post(route, parameters, needSDKInitialized, file)
            ).Then(apiResponse =>
            {
                JSONArray data;
                if (isList)
                {
                    // A list read needs a key. The exception thrown inside Then becomes a
                    // rejection of the returned promise, and the Catch below passes it on.
                    if (dataKey == null)
                    {
                        throw new Exception("dataKey should be defined");
                    }
                    data = apiResponse.Data[dataKey].AsArray;
                }
                else
                {
                    // Single objects are wrapped so that callers always get an array. For example,
                    // Data {"user": {...}} with dataKey "user" gives [{...}], and with no dataKey
                    // the whole Data object becomes the only element.
                    data = new JSONArray
                    {
                        dataKey != null ? apiResponse.Data[dataKey].AsObject : apiResponse.Data
                    };
                }
                return data;
            }).Catch(error =>
            {
                // Only a no-connection error with poolRequest set queues the request, keeping
                // route, parameters, useAppSlug and adminUse; the file, needSDKInitialized and
                // dataKey are not stored. The error is passed on in every case, so the caller
                // still sees the failure.
                if (poolRequest && error != null && error.Message == AlreNorError.NO_CONNECTION_MESSAGE)
                {
                    REQUESTS_POOL.AddRequest(new APIRequest(route, parameters, useAppSlug, adminUse));
                }
                return Promise<JSONArray>.Rejected(error);
            });

        }

        /// <summary>
        /// Get a JSONObject from the server
        /// </summary>
        /// <param name="route">The route to call in the API</param>
        /// <param name="parameters">The parameters to be sent to the server</param>
        /// <param name="dataKey">The key of the data array (if null, you will get the data object directly)</param>
        /// <param name="useAppSlug">Define if you want to use the appSlug for the uri absolute path</param>
        /// <param name="adminUse">Define if you need to call the route as an Admin</param>
        /// <param name="poolRequest">Define if you want to add the request to the Requests Pool</param>
        /// <param name="needSDKInitialized">Define if you want to check if the SDK has been initialized
        /// before requesting this route (useful if you want to check our configuration before calling the route)</param>
        /// <param name="file">The file to be sent to the server</param>
        /// <returns>An IPromise of a JSONObject</returns>
        private static IPromise<JSONObject> GetInternetObject(string route, string dataKey, JSONObject parameters = null, bool useAppSlug = true, bool adminUse = false, bool poolRequest = false, bool needSDKInitialized = true, FormFile file = null)
        {
            // Same flush, send and pooling rules as GetInternetArray. The result is Data[dataKey]
            // read as an object, or Data itself when dataKey is null.
            var flushPromise = poolRequest ? FlushRequestsPool() : Promise<bool>.Resolved(true);
            return flushPromise.Then(succeeded => adminUse ? RequestHandler.PostAsAdmin(route, parameters, useAppSlug, false, file) : RequestHandler.Post(route, parameters, needSDKInitialized, file)
            ).Then(apiResponse => dataKey != null ? apiResponse.Data[dataKey].AsObject : apiResponse.Data
            ).Catch(error =>
            {
                if (poolRequest && error != null && error.Message == AlreNorError.NO_CONNECTION_MESSAGE)
                {
                    REQUESTS_POOL.AddRequest(new APIRequest(route, parameters, useAppSlug, adminUse));
                }
                return Promise<JSONObject>.Rejected(error);
            });
        }

        /// <summary>
        /// Send all requests from the pool one by one to the server
        /// </summary>
        /// <returns>An IPromise of a boolean (Resolved = all requests have been flushed, rejected= at least 1
        /// request has not been flushed)</returns>
        public static IPromise<bool> FlushRequestsPool()
        {
            // Public so that code outside this class can empty the queue; the pooled request paths
            // above call it as well.
            return REQUESTS_POOL.Flush();
        }
        
        #endregion
    }
}
