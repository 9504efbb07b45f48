using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Logger;
using RSG;
using UnityEngine;

namespace AlreNor.Services.DevTools.Request
{
    /// <summary>A request kept to be sent again later.</summary>
    public class APIRequest
    {
        private readonly string _route;
        private readonly JSONObject _parameters;
        private readonly bool _useAppSlug;
        private readonly bool _adminUse;

        public APIRequest(string route, JSONObject parameters, bool useAppSlug, bool adminUse)
        {
            _route = route;
            _parameters = parameters;
            _useAppSlug = useAppSlug;
            _adminUse = adminUse;
        }

        internal IPromise<APIResponse> Send()
        {
            return _adminUse ? RequestHandler.PostAsAdmin(_route, _parameters, _useAppSlug, false) : RequestHandler.Post(_route, _parameters);
        }
    }

    /// <summary>
    /// Requests that could not reach their host, sent again in order by Flush.
    /// </summary>
    public class RequestsPool
    {
        private readonly List<APIRequest> _requests = new List<APIRequest>();

        public void AddRequest(APIRequest request)
        {
            _requests.Add(request);
        }

        /// <summary>
        /// Sends the kept requests one after the other. A request leaves the pool once the server
        /// answered it (an error answer is logged: sending it again would not help). Resolves true
        /// when the pool is empty; rejects when the host still cannot be reached, keeping that
        /// request and the ones after it.
        /// </summary>
        public IPromise<bool> Flush()
        {
            if (_requests.Count == 0) return Promise<bool>.Resolved(true);
            APIRequest request = _requests[0];
            return request.Send().Then(response => true).Catch(error =>
            {
                if (error is AlreNorError alreNorError && alreNorError.Status == ERROR_STATUS.NO_CONNECTION) return Promise<bool>.Rejected(error);
                Debug.LogError(error);
                return Promise<bool>.Resolved(false);
            }).Then(answered =>
            {
                _requests.Remove(request);
                return Flush();
            });
        }
    }
}
