/*
 * Boots the game as a singleton. Awake sets Instance, initializes the player, skin, analytics and
 * ads controllers, applies the data patches, equips the activated shop skin and starts a periodic
 * user-data cache. Start initializes the scene controllers after every Awake has run, so
 * MyStageController's score module already exists when its Init reads it. Mode changes go through
 * SetGameMode, whose "setGameMode" event MyStageController uses to rebuild the level.
 */
using RSG;
using AlreNor.Services.DevTools.Event;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Achievements.Model;

public class MyGameController : AlreNor.Template.GameController {
    public static MyGameController Instance;

    public GameObject _gameSplashScreen;

    public PlayerController _playerController;

    public PlayerSkinController _playerSkinController;

    public MyUIController _myUIController;

    public MyShopController _MyShopController;

    public MyCameraController _myCameraController;

    public WhitePannelController _whitePannelController;

    public DeathPanelController _deathPanelController;

    public MyShopController _myShopController;

    public GameSessionAnalyticController _gameSessionAnalyticController;

    public MyStageController _myStageController;

    public MyColorSchemeController _myColorSchemeController;

    public MySoundController _mySoundController;

    public RandomPremiumSkinButtonInitiator _randomPremiumSkinButtonInitiator;

    public GetPremiumSkinDisplay _getPremiumSkinDisplay;

    public CrossPromotionPannelDisplay _crossPromotionPannelDisplay;

    public MyAdsManager _myAdsManager;

    // current Game Mode ( Stage / Infinite )
    GameMode _gameMode;
    int _gameModeId;


    /// <summary>
    /// The early return on an unchanged mode means no "setGameMode" event fires, so
    /// MyStageController does not despawn and respawn the level when StartOneGame asks for STAGE
    /// again.
    /// </summary>
    public void SetGameMode(GameMode newGameMode) {
        if (_gameMode == newGameMode) return;
        _gameMode = newGameMode;
        EventDispatcher.Trigger<GameMode>("setGameMode", _gameMode);
    }

    private void Awake() {
        if (Instance != null) {
            Debug.LogWarning("More than one instance of MyGameController found");
            return;
        }
        Instance = this;

        _playerController.Init();
        _playerSkinController.Init();
        _gameSessionAnalyticController.Init();
        _myAdsManager.Init();

        // Init runs after the skin controller's Init because its inventory callback passes the
        // activated skin to SetSkin.
        Init();

        _getPremiumSkinDisplay.Init();
    }

    private void Start() {
        _myUIController.Init();
        _myCameraController.Init();
        _whitePannelController.Init();
        _deathPanelController.Init();
        _myStageController.Init();
        _mySoundController.Init();
        // The stage controller is initialized on the line before because its Init sets
        // CurrentStage from the saved score, which the color scheme reads here.
        _myColorSchemeController.Init(_myStageController.CurrentStage);

        _myShopController.Init();
        _randomPremiumSkinButtonInitiator.Init();
    }

    #region patching

    private void Patch() {
        PatchingApplier.RegisterPatch("1.4.0", () => {
            // For each unlocked threshold of the shop-rewarded counter, this claims the
            // achievement named by the prize's product id plus "Rewarded" with value 1, so a prize
            // "abc" gives "abcRewarded".
            AchievementsController.GetOne("totalNbShopRewardedSeen").Then(delegate (Achievement achievement) {
                List<AchievementThreshold> unlockedThresholds = achievement.GetUnlockedThresholds();
                foreach(AchievementThreshold threshold in unlockedThresholds) {
                    string achievementText = threshold.Prize.ProductId + "Rewarded";
                    AchievementsController.SetUserValueAndClaim(achievementText, 1).Then(delegate (AchievementReward rewards) {
                        Debug.Log(" !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: !/: success with " + achievementText);
                    }).Catch(Debug.LogError);
                }
            });
        });

        PatchingApplier.RegisterPatch("1.4.3", () => {
            // Only players who already have no-ads claim "noAdsBought"; the first reward product
            // is unlocked as a skin, then the shop is refreshed from the server.
            if (_myAdsManager.hasNoAds) {
                AchievementsController.SetUserValueAndClaim("noAdsBought", 1).Then(delegate (AchievementReward rewards) {
                    MyShopController.Instance.NewSkinUnlock(rewards.Products[0], false);
                    MyShopController.Instance.UpdateFromServer();
                });
            }
        });

        // alway keep at last index
        PatchingApplier.Apply("1.2.0");
    }
    #endregion

