/*
 * Exercises the SDK's core services against the test host from GameTestBase. These are the
 * PlayerPrefs-backed DataCache, two event systems (EventDispatcher keyed by listener references,
 * and EventListenerCenter pools tied to GameObjects), the JSON node types with the model
 * conversion extensions, and MainThreadExecutor. Each test drives a service through static calls
 * and checks it by reading results back. Host.RunFrame advances one frame so that destruction
 * callbacks and queued main-thread work get to run. The tests use distinct keys and event names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using StandIn;
using UnityEngine;
using Xunit;

public class SdkCoreTests : GameTestBase
{
    /// <summary>
    /// Builds an Organization through Init so tests get models with a known Name and Slug, e.g.
    /// Org("c") has Name "Org c" and Slug "c".
    /// </summary>
    private static Organization Org(string slug)
    {
        var org = new Organization();
        org.Init(new JSONObject {{"name", "Org " + slug}, {"slug", slug}});
        return org;
    }

    [Fact]
    public void DataCacheKeepsValuesListsAndOneObjectsUntilTheyExpireOrAreRemoved()
    {
        DataCache.CacheValue("coins", 42);
        DataCache.CacheList("orgs", new List<Organization> {Org("a"), Org("b")});
        // keepOnLogout lets this entry survive the RemoveAll logout step further down.
        DataCache.CacheOne("mine", Org("c"), keepOnLogout: true);
        // A 1 millisecond lifetime, followed by the 20 ms sleep, makes this value expire before it
        // is read.
        DataCache.CacheValue("short", "soon gone", 1, TIME_UNIT.Milliseconds);
        Thread.Sleep(20);

        // Read back from the stored text, not from memory.
        DataCache.ClearLists();
        Assert.Equal(42, (int)DataCache.GetValue("coins"));
        Assert.Equal(new[] {"a", "b"}, DataCache.GetList<Organization>("orgs").Select(o => o.Slug));
        Assert.Equal("Org c", DataCache.GetOne<Organization>("mine").Name);
        // An expired value reads as null, and the second argument of GetValue is returned in its
        // place when given.
        Assert.True(DataCache.GetValue("short") == null);
        Assert.Equal("default", (string)DataCache.GetValue("short", "default"));

        // forceReset reads the stored text again instead of the value in memory.
        string stored = PlayerPrefs.GetString("coins");
        // Setting 7 in memory and then restoring the old stored text leaves memory at 7 and
        // storage at 42, so the two reads below differ only in forceReset.
        DataCache.CacheValue("coins", 7);
        PlayerPrefs.SetString("coins", stored);
        Assert.Equal(7, (int)DataCache.GetValue("coins"));
        Assert.Equal(42, (int)DataCache.GetValue("coins", null, true));

        // RemoveOne clears the value in memory and also deletes its PlayerPrefs key.
        DataCache.RemoveOne("coins");
        Assert.True(DataCache.GetValue("coins") == null);
        Assert.False(PlayerPrefs.HasKey("coins"));

        // Logout: everything cached without keepOnLogout goes.
        DataCache.RemoveAll();
        Assert.Null(DataCache.GetList<Organization>("orgs"));
        // "mine" was cached with keepOnLogout, so it is still readable after RemoveAll.
        Assert.Equal("c", DataCache.GetOne<Organization>("mine").Slug);
        // Caching an empty list stores nothing, so the key stays absent.
        DataCache.CacheList("orgs", new List<Organization>());
        Assert.False(DataCache.HasDataKey("orgs"));
    }

    [Fact]
    public void EventDispatcherCallsFilteredListenersUntilUnlistenedOrDisposed()
    {
        var got = new List<int>();
        var listener = new ListenerRef();
        // The last argument is a filter, so this listener only receives even values.
        int id = EventDispatcher.Listen<int>(listener, "score", got.Add, v => v % 2 == 0);
        var other = new ListenerRef();
        EventDispatcher.Listen<int>(other, "score", v => got.Add(-v));

        EventDispatcher.Trigger("score", 1);
        EventDispatcher.Trigger("score", 2);
        // Value 1 reaches only the unfiltered listener (-1). Value 2 reaches both, in registration
        // order (2, then -2).
        Assert.Equal(new[] {-1, 2, -2}, got);

        // Disposing the reference stops its listener without any call to Unlisten.
        other.Dispose();
        // Unlisten returns 1 when it removes the id, -2 when the event exists but the id is
        // already gone, and -1 for an event name never listened to.
        Assert.Equal(1, EventDispatcher.Unlisten("score", id));
        Assert.Equal(-2, EventDispatcher.Unlisten("score", id));
        EventDispatcher.Trigger("score", 4);
        // Neither listener gets 4, one having been removed by id and the other disposed, so the
        // count stays at 3.
        Assert.Equal(3, got.Count);
        Assert.Equal(-1, EventDispatcher.Unlisten("nothing", id));

        // A listener of a base type gets values triggered with a derived type.
        var seen = new List<object>();
        EventDispatcher.Listen<object>(listener, "any", seen.Add);
        EventDispatcher.Trigger("any", "text");
        Assert.Equal(new object[] {"text"}, seen);

        // The only listener of an event may unlisten itself while the event fires.
        int once = 0, calls = 0;
        // once is assigned from Listen's return before the trigger, so the closure unlistens with
        // the real id.
        once = EventDispatcher.Listen<int>(listener, "once", v => { calls++; EventDispatcher.Unlisten("once", once); });
        EventDispatcher.Trigger("once", 1);
        Assert.Equal(1, calls);

        // A component listener runs its dispose callback when its object is destroyed.
        var component = new GameObject("listener").AddComponent<ComponentListenerRef>();
        bool disposed = false;
        component.OnDisposeMethod = () => disposed = true;
        UnityEngine.Object.Destroy(component.gameObject);
        // Destroy takes effect at the end of a frame, so one frame runs before the check.
        Host.RunFrame();
        Assert.True(disposed && component.IsDisposed());
    }

    [Fact]
    public void ListenerPoolSubscriptionsStopOnceTheirObjectIsDestroyed()
    {
        var target = new GameObject("listener");
        var got = new List<string>();
        // The second lambda filters on (now, before): only a drop passes, so 3 gives nothing and 3
        // to 2 gives "3>2".
        EventListenerCenter.Subscribe<int>("lives", target, (now, before) => got.Add(before + ">" + now), (now, before) => now < before);
        EventListenerCenter.GetPool("finger").SubscribeUntilDestroy<bool>("down", target, down => got.Add("down " + down));

        EventListenerCenter.TriggerEvent("lives", 3);
        EventListenerCenter.TriggerEvent("lives", 2);
        EventListenerCenter.GetPool("finger").Trigger("down", true);
        // ForceNotify adds nothing to got here.
        EventListenerCenter.Default.ForceNotify<int>("lives");
        Assert.Equal(new[] {"3>2", "down True"}, got);
        // Triggering a string on an event subscribed as int throws.
        Assert.Throws<Exception>(() => EventListenerCenter.TriggerEvent("lives", "three"));

        UnityEngine.Object.Destroy(target);
        Host.RunFrame();
        EventListenerCenter.TriggerEvent("lives", 1);
        EventListenerCenter.GetPool("finger").Trigger("down", false);
        // After the destroy and a frame, neither subscription fires, so only the two earlier
        // entries remain.
        Assert.Equal(2, got.Count);
    }

    [Fact]
    public void JsonParsesWritesCompactTextAndReadsMissingKeysAsNull()
    {
        JSONNode json = JSON.Parse("{ \"b\": [1, 2.5, \"x\\\"y\", true, null], \"a\": {\"when\": \"2020-01-01T00:00:00\"} }");
        // Output is compact, keeps the escaped quote, and keeps keys in source order, b before a.
        Assert.Equal("{\"b\":[1,2.5,\"x\\\"y\",true,null],\"a\":{\"when\":\"2020-01-01T00:00:00\"}}", json.ToString());
        Assert.Equal(new[] {"b", "a"}, json.Keys);
        // A missing key, a JSON null and an out-of-range index all compare equal to null.
        Assert.True(json["missing"] == null && json["b"][4] == null && json["b"][9] == null);
        Assert.Null(json["missing"].AsObject);
        Assert.Null((string)json["missing"]);
        // Casting a missing node yields defaults: null string, 0 and false.
        Assert.Equal(0, (int)json["missing"]);
        Assert.False((bool)json["missing"]);
        Assert.True(json["b"][3]);
        Assert.Equal(2.5, (double)json["b"][1]);
        Assert.Equal("x\"y", json["b"][2].Value);

        var obj = new JSONObject {{"n", 1}};
        // Assigning to an existing key replaces its value and keeps its position.
        obj["n"] = "one";
        obj.Add("big", 1733000000123L);
        Assert.Equal("{\"n\":\"one\",\"big\":1733000000123}", obj.ToString());
        // A long beyond int range survives writing and parsing through AsLong.
        Assert.Equal(1733000000123L, JSON.Parse(obj.ToString())["big"].AsLong);
        Assert.True(obj["n"] == "one");
        // Remove returns the node it removed.
        Assert.Equal("one", obj.Remove("n").Value);
        Assert.False(obj.Has("n"));
    }

    [Fact]
    public void ConversionsBetweenModelsAndJsonRoundTrip()
    {
        var byKey = new Dictionary<string, Organization> {{"x", Org("x")}};
        // A dictionary of models converts to a JSON object and back under the same keys.
        Assert.Equal("x", byKey.ConvertToJSON().ConvertIntoDictionary<Organization>()["x"].Slug);
        var listed = new Dictionary<string, List<Organization>> {{"l", new List<Organization> {Org("y"), Org("z")}}};
        Assert.Equal("z", listed.ConvertToJSON().ConvertIntoListedDictionary<Organization>()["l"][1].Slug);
        // An empty list gives null rather than an empty array, and null JSON input gives an empty
        // list or a null model.
        Assert.Null(new List<Organization>().SetIntoJSONArray());
        Assert.Empty(((JSONArray)null).ConvertIntoList<Organization>());
        Assert.Null(((JSONObject)null).ConvertInto<Organization>(null));
    }

    [Fact]
    public void MainThreadExecutorRunsQueuedActionsInTheNextUpdate()
    {
        // ranOn starts at 0 so that "not yet run" can be told apart from a real thread id.
        int mainThread = Environment.CurrentManagedThreadId, ranOn = 0;
        var worker = new Thread(() => MainThreadExecutor.ExecuteInUpdate(() => ranOn = Environment.CurrentManagedThreadId));
        MainThreadExecutor.ExecuteInUpdate(() => { });
        worker.Start();
        worker.Join();
        // Queuing from the worker only enqueues; nothing runs until the next update.
        Assert.Equal(0, ranOn);
        Host.RunFrame();
        // The action runs on the thread that drives Host.RunFrame, which is the test's own thread.
        Assert.Equal(mainThread, ranOn);

        string shown = null;
        // The promise is already resolved, yet ThenInMainThread still defers the callback to the
        // next frame.
        RSG.Promise<string>.Resolved("apps").ThenInMainThread(s => shown = s);
        Assert.Null(shown);
        Host.RunFrame();
        Assert.Equal("apps", shown);
    }
}
