// Stand-in for the analytics service: events go to the console and to a list.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.GameAnalytics
{
    public static class GameAnalytics
    {
        /// <summary>Every event received, as "kind:field:field...".</summary>
        public static readonly List<string> Events = new List<string>();

        /// <summary>status is Start, Complete or Fail; the score is sent only when given.</summary>
        public static void NewProgressionEvent(string status, string progression, int? score = null) =>
            Send("progression:" + status + ":" + progression + (score.HasValue ? ":" + score : ""));

        public static void NewDesignEvent(string eventId, float value) => Send("design:" + eventId + ":" + value.ToString(CultureInfo.InvariantCulture));

        public static void NewAdEvent(string adType, string placement) => Send("ad:" + adType + ":" + placement);

        private static void Send(string gameEvent)
        {
            Events.Add(gameEvent);
            Debug.Log("[GameAnalytics] " + gameEvent);
        }
    }
}
