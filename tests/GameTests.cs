/*
 * Drives the game end to end: each test builds the scene with Boot, advances it frame by frame
 * through Host, feeds it drags, key presses and clicks, and checks controller state, saved user
 * data and the ad and analytics counters. Panels and buttons are found by name through
 * GameObject.Find, which returns only active live objects, so finding one doubles as a visibility
 * check. Restart carries the data folder across a reset by copying it aside, constructing Fresh
 * and copying it back before booting again.
 */
using System;
using System.IO;
using System.Linq;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.GameAnalytics;
using AlreNor.Services.ExternalServices.IAP;
using AlreNor.Services.MetaGame.Achievements;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>The game's jobs played through the example's scene, then the rules behind them.</summary>
public class GameTests : GameTestBase
{
    /// <summary>Constructing a test base is what a fresh process is: no objects, start-up statics.</summary>
    private sealed class Fresh : GameTestBase { }

    /// <summary>
    /// Read anew on each use, so after Restart they reach the rebuilt scene's controllers.
    /// </summary>
    private static MyGameController Game => MyGameController.Instance;
    private static MyStageController Stage => Game._myStageController;
    private static PlayerController Player => Game._playerController;

    /// <summary>
    /// The default of -1 leaves the saved game count alone; any other value is written before the
    /// scene is built, so start-up code sees it.
    /// </summary>
    private static void Boot(int totalNbGame = -1)
    {
        if (totalNbGame >= 0) UserDataSaver.SetInt("totalNbGame", totalNbGame);
        GameScene.Build();
        Host.RunFrames(10);
    }

    /// <summary>Quits (the data folder stays) and starts the game again.</summary>
    private static void Restart()
    {
        // Saved before the copy, since only what is in the data folder when it is copied survives
        // the reset.
        UserDataSaver.Cache();
        PlayerPrefs.Save();
        string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Copy(Application.persistentDataPath, saved);
        new Fresh();
        Copy(saved, Application.persistentDataPath);
        Boot();
    }

