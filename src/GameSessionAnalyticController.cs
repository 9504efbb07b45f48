using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.GameAnalytics;
using UnityEngine;

/// <summary>
/// Sends the session to analytics: the connectivity at boot, each run's start, win or fail (with
/// the stage or infinite score), revives, new best scores and the rewarded ads watched.
/// </summary>
public class GameSessionAnalyticController : MonoBehaviour
{
    [SerializeField] private MyStageController _myStageController;

    private readonly ListenerRef _listenerRef = new ListenerRef();
    private GameMode _gameMode;

    public void Init()
    {
        EventDispatcher.Listen<GameMode>(_listenerRef, "setGameMode", mode => _gameMode = mode);
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("isRunningLevel", gameObject, running =>
        {
            if (running) GameAnalytics.NewProgressionEvent("Start", Progression());
        });
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("haveWin", gameObject, win =>
        {
            if (win) GameAnalytics.NewProgressionEvent("Complete", Progression());
        });
        // "newScore" follows every death with the infinite score (0 outside infinite mode).
        EventDispatcher.Listen<int>(_listenerRef, "newScore", score => GameAnalytics.NewProgressionEvent("Fail", Progression(), score));
        EventDispatcher.Listen<bool>(_listenerRef, "revive", revived => GameAnalytics.NewDesignEvent("revive", 1));
        EventDispatcher.Listen<NetworkReachability>(_listenerRef, "connectivity", reachability => GameAnalytics.NewDesignEvent("session:" + reachability, 1));
        EventDispatcher.Listen<int>(_listenerRef, "newHighScore", score => GameAnalytics.NewDesignEvent("infinite:highScore", score));
        EventDispatcher.Listen<REWARDEDTYPE>(_listenerRef, "rewardedPlayed", type => GameAnalytics.NewAdEvent("RewardedVideo", type.ToString()));
    }

    private string Progression()
    {
        return _gameMode == GameMode.INFINITE ? "infinite" : "stage" + (_myStageController.CurrentStage + 1);
    }
}