    IEnumerator SplashScreen() {
        _gameSplashScreen.SetActive(true);
        // The realtime wait keeps the splash up for two seconds even when Time.timeScale is zero
        // or slowed.
        yield return new WaitForSecondsRealtime(2.0f);
        _gameSplashScreen.SetActive(false);
    }

    private void UnlockAllSkins() {
        // Stage
        AchievementsController.SetUserValueAndClaim("stageNumber", 100);
        // Infinite
        AchievementsController.SetUserValueAndClaim("infiniteHighScore", 200);
        AchievementsController.SetUserValueAndClaim("totalNbNewHighScore", 500);

        AchievementsController.SetUserValueAndClaim("totalNbGame", 3);
        AchievementsController.SetUserValueAndClaim("totalNbDeath", 60);

        AchievementsController.SetUserValueAndClaim("totalSlowmoDuration", 3000);
        AchievementsController.SetUserValueAndClaim("totalNbBounce", 3000);
        AchievementsController.SetUserValueAndClaim("totalNbUiClick", 500);

        AchievementsController.SetUserValueAndClaim("totalNbShopRewardedSeen", 16);
    }

    private void Init() {
        Patch();

        // get first skin by default
        AlreNor.Services.MetaGame.Shop.ShopController.LoadStartingInventory().Then(
            delegate (AlreNor.Services.MetaGame.Shop.ShopCatalogue shopCatalogue ) {
                // Once the starting inventory has loaded, the product activated for "skin"/"dot"
                // is fetched, and the chained Then equips its ProductId.
                return AlreNor.Services.MetaGame.Shop.ShopController.GetCategoryActivated("skin", "dot");
            }).Then(
                delegate (AlreNor.Services.MetaGame.Shop.ShopProduct product) {
                    _playerSkinController.SetSkin(product.ProductId);
                });

        Application.targetFrameRate = 60;

        // The coroutine lives as long as this component and caches user data every 10 seconds of
        // scaled time, so it stalls while Time.timeScale is zero.
        StartCoroutine(RegularSaveDataCache());
        EventDispatcher.Trigger("connectivity", Application.internetReachability);
    }

    static IEnumerator RegularSaveDataCache() {
        while (true) {
            yield return new WaitForSeconds(10);
            UserDataSaver.Cache();
        }
    }

    // raw function to set gamemode (DEBUG)
    public void SetGameModeFromId(int newGameModeId) {
        // Clamping keeps the id at 0 or 1. GameModeUp at 1 stays at 1, and the unchanged mode then
        // makes SetGameMode a no-op.
        if (newGameModeId > 1) newGameModeId = 1;
        if (newGameModeId < 0) newGameModeId = 0;
        // _gameModeId is written only here, so after a direct SetGameMode call it can differ from
        // _gameMode, and the next Up or Down steps from the stored id.
        _gameModeId = newGameModeId;

        switch (newGameModeId) {
            case 0:
                SetGameMode(GameMode.STAGE);
                break;

            case 1:
                SetGameMode(GameMode.INFINITE);
                break;
            default:
                break;
        }
    }

    public void GameModeUp() {
        SetGameModeFromId(_gameModeId + 1);
    }

    public void GameModeDown() {
        SetGameModeFromId(_gameModeId - 1);
    }
}
