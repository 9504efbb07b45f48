/*
 * Drives cross-promotion and the hub end to end against GameServer.Server, which serves a
 * temporary copy of the test data and records each request as a "METHOD /path" string. StartServer
 * must run before a scene is built, because it rewrites RequestHandler.ApiUrl and the URLs inside
 * the copied JSON to the server's port. Tests then pump frames through Host and wait with RunUntil
 * for asynchronous loading. They assert on scene objects found by name and on the recorded
 * requests.
 */
using System;
using System.IO;
using System.Linq;
using AlreNor.Hub;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.CrossPromotion;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Cross-promotion and the hub against the game-server stand-in, through the example's scenes.</summary>
public class HubTests : GameTestBase, IDisposable
{
    /// <summary>
    /// xUnit disposes each test's instance, and the server is stopped first. The unqualified
    /// Dispose call reaches the inherited public method, since this explicit implementation can
    /// only be called through the interface.
    /// </summary>
    void IDisposable.Dispose()
    {
        GameServer.Server.Stop();
        Dispose();
    }

    /// <summary>Serves a copy of the stand-in's data (less the given files) whose URLs name the port it listens on.</summary>
    private static void StartServer(params string[] without)
    {
        string dir = Path.Combine(Path.GetTempPath(), "hub-data-" + Guid.NewGuid().ToString("N"));
        // Read before ApiUrl is reassigned below: the authority, meaning the host plus any
        // explicit port, of the configured API is what the JSON files embed and what gets
        // replaced.
        string settingsHost = new Uri(RequestHandler.ApiUrl).Authority;
        // Port 0 lets the server pick a free port, and the returned port is used both in the
        // rewritten data and in ApiUrl.
        int port = GameServer.Server.Start(0, dir);
        string source = Path.Combine(AppContext.BaseDirectory, "data");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            // Normalized to forward slashes so it matches entries written like
            // "public/cross_promotion/get.json" on any platform; a skipped file leaves its route
            // unserved.
            string relative = Path.GetRelativePath(source, file).Replace('\\', '/');
            if (without.Contains(relative)) continue;
            string target = Path.Combine(dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // Only JSON is rewritten, so that its URLs point at this server; images and other
            // files are copied byte for byte.
            if (file.EndsWith(".json")) File.WriteAllText(target, File.ReadAllText(file).Replace(settingsHost, "127.0.0.1:" + port));
            else File.Copy(file, target);
        }
        RequestHandler.ApiUrl = "http://127.0.0.1:" + port + "/";
    }

    private static bool Requested(string request) => GameServer.Server.Requests.Contains(request);
    private static GameObject Find(string name) => GameObject.Find(name);

    private static void WinStage()
    {
        var player = MyGameController.Instance._playerController;
        // Up to 10 swipes, each followed by up to 40 frames, so at most 400 frames run before the
        // assertion; both loops stop as soon as HaveWin is set.
        for (int dash = 0; dash < 10 && !player.HaveWin; dash++)
        {
            Program.Drag(new Vector2(540, 900), new Vector2(540, 600));
            for (int i = 0; i < 40 && !player.HaveWin; i++) Host.RunFrame();
        }
        Assert.True(player.HaveWin);
        Host.RunFrames(5);
    }

