using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    /// <summary>
    /// Spawns copies of pattern prefabs, each stacked above the last one. The levels (each a list
    /// of pattern indexes) come from StreamingAssets levels.json; a stage index wraps over them.
    /// </summary>
    public class PatternSpawnerManager : MonoBehaviour
    {
        public const string SCORE_KEY = "score";
        public const string PATTERN_KEY = "pattern";
        public const string LEVEL_KEY = "level";
        private const string LEVELS_PATH = "levels.json";

        public LAW_TYPE selectedLaw;
        public List<PatternController> Patterns = new List<PatternController>();
        public List<PatternController> SpawnedPatterns = new List<PatternController>();
        private JSONArray _levels;

        private void Awake()
        {
            StreamingAssets.GetArray(LEVELS_PATH).Then(levels => { _levels = levels; }).Catch(Debug.LogError);
        }

        public int GetLengthOfStage(int stageIndex) => Level(stageIndex).Count;

        /// <summary>
        /// LEVEL law: the pattern PATTERN_KEY of the level LEVEL_KEY. RANDOM_PROBA law: a random
        /// pattern among those whose MinScore the score SCORE_KEY has reached.
        /// </summary>
        public IPromise<PatternController> SpawnPattern(Dictionary<string, object> parameters)
        {
            try
            {
                int index;
                if (selectedLaw == LAW_TYPE.LEVEL)
                {
                    index = Level(Convert.ToInt32(parameters[LEVEL_KEY])).Children.ElementAt(Convert.ToInt32(parameters[PATTERN_KEY])).AsInt;
                }
                else
                {
                    float score = Convert.ToSingle(parameters[SCORE_KEY]);
                    var allowed = Enumerable.Range(0, Patterns.Count).Where(i => Patterns[i].MinScore <= score).ToList();
                    index = allowed[Random.Range(0, allowed.Count)];
                }

                SpawnedPatterns.RemoveAll(pattern => pattern == null);
                var last = SpawnedPatterns.LastOrDefault();
                var position = last != null ? last.transform.position + Vector3.up * last.Height : transform.position;
                var spawned = Instantiate(Patterns[index], position, Quaternion.identity, transform);
                SpawnedPatterns.Add(spawned);
                return Promise<PatternController>.Resolved(spawned);
            }
            catch (Exception e)
            {
                return Promise<PatternController>.Rejected(e);
            }
        }

        public void Reset()
        {
            foreach (var pattern in SpawnedPatterns.Where(pattern => pattern != null)) Destroy(pattern.gameObject);
            SpawnedPatterns.Clear();
        }

        private JSONArray Level(int stageIndex) => _levels[stageIndex % _levels.Count].AsArray;
    }
}
