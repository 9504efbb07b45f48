/*
 * Sends HTTP requests on one shared HttpClient, made on first use with no proxy. The network work
 * runs in a thread-pool task. The returned promise is settled later, in an Update on the main
 * thread.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using AlreNor.Services.DevTools.Logger;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Tools.NET
{
    /// <summary>
    /// HTTP requests on HttpClient. The promise settles on the main thread (through
    /// MainThreadExecutor): it resolves with the body, or rejects with an AlreNorError whose status
    /// is the HTTP status, or NO_CONNECTION when the host could not be resolved or reached.
    /// </summary>
    public static class WebRequest
    {
        private static HttpClient _client;

        private static HttpClient Client => _client ??= new HttpClient(new SocketsHttpHandler { UseProxy = false });

        public static IPromise<byte[]> GetRequest(string url)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public static IPromise<byte[]> Send(HttpRequestMessage request)
        {
            Promise<byte[]> promise = new Promise<byte[]>();
            // Creates the runner here, on the calling thread, so it already exists when the
            // background task queues its result.
            _ = MainThreadExecutor.Instance;
            Task.Run(async () =>
            {
                byte[] body = null;
                Exception error = null;
                try
                {
                    using HttpResponseMessage response = await Client.SendAsync(request);
                    // The body is read even for a failing status, but it is only resolved on
                    // success.
                    body = await response.Content.ReadAsByteArrayAsync();
                    // The numeric HTTP status is cast directly into ERROR_STATUS, so a 404 gives
                    // status value 404.
                    if (!response.IsSuccessStatusCode)
                        error = new AlreNorError((ERROR_STATUS)(int)response.StatusCode, (int)response.StatusCode + " " + response.ReasonPhrase + " " + request.RequestUri);
                }
                catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError || e.HttpRequestError == HttpRequestError.ConnectionError)
                {
                    // Only name-resolution and connection errors count as no connection; other
                    // failures, such as timeouts, become UNKNOWN_ERROR.
                    error = new AlreNorError(ERROR_STATUS.NO_CONNECTION, AlreNorError.NO_CONNECTION_MESSAGE);
                }
                catch (Exception e)
                {
                    error = new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, e.Message);
                }
                // The result is settled in the next Update, so promise callbacks run on the main
                // thread rather than the task's thread.
                MainThreadExecutor.ExecuteInUpdate(() =>
                {
                    if (error != null) promise.Reject(error);
                    else promise.Resolve(body);
                });
            });
            return promise;
        }
    }
}
