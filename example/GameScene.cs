/*
 * Assembles the whole game scene in code through Host. Build registers both hub scene names
 * against HubScene.Build, then runs BuildObjects between BeginScene and EndScene. BuildObjects
 * creates the skin and colour-theme assets first, then the world objects, then the canvas UI. It
 * wires components either by assigning public fields or through Set, which writes a field by
 * reflection whatever its access. Several components are created early and filled in later, so
 * MyGameController, MyUIController and the stage controller receive references to objects built
 * further down. Obj, Btn, Tmp, Collider and Particles each make one named child, and Prefab and
 * SlotPrefab mark templates through Host.MarkPrefab.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AlreNor.Hub;
using AlreNor.Services.GameTools.PatternSpawner;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Template.Shop;
using AlreNor.Tools.Unity;
using Com.LuisPedroFonseca.ProCamera2D;
using Lean.Touch;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds the game scene as the engine loads it: every object, component and serialized field the
/// game scripts expect, the skin and colour-theme assets and the pattern and shop-slot prefabs.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Both names map to the same builder in Build, and HubAccessBehaviour later receives them as
    /// its landscape and portrait scenes.
    /// </summary>
    public const string HubLandscape = "HubLandscape", HubPortrait = "HubPortrait";
    /// <summary>
    /// One Skin asset, with a sprite and a trail prefab, is made per id in this order, so entry i
    /// of the lister's Skins is SkinIds[i].
    /// </summary>
    static readonly string[] SkinIds = { "dot", "square", "triangle", "ring", "star", "heart", "diamond", "crown" };

    /// <summary>Registers the scenes this one can load, then loads it.</summary>
    public static void Build()
    {
        // The hub scenes are registered before this scene is begun, so Host already knows their
        // names while BuildObjects runs.
        Host.RegisterScene(HubLandscape, HubScene.Build);
        Host.RegisterScene(HubPortrait, HubScene.Build);
        // BuildObjects runs inside the same BeginScene/EndScene bracket that HubScene.Build uses
        // for its own objects.
        Host.BeginScene();
        BuildObjects();
        Host.EndScene();
    }

    /// <summary>
    /// Order matters here: assets come first because the skin and colour controllers take them,
    /// then the world objects that UI fields and listeners refer to, and MyGameController's fields
    /// are filled last, once every panel exists.
    /// </summary>
    static void BuildObjects()
    {
        // Assets
        var skinLister = ScriptableObject.CreateInstance<SkinLister>();
        foreach (string id in SkinIds)
        {
            // A skin's Id and Name are both the plain id, e.g. "star", and its trail is a separate
            // root object marked as a prefab, not a child of the player.
            var skin = ScriptableObject.CreateInstance<Skin>();
            skin.Id = skin.Name = id;
            skin.Sprite = MakeSprite(id);
            skin.Trail = Prefab(new GameObject("Trail-" + id));
            skinLister.Skins.Add(skin);
        }
        var themes = ScriptableObject.CreateInstance<ColorThemeLister>();
        string[] themeNames = { "day", "dusk", "night" };
        // themeNames and spikes are read by the same index i, so both arrays must keep the same
        // length.
        Color[] spikes = { Color.red, new Color(1f, 0.5f, 0f), new Color(1f, 0f, 1f) };
        for (int i = 0; i < themeNames.Length; i++)
        {
            var theme = ScriptableObject.CreateInstance<ColorTheme>();
            theme._name = themeNames[i];
            // Sprite names follow the pattern theme-part, e.g. "dusk-background"; Program.Show
            // prints the background sprite's name to report the current theme.
            theme._backgroundSprite = MakeSprite(themeNames[i] + "-background");
            theme._paralaxElement1 = MakeSprite(themeNames[i] + "-paralax1");
            theme._paralaxElement2 = MakeSprite(themeNames[i] + "-paralax2");
            theme._paralaxElement3 = MakeSprite(themeNames[i] + "-paralax3");
            theme._paralaxElement4 = MakeSprite(themeNames[i] + "-paralax4");
            theme._spikesColor = spikes[i];
            // The green channel grows with the theme index: 0.5 for day, 0.7 for dusk and 0.9 for
            // night, with red 0.5 and blue 1 throughout.
            theme._bumpersColor = new Color(0.5f, 0.5f + 0.2f * i, 1f);
            themes._colorThemes.Add(theme);
        }
        // These two materials go to MyColorSchemeController as _color1 and _color2, and nothing
        // else here uses them.
        var spikesMaterial = new Material();
        var bumpersMaterial = new Material();

        // World
        var gameController = Obj("GameController");
        var stage = Obj("StageController");
        stage.transform.position = new Vector3(0, -2, 0);
        var infiniteDespawner = Obj("InfiniteDespawner");
        var player = Obj("Player");
        var playerSprite = Obj("PlayerSprite", player);
        var trail = Obj("Trail", playerSprite);
        var skinFlash = Obj("PlayerSkinFlash", player);
        var camera = Obj("Main Camera");
        // At z -10 the camera stands in front of sprites at z 0, and y 4 matches the 4-unit
        // vertical offset given to the player target below.
        camera.transform.position = new Vector3(0, 4, -10);
        var background = Obj("Background", camera);
        var paralax = new GameObject[4];
        // The four parallax layers and the background are children of the camera, and
        // paralax[0..3] become the colour controller's layers 1 to 4.
        for (int i = 0; i < 4; i++) paralax[i] = Obj("Paralax" + (i + 1), camera);
        background.AddComponent<SpriteRenderer>();
        foreach (var p in paralax) p.AddComponent<SpriteRenderer>();

        var rb = player.AddComponent<Rigidbody2D>();
        // The collider is one unit square, the same 1×1 that the stretch component is given as its
        // normal scale.
        player.AddComponent<BoxCollider2D>().size = Vector2.one;
        var timeManager = gameController.AddComponent<MyTimeManager>();
        var playerController = player.AddComponent<PlayerController>();
        // Set may reach private fields; a misspelt field name throws MissingFieldException while
        // the scene is being built rather than later.
        Set(playerController, "_timeManager", timeManager);
        var skinController = player.AddComponent<PlayerSkinController>();
        var playerRenderer = playerSprite.AddComponent<SpriteRenderer>();
        Set(skinController, "_skinLister", skinLister);
        Set(skinController, "_playerSprite", playerRenderer);
        // The trail object sits under PlayerSprite, and the skin controller receives the
        // GameObject itself, not a component.
        Set(skinController, "_playerTrail", trail);
        playerSprite.AddComponent<PlayerSpriteLimit>();
        var stretch = playerSprite.AddComponent<PlayerSpriteStretch>();
        stretch._normalScale = Vector2.one;
        stretch._PlayerRb2d = rb;
        stretch._PlayerController = playerController;
        var fx = player.AddComponent<PlayerFX>();
        fx._particleDeath = Particles("ParticleDeath", player);
        fx._particleDeath2 = Particles("ParticleDeath2", player);
        fx._particleQuitSlowmo = Particles("ParticleQuitSlowmo", player);
        fx._particleWave = Particles("ParticleWave", player);
        fx._particleTouch = Particles("ParticleTouch", player);

        var cam = camera.AddComponent<Camera>();
        // Orthographic size 10 gives a view 20 units high; at the 9:16 ratio set on the resizer
        // below, that view is 11.25 units wide.
        cam.orthographicSize = 10;
        var proCamera = camera.AddComponent<ProCamera2D>();
        proCamera.CameraTargets.Add(new CameraTarget { TargetTransform = player.transform, TargetOffset = new Vector2(0, 4) });
        var bounds = camera.AddComponent<ProCamera2DNumericBoundaries>();
        bounds.UseLeftBoundary = bounds.UseRightBoundary = true;
        // 5.625 is half of 11.25, so the left and right boundaries frame exactly one screen width
        // centred on x 0.
        bounds.LeftBoundary = -5.625f;
        bounds.RightBoundary = 5.625f;
        var cameraController = camera.AddComponent<MyCameraController>();
        Set(cameraController, "_playerController", playerController);
        var resizer = camera.AddComponent<MyCameraResizer>();
        Set(resizer, "cam", new List<Camera> { cam });
        Set(resizer, "inGameRectTransformElement", new List<RectTransform>());
        Set(resizer, "inGameTransformElement", new List<Transform>());
        // 9:16 is the same proportion the camera boundaries above are computed from.
        Set(resizer, "Ratio", new Vector2(9, 16));

        var adsManager = gameController.AddComponent<MyAdsManager>();
        var touch = gameController.AddComponent<MyTouchController>();
        // Touch input is tied to the Camera component created above.
        touch.Cam = cam;
        gameController.AddComponent<LeanTouch>();
        gameController.AddComponent<RotatingObjectsManager>();
        var popupManager = gameController.AddComponent<MyPopupManager>();
        var sound = gameController.AddComponent<MySoundController>();
        var analytics = gameController.AddComponent<GameSessionAnalyticController>();
        var premiumDisplay = gameController.AddComponent<GetPremiumSkinDisplay>();
        var whitePannel = gameController.AddComponent<WhitePannelController>();
        var colors = gameController.AddComponent<MyColorSchemeController>();
        // The colour controller gets the theme list plus the background and parallax objects and
        // the two materials it applies themes to.
        colors._colorThemeListers = themes;
        colors._mainBackground = background;
        colors._paralaxElement1 = paralax[0];
        colors._paralaxElement2 = paralax[1];
        colors._paralaxElement3 = paralax[2];
        colors._paralaxElement4 = paralax[3];
        colors._color1 = spikesMaterial;
        colors._color2 = bumpersMaterial;

        var manager = stage.AddComponent<PatternSpawnerManager>();
        // List order fixes each pattern's index: 0 walls, 1 spikes, 2 rotating spikes, 3 spikes
        // plus rotating bar, 4 finish.
        manager.Patterns = new List<PatternController>
        {
            Pattern("WallsPattern", false, false),
            Pattern("SpikesPattern", true, false),
            Pattern("RotatingSpikesPattern", false, true),
            Pattern("DoubleSpikesPattern", true, true),
            Pattern("FinishPattern", false, false, true),
        };
        var spawner = stage.AddComponent<SpawnerOverlay>();
        Set(spawner, "manager", manager);
        var stageController = stage.AddComponent<MyStageController>();
        stageController._player = player;
        stageController._spawnerOverlay = spawner;
        stageController._playerController = playerController;
        stageController._cameraController = cameraController;
        stageController._gameSessionAnalyticController = analytics;
        stageController._adsManager = adsManager;
        stageController.InfiniteDespawner = infiniteDespawner;
        // The analytics component and the premium display get their back-reference to the stage
        // controller only now that it exists.
        Set(analytics, "_myStageController", stageController);
        Set(premiumDisplay, "_myStageController", stageController);

        // Interface
        var canvas = Obj("Canvas");
        var ui = canvas.AddComponent<MyUIController>();
        // MyGameController is added here, but its many fields are assigned only at the end of
        // BuildObjects.
        var game = gameController.AddComponent<MyGameController>();
        ui._myStageController = stageController;
        ui._myTimeManager = timeManager;
        ui._playerController = playerController;
        // The UI and the stage controller point to each other: the UI got the stage controller
        // above, and the stage controller gets the UI here.
        stageController._uiController = ui;
        // Both text lists start empty and receive their single entries when the in-game UI is
        // built below.
        ui._levelText = new List<TextMeshProUGUI>();
        ui._infiniteScoreText = new List<TextMeshProUGUI>();

        var splash = Obj("SplashScreen", canvas);
        // The splash screen starts hidden and reaches MyGameController as _gameSplashScreen at the
        // end.
        splash.SetActive(false);

        var mainMenu = Obj("MainMenu", canvas);
        // The lambdas look up MyGameController.Instance when clicked, not the local game
        // component.
        var stageModeButton = Btn("StageModeButton", mainMenu, () => MyGameController.Instance.GameModeDown());
        var infiniteButton = Btn("InfiniteModeButton", mainMenu, () => MyGameController.Instance.GameModeUp());
        var infiniteController = infiniteButton.gameObject.AddComponent<InfiniteModeButtonController>();
        Set(infiniteController, "_button", infiniteButton);
        Set(infiniteController, "_lock", Obj("InfiniteLock", infiniteButton.gameObject));
        Set(infiniteController, "_animator", infiniteButton.gameObject.AddComponent<Animator>());
        var menuBehavior = mainMenu.AddComponent<MainMenuBehavior>();
        Set(menuBehavior, "_infiniteModeButton", infiniteController);
        mainMenu.AddComponent<Animator>();
        var modeAnim = mainMenu.AddComponent<SetGameModeAnimController>();
        // A new root object named EventSystem, with no components added here, is given to the mode
        // animator.
        Set(modeAnim, "_eventSystem", Obj("EventSystem"));
        Btn("ShopButton", mainMenu, () => ui.DispShopMenu());
        // Created with no listener, then wired to HubAccessBehaviour.ClickOnButton once that
        // component exists on the same object.
        var hubButton = Btn("HubButton", mainMenu, null);
        var hubAccess = hubButton.gameObject.AddComponent<HubAccessBehaviour>();
        // These scene names match the names registered in Build, so either choice resolves to
        // HubScene.Build; PORTRAIT is the one selected.
        Set(hubAccess, "Landscape", new SceneField { SceneName = HubLandscape });
        Set(hubAccess, "Portrait", new SceneField { SceneName = HubPortrait });
        Set(hubAccess, "_choosenHub", HUB_CHOOSED.PORTRAIT);
        hubButton.onClick.AddListener(hubAccess.ClickOnButton);
        var settings = Obj("SettingsMenu", mainMenu);
        settings.AddComponent<Animator>();
        var settingMenu = settings.AddComponent<SettingMenu>();
        // Settings starts hidden, and the settings button toggles it through SettingMenu.Toggle.
        settings.SetActive(false);
        Btn("SettingsButton", mainMenu, settingMenu.Toggle);
        // Both sound buttons call the same Toggle, but the UI receives them as separate on and off
        // lists.
        var soundOn = Btn("SoundOnButton", settings, sound.Toggle).gameObject;
        var soundOff = Btn("SoundOffButton", settings, sound.Toggle).gameObject;
        Btn("RestorePurchasesButton", settings, adsManager.RestorePurchasesNoPromise);
        ui._soundButtonOn = new List<GameObject> { soundOn };
        ui._soundButtonOff = new List<GameObject> { soundOff };
        // Each mode's element list starts with the other mode's menu button; the level text,
        // progress bar and infinite score are appended to these lists below.
        ui._stageModeElement = new List<GameObject> { infiniteButton.gameObject };
        ui._infiniteModeElement = new List<GameObject> { stageModeButton.gameObject };
        ui._mainMenu = mainMenu;
        ui._tuto = Obj("Tuto", canvas);

        var inGame = Obj("InGameUI", canvas);
        Btn("PauseButton", inGame, () => ui.SetPause(true));
        var levelText = Tmp("LevelText", inGame);
        ui._levelText.Add(levelText);
        var progress = Obj("ProgressBar", inGame);
        var bar = progress.AddComponent<ProgressBarControler>();
        var barBack = Obj("ProgressBack", progress).AddComponent<RectTransform>();
        barBack.sizeDelta = new Vector2(600, 40);
        bar._progressBarBack = barBack;
        bar._progressIndicator = Obj("ProgressFill", progress).AddComponent<Image>();
        bar._percentIndicator = Tmp("ProgressPercent", progress);
        // The bar follows the player's transform, and the spawner overlay takes it as its only
        // progress bar.
        bar._player = player.transform;
        spawner._progressBarList = new List<ProgressBarControler> { bar };
        var infiniteScore = Tmp("InfiniteScoreText", inGame);
        ui._infiniteScoreText.Add(infiniteScore);
        ui._stageModeElement.AddRange(new[] { levelText.gameObject, progress });
        ui._infiniteModeElement.Add(infiniteScore.gameObject);
        ui._inGameUI = inGame;

        var pause = Obj("PauseMenu", canvas);
        Btn("ResumeButton", pause, () => ui.SetPause(false));
        Btn("HomeButton", pause, ui.GoHome);
        ui._pauseMenu = pause;

        var endStage = Obj("EndStageMenu", canvas);
        Btn("NextButton", endStage, stageController.StartNextStage);
        // The offer is a button with no listener; GetPremiumSkinButton and
        // RandomPremiumSkinButtonInitiator on the same object, and GetPremiumSkinDisplay through
        // _premiumSkinButton, all work on it.
        var offer = Btn("PremiumSkinOffer", endStage, null).gameObject;
        var offerButton = offer.AddComponent<GetPremiumSkinButton>();
        offerButton.SkinImage = Obj("PremiumSkinImage", offer).AddComponent<Image>();
        var randomPremium = offer.AddComponent<RandomPremiumSkinButtonInitiator>();
        Set(premiumDisplay, "_premiumSkinButton", offer);
        var crossPromotion = gameController.AddComponent<CrossPromotionPannelDisplay>();
        var promotionPannel = Obj("CrossPromotionPannel", endStage);
        var promotion = Obj("CrossPromotionMedia", promotionPannel).AddComponent<CrossPromotionMediasView>();
        promotion.crossPromotionType = CROSSPROMOTION_TYPE.POPUP;
        promotion.image = Obj("CrossPromotionImage", promotion.gameObject).AddComponent<Image>();
        promotion.videoContainerRawImage = Obj("CrossPromotionVideo", promotion.gameObject).AddComponent<RawImage>();
        promotion.gameTitle = Obj("CrossPromotionTitle", promotion.gameObject).AddComponent<Text>();
        Btn("CrossPromotionButton", promotion.gameObject, promotion.GoToStore);
        // The cross-promotion panel starts inactive under the end-stage menu;
        // CrossPromotionPannelDisplay on GameController receives it together with the stage
        // controller.
        promotionPannel.SetActive(false);
        Set(crossPromotion, "_myStageController", stageController);
        Set(crossPromotion, "_crossPromotionPannel", promotionPannel);
        ui._endStageMenu = endStage;

        var death = Obj("DeathPanel", canvas);
        var deathController = death.AddComponent<DeathPanelController>();
        Set(deathController, "_countdownText", Tmp("CountdownText", death));
        var revive = Btn("ReviveButton", death, stageController.StartRewardedToRevive).gameObject;
        revive.AddComponent<NeedConnectionButton>();
        // Besides its own listener, the revive button carries NeedConnectionButton and
        // RewardedButton, and the rewarded button is given a loading child.
        var reviveRewarded = revive.AddComponent<RewardedButton>();
        reviveRewarded.RewardedType = REWARDEDTYPE.NONE;
        Set(reviveRewarded, "_loadingGameObject", Obj("ReviveLoading", revive));
        // Like the settings, no-ads and quit panels, the death panel starts hidden.
        death.SetActive(false);
        ui._deathMenuController = deathController;

        var shop = Obj("ShopMenu", canvas);
        var shopMenu = shop.AddComponent<ShopMenuController>();
        var shopController = shop.AddComponent<MyShopController>();
        Btn("ShopHomeButton", shop, ui.GoHome);
        var description = Obj("AchievementDescription", shop).AddComponent<Text>();
        var snap = Obj("ScrollSnap", shop).AddComponent<HorizontalScrollSnap>();
        var pages = Obj("Pages", snap.gameObject).AddComponent<RectTransform>();
        snap._screensContainer = pages;
        Set(shopMenu, "_horizontalScrollSnap", snap);
        var slotPrefab = SlotPrefab();
        var shelves = new List<MyProductContainer>();
        // Four shelves, levels 0 to 3, each a page under the scroll snap's container, and all
        // share the one slot prefab.
        for (int level = 0; level < 4; level++)
        {
            var page = Obj("ShelfLevel" + level, pages.gameObject);
            var shelf = page.AddComponent<MyProductContainer>();
            shelf.Lvl = level;
            Set(shelf, "_titleTmPro", Tmp("ShelfTitle" + level, page, "Level " + level));
            shelf.ProductPrefab = slotPrefab.gameObject;
            // Only the shelf whose level equals LEVELS.LEGENDARY gets the rewarded skin button, so
            // the button exists only if that constant is one of 0 to 3.
            if (level == AlreNor.Services.MetaGame.Shop.ShopProduct.LEVELS.LEGENDARY)
            {
                var rewarded = Btn("ShopRewardedSkinButton", page, null).gameObject;
                rewarded.AddComponent<GetPremiumSkinButton>().SkinImage = Obj("ShopRewardedSkinImage", rewarded).AddComponent<Image>();
                Set(shelf, "_rewardedButtonObj", rewarded);
            }
            shelves.Add(shelf);
        }
        Set(shopController, "_shelves", shelves);
        Set(shopController, "_achievementDescription", description);
        ui._shopMenuController = shopMenu;

        var newSkin = Obj("NewSkinPopup", canvas);
        var newSkinBehavior = newSkin.AddComponent<NewSkinPopupBehavior>();
        Set(newSkinBehavior, "_skinName", Obj("NewSkinName", newSkin).AddComponent<Text>());
        Set(newSkinBehavior, "_skinImage", Obj("NewSkinImage", newSkin).AddComponent<Image>());
        Btn("NewSkinCloseButton", newSkin, newSkinBehavior.Close);
        Btn("NewSkinShopButton", newSkin, newSkinBehavior.ShowInShop);
        ui._newSkinPopup = newSkin;
        Set(shopController, "_newSkinPopupBehavior", newSkinBehavior);
        // One new-skin popup is shared by the shop controller and the popup manager.
        popupManager._NewSkinPopupBehavior = newSkinBehavior;

        var uniqueSkin = Obj("NewUniqueSkinPopup", canvas);
        uniqueSkin.AddComponent<Image>();
        // Unlike the other popups, this root carries its own Image and Button.
        uniqueSkin.AddComponent<Button>();
        var uniquePopup = uniqueSkin.AddComponent<NewUniqueSkinPopup>();
        Set(uniquePopup, "_achievementDescription", Obj("UniqueSkinDescription", uniqueSkin).AddComponent<Text>());
        Set(uniquePopup, "_skinImage", Obj("UniqueSkinImage", uniqueSkin).AddComponent<Image>());
        ui._newUniqueSkinPopup = uniqueSkin;
        Set(shopController, "_newUniqueSkinPopup", uniquePopup);

        var noAds = Obj("NoAdsPopup", canvas);
        var noAdsController = noAds.AddComponent<NoAdsPopupController>();
        Set(noAdsController, "_myAdsManager", adsManager);
        Set(noAdsController, "_textPrice", Tmp("NoAdsPrice", noAds));
        Btn("BuyNoAdsButton", noAds, adsManager.BuyNoAdsNoPromise);
        // Closing only deactivates the popup object, while buying goes through the ads manager.
        Btn("NoAdsCloseButton", noAds, () => noAds.SetActive(false));
        noAds.SetActive(false);
        popupManager._NoAdsPopupController = noAdsController;

        ui._globalLoadingPanel = Obj("GlobalLoading", canvas);
        var quit = Obj("QuitGamePanel", canvas);
        Btn("QuitNoButton", quit, () => quit.SetActive(false));
        quit.SetActive(false);
        ui._androidQuitGamePanel = quit;

        game._gameSplashScreen = splash;
        game._playerController = playerController;
        game._playerSkinController = skinController;
        game._myUIController = ui;
        // These two fields' names differ only in case, and both receive the same shop controller.
        game._MyShopController = game._myShopController = shopController;
        game._myCameraController = cameraController;
        game._whitePannelController = whitePannel;
        game._deathPanelController = deathController;
        game._gameSessionAnalyticController = analytics;
        game._myStageController = stageController;
        game._myColorSchemeController = colors;
        game._mySoundController = sound;
        game._randomPremiumSkinButtonInitiator = randomPremium;
        game._getPremiumSkinDisplay = premiumDisplay;
        game._crossPromotionPannelDisplay = crossPromotion;
        game._myAdsManager = adsManager;
    }

    /// <summary>
    /// A pattern 10 units high between two walls, with a bumper, spikes, a rotating bar or the
    /// finish line (levels.json ends each level with the finish pattern, index 4).
    /// </summary>
    static PatternController Pattern(string name, bool withSpikes, bool rotating, bool finish = false)
    {
        var root = new GameObject(name);
        var pattern = root.AddComponent<PatternController>();
        // Height 10 matches the walls, which are centred at y 5 and 10 tall, so they span y 0 to
        // 10 in the pattern's space.
        pattern.Height = 10;
        // Walls 1 unit wide centred at x ±6 have inner faces at ±5.5, which leaves an 11-unit
        // corridor.
        Collider("LeftWall", root, new Vector2(-6, 5), new Vector2(1, 10));
        Collider("RightWall", root, new Vector2(6, 5), new Vector2(1, 10));
        Collider("Bumper", root, new Vector2(-3, 6), new Vector2(2, 0.5f));
        // The spike and the rotating bar are tagged Death; walls and the bumper keep the default
        // tag.
        if (withSpikes) Collider("Spike", root, new Vector2(3, 4), new Vector2(2, 0.5f)).tag = "Death";
        if (rotating)
        {
            var bar = Collider("RotatingSpike", root, new Vector2(-3, 8.5f), new Vector2(1.5f, 0.5f));
            bar.tag = "Death";
            bar.AddComponent<RotatingObject>().Speed = 2;
        }
        if (finish)
        {
            // The line is 11 wide, exactly the gap between the walls' inner faces, and being a
            // trigger it does not block the player physically.
            var line = Collider("FinishLine", root, new Vector2(0, 4.15f), new Vector2(11, 1));
            line.tag = "Finish";
            line.GetComponent<BoxCollider2D>().isTrigger = true;
            // Never a random pattern: infinite mode has no finish.
            pattern.MinScore = int.MaxValue;
        }
        // Prefab returns the same root, so the PatternController read back is the one configured
        // above.
        return Prefab(root).GetComponent<PatternController>();
    }

    static GameObject Collider(string name, GameObject parent, Vector2 position, Vector2 size)
    {
        var go = Obj(name, parent);
        // The position is local to the pattern root, since Obj parents without keeping world
        // position.
        go.transform.localPosition = position;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().size = size;
        return go;
    }

    static MyCustomShopProductComponent SlotPrefab()
    {
        var root = new GameObject("ShopSlot");
        var slot = root.AddComponent<MyCustomShopProductComponent>();
        root.AddComponent<Button>();
        // The background is the Image on the root, the same object that carries the Button.
        Set(slot, "_background", root.AddComponent<Image>());
        Set(slot, "_productTitle", Obj("ProductTitle", root).AddComponent<Text>());
        Set(slot, "_productImage", Obj("ProductImage", root).AddComponent<Image>());
        Set(slot, "_highlightEdge", Obj("HighlightEdge", root));
        // The root is marked as a prefab but the component is returned, so callers take
        // .gameObject when they need the object, as the shelves do.
        Prefab(root);
        return slot;
    }

    static GameObject Prefab(GameObject go)
    {
        Host.MarkPrefab(go);
        return go;
    }

    static GameObject Obj(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the local transform is kept, so positions set afterwards
        // are relative to the parent; a null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Button Btn(string name, GameObject parent, UnityAction onClick)
    {
        var go = Obj(name, parent);
        // The Image is added before the Button, so the button has a graphic on the same object.
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // A null action leaves the button with no listener, for callers that wire it afterwards.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static TextMeshProUGUI Tmp(string name, GameObject parent, string text = "")
    {
        var tmp = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        // Text defaults to empty; only shelf titles pass one, e.g. "Level 2".
        tmp.text = text;
        return tmp;
    }

    static ParticleSystem Particles(string name, GameObject parent) => Obj(name, parent).AddComponent<ParticleSystem>();

    static Sprite MakeSprite(string name)
    {
        // Each call makes a new blank 4×4 texture and a sprite covering all of it with its pivot
        // in the centre, so only the name tells the sprites apart.
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>Sets a serialized field, private or not, as the engine does when it loads the scene.</summary>
    static void Set(object target, string field, object value)
    {
        // This walks up through the base types because GetField with NonPublic does not return
        // private fields declared on a base class; the most derived match wins.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null) continue;
            info.SetValue(target, value);
            return;
        }
        // Reached only when no type in the chain declares the field; the exception names the
        // runtime type, e.g. InfiniteModeButtonController with a misspelt "_lock".
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
