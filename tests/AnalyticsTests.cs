/*
 * Exercises the analytics SDK, session counting, off-screen rendering and popup creation against
 * the engine, driving frames by hand through EngineLoop.Tick. Analytics tests either launch the
 * whole game through HostSession and read the event lines an AnalyticsServer receives, or build a
 * GAnalytics directly and reach its private storage and scene adapter by reflection. Parse turns
 * each received line into a JObject so fields can be compared, and Pump and Frames advance the
 * loop until events arrive or a condition holds. Several tests change process-wide state (the data
 * folder variable, the static storage, the popup prefab, Console.Error) and either restore it in
 * finally blocks or set it fresh at the start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Script.Framework.SceneAttach;
using Assets.Script.Framework.Util;
using Assets.Script.Framework.Util.GameObjectRenderer;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using BrasaBex;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnalyticsTests
{
    /// <summary>
    /// Non-public instance and static members together, so one flag set reaches the static
    /// m_storage field as well as instance fields such as m_adapter and PopupData's private fields.
    /// </summary>
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

    [Fact]
    public void Launch_SendsInstallAndLogin_PlaySendsStart_NextLaunchOnlyLogin()
    {
        using AnalyticsServer server = new AnalyticsServer();
        string data;
        // A launch on a fresh data path; its DataPath is kept so the second launch below reuses
        // what this one saved.
        using (HostSession game = new HostSession(7, endpoint: server.Endpoint))
        {
            data = game.DataPath;
            game.Send("click Play");
            game.Quit();
        }
        // WaitFor(3) returns the lines received once there are three: the "i" and "l" events of
        // the launch and the "c" event from clicking Play, all under one user id and session
        // number 1.
        JObject[] first = Parse(server.WaitFor(3));
        Assert.Equal(new[] { "i", "l", "c" }, first.Select(e => (string)e["e"]));
        string user = (string)first[0]["u"];
        Assert.All(first, e =>
        {
            Assert.Equal(user, (string)e["u"]);
            Assert.Equal("com.example.hexagonboard", (string)e["a"]);
            Assert.Equal("1", (string)e["s"]["i"]);
        });
        // The third event is the tracked one: its d object names the event and p carries the
        // caller's parameters.
        Assert.Equal("game", (string)first[2]["d"]["ev"]);
        Assert.Equal("start", (string)first[2]["p"]["type"]);

        // Same data path, so the earlier launch is remembered: only a new "l" follows, four lines
        // in all, since WaitFor counts every line the server has received.
        using (HostSession again = new HostSession(7, endpoint: server.Endpoint, dataPath: data))
        {
            again.Quit();
        }
        Assert.Equal(new[] { "i", "l", "c", "l" }, Parse(server.WaitFor(4)).Select(e => (string)e["e"]));
    }

    [Fact]
    public void FailedEvents_AreSavedEncryptedOnPauseAndQuit_AndSentFirstOnTheNextRun()
    {
        string data, buffer;
        // No endpoint, so what the session tracks cannot be delivered and stays in the buffer.
        using (HostSession offline = new HostSession(7))
        {
            data = offline.DataPath;
            buffer = Path.Combine(data, "brasabex_buffer");
            // FileInfo.Length throws for a missing file, so this also checks that the buffer file
            // exists, empty, right after launch.
            Assert.Equal(0, new FileInfo(buffer).Length);
            offline.Send("pause");
            // Pausing writes the undelivered events to the buffer file.
            Assert.True(new FileInfo(buffer).Length > 0);
            offline.Send("resume");
            offline.Quit();
        }
        string saved = File.ReadAllText(buffer);
        // Neither the application id nor a JSON brace appears in the saved text, so the events are
        // not stored as plain JSON.
        Assert.DoesNotContain("hexagonboard", saved);
        Assert.DoesNotContain("{", saved);

        using AnalyticsServer server = new AnalyticsServer();
        // Online with the same data path: the two buffered events go out before this run's own
        // "l", and the buffered one is not stamped later than the new one.
        using (HostSession online = new HostSession(7, endpoint: server.Endpoint, dataPath: data))
        {
            online.Quit();
        }
        JObject[] events = Parse(server.WaitFor(3));
        Assert.Equal(new[] { "i", "l", "l" }, events.Select(e => (string)e["e"]));
        Assert.True((long)events[1]["t"] <= (long)events[2]["t"]);
    }

    [Fact]
    public void GAInit_ConfigMissingAnIdentity_LogsErrorAndStartsNoSdk()
    {
        NewDataFolder();
        // Counted before the calls, so any SceneAdapter a valid Init would create shows up as a
        // difference.
        int adapters = UnityEngine.Object.FindObjectsOfType<SceneAdapter>().Length;
        string log = CaptureLog(() =>
        {
            // Each config lacks exactly one of application id, user id and application version;
            // each must log its own error and start nothing.
            GA.Init(new GAConfig().SetUserId("u").SetApplicationVersion("1"));
            GA.Init(new GAConfig().SetApplicationId("a").SetApplicationVersion("1"));
            GA.Init(new GAConfig().SetApplicationId("a").SetUserId("u"));
        });
        Assert.Contains("an application identifier", log);
        Assert.Contains("a unique user identifier", log);
        Assert.Contains("an Application Version", log);
        Assert.Equal(3, Regex.Matches(log, "Invalid configuration").Count);
        Assert.Equal(adapters, UnityEngine.Object.FindObjectsOfType<SceneAdapter>().Length);
    }

    [Fact]
    public void Events_CarrySessionDetailsAndPayloadAdditions_AndANewSessionLogsIn()
    {
        NewDataFolder();
        // The static storage is replaced by a fresh DictionaryFile the test keeps a handle to, so
        // it can backdate the stored session end time; the original is restored in finally.
        FieldInfo storageField = typeof(GAnalytics).GetField("m_storage", Hidden);
        object savedStorage = storageField.GetValue(null);
        DictionaryFile store = new DictionaryFile("brasabex_store", "", "");
        storageField.SetValue(null, store);
        using AnalyticsServer server = new AnalyticsServer();
        int built = 0;
        // level counts how many times its builder runs, so the test can see which events get
        // payload additions and in what order.
        GAConfig config = new GAConfig().SetApplicationId("app").SetUserId("user").SetApplicationVersion("2.1")
            .AddToPayload("level", () => (++built).ToString()).AddToPayload("type", () => "added");
        config.AnalyticsEndpoint = server.Endpoint;
        GAnalytics analytics = new GAnalytics(config);
        // The private adapter receives the application messages that the test sends through
        // Message.
        SceneAdapter adapter = (SceneAdapter)typeof(GAnalytics).GetField("m_adapter", Hidden).GetValue(analytics);
        try
        {
            Dictionary<string, string> parameters = new() { ["type"] = "start" };
            analytics.TrackEvent("game", parameters);
            analytics.TrackRevenue(250, new() { ["sku"] = "gold" });
            JObject[] events = Pump(server, 4);
            // After install and login come the tracked event and the revenue event; all four carry
            // session 1, a non-negative session time and the configured version.
            Assert.Equal(new[] { "i", "l", "c", "r" }, events.Select(e => (string)e["e"]));
            Assert.All(events, e =>
            {
                Assert.Equal("1", (string)e["s"]["i"]);
                Assert.True(long.Parse((string)e["s"]["st"]) >= 0);
                Assert.Equal("2.1", (string)e["d"]["app_version"]);
            });
            // The login event has no parameters, so p is JSON null and the level builder has not
            // run yet.
            Assert.Equal(JTokenType.Null, events[1]["p"].Type);
            Assert.Equal("game", (string)events[2]["d"]["ev"]);
            // The caller's type start wins over the added type, level is 1 from the builder's
            // first run, and the caller's dictionary is left without level.
            Assert.True(JToken.DeepEquals(JObject.Parse("{'type':'start','level':'1'}"), events[2]["p"]));
            Assert.False(parameters.ContainsKey("level"));
            Assert.Equal("250", (string)events[3]["d"]["amount"]);
            // Revenue had no type, so the added one appears; level is 2, the builder's second run,
            // and the amount goes out as the string 250.
            Assert.True(JToken.DeepEquals(JObject.Parse("{'sku':'gold','level':'2','type':'added'}"), events[3]["p"]));

            analytics.TrackEvent("during", null); // still in flight when the app pauses: sent once
            // Pause then resume at once opens no new session, so the next Pump expects just two
            // more lines.
            Message(adapter, "OnApplicationPause", true);
            Message(adapter, "OnApplicationPause", false);
            analytics.TrackEvent("after", null);
            // Pump returns every line received, so indexes keep counting from the first install
            // event.
            events = Pump(server, 6);
            Assert.Equal(new[] { "during", "after" }, events.Skip(4).Select(e => (string)e["d"]["ev"]));
            Message(adapter, "OnApplicationPause", true);
            // Backdated between pause and resume so the resume reads an end time 600 in the past
            // and opens session 2 with a new login, the seventh line.
            store.SetLong("_lastSessionEndtime", global::Util.GetTime() - 600);
            Message(adapter, "OnApplicationPause", false);
            events = Pump(server, 7);
            Assert.Equal("l", (string)events[6]["e"]);
            Assert.Equal("2", (string)events[6]["s"]["i"]);
        }
        finally
        {
            // Quit is sent even when an assert fails, so the adapter shuts down before the static
            // storage is put back.
            Message(adapter, "OnApplicationQuit");
            storageField.SetValue(null, savedStorage);
        }
    }

    [Fact]
    public void SessionCounter_KeepsTheNumberWithinTenMinutes_CountsUpAfter()
    {
        NewDataFolder();
        // A fresh data folder has no stored number, so the first counter is session 1.
        SessionCounter first = new SessionCounter(new DictionaryFile("sessions", "", ""));
        Assert.Equal(1, first.SessionNumber);
        first.EndSession();
        // A new DictionaryFile on the same name rereads what EndSession saved; ended just now, the
        // number stays 1.
        DictionaryFile store = new DictionaryFile("sessions", "", "");
        Assert.Equal(1, new SessionCounter(store).SessionNumber);
        // With the end time 600 back, a counter counts up to 2 and saves it, as the last reread
        // shows.
        store.SetLong("_lastSessionEndtime", global::Util.GetTime() - 600);
        Assert.Equal(2, new SessionCounter(store).SessionNumber);
        Assert.Equal(2, new DictionaryFile("sessions", "", "").GetLong("_sessionNumber", 0));
    }

    [Fact]
    public void RenderGameObjects_GivesTexturesOfTheAskedSizesInOrder_AndCleansUp()
    {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().orthographic = true;
        GameObject a = new GameObject("RenderA");
        a.AddComponent<SpriteRenderer>();
        // b has no renderer component and still gets a texture of its asked size.
        GameObject b = new GameObject("RenderB");
        Texture2D[] textures = null;
        new GameObjectRenderer().RenderGameObjectsToTexture2D(new[] { a, b },
            new[] { new Rect(0, 0, 100, 80), new Rect(0, 0, 64, 32) }, t => textures = t);
        // The callback comes from later frames, not at once, so frames run until textures is set
        // or 20 pass.
        Frames(20, () => textures != null);
        Assert.Equal(new[] { (100, 80), (64, 32) }, textures.Select(t => (t.width, t.height)));
        // The helper object and the clone of b made for the capture are gone once the callback has
        // run.
        Assert.Null(GameObject.Find("_GameObjectRenderer"));
        Assert.Null(GameObject.Find("RenderB(Clone)"));
        UnityEngine.Object.Destroy(a);
        UnityEngine.Object.Destroy(b);
        UnityEngine.Object.Destroy(camera);
    }

    [Fact]
    public void RenderEndGameImage_Gives600Square_AndRemovesCameraAndCopy()
    {
        // The card is made an asset, and the last check expects no EndCard(Clone) left after
        // rendering.
        GameObject card = Resources.MakeAsset(new GameObject("EndCard", typeof(RectTransform), typeof(Canvas)));
        Child(card, "Title");
        Child(card, "Message").AddComponent<Text>();
        Texture2D image = null;
        // RenderEndGameImage is a coroutine, so it advances only as frames tick after being
        // attached.
        SceneAttachment.AttachCoroutine(new GameObjectRenderer().RenderEndGameImage(card, "Score 120", t => image = t));
        Frames(20, () => image != null);
        Assert.Equal((600, 600), (image.width, image.height));
        Assert.Null(GameObject.Find("_CaptureCamera"));
        Assert.Null(GameObject.Find("EndCard(Clone)"));
    }

    [Fact]
    public void CreatePopup_FallsBackToASceneObjectNamedPopup_ElseLogsErrorAndReturnsNull()
    {
        // With no prefab set and no scene object named Popup, creation returns null and logs an
        // error naming the content.
        PopupManager.SetPrefab(null);
        GameObject popup = null;
        string log = CaptureLog(() => popup = PopupManager.CreatePopup(new GameObject("Reward", typeof(RectTransform))));
        Assert.Null(popup);
        Assert.Contains("Failed creating popup for Reward", log);
        // An override lacking PopupData is refused as well.
        log = CaptureLog(() => popup = PopupManager.CreatePopup(OverridePopupPrefab: Resources.MakeAsset(new GameObject("Plain"))));
        Assert.Null(popup);
        Assert.Contains("does not contain the PopupData", log);

        // An object named Popup in the scene is taken as the prefab: the clone is Popup(Clone) and
        // PopupPrefab becomes that same object.
        GameObject inScene = BuildPopup("Popup");
        popup = PopupManager.CreatePopup();
        Assert.Equal("Popup(Clone)", popup.name);
        Assert.Same(inScene, PopupManager.PopupPrefab);
        UnityEngine.Object.Destroy(popup);
        UnityEngine.Object.Destroy(inScene);
        // Cleared again so later tests start from no prefab.
        PopupManager.SetPrefab(null);
    }

    [Fact]
    public void CreatePopup_UsesDefaultOrOverridePrefab_PassedContentAndButton_ClosesAfterDropIn()
    {
        ServiceTests.Audio();
        // The default prefab is an asset; the override below is used for that one call and leaves
        // PopupPrefab unchanged.
        GameObject prefab = Resources.MakeAsset(BuildPopup("Popup"));
        PopupManager.SetPrefab(prefab);
        GameObject plain = PopupManager.CreatePopup();
        GameObject special = PopupManager.CreatePopup(OverridePopupPrefab: Resources.MakeAsset(BuildPopup("Special")));
        Assert.Equal("Popup(Clone)", plain.name);
        Assert.Equal("Special(Clone)", special.name);
        Assert.Same(prefab, PopupManager.PopupPrefab);

        GameObject button = new GameObject("Claim", typeof(RectTransform), typeof(Button));
        int outros = 0;
        // Custom content and button take the place of the prefab's Content and Close, so the
        // clone's only children are Reward then Claim; the callback counts outros.
        GameObject custom = PopupManager.CreatePopup(new GameObject("Reward", typeof(RectTransform)), () => outros++, button);
        PopupManager.SetPrefab(null);
        Assert.Equal(new[] { "Reward", "Claim" }, Enumerable.Range(0, custom.transform.childCount).Select(i => custom.transform.GetChild(i).name));
        Frames(2);
        // Two frames in, a click runs the outro callback, but the popup survives the next 90
        // frames.
        button.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, outros);
        Frames(90);
        // Compared with == and != because the engine's overloaded equality treats a destroyed
        // object as null while the variable still holds it, which Assert.Null would miss.
        Assert.True(custom != null);
        // A second click after that runs the callback again, and the popup is destroyed within 60
        // frames.
        button.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, outros);
        Frames(60);
        Assert.True(custom == null);
        UnityEngine.Object.Destroy(plain);
        UnityEngine.Object.Destroy(special);
    }

    private static JObject[] Parse(string[] lines)
    {
        // s is matched lazily up to its first closing brace and d greedily up to the last one
        // before p=, so s must hold no nested object; p is copied raw and may be an object or
        // null. For example "event l t=12 u=x a=y s={..} d={..} p=null" becomes
        // {'e':'l','t':12,'u':'x','a':'y','s':{..},'d':{..},'p':null}, single quotes being
        // accepted by JObject.Parse.
        return lines.Select(line => JObject.Parse(Regex.Replace(line, @"^event (\w) t=(\d+) u=(\S*) a=(\S*) s=(\{.*?\}) d=(\{.*\}) p=(.*)$",
            "{'e':'$1','t':$2,'u':'$3','a':'$4','s':$5,'d':$6,'p':$7}"))).ToArray();
    }

    // Frames until count events are printed and no request is in flight.
    private static JObject[] Pump(AnalyticsServer server, int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Waits for the count and for an empty request queue, so no request is half done when the
        // test goes on; after ten seconds it gives up and the caller's asserts report what
        // arrived.
        while ((server.Events.Length < count || EngineLoop.PendingRequests > 0) && clock.ElapsedMilliseconds < 10000)
        {
            EngineLoop.Tick();
            Thread.Sleep(1);
        }
        Frames(2);
        return Parse(server.Events);
    }

    private static void Message(SceneAdapter adapter, string name, params object[] args)
    {
        // Calls the adapter's non-public handler by name, as the engine would send
        // OnApplicationPause or OnApplicationQuit; args must match that handler's parameters.
        typeof(SceneAdapter).GetMethod(name, Hidden).Invoke(adapter, args);
    }

    private static void Frames(int count, Func<bool> done = null)
    {
        // done is checked before each tick, so a condition already true runs no frame; with done
        // null exactly count frames run.
        for (int i = 0; i < count && (done == null || !done()); i++)
        {
            EngineLoop.Tick();
        }
    }

    private static void NewDataFolder()
    {
        // Each call points PERSISTENT_DATA_PATH at a new temp directory, so files written by
        // earlier tests are not read back.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("analytics").FullName);
    }

    private static string CaptureLog(Action action)
    {
        // Console.Error is swapped for a StringWriter and restored in finally even if the action
        // throws; the error-log assertions read what went to it.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(stderr);
        }
        return log.ToString();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        // false keeps the child's local position, rotation and scale as set rather than preserving
        // its world placement.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static GameObject BuildPopup(string name)
    {
        GameObject popup = new GameObject(name, typeof(RectTransform));
        PopupData data = popup.AddComponent<PopupData>();
        GameObject content = Child(popup, "Content");
        content.AddComponent<Image>().sprite = Sprite.Create("popup", 600, 400);
        GameObject close = Child(popup, "Close");
        // The Close button destroys the popup through PopupData, and the private _content and
        // _button fields are then pointed at the two children by reflection.
        close.AddComponent<Button>().onClick.AddListener(data.DestroySelf);
        typeof(PopupData).GetField("_content", Hidden).SetValue(data, content);
        typeof(PopupData).GetField("_button", Hidden).SetValue(data, close);
        return popup;
    }
}
