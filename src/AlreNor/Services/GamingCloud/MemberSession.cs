/*
 * Keeps the signed-in member's id and token together with a device id, persisted in DataCache
 * under one key. The constructor reloads whatever was cached. Open replaces the fields from server
 * JSON and writes them back. Close clears id and token but keeps the device id, then writes again.
 * IsOpen reports a session only when both id and token are present.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using UnityEngine;

namespace AlreNor.Services.GamingCloud
{
    public class MemberSession : JSONBasedClass
    {
        private const string CACHE_KEY = "MEMBER_SESSION";
        public MemberSession()
        {
            Init(DataCache.GetJSONObject(CACHE_KEY));
        }
        public string DeviceId
        {
            get;
            private set;
        }
        public string Id
        {
            get;
            private set;
        }
        public string Token
        {
            get;
            private set;
        }
        public bool IsOpen
        {
            get
            {
                return Id != null && Token != null;
            }
        }
        public override void Init(JSONObject json)
        {
            if (json == null)
            {
                json = new JSONObject();
            }
            Id = json["id"];
            Token = json["token"];
            if (json.Has("deviceId"))
            {
                DeviceId = json["deviceId"];
            }
            else
            {
                // Without a cached deviceId, one is built from the Unity device identifier with an
                // ADMIN_ prefix, so it stays the same on this device, and ToJSON then stores it.
                DeviceId = "ADMIN_" + SystemInfo.deviceUniqueIdentifier;
            }
        }
        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            if (Id != null)
            {
                json["id"] = Id;
            }
            if (Token != null)
            {
                json["token"] = Token;
            }
            if (DeviceId != null)
            {
                json["deviceId"] = DeviceId;
            }
            return json;
        }
        public void Open(JSONObject json)
        {
            Init(json);
            Save();
        }
        public void Close()
        {
            Id = null;
            Token = null;
            Save();
        }
        public void Save()
        {
            DataCache.CacheOne(CACHE_KEY, this);
        }
    }
}
