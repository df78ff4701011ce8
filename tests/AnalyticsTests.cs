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
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

    [Fact]
    public void Launch_SendsInstallAndLogin_PlaySendsStart_NextLaunchOnlyLogin()
    {
        using AnalyticsServer server = new AnalyticsServer();
        string data;
        using (HostSession game = new HostSession(7, endpoint: server.Endpoint))
        {
            data = game.DataPath;
            game.Send("click Play");
            game.Quit();
        }
        JObject[] first = Events(server, 3);
        Assert.Equal(new[] { "i", "l", "c" }, first.Select(e => (string)e["e"]));
        string user = (string)first[0]["u"];
        Assert.NotEmpty(user);
        Assert.All(first, e =>
        {
            Assert.Equal(user, (string)e["u"]);
            Assert.Equal("com.example.hexagonboard", (string)e["a"]);
            Assert.Equal("1", (string)e["s"]["i"]);
        });
        Assert.Equal("game", (string)first[2]["d"]["ev"]);
        Assert.Equal("start", (string)first[2]["p"]["type"]);

        using (HostSession again = new HostSession(7, endpoint: server.Endpoint, dataPath: data))
        {
            again.Quit();
        }
        JObject[] all = Events(server, 4);
        Assert.Equal(4, all.Length);
        Assert.Equal("l", (string)all[3]["e"]);
        Assert.Equal(user, (string)all[3]["u"]);
    }

    [Fact]
    public void FailedEvents_AreSavedEncryptedOnPauseAndQuit_AndSentFirstOnTheNextRun()
    {
        string data, buffer;
        using (HostSession offline = new HostSession(7))
        {
            data = offline.DataPath;
            buffer = Path.Combine(data, "brasabex_buffer");
            Assert.Equal(0, new FileInfo(buffer).Length);
            offline.Send("pause");
            Assert.True(new FileInfo(buffer).Length > 0);
            offline.Send("resume");
            offline.Quit();
        }
        string saved = File.ReadAllText(buffer);
        Assert.NotEmpty(saved.Trim());
        Assert.DoesNotContain("hexagonboard", saved);
        Assert.DoesNotContain("{", saved);

        using AnalyticsServer server = new AnalyticsServer();
        using (HostSession online = new HostSession(7, endpoint: server.Endpoint, dataPath: data))
        {
            online.Quit();
        }
        JObject[] events = Events(server, 3);
        Assert.Equal(new[] { "i", "l", "l" }, events.Select(e => (string)e["e"]));
        Assert.True((long)events[0]["t"] <= (long)events[2]["t"]);
        Assert.True((long)events[1]["t"] <= (long)events[2]["t"]);
    }

    [Fact]
    public void GAInit_ConfigMissingAnIdentity_LogsErrorAndStartsNoSdk()
    {
        NewDataFolder();
        int adapters = UnityEngine.Object.FindObjectsOfType<SceneAdapter>().Length;
        string log = CaptureLog(() =>
        {
            GA.Init(new GAConfig().SetUserId("u").SetApplicationVersion("1"));
            GA.Init(new GAConfig().SetApplicationId("a").SetApplicationVersion("1"));
            GA.Init(new GAConfig().SetApplicationId("a").SetUserId("u"));
        });
        Assert.Contains("does not provide an application identifier", log);
        Assert.Contains("does not provide a unique user identifier", log);
        Assert.Contains("does not provide an Application Version", log);
        Assert.Equal(3, Regex.Matches(log, "Invalid configuration provided").Count);
        Assert.Equal(adapters, UnityEngine.Object.FindObjectsOfType<SceneAdapter>().Length);
    }

    [Fact]
    public void Events_CarrySessionDetailsAndPayloadAdditions_AndANewSessionLogsIn()
    {
        NewDataFolder();
        FieldInfo storageField = typeof(GAnalytics).GetField("m_storage", Hidden);
        object savedStorage = storageField.GetValue(null);
        DictionaryFile store = new DictionaryFile("brasabex_store", string.Empty, string.Empty);
        storageField.SetValue(null, store);
        using AnalyticsServer server = new AnalyticsServer();
        int built = 0;
        GAConfig config = new GAConfig().SetApplicationId("app").SetUserId("user").SetApplicationVersion("2.1")
            .AddToPayload("level", () => (++built).ToString()).AddToPayload("type", () => "added");
        config.AnalyticsEndpoint = server.Endpoint;
        GAnalytics analytics = new GAnalytics(config);
        SceneAdapter adapter = (SceneAdapter)typeof(GAnalytics).GetField("m_adapter", Hidden).GetValue(analytics);
        try
        {
            Dictionary<string, string> parameters = new Dictionary<string, string> { ["type"] = "start" };
            analytics.TrackEvent("game", parameters);
            analytics.TrackRevenue(250, new Dictionary<string, string> { ["sku"] = "gold" });
            JObject[] events = Pump(server, 4);
            Assert.Equal(new[] { "i", "l", "c", "r" }, events.Select(e => (string)e["e"]));
            Assert.All(events, e =>
            {
                Assert.Equal("user", (string)e["u"]);
                Assert.Equal("app", (string)e["a"]);
                Assert.Equal("1", (string)e["s"]["i"]);
                Assert.True(long.Parse((string)e["s"]["st"]) >= 0);
                Assert.Equal("2.1", (string)e["d"]["app_version"]);
            });
            Assert.Equal(JTokenType.Null, events[1]["p"].Type);
            Assert.Equal("game", (string)events[2]["d"]["ev"]);
            Assert.True(JToken.DeepEquals(JObject.Parse("{'type':'start','level':'1'}"), events[2]["p"]));
            Assert.False(parameters.ContainsKey("level"));
            Assert.Equal("250", (string)events[3]["d"]["amount"]);
            Assert.True(JToken.DeepEquals(JObject.Parse("{'sku':'gold','level':'2','type':'added'}"), events[3]["p"]));

            Pause(adapter, true);
            Pause(adapter, false);
            analytics.TrackEvent("after", null);
            events = Pump(server, 5);
            Assert.Equal("after", (string)events[4]["d"]["ev"]);
            Pause(adapter, true);
            store.SetLong("_lastSessionEndtime", global::Util.GetTime() - 600);
            Pause(adapter, false);
            events = Pump(server, 6);
            Assert.Equal("l", (string)events[5]["e"]);
            Assert.Equal("2", (string)events[5]["s"]["i"]);
        }
        finally
        {
            typeof(SceneAdapter).GetMethod("OnApplicationQuit", Hidden).Invoke(adapter, null);
            storageField.SetValue(null, savedStorage);
        }
    }

    [Fact]
    public void SessionCounter_KeepsTheNumberWithinTenMinutes_CountsUpAfter()
    {
        NewDataFolder();
        SessionCounter first = new SessionCounter(new DictionaryFile("sessions", string.Empty, string.Empty));
        Assert.Equal(1, first.SessionNumber);
        first.EndSession();
        DictionaryFile store = new DictionaryFile("sessions", string.Empty, string.Empty);
        Assert.Equal(1, new SessionCounter(store).SessionNumber);
        store.SetLong("_lastSessionEndtime", global::Util.GetTime() - 600);
        SessionCounter later = new SessionCounter(store);
        Assert.Equal(2, later.SessionNumber);
        later.EndSession();
        Assert.Equal(2, new SessionCounter(new DictionaryFile("sessions", string.Empty, string.Empty)).SessionNumber);
    }

    [Fact]
    public void RenderGameObjects_GivesTexturesOfTheAskedSizesInOrder_AndCleansUp()
    {
        GameObject camera = MainCamera();
        GameObject a = new GameObject("RenderA");
        a.AddComponent<SpriteRenderer>();
        GameObject b = new GameObject("RenderB");
        Texture2D[] textures = null;
        new GameObjectRenderer().RenderGameObjectsToTexture2D(new[] { a, b },
            new[] { new Rect(0, 0, 100, 80), new Rect(0, 0, 64, 32) }, t => textures = t);
        Frames(20, () => textures != null);
        Assert.Equal(new[] { (100, 80), (64, 32) }, textures.Select(t => (t.width, t.height)));
        Assert.Null(GameObject.Find("_GameObjectRenderer"));
        Assert.Null(GameObject.Find("_GameObjectRendererCamera"));
        Assert.Null(GameObject.Find("RenderA(Clone)"));
        Assert.Null(GameObject.Find("RenderB(Clone)"));
        Assert.True(a != null && b != null);
        UnityEngine.Object.Destroy(a);
        UnityEngine.Object.Destroy(b);
        UnityEngine.Object.Destroy(camera);
    }

    [Fact]
    public void RenderEndGameImage_Gives600Square_AndRemovesCameraAndCopy()
    {
        GameObject card = Resources.MakeAsset(new GameObject("EndCard", typeof(RectTransform), typeof(Canvas)));
        Child(card, "Title");
        Text message = Child(card, "Message").AddComponent<Text>();
        Texture2D image = null;
        SceneAttachment.AttachCoroutine(new GameObjectRenderer().RenderEndGameImage(card, "Score 120", t => image = t));
        Frames(20, () => image != null);
        Assert.Equal((600, 600), (image.width, image.height));
        Assert.Null(GameObject.Find("_CaptureCamera"));
        Assert.Null(GameObject.Find("EndCard(Clone)"));
        Assert.Equal("", message.text);
    }

    [Fact]
    public void CreatePopup_FallsBackToASceneObjectNamedPopup_ElseLogsErrorAndReturnsNull()
    {
        PopupManager.SetPrefab(null);
        GameObject popup = null;
        string log = CaptureLog(() => popup = PopupManager.CreatePopup(new GameObject("Reward", typeof(RectTransform))));
        Assert.Null(popup);
        Assert.Contains("Could not find the Popup prefab! Failed creating popup for Reward", log);
        log = CaptureLog(() => popup = PopupManager.CreatePopup(OverridePopupPrefab: Resources.MakeAsset(new GameObject("Plain"))));
        Assert.Null(popup);
        Assert.Contains("does not contain the PopupData", log);

        GameObject inScene = BuildPopup("Popup");
        popup = PopupManager.CreatePopup();
        Assert.Equal("Popup(Clone)", popup.name);
        Assert.Same(inScene, PopupManager.PopupPrefab);
        UnityEngine.Object.Destroy(popup);
        UnityEngine.Object.Destroy(inScene);
        PopupManager.SetPrefab(null);
    }

    [Fact]
    public void CreatePopup_UsesDefaultOrOverridePrefab_AndReplacesContentAndButton()
    {
        GameObject prefab = Resources.MakeAsset(BuildPopup("Popup"));
        PopupManager.SetPrefab(prefab);
        GameObject plain = PopupManager.CreatePopup();
        GameObject special = PopupManager.CreatePopup(OverridePopupPrefab: Resources.MakeAsset(BuildPopup("Special")));
        Assert.Equal("Popup(Clone)", plain.name);
        Assert.NotNull(plain.GetComponent<PopupData>());
        Assert.Equal("Special(Clone)", special.name);
        Assert.Same(prefab, PopupManager.PopupPrefab);

        GameObject content = new GameObject("Reward", typeof(RectTransform));
        GameObject button = new GameObject("Claim", typeof(RectTransform), typeof(Button));
        GameObject custom = PopupManager.CreatePopup(content, null, button);
        PopupData data = custom.GetComponent<PopupData>();
        Assert.Same(content, data.Content);
        Assert.Same(button, data.Button);
        Assert.Equal(new[] { "Reward", "Claim" }, Enumerable.Range(0, custom.transform.childCount).Select(i => custom.transform.GetChild(i).gameObject.name));
        foreach (GameObject popup in new[] { plain, special, custom })
        {
            UnityEngine.Object.Destroy(popup);
        }
        PopupManager.SetPrefab(null);
    }

    [Fact]
    public void PopupButton_RunsOutro_ClosesOnlyAfterTheDropIn()
    {
        if (Resources.Load("Services/Audio/AudioDict") == null)
        {
            Resources.Register("Services/Audio/AudioDict", Resources.MakeAsset(new GameObject("AudioDict", typeof(AudioDict))));
        }
        GameObject button = new GameObject("Claim", typeof(RectTransform), typeof(Button));
        int outros = 0;
        GameObject popup = PopupManager.CreatePopup(null, () => outros++, button, Resources.MakeAsset(BuildPopup("Popup")));
        Frames(2);
        button.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, outros);
        Frames(90);
        Assert.True(popup != null);
        button.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, outros);
        Frames(60);
        Assert.True(popup == null);
    }

    private static JObject[] Events(AnalyticsServer server, int count)
    {
        return server.WaitFor(count).Select(line =>
        {
            Match m = Regex.Match(line, @"^event (\w) t=(\d+) u=(\S*) a=(\S*) s=(\{.*?\}) d=(\{.*\}) p=(.*)$");
            Assert.True(m.Success, line);
            return new JObject
            {
                ["e"] = m.Groups[1].Value, ["t"] = long.Parse(m.Groups[2].Value), ["u"] = m.Groups[3].Value, ["a"] = m.Groups[4].Value,
                ["s"] = JObject.Parse(m.Groups[5].Value), ["d"] = JObject.Parse(m.Groups[6].Value), ["p"] = JToken.Parse(m.Groups[7].Value)
            };
        }).ToArray();
    }

    // Runs frames until the server printed count events and no request is left in flight.
    private static JObject[] Pump(AnalyticsServer server, int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while ((server.Events.Length < count || EngineLoop.PendingRequests > 0) && clock.ElapsedMilliseconds < 10000)
        {
            EngineLoop.Tick();
            Thread.Sleep(1);
        }
        Frames(2);
        return Events(server, count);
    }

    private static void Pause(SceneAdapter adapter, bool paused)
    {
        typeof(SceneAdapter).GetMethod("OnApplicationPause", Hidden).Invoke(adapter, new object[] { paused });
    }

    private static void Frames(int count, Func<bool> done = null)
    {
        for (int i = 0; i < count && (done == null || !done()); i++)
        {
            EngineLoop.Tick();
        }
    }

    private static void NewDataFolder()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("analytics").FullName);
    }

    private static string CaptureLog(Action action)
    {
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

    private static GameObject MainCamera()
    {
        GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.AddComponent<Camera>().orthographic = true;
        return go;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static GameObject BuildPopup(string name)
    {
        GameObject popup = new GameObject(name, typeof(RectTransform));
        PopupData data = popup.AddComponent<PopupData>();
        GameObject content = Child(popup, "Content");
        content.AddComponent<Image>().sprite = Sprite.Create("popup", 600, 400);
        Child(content, "Message").AddComponent<Text>();
        GameObject close = Child(popup, "Close");
        close.AddComponent<Button>().onClick.AddListener(data.DestroySelf);
        typeof(PopupData).GetField("_content", Hidden).SetValue(data, content);
        typeof(PopupData).GetField("_button", Hidden).SetValue(data, close);
        return popup;
    }
}