    private static void Copy(string from, string to)
    {
        // Rebuilds each file's relative path under the target, so from/a/s.json lands at
        // to/a/s.json; existing files are overwritten and files found only in the target stay.
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    /// <summary>
    /// False for an object that is missing, destroyed or inactive, either itself or through a
    /// parent.
    /// </summary>
    private static bool Active(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// A hidden button makes Find return null, so this throws instead of returning false.
    /// </summary>
    private static bool Click(string name) => Host.Click(GameObject.Find(name).GetComponent<Button>());
    /// <summary>
    /// First throws when no slot has that product id.
    /// </summary>
    private static bool ClickSlot(string productId) =>
        Host.Click(MyShopController.Instance.Slots.First(s => s.Product.ProductId == productId).GetComponent<Button>());
    private static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// Drags from the centre of the 1080-pixel-wide screen, from y 900 to y 600.
    /// </summary>
    private static void DashUp() => Program.Drag(new Vector2(540, 900), new Vector2(540, 600));

    private static void DieByFalling()
    {
        DashUp();
        RunUntil(() => Player.IsDie);
    }

    private static void PlayToFinish()
    {
        // Up to 10 drags with at most 40 frames after each, stopping once HaveWin is set; five
        // more frames then let the win play out.
        for (int dash = 0; dash < 10 && !Player.HaveWin; dash++)
        {
            DashUp();
            for (int i = 0; i < 40 && !Player.HaveWin; i++) Host.RunFrame();
        }
        Assert.True(Player.HaveWin);
        Host.RunFrames(5);
    }

    [Fact]
    public void Boot_ShowsMainMenuWithStartingSkin_AndRestoresStageAndSkinAfterRestart()
    {
        Boot();
        Assert.True(Active("MainMenu"));
        Assert.Equal("dot", PlayerSkinController.Instance.EquipedSkinId);

        // Stage index 4 is shown as Level 5 / 10. Claiming stageNumber 5 is what lets the square
        // skin be equipped; the shop test shows it locked without the claim.
        Stage.SetCurrentStage(4);
        AchievementsController.SetUserValueAndClaim("stageNumber", 5);
        Host.RunFrames(2);
        MyShopController.Instance.UpdateFromServer();
        Click("ShopButton");
        Host.RunFrames(2);
        Assert.True(ClickSlot("square"));
        Host.RunFrames(2);
        Restart();

        Assert.Equal(4, Stage.CurrentStage);
        Assert.Equal("Level 5 / 10", MyUIController.Instance._levelText[0].text);
        Assert.Equal("square", PlayerSkinController.Instance.EquipedSkinId);
    }

    [Fact]
    public void Stage_DragStartsLevel_FinishShowsEndMenu_NextStartsFollowingStage()
    {
        Boot();
        // The first drag starts the level and counts a game, taking totalNbGame from 0 to 1.
        DashUp();
        Assert.True(Player.IsRuningLevel);
        Assert.True(Active("InGameUI"));
        Assert.Equal("Level 1 / 10", Text("LevelText"));
        Assert.Equal(1, UserDataSaver.GetInt("totalNbGame", 0));

        // Aiming while the level runs slows time down; the release restores it.
        Host.FingerDown(new Vector2(540, 900));
        Host.RunFrame();
        Assert.Equal(0.08f, Time.timeScale, 3);
        Host.FingerUp();
        Host.RunFrame();
        Assert.Equal(1f, Time.timeScale, 3);

        PlayToFinish();
        Assert.True(Stage._spawnerOverlay._progressBarList[0]._unitProgressValue > 0.9f);
        Assert.True(Active("EndStageMenu"));
        int reported = 0;
        // Read after two frames, which gives the callback frames to run; 2 is the one-based number
        // of the stage reached, just as CurrentStage becomes 1 after Next.
        AchievementsController.GetOne("stageNumber").Then(a => reported = a.Value);
        Host.RunFrames(2);
        Assert.Equal(2, reported);

        Click("NextButton");
        Host.RunFrames(30);
        Assert.Equal(1, Stage.CurrentStage);
        Assert.True(Active("MainMenu"));
        Assert.False(Player.HaveWin);
    }

    [Fact]
    public void Stage_ColourThemeChangesAtStageTen()
    {
        Boot();
        var background = GameObject.Find("Background").GetComponent<SpriteRenderer>();
        Assert.Equal("day-background", background.sprite.name);
        // Index 9, the tenth stage, swaps the background sprite without a frame being run.
        Stage.SetCurrentStage(9);
        Assert.Equal("dusk-background", background.sprite.name);
    }

    [Fact]
    public void Death_RewardedAdRevives_ElseCountdownRestartsStage_CountingDeathsAndGames()
    {
        Boot();
        DieByFalling();
        Assert.True(Active("DeathPanel"));
        Assert.False(Active("InGameUI"));
        // Twenty frames give the revive button time to turn on; right after the death it is still
        // off.
        Host.RunFrames(20);
        Assert.True(Click("ReviveButton"));
        Host.RunFrames(2);
        Assert.False(Player.IsDie);
        Assert.False(Active("DeathPanel"));
        Assert.Equal(0f, Player.transform.position.y, 1);

        DieByFalling();
        // Without a revive, the countdown returns to the main menu at stage 0 within 400 frames.
        // Two deaths but only one game are counted, so the revive started no new game.
        RunUntil(() => Active("MainMenu"), 400);
        Assert.False(Player.IsRuningLevel);
        Assert.Equal(0, Stage.CurrentStage);
        Assert.Equal(2, UserDataSaver.GetInt("totalNbDeath", 0));
        Assert.Equal(1, UserDataSaver.GetInt("totalNbGame", 0));
    }

    [Fact]
    public void Death_SpikesKill_WallsCountBounces()
    {
        Boot();
        DashUp();
        var body = Player.GetComponent<Rigidbody2D>();
        // At x 4.5 and moving right at 20 units per second, the player meets a side wall within 30
        // frames, counts one bounce and lives.
        Player.transform.position = new Vector3(4.5f, 3, 0);
        body.velocity = new Vector2(20, 0);
        RunUntil(() => Player.TotalNbBounce == 1, 30);
        Assert.False(Player.IsDie);

        var spike = GameObject.Find("Spike").transform.position;
        // Placed 1.5 units below the spike and moving up at 20, the player hits it within 30
        // frames and dies.
        Player.transform.position = spike + new Vector3(0, -1.5f, 0);
        body.velocity = new Vector2(0, 20);
        RunUntil(() => Player.IsDie, 30);
        Assert.True(Active("DeathPanel"));
    }

    [Fact]
    public void Infinite_LockedBelowStageTen_UnlockedFrom_ScoreIsHeightOverThirty_BestSaved()
    {
        Boot();
        // Below the tenth stage, the click on the infinite button gives false.
        Assert.False(Click("InfiniteModeButton"));

        Stage.SetCurrentStage(9);
        Click("ShopButton");
        Click("ShopHomeButton");
        Host.RunFrames(2);
        Assert.True(Click("InfiniteModeButton"));
        Host.RunFrames(2);
        Assert.True(MyUIController.Instance._infiniteScoreText[0].gameObject.activeSelf);
        Assert.False(MyUIController.Instance._levelText[0].gameObject.activeSelf);
        Assert.True(Active("StageModeButton"));

        DashUp();
        var spawned = GameObject.Find("StageController").GetComponent<AlreNor.Services.GameTools.PatternSpawner.PatternSpawnerManager>().SpawnedPatterns;
        int before = spawned.Count;
        // Height 95 spawns more patterns and scores 3, as 95 / 30 is about 3.17.
        Player.transform.position = new Vector3(0, 95, 0);
        Host.RunFrames(3);
        Assert.True(spawned.Count > before);
        Assert.Equal(3, Stage.CurrentInfiniteScore);
        Assert.Equal("3", Text("InfiniteScoreText"));

        RunUntil(() => Player.IsDie);
        Assert.Equal(3, UserDataSaver.AddModule<ScoreSaveModule>("score").GetBestScore("infinite"));
        // The score of 3 unlocked a skin, shown before the menu; the death went back to stage mode.
        RunUntil(() => Active("NewSkinPopup"), 400);
        Assert.Equal("Triangle", GameObject.Find("NewSkinName").GetComponent<Text>().text);
        Click("NewSkinCloseButton");
        Assert.True(Active("MainMenu"));
        Assert.True(MyUIController.Instance._levelText[0].gameObject.activeSelf);
    }

    [Fact]
    public void Infinite_SwitchingBackToStageRespawnsTheStage()
    {
        Boot();
        Stage.SetCurrentStage(9);
        Click("ShopButton");
        Click("ShopHomeButton");
        Click("InfiniteModeButton");
        Host.RunFrames(2);
        Click("StageModeButton");
        // After sixty frames, the respawned stage controller holds four children.
        Host.RunFrames(60);
        Assert.True(Active("InfiniteModeButton"));
        Assert.Equal(4, GameObject.Find("StageController").transform.childCount);
    }

    [Fact]
    public void Pause_BackKey_Settings_Sound()
    {
        Boot();
        // Escape toggles the quit panel on the main menu, leaves the shop for the main menu, and
        // opens nothing during a level.
        Host.PressKey(KeyCode.Escape);
        Host.RunFrame();
        Assert.True(Active("QuitGamePanel"));
        Host.PressKey(KeyCode.Escape);
        Host.RunFrame();
        Assert.False(Active("QuitGamePanel"));

        Click("ShopButton");
        Host.PressKey(KeyCode.Escape);
        Host.RunFrame();
        Assert.True(Active("MainMenu"));

        DashUp();
        Host.PressKey(KeyCode.Escape);
        Host.RunFrame();
        Assert.False(Active("QuitGamePanel"));
        Click("PauseButton");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Active("PauseMenu"));
        Click("ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        Click("PauseButton");
        Click("HomeButton");
        Host.RunFrames(2);
        Assert.True(Active("MainMenu"));
        Assert.False(Player.IsRuningLevel);

        Click("SettingsButton");
        Assert.True(Active("SettingsMenu"));
        // The button names show the current state: SoundOnButton mutes, saves isMuted as 1 and
        // swaps in SoundOffButton, which restores volume 1.
        Assert.True(Click("SoundOnButton"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(Active("SoundOffButton"));
        Assert.False(Active("SoundOnButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("isMuted", 0));
        Click("SoundOffButton");
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void Shop_LockedSkinShowsAchievement_PremiumSkinThroughRewardedAd_OpensAtProductPage()
    {
        Boot();
        Click("ShopButton");
        Host.RunFrames(2);
        Assert.Equal(8, MyShopController.Instance.Slots.Count);

        // Without the stageNumber claim the square skin stays locked, so its achievement text
        // shows and dot stays equipped.
        Assert.True(ClickSlot("square"));
        Host.RunFrames(2);
        Assert.Equal("Reach stage 5", GameObject.Find("AchievementDescription").GetComponent<Text>().text);
        Assert.Equal("dot", PlayerSkinController.Instance.EquipedSkinId);

        Assert.True(ClickSlot("diamond"));
        Host.RunFrames(20);
        Assert.True(Click("ShopRewardedSkinButton"));
        Host.RunFrames(5);
        Assert.Equal(1, AdsCenter.Instance.RewardedShown);
        Assert.True(MyShopController.Instance.Slots.First(s => s.Product.ProductId == "diamond").LocalIsOwned);
        Assert.True(Active("NewUniqueSkinPopup"));

        // A claim that fails (the diamond is claimed already) shows the button again.
        var diamond = MyShopController.Instance.Slots.First(s => s.Product.ProductId == "diamond");
        // Re-arming the button with the owned diamond shows a second ad, two in all; its claim
        // fails and the button stays shown.
        diamond.gameObject.GetComponentInParent<MyProductContainer>().RewardedButtonScript.SetFromShopProduct(diamond.Product);
        Assert.True(Click("ShopRewardedSkinButton"));
        Host.RunFrames(5);
        Assert.Equal(2, AdsCenter.Instance.RewardedShown);
        Assert.True(Active("ShopRewardedSkinButton"));
        Assert.True(ClickSlot("diamond"));
        Host.RunFrames(2);
        Assert.Equal("diamond", PlayerSkinController.Instance.EquipedSkinId);

        Click("ShopHomeButton");
        var star = MyShopController.Instance.Slots.First(s => s.Product.ProductId == "star").Product;
        MyUIController.Instance.DispShopMenu(star);
        Assert.Equal(2, GameObject.Find("ScrollSnap").GetComponent<HorizontalScrollSnap>().CurrentPage);
    }

    [Fact]
    public void Popups_SkinUnlockedInPlayShowsBeforeMainMenu()
    {
        // With 2 games saved, this run is the third. The death leads to the Ring popup before the
        // main menu, and the popup's shop button opens page 1.
        Boot(totalNbGame: 2);
        DieByFalling();
        RunUntil(() => Active("NewSkinPopup"), 400);
        Assert.False(Active("MainMenu"));
        Assert.Equal("Ring", GameObject.Find("NewSkinName").GetComponent<Text>().text);
        Click("NewSkinShopButton");
        Assert.Equal(1, GameObject.Find("ScrollSnap").GetComponent<HorizontalScrollSnap>().CurrentPage);
        Click("ShopHomeButton");
        Assert.True(Active("MainMenu"));
    }

    [Theory]
    [InlineData(14, false)]
    [InlineData(15, true)]
    [InlineData(16, false)]
    public void Popups_NoAdsOfferOnFifteenthTryAndEveryTenthAfter(int games, bool offered)
    {
        // Only 14, 15 and 16 are tried: the popup shows at exactly 15, with the price $2.99.
        Boot(totalNbGame: games);
        Assert.Equal(offered, Active("NoAdsPopup"));
        if (offered) Assert.Equal("$2.99", Text("NoAdsPrice"));
    }

    [Fact]
    public void Popups_BuyingNoAdsFailsUnpaid_HidesLoading_SucceedsOncePaid()
    {
        Boot(totalNbGame: 15);
        // Unpaid, the click goes through but the purchase fails: after two frames the loading
        // overlay is gone and no-ads is still off.
        Assert.True(Click("BuyNoAdsButton"));
        Host.RunFrames(2);
        Assert.False(Active("GlobalLoading"));
        Assert.False(Game._myAdsManager.hasNoAds);

        IAPManager.MarkPaid(AdsManager.NoAdsProductId);
        Assert.True(Click("BuyNoAdsButton"));
        Host.RunFrames(2);
        Assert.True(Game._myAdsManager.hasNoAds);
        // The saved count is still 15 after Restart, yet the popup stays hidden once no-ads is
        // owned.
        Restart();
        Assert.True(Game._myAdsManager.hasNoAds);
        Assert.False(Active("NoAdsPopup"));
    }

    [Fact]
    public void RewardedButtonEnablesOnceAdReady_AnalyticsReceivesSession()
    {
        Boot();
        DieByFalling();
        var revive = GameObject.Find("ReviveButton").GetComponent<RewardedButton>();
        Assert.False(revive.IsEnable);
        Host.RunFrames(20);
        Assert.True(revive.IsEnable);
        Click("ReviveButton");
        Host.RunFrames(2);

        // The events name the stage one-based as stage1, and the fail event ends in :0.
        Assert.Contains("progression:Start:stage1", GameAnalytics.Events);
        Assert.Contains("progression:Fail:stage1:0", GameAnalytics.Events);
        Assert.Contains("ad:RewardedVideo:STAGE", GameAnalytics.Events);
    }

    [Fact]
    public void RewardedButton_StaysDisabledOffline()
    {
        Boot();
        // Offline, twenty frames leave the revive button off, so the click gives false.
        Host.SetInternetReachability(NetworkReachability.NotReachable);
        DieByFalling();
        Host.RunFrames(20);
        Assert.False(Click("ReviveButton"));
    }
}