    [Fact]
    public void WonStageOnSessionModulo_ShowsServersPromotion_TracksImpression_GoToStoreOpensLink()
    {
        StartServer();
        GameScene.Build();
        Host.RunFrames(10);

        // The panel shows every third stage won in the session: not after the first.
        WinStage();
        Assert.Null(Find("CrossPromotionPannel"));
        Assert.True(Host.Click(Find("NextButton").GetComponent<Button>()));
        Host.RunFrames(30);
        // Moves the session count ahead so the next win is the one the panel shows on, without
        // playing the stages in between.
        MyGameController.Instance._myStageController.NbStageSession = 2;
        WinStage();

        var view = Find("CrossPromotionMedia").GetComponent<CrossPromotionMediasView>();
        // The media loads asynchronously, so frames run until the view stops loading.
        RunUntil(() => !view.IsLoading);
        Assert.Equal("Bouncy Dash", view.gameTitle.text);
        Assert.True(view.image.enabled);
        Assert.Equal(405, view.image.sprite.texture.width);
        // An image promotion leaves the video container disabled.
        Assert.False(view.videoContainerRawImage.enabled);
        // Waits for the impression GET. The promotion POST is only asserted afterwards, because it
        // is expected to have been sent by then.
        RunUntil(() => Requested("GET /files/impression.png"));
        Assert.True(Requested("POST /public/cross_promotion/get"));

        Assert.True(Host.Click(Find("CrossPromotionButton").GetComponent<Button>()));
        // The store URL opened by the click carries a referrer naming cross promotion.
        Assert.Equal("market://details?id=com.example.bouncydash&referrer=cross_promotion", UnityEngine.Application.LastOpenedURL);
    }

    [Fact]
    public void HubButton_LoadsHub_FeatureThenAppsThreeARow_LoaderHidden()
    {
        StartServer();
        GameScene.Build();
        Host.RunFrames(10);
        Assert.True(Host.Click(Find("HubButton").GetComponent<Button>()));
        Host.RunFrame();
        // The scene load is seen one frame after the click.
        Assert.Equal(GameScene.HubPortrait, Host.LastLoadedScene);

        // AppContainer appears only once the hub has loaded, and by then Loader is gone.
        RunUntil(() => Find("AppContainer") != null);
        Assert.Null(Find("Loader"));
        Assert.Equal("Bouncy Dash", Find("FeatureTitle").GetComponent<Text>().text);
        var list = Find("AppList").transform;
        var names = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "Bouncy Dash", "Color Stack", "Tiny Golf", "Rope Swing", "Block Drop" }, names);
        // Two rows of 340 and one spacing of 40, plus the top padding of 60.
        Assert.Equal(2 * 380 - 40 + 60, ((RectTransform)list).sizeDelta.y);
        Assert.Equal(new Color(1, 1, 1, 1), Find("AppsTab").GetComponent<Image>().color);

        // Waits until the fifth and last app's icon has a sprite before clicking the third app.
        // That app's store URL carries no referrer, unlike the promotion's.
        RunUntil(() => list.GetChild(4).GetComponentInChildren<Image>().sprite != null);
        Assert.True(Host.Click(list.GetChild(2).GetComponent<Button>()));
        Assert.Equal("market://details?id=com.example.tinygolf", UnityEngine.Application.LastOpenedURL);
    }

    [Theory]
    [InlineData("public/organization/applications.json", "POST /public/organization/applications")]
    [InlineData("public/cross_promotion/get.json", "POST /public/cross_promotion/get")]
    public void ServerAnswering404_LeavesLoaderVisible(string missing, string lastRequest)
    {
        StartServer(missing);
        // Builds the landscape hub directly, without the game scene.
        Host.RegisterScene(GameScene.HubLandscape, HubScene.Build);
        Host.LoadScene(GameScene.HubLandscape);
        RunUntil(() => Requested(lastRequest));
        // Thirty more frames after the last expected request give the failed answer time to be
        // handled.
        Host.RunFrames(30);

        Assert.NotNull(Find("Loader"));
        Assert.Null(Find("AppContainer"));
        // Without a promotion the feature never stops loading, so the apps are never asked for.
        Assert.Equal(missing.Contains("cross_promotion"), Find("FeatureImage").GetComponent<CrossPromotionMediasView>().IsLoading);
        // A missing applications file still means the applications POST is sent and gets the 404.
        // A missing promotion file means it is never sent.
        Assert.Equal(missing.Contains("cross_promotion"), !Requested("POST /public/organization/applications"));
    }
}
