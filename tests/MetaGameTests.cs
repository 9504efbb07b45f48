/*
 * Exercises the meta-game services in-process: shop inventory and activation, achievement
 * thresholds and their rewards, saved user data, version patches, chests, the pattern spawner, a
 * back-off retry and action sequences. Asynchronous calls return RSG promises, and Settle blocks
 * on them, giving the value or throwing the rejection. Rejection turns an expected rejection into
 * a passing assertion. Restart clears the game assembly's static state, so the second half of a
 * test sees only what was written to disk, which is how persistence is checked. Unity objects are
 * created by hand and advanced with Host frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Sequence;
using AlreNor.Services.GameTools.PatternSpawner;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Achievements.Unity;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using RSG;
using StandIn;
using UnityEngine;
using Xunit;

public class MetaGameTests : GameTestBase
{
    /// <summary>
    /// An untyped promise carries no value, so it is chained onto a Promise&lt;bool&gt; that
    /// resolves or rejects along with it. That promise goes to the Settle overload for typed
    /// promises, so a rejection surfaces as the same exception.
    /// </summary>
    private static void Settle(IPromise promise)
    {
        var settled = new Promise<bool>();
        promise.Then(() => settled.Resolve(true)).Catch(e => settled.Reject(e));
        Settle(settled);
    }

    /// <summary>
    /// ThrowsAny accepts any exception type, so the test pins only that the promise rejects; the
    /// exception is returned for further checks.
    /// </summary>
    private static Exception Rejection<T>(IPromise<T> promise) => Assert.ThrowsAny<Exception>(() => Settle(promise));

    /// <summary>A restart of the game: the SDK's static state is lost, the data folder is kept.</summary>
    private static void Restart() => ResetStatics(typeof(MyGameController).Assembly);

    private static ShopCategory Skins() => Settle(ShopController.GetCategory("skin"));

    [Fact]
    public void StartingInventoryOwnsDotAndAnActivationSurvivesARestart()
    {
        // The starting inventory owns and activates only dot.
        var skins = Settle(ShopController.LoadStartingInventory()).Categories["skin"];
        Assert.True(skins.Products["dot"].IsOwned && skins.Products["dot"].Activated);
        Assert.Equal(new[] { "dot" }, skins.Products.Values.Where(p => p.IsOwned).Select(p => p.ProductId));
        // The same instance comes back, so the shop keeps one category object and later lookups
        // see changes made to it.
        Assert.Same(skins, Skins());

        // Square is not owned yet, so activating it rejects. Reaching 5 on stageNumber grants it,
        // and activating it then deactivates dot.
        Rejection(ShopController.ActivateProduct(skins.Products["square"]));
        Settle(AchievementsController.SetUserValueAndClaim("stageNumber", 5));
        Settle(ShopController.ActivateProduct(skins.Products["square"]));
        Assert.False(skins.Products["dot"].Activated);

        Restart();
        Settle(ShopController.LoadStartingInventory());
        // After the restart the activation is read back from disk: square is returned even though
        // dot is passed.
        Assert.Equal("square", Settle(ShopController.GetCategoryActivated("skin", "dot")).ProductId);
        Assert.Equal(new[] { "dot", "square" }, Settle(ShopController.GetMineCategory("skin")).Select(p => p.ProductId));
    }

    [Fact]
    public void ReachingAThresholdGivesItsSkinOnce()
    {
        // Setting 5 crosses the first threshold, and the claim returns its reward, the square
        // skin, with quantity 1.
        var reward = Settle(AchievementsController.SetUserValueAndClaim("stageNumber", 5));
        Assert.Equal(new[] { "square" }, reward.Products.Select(p => p.ProductId));
        Assert.True(Skins().Products["square"].IsOwned);
        Assert.Equal(1, Skins().Products["square"].Quantity);

        // A claim rejects when no new threshold is crossed: 5 again, or 9, which lies between the
        // two thresholds. Then 12 crosses the next one and gives star, while square's quantity
        // stays 1.
        Rejection(AchievementsController.SetUserValueAndClaim("stageNumber", 5));
        Rejection(AchievementsController.SetUserValueAndClaim("stageNumber", 9));
        Assert.Equal(new[] { "star" }, Settle(AchievementsController.SetUserValueAndClaim("stageNumber", 12)).Products.Select(p => p.ProductId));
        Assert.Equal(1, Skins().Products["square"].Quantity);
        Rejection(AchievementsController.SetUserValueAndClaim("noSuchAchievement", 1));

        Restart();
        // The two claimed thresholds are kept across the restart, so claiming 12 again still
        // rejects.
        Assert.Equal(2, Settle(AchievementsController.GetOne("stageNumber")).GetUnlockedThresholds().Count);
        Rejection(AchievementsController.SetUserValueAndClaim("stageNumber", 12));
    }

    [Fact]
    public void EverySkinButTheStartingOneIsAPrize()
    {
        // Maps each skin id to its achievement thresholds, fetched with false; only dot, the
        // starting skin, has none.
        var thresholds = Skins().Products.Values.ToDictionary(p => p.ProductId, p => Settle(p.GetAchievementThresholds(false)));
        Assert.Empty(thresholds["dot"]);
        Assert.All(thresholds.Where(t => t.Key != "dot"), t => Assert.NotEmpty(t.Value));
        Assert.Contains(thresholds["diamond"], t => t.Achievement.Id == "diamondRewarded");
        Assert.Contains(thresholds["crown"], t => t.Achievement.Id == "crownRewarded");

        var crown = Skins().Products["crown"];
        Settle(AchievementsController.SetUserValueAndClaim("crownRewarded", 1));
        // After crownRewarded is claimed, the call without the argument no longer lists that
        // threshold for the crown.
        Assert.DoesNotContain(Settle(crown.GetAchievementThresholds()), t => t.Achievement.Id == "crownRewarded");
    }

    /// <summary>
    /// Concrete list for the test, fed from the controller's catalogue.
    /// </summary>
    private class TestAchievementList : AchievementsContainerComponent
    {
        protected override IPromise<AchievementsCatalogue> GetAchievements() => AchievementsController.GetCatalogue();
    }

    /// <summary>
    /// Concrete line component, so the prefab has something to instantiate per achievement.
    /// </summary>
    private class TestAchievementLine : AchievementComponent
    {
        public TestAchievementLine(Achievement achievement) : base(achievement) { }
    }

    [Fact]
    public void AchievementListFillsItsContainerFromTheCatalogue()
    {
        var prefab = new GameObject("line");
        prefab.AddComponent<TestAchievementLine>();
        // Marked as a prefab so the list can instantiate copies of it into the container.
        Host.MarkPrefab(prefab);
        var list = new GameObject("list").AddComponent<TestAchievementList>();
        list.AchievementPrefab = prefab;
        list.AchievementsContainer = new GameObject("container");

        list.Init();
        // Settling the catalogue promise lets the list's own pending request complete and fill the
        // container.
        Settle(AchievementsController.GetCatalogue());

        var container = list.AchievementsContainer.transform;
        var lines = Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<TestAchievementLine>()).ToList();
        Assert.Equal(12, lines.Count);
        // There is one line per catalogue entry, in catalogue order: twelve lines, with
        // totalNbBounce seventh.
        Assert.Equal("totalNbBounce", lines[6].Achievement.Id);
    }

    [Fact]
    public void UserDataSurvivesARestart()
    {
        var score = UserDataSaver.AddModule<ScoreSaveModule>("score");
        // Asking again for the same key returns the existing module rather than a new one.
        Assert.Same(score, UserDataSaver.AddModule<ScoreSaveModule>("score"));
        score.Score = 4;
        score.SetBestScore(7, "infinite");
        UserDataSaver.SetInt("totalNbDeath", 3);
        // Cache writes the values to disk, which is what lets them survive the restart below.
        UserDataSaver.Cache();

        Restart();
        score = UserDataSaver.AddModule<ScoreSaveModule>("score");
        Assert.Equal(4, score.Score);
        Assert.Equal(7, score.GetBestScore("infinite"));
        // Unset values fall back: a mode with no best score gives 0, and a missing key gives the
        // default passed, 9.
        Assert.Equal(0, score.GetBestScore("stage"));
        Assert.Equal(3, UserDataSaver.GetInt("totalNbDeath", 0));
        Assert.Equal(9, UserDataSaver.GetInt("totalNbGame", 9));
    }

    [Fact]
    public void PatchesRunOnceInVersionOrder()
    {
        var ran = new List<string>();
        void Register(params string[] versions)
        {
            foreach (var version in versions) PatchingApplier.RegisterPatch(version, () => ran.Add(version));
        }
        // Registered out of order. Applying from 1.2.0 runs only newer versions, sorted
        // numerically so 1.10.0 comes after 1.4.3, and 1.1.0 is skipped as older.
        Register("1.10.0", "1.4.3", "1.1.0", "1.4.0");
        PatchingApplier.Apply("1.2.0");
        Assert.Equal(new[] { "1.4.0", "1.4.3", "1.10.0" }, ran);

        Restart();
        ran.Clear();
        Register("1.10.0", "1.4.3", "1.11.0");
        PatchingApplier.Apply("1.2.0");
        // After the restart, patches already applied are not run again: of the three registered,
        // only 1.11.0 runs.
        Assert.Equal(new[] { "1.11.0" }, ran);
    }

    /// <summary>
    /// One chest category holding two chests. Wood is level 0, with one probability block giving a
    /// skin at 80 and the level list 50, 30. Gold is level 2, with no probability block.
    /// </summary>
    private const string CHESTS = "[{\"id\":\"chests\",\"product_type\":\"chest\",\"products\":[" +
        "{\"id\":\"wood\",\"name\":\"Wood\",\"level\":0,\"activationTime\":60,\"probabilities\":[{\"type\":[{\"category_id\":\"skin\",\"quantity\":1,\"probability\":80}],\"level\":[50,30]}]}," +
        "{\"id\":\"gold\",\"name\":\"Gold\",\"level\":2,\"activationTime\":600}]}]";

    /// <summary>
    /// ChestSDK is reached by reflection through the assembly that holds ChestProduct. A non-public
    /// static method is called by name, and its promise is cast to the expected type.
    /// </summary>
    private static IPromise<T> CallChestSDK<T>(string method, params object[] args) =>
        (IPromise<T>)typeof(ChestProduct).Assembly.GetType("AlreNor.Services.MetaGame.Chest.ChestSDK")
            .GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    [Fact]
    public void ChestsComeFromAChestCategoryAndRespectTheSlots()
    {
        // Caching the category JSON under the shop's key for "chests" lets GetChests read it
        // without the server.
        DataCache.CacheJSONArray(ShopSDK.CACHE_KEY_PREFIX + "chests", JSON.Parse(CHESTS).AsArray);
        var chests = Settle(CallChestSDK<List<ChestProduct>>("GetChests", false));
        Assert.Equal(new[] { "wood", "gold" }, chests.Select(c => c.ProductId));
        var wood = Settle(CallChestSDK<ChestProduct>("GetChest", "wood", false));
        // GetChest returns the same object that the list holds.
        Assert.Same(chests[0], wood);
        // The two given level probabilities are padded with zeros to four entries.
        Assert.Equal(new[] { 50, 30, 0, 0 }, wood.ChestElements[0].LevelProbabilities);
        Assert.Equal(80, wood.ChestElements[0].Items[0].ItemProbability);

        // Round trip: converting the serialized chest back gives identical JSON.
        var copy = JSON.Parse(wood.ToJSON().ToString()).AsObject.ConvertInto<ChestProduct>(null);
        Assert.Equal(wood.ToJSON().ToString(), copy.ToJSON().ToString());
        var owned = new JSONArray { new JSONObject { { "product_id", "wood" }, { "quantity", 1 } } };
        // A user chest is the chest's JSON plus activated, activatedAt and the owned products.
        var userChestJson = wood.ToJSON();
        userChestJson.Add("activated", true);
        userChestJson.Add("activatedAt", 1500.5);
        userChestJson.Add("products", owned);
        var userChest = new UserChest();
        userChest.Init(userChestJson, null);
        Assert.True(userChest.IsActivated);
        Assert.Equal(1500.5, userChest.ActivatedAt);
        Assert.Single(userChest.Products);

        // The slot count comes from the selected application's modules config; with 4 slots the
        // loop adds wood, gold, wood, gold.
        int slots = Settle(AlreNor.Services.GamingCloud.ApplicationController.GetSelectedApplication()).ModulesConfig["chests"]["nbSlots"];
        for (int i = 0; i < slots; i++) Assert.True(Settle(ShopController.AddProduct(chests[i % 2])).IsOwned);
        Assert.Equal(slots, Settle(ShopController.GetMineCategory("chests")).Count);
        // Once every slot is used, no more quantity is authorized, and adding another chest
        // rejects.
        Assert.False(Settle(wood.CheckAuthorizedToAddQuantity()));
        Rejection(ShopController.AddProduct(wood));
    }

    /// <summary>
    /// Builds five patterns with heights 1 to 5. MinScore is 0 to 3 for the first four and
    /// int.MaxValue for the last, so no score ever allows the last one. The overlay's private
    /// manager field is set by reflection, and one frame runs before the overlay is returned.
    /// </summary>
    private static SpawnerOverlay BuildSpawner(out PatternSpawnerManager manager)
    {
        manager = new GameObject("spawner").AddComponent<PatternSpawnerManager>();
        for (int i = 0; i < 5; i++)
        {
            var prefab = new GameObject("pattern" + i);
            prefab.AddComponent<PatternController>().Height = i + 1;
            prefab.GetComponent<PatternController>().MinScore = i < 4 ? i : int.MaxValue;
            Host.MarkPrefab(prefab);
            manager.Patterns.Add(prefab.GetComponent<PatternController>());
        }
        var overlay = new GameObject("overlay").AddComponent<SpawnerOverlay>();
        overlay._progressBarList = new List<ProgressBarControler>();
        typeof(SpawnerOverlay).GetField("manager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(overlay, manager);
        Host.RunFrame();
        return overlay;
    }

    [Fact]
    public void StagePatternsStackInOrderAndStagesWrap()
    {
        var overlay = BuildSpawner(out var manager);
        overlay.SetGameMode(GameMode.STAGE);
        // Stage 5 has the same length as stage 1, because stages wrap.
        Assert.Equal(manager.GetLengthOfStage(1), manager.GetLengthOfStage(5));

        overlay.StartCoroutine(overlay.SpawnStage(5));
        Host.RunFrames(30);

        // Stage 5 spawns heights 1, 3, 2, 5, each placed on top of the one before, so the y values
        // are 0, 0+1=1, 1+3=4 and 4+2=6.
        Assert.Equal(new[] { 1f, 3f, 2f, 5f }, manager.SpawnedPatterns.Select(p => p.Height));
        Assert.Equal(new[] { 0f, 1f, 4f, 6f }, manager.SpawnedPatterns.Select(p => p.transform.position.y));

        var spawned = manager.SpawnedPatterns.ToList();
        overlay.DespawnCurrentStage();
        // Unity destroys objects at the end of the frame, so one frame runs before checking.
        // Destroyed objects compare equal to null only through Unity's overloaded ==, hence p ==
        // null rather than Assert.Null.
        Host.RunFrame();
        Assert.Empty(manager.SpawnedPatterns);
        Assert.All(spawned, p => Assert.True(p == null));
    }

    [Fact]
    public void InfinitePatternsAreThoseTheScoreAllows()
    {
        var overlay = BuildSpawner(out var manager);
        overlay.SetGameMode(GameMode.INFINITE);
        overlay.InitInfinite();
        for (int i = 0; i < 20; i++) overlay.SpawnInfiniteOnePattern();

        Assert.Equal(20, manager.SpawnedPatterns.Count);
        // The first pattern has height 1, the only one with MinScore 0; the second may have height
        // 1 or 2.
        Assert.Equal(1f, manager.SpawnedPatterns[0].Height);
        Assert.Contains(manager.SpawnedPatterns[1].Height, new[] { 1f, 2f });
        // Height 5 never appears, since its MinScore is int.MaxValue.
        Assert.DoesNotContain(manager.SpawnedPatterns, p => p.Height == 5f);
        Assert.Equal(manager.SpawnedPatterns.Last().transform.position.y, overlay.LastPatternHeight());
        // Patterns stack, so the last one's y, which LastPatternHeight returns, equals the sum of
        // the heights before it.
        Assert.Equal(manager.SpawnedPatterns.Sum(p => p.Height) - manager.SpawnedPatterns.Last().Height, overlay.LastPatternHeight());
    }

    [Fact]
    public void BackOffSucceedsOnTheEleventhCallWithGrowingDelays()
    {
        var behaviour = new GameObject("backoff").AddComponent<TestBackOffBehaviour>();
        var counter = typeof(TestBackOffBehaviour).GetField("nbTries", BindingFlags.Instance | BindingFlags.NonPublic);
        var calls = new List<float>();
        // Runs 2000 frames of 0.05 s, 100 s in all. Each time the private nbTries counter rises, a
        // timestamp is recorded, more than one if several tries happen in a single frame.
        for (int frame = 0; frame < 2000; frame++)
        {
            Host.RunFrame(0.05f);
            while (calls.Count < (int)counter.GetValue(behaviour)) calls.Add(Time.realtimeSinceStartup);
        }

        Assert.Equal(11, calls.Count);
        var gaps = calls.Zip(calls.Skip(1), (a, b) => b - a).ToList();
        // There are eleven tries in all, and each gap between them is longer than the one before.
        Assert.All(gaps.Zip(gaps.Skip(1)), pair => Assert.True(pair.Second > pair.First));
    }

    [Fact]
    public void SequenceRunsActionsAndCoroutinesInOrder()
    {
        var log = new List<string>();
        IEnumerator Wait()
        {
            log.Add("wait");
            yield return new WaitForSeconds(0.5f);
            log.Add("waited");
        }
        Sequence.Create().AddAction(() => log.Add("first")).AddAction(Wait()).AddAction(() => log.Add("last")).Run();
        // After 0.1 s the 0.5 s wait is still pending, so last has not run; ten more frames of 0.1
        // s finish it.
        Host.RunFrame(0.1f);
        Assert.DoesNotContain("last", log);
        Host.RunFrames(10, 0.1f);
        Assert.Equal(new[] { "first", "wait", "waited", "last" }, log);
    }
}
