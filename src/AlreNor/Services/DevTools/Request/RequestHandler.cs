using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Logger;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.NET;
using RSG;

namespace AlreNor.Services.DevTools.Request
{
    /// <summary>
    /// POSTs JSON to api_url + route (settings.json in StreamingAssets). The body carries the app
    /// slug (unless an admin call says not to); admin calls carry the member session's token as a
    /// bearer token. The answer {"data": {...}} resolves an APIResponse.
    /// </summary>
    public static class RequestHandler
    {
        private static string _apiUrl;
        private static string _appSlug;

        /// <summary>The server's base url: settings.json's api_url unless set.</summary>
        public static string ApiUrl
        {
            get
            {
                if (_apiUrl == null) LoadSettings();
                return _apiUrl;
            }
            set => _apiUrl = value;
        }

        private static string AppSlug
        {
            get
            {
                if (_appSlug == null) LoadSettings();
                return _appSlug;
            }
        }

        private static void LoadSettings()
        {
            string path = Path.Combine(UnityEngine.Application.streamingAssetsPath, "settings.json");
            JSONNode settings = File.Exists(path) ? JSON.Parse(File.ReadAllText(path)) : new JSONObject();
            _apiUrl ??= settings["api_url"];
            _appSlug = (string)settings["app_slug"] ?? "";
        }

        public static IPromise<APIResponse> Post(string route, JSONObject parameters = null, bool needSDKInitialized = true,
            FormFile file = null)
        {
            return Send(route, parameters, true, null, needSDKInitialized);
        }

        public static IPromise<APIResponse> PostAsAdmin(string route, JSONObject parameters = null, bool useAppSlug = true,
            bool needSDKInitialized = true, FormFile file = null)
        {
            return Send(route, parameters, useAppSlug, new MemberSession().Token, needSDKInitialized);
        }

        private static IPromise<APIResponse> Send(string route, JSONObject parameters, bool useAppSlug, string token,
            bool needSDKInitialized)
        {
            // The SDK counts as initialized once settings.json names the app.
            if (needSDKInitialized && string.IsNullOrEmpty(AppSlug))
            {
                return Promise<APIResponse>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "SDK not initialized: no app_slug"));
            }

            JSONObject body = parameters == null ? new JSONObject() : JSON.Parse(parameters.ToString()).AsObject;
            if (useAppSlug) body["app_slug"] = AppSlug;

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ApiUrl.TrimEnd('/') + "/" + route.TrimStart('/'))
            {
                Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json")
            };
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            return WebRequest.Send(request).Then(answer => new APIResponse(JSON.Parse(Encoding.UTF8.GetString(answer))));
        }
    }

    /// <summary>A server answer; Data is its "data" object.</summary>
    public class APIResponse
    {
        internal APIResponse(JSONNode answer)
        {
            Data = answer["data"].AsObject;
        }

        public JSONObject Data { get; private set; }
    }

    /// <summary>
    /// A file to send along with a request. The game never sends one (its callers only pass null
    /// on), so it carries nothing and the requests ignore it.
    /// </summary>
    public class FormFile
    {
    }
}
