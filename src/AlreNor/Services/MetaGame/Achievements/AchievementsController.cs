/*
 * Builds one shared catalogue of achievements, each with its saved progress and the shop products
 * that are its prizes, and lets the game raise an achievement's value and claim what that value
 * reaches. The catalogue promise is made once and reused by GetOne and SetUserValueAndClaim, so
 * all of them change the same Achievement objects. Progress is stored in the DataCache under
 * PROGRESS_KEY as {id: {"value": n, "claimed": [threshold values]}}, and SaveProgress rewrites one
 * achievement's entry at a time.
 */
using System;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
    /// <summary>
    /// Achievements from achievements.json (through the DataLoader) with their prizes from the
    /// shop, and the player's progress (value and claimed thresholds) kept in the DataCache.
    /// </summary>
    public static class AchievementsController
    {
        private const string PROGRESS_KEY = "ACHIEVEMENTS_PROGRESS";
        /// <summary>
        /// Reset to null when loading fails, so the next call tries again instead of reusing the
        /// rejection.
        /// </summary>
        private static IPromise<AchievementsCatalogue> _catalogue;

        public static IPromise<AchievementsCatalogue> GetCatalogue()
        {
            if (_catalogue != null) return _catalogue;
            _catalogue = DataLoader.GetJSONArray("achievements", "achievements", null, "ACHIEVEMENTS", true, "achievements.json")
                .Then(array =>
                {
                    var catalogue = new AchievementsCatalogue();
                    var progress = DataCache.GetJSONObject(PROGRESS_KEY) ?? new JSONObject();
                    foreach (var node in array)
                    {
                        var achievement = new Achievement(node.AsObject);
                        // Example: with saved {"value": 12, "claimed": [10]} and thresholds 10 and
                        // 20, the achievement starts at 12 with 10 claimed and 20 open; an id with
                        // no saved entry reads an empty object.
                        var saved = progress[achievement.Id].AsObject ?? new JSONObject();
                        achievement.Value = saved["value"].AsInt;
                        var claimed = (saved["claimed"].AsArray ?? new JSONArray()).Children.Select(v => v.AsInt).ToList();
                        foreach (var threshold in achievement.Thresholds) threshold.Claimed = claimed.Contains(threshold.Value);
                        // A later entry with the same id replaces the earlier one.
                        catalogue.Achievements[achievement.Id] = achievement;
                    }
                    // The catalogue resolves only after every threshold's prize has been fetched
                    // and attached; one missing product rejects the whole load.
                    return Promise<ShopProduct>.All(catalogue.Achievements.Values.SelectMany(a => a.Thresholds).Select(t =>
                            ShopSDK.GetProduct<ShopProduct>(t.PrizeRef.CategoryId, t.PrizeRef.ProductId).Then(prize => t.Prize = prize)))
                        .Then(prizes => catalogue);
                });
            _catalogue.Catch(err => { _catalogue = null; });
            return _catalogue;
        }

        public static IPromise<Achievement> GetOne(string achievementId)
        {
            return GetCatalogue().Then(catalogue => catalogue.Achievements.TryGetValue(achievementId, out var achievement)
                ? achievement
                : throw new Exception("Unknown achievement " + achievementId));
        }

        /// <summary>
        /// Stores the value, claims every threshold it reaches that was not claimed yet and gives
        /// their prizes; rejects when no new threshold was claimed.
        /// </summary>
        public static IPromise<AchievementReward> SetUserValueAndClaim(string achievementId, int value)
        {
            return GetOne(achievementId).Then(achievement =>
            {
                achievement.Value = value;
                // Example: value 25 with thresholds 10 (already claimed), 20 and 30 gives reached
                // = [20]; 30 stays open.
                var reached = achievement.Thresholds.Where(t => !t.Claimed && value >= t.Value).ToList();
                reached.ForEach(t => t.Claimed = true);
                // Saved before the check, so the new value is kept even when the call then
                // rejects.
                var progress = SaveProgress(achievement);
                if (reached.Count == 0)
                    return Promise<AchievementReward>.Rejected(new Exception("Nothing new to claim in " + achievementId));
                var user = new SelfUser();
                user.Init(new JSONObject {{"achievements", progress}});
                // Every prize is added through ShopController, and the reward's products keep the
                // order of the reached thresholds.
                return Promise<ShopProduct>.All(reached.Select(t => ShopController.AddProduct(t.Prize)))
                    .Then(products => new AchievementReward(products.ToList(), user));
            });
        }

        private static JSONObject SaveProgress(Achievement achievement)
        {
            var progress = DataCache.GetJSONObject(PROGRESS_KEY) ?? new JSONObject();
            var claimed = new JSONArray();
            foreach (var threshold in achievement.GetUnlockedThresholds()) claimed.Add(threshold.Value);
            progress[achievement.Id] = new JSONObject {{"value", achievement.Value}, {"claimed", claimed}};
            DataCache.CacheJSONObject(PROGRESS_KEY, progress);
            return progress;
        }
    }
}
