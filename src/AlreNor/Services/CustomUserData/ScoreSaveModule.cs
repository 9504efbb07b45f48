/*
 * Keeps the player's current score and a best score per mode, read from and written to JSON of the
 * shape {"score": n, "best": {mode: n}}, so Init and ToJSON round-trip each other.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.CustomUserData
{
    /// <summary>
    /// User data module holding the saved score (the stage index) and the best score of each mode.
    /// </summary>
    public class ScoreSaveModule : JSONBasedClass
    {
        private readonly Dictionary<string, int> _bestScores = new Dictionary<string, int>();

        public int Score { get; set; }

        /// <summary>
        /// A mode that was never set gives 0.
        /// </summary>
        public int GetBestScore(string mode) => _bestScores.TryGetValue(mode, out var score) ? score : 0;

        public void SetBestScore(int score, string mode) => _bestScores[mode] = score;

        public override void Init(JSONObject json)
        {
            Score = json["score"].AsInt;
            // Cleared first so modes missing from the new JSON do not survive from an earlier
            // Init.
            _bestScores.Clear();
            var best = json["best"].AsObject;
            if (best == null) return;
            foreach (var pair in best) _bestScores[pair.Key] = pair.Value.AsInt;
        }

        public override JSONObject ToJSON()
        {
            var best = new JSONObject();
            foreach (var pair in _bestScores) best.Add(pair.Key, pair.Value);
            return new JSONObject {{"score", Score}, {"best", best}};
        }
    }
}
