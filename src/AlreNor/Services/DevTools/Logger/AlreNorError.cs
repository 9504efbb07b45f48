using System;

namespace AlreNor.Services.DevTools.Logger
{
    /// <summary>
    /// Why a request failed: the HTTP status the server answered with (a status not named here
    /// keeps its number), or a reason of the SDK's own.
    /// </summary>
    public enum ERROR_STATUS
    {
        UNKNOWN_ERROR = -1,
        NO_CONNECTION = 0,
        NOT_FOUND = 404
    }

    public class AlreNorError : Exception
    {
        /// <summary>The message of a request whose host could not be resolved or reached (see DataLoader).</summary>
        public const string NO_CONNECTION_MESSAGE = "Cannot resolve destination host";

        public AlreNorError(ERROR_STATUS status, string message) : base(message)
        {
            Status = status;
        }

        public ERROR_STATUS Status { get; private set; }
    }
}
