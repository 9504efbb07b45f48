/*
 * Builds an achievement from JSON, with one AchievementThreshold per entry of its thresholds
 * array, each given this achievement as its owner.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// A counter of the player (Value) with thresholds, each giving a prize once claimed.
    /// </summary>
    public class Achievement
    {
        public Achievement(JSONObject json)
        {
            Id = json["id"];
            Description = json["description"];
            // A missing thresholds array leaves the list empty.
            foreach (var threshold in json["thresholds"].AsArray ?? new JSONArray())
                Thresholds.Add(new AchievementThreshold(this, threshold.AsObject));
        }

        public string Id { get; }
        public string Description { get; }
        public int Value { get; internal set; }
        public List<AchievementThreshold> Thresholds { get; } = new List<AchievementThreshold>();

        /// <summary>
        /// Builds a new list on each call, holding the claimed thresholds in their JSON order.
        /// </summary>
        public List<AchievementThreshold> GetUnlockedThresholds() => Thresholds.Where(t => t.Claimed).ToList();
    }
}
