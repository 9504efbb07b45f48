/*
 * Runs the level loop for stage and infinite modes. Awake loads the persisted counters and score
 * module, then subscribes to mode changes and to the player's win, death and restart events. Wins
 * and deaths push cumulative counters to the achievements service and pass reward products to
 * MyShopController as new skins. StartStageGame respawns the level, records the stage index and
 * resets UI, player and camera. Update drives pattern spawning and scoring only in infinite mode.
 */
using System;
using UnityEngine;

using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;

public class MyStageController : MonoBehaviour {

    public GameObject _player;
    public SpawnerOverlay _spawnerOverlay;
    public MyUIController _uiController;
    public PlayerController _playerController;
    public MyCameraController _cameraController;
    public GameSessionAnalyticController _gameSessionAnalyticController;

    public MyAdsManager _adsManager;

    public GameObject InfiniteDespawner;

    /// <summary>
    /// This is a zero-based index; the modulo helpers count it as stage CurrentStage + 1.
    /// </summary>
    [HideInInspector]
    public int CurrentStage;
    [HideInInspector]
    public int NbStageSession; // since user open the game

    /// <summary>
    /// Holds the best height score of the current infinite run; it never drops during a run and is
    /// reset only by FinishInfiniteGame.
    /// </summary>
    [HideInInspector]
    public int CurrentInfiniteScore;
    [HideInInspector]
    public int HighInfiniteScore;

    public ScoreSaveModule _scoreSave;

    GameMode _currentGameMode;
    int _totalNbGame;
    int _totalNbNewHighScore;
    int _totalNbDeath;
    //////////////////////////////////////////////////////
    /// public

    public void SetGameMode(GameMode newGameMode) {
        // This method is reached through the "setGameMode" event, which MyGameController fires
        // only when the mode actually changes.
        _currentGameMode = newGameMode;
        _spawnerOverlay.SetGameMode(newGameMode);
        if (_currentGameMode == GameMode.STAGE) {
            _spawnerOverlay.DespawnCurrentStage();
            InfiniteDespawner.SetActive(false);
            StartCoroutine (_spawnerOverlay.SpawnStage(CurrentStage));
        } else if (_currentGameMode == GameMode.INFINITE) {
            InfiniteDespawner.SetActive(true);
            _spawnerOverlay.DespawnCurrentStage();
            _spawnerOverlay.InitInfinite();
        }
    }

