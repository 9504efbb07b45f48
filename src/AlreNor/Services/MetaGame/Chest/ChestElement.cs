/*
 * Holds one chest drop table that is read from and written back to JSON. It keeps a list of
 * weighted Probability items under "type" and per-level weights under "level". Init replaces both
 * lists from the object, and ToJSON writes them back under the same keys.
 */
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestElement : JSONBasedClass
    {
        public ChestElement()
        {
            LevelProbabilities = new List<int>() {0,0,0,0};
            Items = new List<Probability>();
        }

        public List<Probability> Items { get; private set; }
        public List<int> LevelProbabilities { get; private set; }

        public override void Init(JSONObject json)
        {
            Items = json["type"].AsArray.ConvertIntoList<Probability>() ?? new List<Probability>();
            JSONArray levelJSON = json["level"].AsArray;
            LevelProbabilities.Clear();
            for (int levelIndex = 0; levelIndex < levelJSON.Count; levelIndex++)
            {
                LevelProbabilities.Add(levelJSON[levelIndex]);
            }

            // Pads the list to at least four levels with zero weights, so a "level" array of [50,
            // 30] becomes [50, 30, 0, 0]. Longer arrays are kept whole.
            for (int i = LevelProbabilities.Count; i < 4; i++)
            {
                LevelProbabilities.Add(0);
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("type", Items.ConvertIntoJSONArray());
            JSONArray levelJSON = new JSONArray();
            foreach (int levelProbability in LevelProbabilities)
            {
                levelJSON.Add(levelProbability);
            }
            json.Add("level", levelJSON);
            return json;
        }
    }
}
