/*
 * Tests the networking layer against GameServer.Server. The server answers a POST of a route with
 * the JSON file written at that route under the test's own temporary folder, and records each
 * request as "METHOD /path". DataLoader is checked against its three sources (cache, streaming
 * assets and server) and with pooled requests that wait for the server. Sessions, organization
 * JSON, admin creation, sprite loading and score encryption are checked too. StartServer points
 * RequestHandler.ApiUrl at the server, and Dispose stops it and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Logger;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using StandIn;
using Xunit;

public class NetworkTests : GameTestBase, IDisposable
{
    /// <summary>
    /// A unique folder per instance; xUnit creates an instance per test, so tests never share
    /// served files.
    /// </summary>
    private readonly string _data = Path.Combine(Path.GetTempPath(), "sdk-server-" + Guid.NewGuid().ToString("N"));

    public NetworkTests() => Directory.CreateDirectory(_data);

    /// <summary>Writes what the server answers a POST of that route with (as "data").</summary>
    private void Serve(string route, string json)
    {
        // A route such as "/orgs/list" becomes orgs/list.json under the folder; Trim drops slashes
        // at both ends.
        string file = Path.Combine(_data, route.Trim('/') + ".json");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, json);
    }

    /// <summary>
    /// Returns the URL it assigns, using the port the server picked when given 0.
    /// </summary>
    private string StartServer() => RequestHandler.ApiUrl = "http://127.0.0.1:" + GameServer.Server.Start(0, _data) + "/";

    private static string UnusedUrl()
    {
        // Binds port 0 to get a free port and then releases it, so the URL points at a port
        // nothing listens on.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    private static List<string> Requests()
    {
        // Copied under a lock on the list, so assertions compare a snapshot.
        lock (GameServer.Server.Requests) return GameServer.Server.Requests.ToList();
    }

    /// <summary>
    /// Hides the base Dispose, and because the class lists IDisposable again, the interface maps to
    /// this method. The server stops before its folder is deleted, and base cleanup comes last.
    /// </summary>
    public new void Dispose()
    {
        GameServer.Server.Stop();
        Directory.Delete(_data, true);
        base.Dispose();
    }

    [Fact]
    public void DataLoaderAnswersFromAValidCacheWithoutAskingTheServer()
    {
        StartServer();
        var org = new Organization();
        org.Init(new JSONObject {{"name", "Cached"}, {"slug", "cached"}});
        // Caching the list under ORGS before the call lets DataLoader answer without any request.
        DataCache.CacheList("ORGS", new List<Organization> {org});

        var list = Settle(DataLoader.GetList<Organization>("/orgs/list", "organizations", cacheKey: "ORGS"));

        Assert.Equal("Cached", list.Single().Name);
        Assert.Empty(Requests());
    }

    [Fact]
    public void DataLoaderReadsStreamingAssetsAndCachesThem()
    {
        StartServer();
        // Streaming assets point at the test folder, where orgs.json is written; nothing is served
        // for /orgs/list.
        Host.SetStreamingAssetsPath(_data);
        File.WriteAllText(Path.Combine(_data, "orgs.json"), "[{\"name\": \"Shipped\", \"slug\": \"shipped\"}]");

        var list = Settle(DataLoader.GetList<Organization>("/orgs/list", "organizations", cacheKey: "ORGS", pathInStreamingAssets: "orgs.json"));

        Assert.Equal("shipped", list.Single().Slug);
        // The list read from the file is also cached under ORGS.
        Assert.Equal("Shipped", DataCache.GetList<Organization>("ORGS").Single().Name);
    }

    [Fact]
    public void DataLoaderFetchesFromTheServerAndCachesTheAnswer()
    {
        StartServer();
        Serve("/orgs/list", "{\"organizations\": [{\"name\": \"Remote\", \"slug\": \"remote\"}]}");
        Serve("/orgs/map", "{\"byId\": {\"7\": {\"name\": \"Seven\"}}}");

        var list = Settle(DataLoader.GetList<Organization>("/orgs/list", "organizations", cacheKey: "ORGS"));
        // GetMap reads the object under byId, keyed by id; no cache key is given for it.
        var map = Settle(DataLoader.GetMap<Organization>("/orgs/map", "byId"));

        Assert.Equal("remote", list.Single().Slug);
        Assert.Equal("remote", DataCache.GetList<Organization>("ORGS").Single().Slug);
        Assert.Equal("Seven", map["7"].Name);
        // Both requests are POSTs, recorded in call order.
        Assert.Equal(new[] {"POST /orgs/list", "POST /orgs/map"}, Requests());
    }

    [Fact]
    public void PooledRequestsToAnUnreachableHostAreSentOnceItAnswers()
    {
        RequestHandler.ApiUrl = UnusedUrl();
        var error = Assert.IsType<AlreNorError>(Record.Exception(() =>
            Settle(DataLoader.GetJSONArray("/scores/send", "scores", new JSONObject {{"score", 12}}, poolRequest: true))));
        Assert.Equal(ERROR_STATUS.NO_CONNECTION, error.Status);
        Assert.Throws<AlreNorError>(() => Settle(DataLoader.GetJSONArray("/scores/send", "scores", poolRequest: true)));

        StartServer();
        Serve("/scores/send", "{\"scores\": []}");
        // Once the server answers, flushing sends both pooled requests in order. A second flush
        // finds the pool empty, so the count stays 2.
        Assert.True(Settle(DataLoader.FlushRequestsPool()));
        Assert.Equal(new[] {"POST /scores/send", "POST /scores/send"}, Requests());
        Assert.True(Settle(DataLoader.FlushRequestsPool()));
        Assert.Equal(2, Requests().Count);
    }

    [Fact]
    public void RequestsRejectWithTheStatusTheServerAnswers()
    {
        StartServer();
        // An unserved route gives NOT_FOUND, and the request is still recorded.
        var error = Assert.IsType<AlreNorError>(Record.Exception(() => Settle(RequestHandler.Post("/nothing/here"))));
        Assert.Equal(ERROR_STATUS.NOT_FOUND, error.Status);
        Assert.Equal(new[] {"POST /nothing/here"}, Requests());
    }

    [Fact]
    public void MemberSessionIsReloadedByNewInstancesAndCloseKeepsTheDeviceId()
    {
        var session = new MemberSession();
        Assert.False(session.IsOpen);
        session.Open(new JSONObject {{"id", "m1"}, {"token", "t1"}, {"deviceId", "device-1"}});

        // A new instance reads the opened session back, so the session is stored beyond the
        // instance that opened it.
        var reloaded = new MemberSession();
        Assert.True(reloaded.IsOpen);
        Assert.Equal(("m1", "t1", "device-1"), (reloaded.Id, reloaded.Token, reloaded.DeviceId));

        // Close clears the token and the open state but keeps the device id.
        reloaded.Close();
        var closed = new MemberSession();
        Assert.False(closed.IsOpen);
        Assert.Null(closed.Token);
        Assert.Equal("device-1", closed.DeviceId);
    }

    [Fact]
    public void OrganizationJsonRoundTrips()
    {
        var org = new Organization();
        org.Init(JSON.Parse("{\"name\": \"Studio\", \"slug\": \"studio\", \"icon_url\": \"icons/dot.png\", " +
                            "\"applications\": [{\"name\": \"Game\", \"slug\": \"game\", \"modules_config\": {\"chests\": {\"nbSlots\": 4}}}]}").AsObject);

        var copy = new Organization();
        // Serializing and parsing again gives the same JSON and fields.
        copy.Init(JSON.Parse(org.ToJSON().ToString()).AsObject);

        Assert.Equal(org.ToJSON().ToString(), copy.ToJSON().ToString());
        Assert.Equal(("Studio", "studio", "icons/dot.png"), (copy.Name, copy.Slug, copy.IconURL));
        Assert.Equal(4, (int)copy.Applications.Single().ModulesConfig["chests"]["nbSlots"]);
        // The page index is the slug.
        Assert.Equal("studio", copy.GetPageIndex());

        var empty = new Organization();
        // Init with null leaves an empty application list rather than none.
        empty.Init(null);
        Assert.Empty(empty.Applications);
    }

    [Fact]
    public void CreatingAnOrganizationPostsAsAdminAndDropsMemberCaches()
    {
        StartServer();
        Serve("/admin/organization/create", "{\"organization\": {\"slug\": \"new-studio\"}}");
        // Opens a member session and seeds the two member caches that the creation must drop.
        new MemberSession().Open(new JSONObject {{"id", "admin"}, {"token", "secret"}});
        DataCache.CacheValue("MEMBER_ORGANIZATIONS", "old");
        DataCache.CacheValue("MEMBER_APPLICATIONS", "old");

        Organization org = Settle(OrganizationController.Create("New Studio", "new-studio"));

        // The served answer holds only the slug, so the name comes from the call's argument.
        Assert.Equal(("New Studio", "new-studio"), (org.Name, org.Slug));
        Assert.Equal(new[] {"POST /admin/organization/create"}, Requests());
        Assert.True(DataCache.GetValue("MEMBER_ORGANIZATIONS") == null && DataCache.GetValue("MEMBER_APPLICATIONS") == null);
    }

    [Fact]
    public void SelectedApplicationAndSpritesComeFromStreamingAssetsOrTheServer()
    {
        StartServer();
        Application app = Settle(ApplicationController.GetSelectedApplication());
        // The selected application loads with 4 chest slots.
        Assert.Equal(4, (int)app.ModulesConfig["chests"]["nbSlots"]);

        // The icon is first read from its relative URL. A copy of the same file is then served
        // under files/ and loaded by absolute URL, and both sprites must have the same nonzero
        // width.
        var icon = Settle(Media.GetSprite(app.IconURL));
        Directory.CreateDirectory(Path.Combine(_data, "files"));
        File.Copy(Path.Combine(UnityEngine.Application.streamingAssetsPath, app.IconURL), Path.Combine(_data, "files", "icon.png"));
        var remote = Settle(Media.GetSprite(RequestHandler.ApiUrl + "files/icon.png"));

        Assert.Equal(icon.texture.width, remote.texture.width);
        Assert.True(icon.texture.width > 0);
        // Asking for a file the server does not have rejects.
        Assert.Throws<AlreNorError>(() => Settle(Media.GetSprite(RequestHandler.ApiUrl + "files/none.png")));
    }

    [Fact]
    public void EncryptionChecksTheSameScoreAndTimestampOnly()
    {
        const double timestamp = 1733000000123;
        // Encrypt binds a score to a timestamp.
        string encrypted = Encryption.Encrypt(250, timestamp);

        Assert.True(Encryption.CheckEncryption(250, encrypted, timestamp));
        // Changing either the score or the timestamp by one makes the check fail.
        Assert.False(Encryption.CheckEncryption(251, encrypted, timestamp));
        Assert.False(Encryption.CheckEncryption(250, encrypted, timestamp + 1));
    }
}
