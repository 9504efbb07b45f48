/*
 * Drives a PatternSpawnerManager in two modes. Endless play spawns one pattern per call and passes
 * the running pattern count as the score parameter. Stage play is a coroutine that spawns a
 * stage's patterns one after another. Each SpawnPattern call returns a promise. _patternIsSpawned
 * is cleared before every request and set again when the promise resolves or fails, and callers
 * can poll it through PatternIsSpawned. After a stage, every progress bar is given the transform
 * of the last spawned pattern.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Services.GameTools.PatternSpawner;
using System.Collections;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using RSG;

public class SpawnerOverlay : MonoBehaviour
{

    /// <summary>
    /// Starts true, so nothing looks in progress before the first request.
    /// </summary>
    bool _patternIsSpawned = true;
    public List<ProgressBarControler> _progressBarList;

    [SerializeField]
    PatternSpawnerManager manager;
    Vector3 _lastPlatformPosition;
    /// <summary>
    /// Grows only on success, so after three successful endless spawns the fourth request sends a
    /// score of 3f.
    /// </summary>
    int _nbPatternSpawn;
    ScoreSaveModule _scoreModule;
    Vector2 _lastPatternPosition;

    public float LastPatternHeight()
    {
        return _lastPatternPosition.y;
    }

    public bool PatternIsSpawned()
    {
        return _patternIsSpawned;
    }

    /// <summary>
    /// Any other mode leaves selectedLaw as it was.
    /// </summary>
    public void SetGameMode(GameMode newGameMode)
    {
        switch (newGameMode)
        {
            case GameMode.STAGE:
                manager.selectedLaw = LAW_TYPE.LEVEL;
                break;
            case GameMode.INFINITE:
                manager.selectedLaw = LAW_TYPE.RANDOM_PROBA;
                break;
            default:
                break;
        }
    }

    public void SpawnInfiniteOnePattern()
    {
        _patternIsSpawned = false;

        Dictionary<string, object> paramDict = new Dictionary<string, object>();
        paramDict.Add(PatternSpawnerManager.SCORE_KEY, (float)_nbPatternSpawn);

        manager.SpawnPattern(paramDict).Then(patternController => {
            _patternIsSpawned = true;
            _nbPatternSpawn++;
            // Stored as a Vector2, which drops z; LastPatternHeight reads its y.
            _lastPatternPosition = patternController.transform.position;
            return patternController.transform;
        }).Catch(err =>
        {
            // A failed spawn frees the next request instead of stalling endless play.
            Debug.LogError(err);
            _patternIsSpawned = true;
        });
    }

    public IEnumerator SpawnStage(int _stageIndex)
    {
        WaitForSeconds delayWait = new WaitForSeconds(0.1f);

        // The stage length is asked of the manager again on every pass.
        for (int i = 0; i < manager.GetLengthOfStage(_stageIndex); i++)
        {
            _patternIsSpawned = false;

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(PatternSpawnerManager.PATTERN_KEY, i);
            dict.Add(PatternSpawnerManager.LEVEL_KEY, _stageIndex);

            manager.SpawnPattern(dict)
                .Then(patternController => {
                _patternIsSpawned = true;
            }).Catch(err =>
            {
                Debug.LogError(err);
                _patternIsSpawned = true;
            });
            
            // Patterns are spawned one at a time, polling every 0.1 seconds until the current one
            // finishes. A failed spawn is logged and the stage goes on with the next pattern.
            while (_patternIsSpawned == false)
            {
                yield return delayWait;
            }
        }

        _progressBarList.ForEach(pb => {
            // Reads the newest entry of the manager's SpawnedPatterns list, which is the stage's
            // final pattern.
            pb.UpdateStageHeightFromLastPattern(manager.SpawnedPatterns[manager.SpawnedPatterns.Count-1].transform);
            });
         
        
    }

    public void DespawnCurrentStage()
    {
        manager.Reset();
    }

    public void InitInfinite()
    {
        // Called before a new endless run so the score parameter starts again at 0 and the height
        // reads 0.
        _nbPatternSpawn = 0;
        _lastPatternPosition = Vector2.zero;
    }

}