    private void Awake() {
        _totalNbGame = UserDataSaver.GetInt("totalNbGame", 0);
        _totalNbNewHighScore = UserDataSaver.GetInt("totalNbNewHighScore", 0);
        _totalNbDeath = UserDataSaver.GetInt("totalNbDeath", 0);

        _scoreSave = UserDataSaver.AddModule<ScoreSaveModule>("score");

        _spawnerOverlay.SetGameMode(GameMode.STAGE);

        ListenerRef ls = new ListenerRef();
        EventDispatcher.Listen<GameMode>(ls, "setGameMode", SetGameMode);

        #region player listeners
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("haveWin", gameObject, delegate (bool playerHaveWin) {
            UserDataSaver.Cache();
            if (playerHaveWin) {
                CheckAchievements();
                NbStageSession++;

                // The won stage is reported as CurrentStage + 2. For example, winning index 4
                // (stage 5 for IsStageModulo) sends 6, and the first reward product is unlocked.
                AchievementsController.SetUserValueAndClaim("stageNumber", CurrentStage + 2).Then(delegate (AchievementReward rewards) {
                    MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
                });
            }
        });

        // stageController
        EventListenerCenter.GetPool("stageController").SubscribeUntilDestroy<bool>("timeToRestart", gameObject, delegate (bool timeToRestart) {
            Restart();
        });

        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject, delegate (bool playerIsDie) {
            UserDataSaver.Cache();

            if (playerIsDie) {
                // Achievements are checked before the death counter is incremented, so this death
                // appears in the value sent on the next check, not this one.
                CheckAchievements();
                IncrementTotalNbDeath();

                // Only a strictly higher score counts as a new best. With a stored best of 7, a
                // score of 7 skips this block but still fires "newScore".
                if (CurrentInfiniteScore > _scoreSave.GetBestScore("infinite")) {
                    _scoreSave.SetBestScore(CurrentInfiniteScore, "infinite");

                    AchievementsController.SetUserValueAndClaim("infiniteHighScore", CurrentInfiniteScore).Then(delegate (AchievementReward rewards) {
                        foreach (ShopProduct item in rewards.Products) {
                            MyShopController.Instance.NewSkinUnlock(item, false);
                        }
                    }).Catch(Debug.LogError);

                    EventDispatcher.Trigger("newHighScore", CurrentInfiniteScore);

                    IncrementTotalNbNewHighScore();
                }

                EventDispatcher.Trigger("newScore", CurrentInfiniteScore);

                UserDataSaver.Cache();
            }
        });
        #endregion player listeners
    }

    void CheckAchievements() {
        AchievementsController.SetUserValueAndClaim("totalNbNewHighScore", _totalNbNewHighScore).Then(delegate (AchievementReward rewards) {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
        });

        AchievementsController.SetUserValueAndClaim("totalNbGame", _totalNbGame).Then(delegate (AchievementReward rewards) {
            Debug.Log("AchievementsController.SetUserValueAndClaim THEN -> reward : " + rewards.Products[0].Name);
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
        });

        AchievementsController.SetUserValueAndClaim("totalNbDeath", _totalNbDeath).Then(delegate (AchievementReward rewards) {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
        });


        // Each claim sends the current cumulative value and unlocks the first reward product. The
        // (int) casts truncate fractions toward zero, so 12.9 is sent as 12.
        AchievementsController.SetUserValueAndClaim("totalSlowmoDuration", (int)_playerController.TotalSlowmoDuration).Then(delegate (AchievementReward rewards) {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
        });
        AchievementsController.SetUserValueAndClaim("totalNbBounce", (int)_playerController.TotalNbBounce).Then(delegate (AchievementReward rewards) {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
        });

        AchievementsController.SetUserValueAndClaim("totalNbUiClick", MyTouchController.Instance.TotalNbUiClick).Then(delegate (AchievementReward rewards) {
            MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
        });
    }

    /// <summary>
    /// Both increment methods write the new total to UserDataSaver and cache at once, instead of
    /// waiting for MyGameController's periodic cache.
    /// </summary>
    int IncrementTotalNbDeath() {
        _totalNbDeath++;
        UserDataSaver.SetInt("totalNbDeath", _totalNbDeath);
        UserDataSaver.Cache();

        return _totalNbDeath;
    }
    int IncrementTotalNbNewHighScore() {
        _totalNbNewHighScore++;
        UserDataSaver.SetInt("totalNbNewHighScore", _totalNbNewHighScore);
        UserDataSaver.Cache();

        return _totalNbNewHighScore;
    }

    private void Update() {
        if (_currentGameMode == GameMode.INFINITE) {
            SpawnInfinitePatternRoutine();
            UpdateInfiniteScore();
        }
    }

    /// <summary>
    /// Stages are counted from 1. The check is whether the stage number equals the offset (first
    /// reduced mod modulo) plus a multiple of modulo. CurrentStage 6, modulo 5, offset 2 gives (7 -
    /// 2) % 5 == 0, which is true. A number below the offset gives false, and a zero modulo throws
    /// DivideByZeroException.
    /// </summary>
    public bool IsStageModulo(int modulo, int offset = 0) {
        int stageNumber = CurrentStage + 1;
        if (stageNumber < offset) return false;
        offset %= modulo;
        return ((stageNumber - offset) % modulo == 0);
    }
    /// <summary>
    /// The same test, counting wins in this session from 0; IsTryStageModulo counts the persisted
    /// total of games instead.
    /// </summary>
    public bool IsStageSessionModulo(int modulo, int offset = 0) {
        int stageNumber = NbStageSession;
        if (stageNumber < offset) return false;
        offset %= modulo;
        return ((stageNumber - offset) % modulo == 0);
    }

    public bool IsTryStageModulo(int modulo, int offset = 0) {
        int stageNumber = _totalNbGame;
        if (stageNumber < offset) return false;
        offset %= modulo;
        return ((stageNumber - offset) % modulo == 0);
    }

    // infinite functions
    void SpawnInfinitePatternRoutine() {
        bool spawnNewPattern = false;

        // A last pattern height within 2 of zero always asks for a pattern. Otherwise a pattern is
        // wanted once the last one is at most 5 units above the player, so player y 40 with height
        // 44 spawns.
        if (Math.Abs(_spawnerOverlay.LastPatternHeight()) < 2.0f) {
            spawnNewPattern = true;
        } else {
            spawnNewPattern = _spawnerOverlay.LastPatternHeight() <= _player.transform.position.y + 5.0f;
        }

        // PatternIsSpawned must also be true, so no new pattern is requested until the spawner
        // reports the last one as spawned.
        if (spawnNewPattern && _spawnerOverlay.PatternIsSpawned() == true) {
            _spawnerOverlay.SpawnInfiniteOnePattern();
        }
    }

    void UpdateInfiniteScore() {
        // Scores one point per 30 units of height, floored: y 95 gives 3. Falling back to y 60
        // gives 2, but the max keeps 3. The event fires every frame whether or not the score
        // changed.
        int newCurrentInfiniteScore = Mathf.FloorToInt(_player.transform.position.y / 30);
        CurrentInfiniteScore = (newCurrentInfiniteScore > CurrentInfiniteScore) ? newCurrentInfiniteScore : CurrentInfiniteScore;

        EventDispatcher.Trigger("newCurrentInfiniteScore", CurrentInfiniteScore);
    }

    public void Init() {
        // Called from MyGameController.Start after Awake created _scoreSave, so the saved index is
        // available; StartStageGame's default false spawns the stage fresh.
        CurrentStage = _scoreSave.Score;
        StartStageGame(CurrentStage);
    }

    public int IncrementTotalNbGame() {
        _totalNbGame++;
        UserDataSaver.SetInt("totalNbGame", _totalNbGame);
        UserDataSaver.Cache();

        return _totalNbGame;
    }

    public void SetCurrentStage(int _stageIndex) {
        CurrentStage = _stageIndex;
        _scoreSave.Score = CurrentStage;
        AlreNor.Services.DevTools.EventListener.EventListenerCenter.GetPool("stage").SetValueAndForceNotify<int>("stageIndex", CurrentStage);
    }

    public void StartNextStage() {
        StartStageGame(CurrentStage + 1);
    }

    public void Restart() {
        // Reached from the "timeToRestart" event. From infinite mode, FinishInfiniteGame switches
        // to STAGE, whose event respawns CurrentStage, so passing true avoids a second respawn; in
        // stage mode the existing layout is reused.
        AlreNor.Services.DevTools.Event.EventDispatcher.Trigger<bool>("restartGame", true);

        // if player die in infinite, start stage
        if (_currentGameMode == GameMode.INFINITE) {
            FinishInfiniteGame();
        }

        StartStageGame(CurrentStage, true);
    }

    public void StartStageGame(int _stageIndex, bool _saveStage = false) {
        // Passing true keeps the level that is already spawned and only resets the stage index and
        // the game actors.
        if (_saveStage == false) {
            _spawnerOverlay.DespawnCurrentStage();
            StartCoroutine(_spawnerOverlay.SpawnStage(_stageIndex));
        }
        SetCurrentStage(_stageIndex);
        StartOneGame();
    }

    public void FinishInfiniteGame() {
        _spawnerOverlay.DespawnCurrentStage();
        CurrentInfiniteScore = 0;

        // Going through MyGameController fires "setGameMode", which calls SetGameMode here and
        // spawns the saved stage.
        MyGameController.Instance.SetGameMode(GameMode.STAGE);
    }

    public void StartOneGame() {
        MyGameController.Instance.SetGameMode(GameMode.STAGE);
        _uiController.StartStage();
        _playerController.StartStage();
        _cameraController.StartStage();
    }

    public void Revive() {
        AlreNor.Services.DevTools.Event.EventDispatcher.Trigger<bool>("revive", true);
        _playerController.Revive();
        _cameraController.StartStage();
    }

    public void StartRewardedToRevive() {
        // Revive runs whenever the ad promise resolves, whatever its bool, and the rewarded type
        // matching the current mode is then reported.
        _adsManager.StartRewarded().Then(delegate (bool rewardedSeen) {
            Revive();

            if (_currentGameMode == GameMode.STAGE) {
                EventDispatcher.Trigger<REWARDEDTYPE>("rewardedPlayed", REWARDEDTYPE.STAGE);
            } else if (_currentGameMode == GameMode.INFINITE) {
                EventDispatcher.Trigger<REWARDEDTYPE>("rewardedPlayed", REWARDEDTYPE.INFINITE);
            }
        });
    }
}
