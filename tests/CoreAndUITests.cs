// The core systems and UI parts through their own code: LogUtil, PEventSystem, Task, pools, audio, UI, DataConfig, toggles, UIGradient, AtlasImage and PolygonImage.
#define TRACE_LOG
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using P;
using P.UI;
using RaldaDor;
using RaldaDor.Event;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives game code through the stub engine and advances time by hand with
/// EngineLoop.Step; files the tests write go under mDataPath, inherited from GameTest.
/// </summary>
public class CoreAndUITests : GameTest
{
    /// <summary>
    /// One frame at 30 per second; every Step below advances by this much, so frames times FRAME
    /// gives the seconds passed.
    /// </summary>
    private const float FRAME = 1f / 30f;

    /// <summary>
    /// Records the events it gets, as "event param"; a one-shot probe unregisters on its first.
    /// </summary>
    public class EventProbe : MonoBehaviour, IPEventHandler
    {
        /// <summary>
        /// Each entry is the event name, a space, then its parameters joined by commas, e.g.
        /// "GoldChanged 5" for BroadcastEvent(PEvent.GoldChanged, this, 5).
        /// </summary>
        public List<string> Got = new List<string>();
        public bool Once;

        public bool OnEvent(PEvent evt, PEventInfo evtInfo = null)
        {
            Got.Add(evt + " " + string.Join(",", evtInfo.param));
            if (Once)
            {
                // Unregisters from inside the handler while the broadcast is running; the event
                // test expects later handlers of that event to still be called.
                Singleton<PEventSystem>.Instance.UnRegisterEvent(evt, this);
            }
            return true;
        }
    }

    /// <summary>
    /// Reaches BaseUI's protected black mask.
    /// </summary>
    public class MaskedUI : BaseUI
    {
        /// <summary>
        /// AddBlackMask is protected, so this public wrapper lets the test reach it; the first
        /// argument is always true here.
        /// </summary>
        public void Mask(float alpha)
        {
            AddBlackMask(true, alpha);
        }
    }

    /// <summary>
    /// Runs the pointer-click handlers on go directly, with a PointerEventData that has no
    /// EventSystem.
    /// </summary>
    private static void Click(GameObject go)
    {
        ExecuteEvents.Execute(go, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void LogUtilWhitelistsTagsAndLimitsFileWrites()
    {
        List<string> logs = new List<string>();
        Application.LogCallback onLog = (message, stackTrace, type) => logs.Add(message);
        LogUtil.LogTag tag = new LogUtil.LogTag(77, "Parts", "red", 12);
        string path = Path.Combine(mDataPath, "log.txt");
        // LogUtil settings are static and shared by all tests, so the old values are saved here
        // and restored in the finally block.
        bool filter = LogUtil.EnableFilter;
        bool limit = LogUtil.EnableLimitWrite;
        Application.logMessageReceivedThreaded += onLog;
        try
        {
            LogUtil.EnableFilter = true;
            // Logged while the filter is on and tag 77 is not yet added; the assertion expects it
            // never to reach the callback.
            LogUtil.Log(77, "hidden");
            LogUtil.AddFilter(ref tag);
            // Once the tag is added, the message is formatted to "gold 5" and wrapped in the tag's
            // name, colour and size, as the expected string shows.
            LogUtil.Log(77, "gold {0}", 5);
            LogUtil.EnableFilter = false;
            // The assertion expects this message to be absent from the callback as well.
            LogUtil.Log(77, "filter off");

            LogUtil.EnableWriteLog = true;
            LogUtil.EnableLimitWrite = true;
            // With a limit of two, the file is expected to hold "one", "two" and the error's stack
            // trace line, but not "three".
            LogUtil.MaxErrorMsgCount = 2;
            LogUtil.SetOutputPath(path);
            LogUtil.HandleLog("one", "", UnityEngine.LogType.Log);
            LogUtil.HandleLog("two", "at Pig.Tap", UnityEngine.LogType.Error);
            LogUtil.HandleLog("three", "", UnityEngine.LogType.Log);
        }
        finally
        {
            Application.logMessageReceivedThreaded -= onLog;
            // Closes the log file before the assertions read it back.
            LogUtil.CloseOutput();
            LogUtil.EnableWriteLog = false;
            LogUtil.MaxErrorMsgCount = 256;
            LogUtil.EnableLimitWrite = limit;
            LogUtil.EnableFilter = filter;
            LogUtil.RemoveFilter(77);
        }

        Assert.Equal(new[] { "Parts : <color=red><size=12>gold 5</size></color> " }, logs);
        Assert.Equal(new[] { "one", "two", "at Pig.Tap" }, File.ReadAllLines(path));
    }

    [Fact]
    public void PEventSystemBroadcastsSendsAndUnregisters()
    {
        PEventSystem events = Singleton<PEventSystem>.Instance;
        EventProbe probe = new GameObject("Probe").AddComponent<EventProbe>();
        events.RegisterEvent(PEvent.GoldChanged, probe);
        // Registered twice on purpose: probe.Got expects "GoldChanged 5" only once, so a duplicate
        // registration gives one delivery.
        events.RegisterEvent(PEvent.GoldChanged, probe);
        events.RegisterEvent(PEvent.ProfitChanged, probe);

        EventProbe once = new GameObject("Once").AddComponent<EventProbe>();
        once.Once = true;
        events.RegisterEvent(PEvent.RefreshUnitList, once);
        EventProbe after = new GameObject("After").AddComponent<EventProbe>();
        events.RegisterEvent(PEvent.RefreshUnitList, after);

        events.BroadcastEvent(PEvent.GoldChanged, this, 5);
        // once removes itself while handling the first of these broadcasts, so it records only 1,
        // while after records both 1 and 2.
        events.BroadcastEvent(PEvent.RefreshUnitList, this, 1);
        events.BroadcastEvent(PEvent.RefreshUnitList, this, 2);
        // Sent straight to probe's GameObject for an event probe never registered, and still
        // recorded as "CheckShowFinger 2".
        events.SendEvent(PEvent.CheckShowFinger, probe.gameObject, this, 2);
        events.UnRegisterEvent(PEvent.GoldChanged, probe);
        // After unregistering GoldChanged, 6 is not seen but ProfitChanged 7 still is;
        // UnRegisterEvents then drops the rest, so 8 is not seen.
        events.BroadcastEvent(PEvent.GoldChanged, this, 6);
        events.BroadcastEvent(PEvent.ProfitChanged, this, 7);
        events.UnRegisterEvents(probe);
        events.BroadcastEvent(PEvent.ProfitChanged, this, 8);

        Assert.Equal(new[] { "GoldChanged 5", "CheckShowFinger 2", "ProfitChanged 7" }, probe.Got);
        Assert.Equal(new[] { "RefreshUnitList 1" }, once.Got);
        Assert.Equal(new[] { "RefreshUnitList 1", "RefreshUnitList 2" }, after.Got);
    }

    [Fact]
    public void TaskPausesStopsAndStopAllKeepsIgnoredTasks()
    {
        int[] steps = new int[2];
        IEnumerator Count(int i)
        {
            while (true)
            {
                steps[i]++;
                yield return null;
            }
        }
        TaskManager manager = TaskManager.Instance;
        Task killed = manager.CreateTask(Count(0));
        // The two true arguments make this a task that StopAllTask leaves running, as the final
        // asserts check.
        Task kept = manager.CreateTask(Count(1), true, true);
        bool? finished = null;
        killed.Finished = stopped => finished = stopped;

        killed.Pause();
        EngineLoop.Step(FRAME);
        // The count is 1 after the paused frame; Unpause plus one more frame raises it to 2, and
        // StopAllTask holds it there.
        Assert.Equal(1, steps[0]);
        killed.Unpause();
        EngineLoop.Step(FRAME);
        manager.StopAllTask();
        EngineLoop.Step(FRAME);

        Assert.Equal(2, steps[0]);
        // Finished was called with true when StopAllTask stopped the task.
        Assert.True(finished);
        Assert.False(killed.Running);
        Assert.True(kept.Running);
        // kept advanced four times over the three frames stepped, and is still running after
        // StopAllTask.
        Assert.Equal(4, steps[1]);
    }

    [Fact]
    public void GameObjectManagerReusesPooledObjectsAndFreesThePool()
    {
        string root = Path.Combine(mDataPath, "Res");
        Directory.CreateDirectory(Path.Combine(root, "Pool"));
        // Prefab text read by PrefabReader: object Coin with one component line setting
        // PreAllocateSize to 2 and IncreaseAllocateSize to 1.
        File.WriteAllText(Path.Combine(root, "Pool", "Coin.prefab"), "Coin\n  + GOPBehaviour PreAllocateSize=2 IncreaseAllocateSize=1\n");
        File.WriteAllText(Path.Combine(root, "Pool", "Spark.prefab"), "Spark\n  + ParticleSystem mStartLifetime=1\n  + ParticlePoolService PreAllocateSize=2\n");
        string shipped = EngineLoop.resourcesPath;
        // Points Resources at the folder just written; the finally block puts the shipped path
        // back.
        EngineLoop.resourcesPath = root;
        try
        {
            GameObjectManager manager = Singleton<GameObjectManager>.Instance;
            GameObject first = manager.GetObject("Pool/Coin", "Gold");
            GameObject second = manager.GetObject("Pool/Coin", "Gold");
            // With false the object is only deactivated and kept, and the next GetObject of the
            // same path hands that same object back, active again.
            manager.DestroyObject(first, false);
            Assert.False(first.activeSelf);
            Assert.Same(first, manager.GetObject("Pool/Coin", "Gold"));
            Assert.True(first.activeSelf);

            manager.DestroyObject(first);
            EngineLoop.Step(FRAME);
            // One frame after first is destroyed it still exists while second is out; once second
            // is destroyed too, the next frame leaves neither.
            Assert.True(first != null);
            manager.DestroyObject(second);
            EngineLoop.Step(FRAME);
            Assert.True(first == null && second == null);
            GameObject fresh = manager.GetObject("Pool/Coin", "Gold");
            Assert.True(fresh != null);
            // The fresh object is built from the prefab again and named after the second argument,
            // "Gold".
            Assert.Equal("Gold", fresh.name);

            Transform parent = new GameObject("Fx").transform;
            ParticlePoolService spark = manager.AddEffect("Pool/Spark", parent);
            manager.GetObject("Pool/Spark");
            spark.Play();
            // 40 frames of 1/30 s make about 1.33 s, more than the one-second mStartLifetime in
            // Spark.prefab, so the effect has ended and been set inactive.
            for (int i = 0; i < 40; i++)
            {
                EngineLoop.Step(FRAME);
            }
            Assert.False(spark.gameObject.activeSelf);
            // AddEffect hands back the pooled effect instead of building another, and Play shows
            // it again within one frame.
            Assert.Same(spark, manager.AddEffect("Pool/Spark", parent));
            spark.Play();
            EngineLoop.Step(FRAME);
            Assert.True(spark.gameObject.activeSelf);
        }
        finally
        {
            EngineLoop.resourcesPath = shipped;
        }
    }

    [Fact]
    public void AudioManagerHonoursSwitchesAndReloadsDestroyedClips()
    {
        AudioManager audio = SingletonMono<AudioManager>.Instance;
        audio.EnableBGM = false;
        // With BGM off, the source gets no clip; setting EnableBGM true then loads "bgm" and plays
        // it.
        audio.PlayAudio("bgm", AudioManager.SoundType.BGM);
        Assert.True(audio.AudioSourceBGM.clip == null);
        audio.EnableBGM = true;
        Assert.Equal("bgm", audio.AudioSourceBGM.clip.name);
        Assert.True(audio.AudioSourceBGM.isPlaying);
        audio.EnableBGM = false;
        Assert.False(audio.AudioSourceBGM.isPlaying);

        audio.PlayAudio("btnclick");
        AudioClip click = audio.AudioSourceSound.clip;
        Assert.True(audio.AudioSourceSound.isPlaying);
        audio.EnableSound = false;
        Assert.False(audio.AudioSourceSound.isPlaying);
        audio.PlayAudio("btnclick");
        // With sound off, PlayAudio does not start the clip.
        Assert.False(audio.AudioSourceSound.isPlaying);

        audio.EnableSound = true;
        audio.PlayAudio("btnclick");
        // The same clip object comes back for the same name.
        Assert.Same(click, audio.AudioSourceSound.clip);
        Object.DestroyImmediate(click);
        audio.PlayAudio("btnclick");
        // After the cached clip is destroyed, PlayAudio gives the source a live clip again.
        Assert.True(audio.AudioSourceSound.clip != null);
        audio.PlayAudio("missing");
        // An unknown name leaves the previous clip on the sound source.
        Assert.Equal("btnclick", audio.AudioSourceSound.clip.name);
    }

    [Fact]
    public void UIManagerCachesRebuildsAndDestroysAllUI()
    {
        UIManager manager = Singleton<UIManager>.Instance;
        // GetUI by name and by type give the same instance, which starts hidden.
        BaseUI tips = manager.GetUI("UIPopupTips");
        Assert.Same(tips, manager.GetUI<UIPopupTips>());
        Assert.False(tips.gameObject.activeSelf);
        Object.Destroy(tips.gameObject);
        EngineLoop.Step(FRAME);
        // The cached panel was destroyed on the last frame, so this call is expected to build a
        // new one.
        BaseUI rebuilt = manager.GetUI("UIPopupTips");
        Assert.True(rebuilt != null);
        Assert.NotSame(tips, rebuilt);
        Assert.Null(manager.GetUI("UIMissing"));

        BaseUI loading = manager.GetUI("UILoading");
        // After DestroyAllUI and one frame, both panels compare equal to null and neither name is
        // held any more.
        manager.DestroyAllUI();
        EngineLoop.Step(FRAME);
        Assert.True(rebuilt == null && loading == null);
        Assert.False(manager.ContainsUI("UIPopupTips") || manager.ContainsUI("UILoading"));
    }

    [Fact]
    public void BlackMaskDimsBehindThePanelAndClosesItOnClick()
    {
        GameObject go = new GameObject("MaskedUI");
        go.AddComponent<RectTransform>();
        // Content is the only child before the mask is added; the mask then takes index 0, ahead
        // of it.
        new GameObject("Content").transform.SetParent(go.transform);
        MaskedUI ui = go.AddComponent<MaskedUI>();
        ui.Mask(0.5f);
        // The second call adds no second mask and keeps the first alpha: two children in all, and
        // the colour is black at 0.5.
        ui.Mask(0.9f);

        Transform mask = go.transform.GetChild(0);
        Assert.Equal("BlackMask", mask.name);
        Assert.Equal(2, go.transform.childCount);
        Assert.Equal(new Color(0, 0, 0, 0.5f), mask.GetComponent<Image>().color);
        // Clicking the mask closes the panel, and after a frame the MaskedUI is destroyed.
        Click(mask.gameObject);
        EngineLoop.Step(FRAME);
        Assert.True(ui == null);
    }

    [Fact]
    public void DataConfigReadsBMSByVersionAndPricesUnits()
    {
        DataConfig config = Singleton<DataConfig>.Instance;
        string bms = "{\"code\":0,\"data\":{\"2.0\":{\"ad\":\"on\"},\"Default\":{\"ad\":\"off\"}}}";
        // The version picks the entry under data: "2.0" has ad on, and "3.0", which is not listed,
        // falls back to "Default" and gives off.
        config.SetBMS(bms, "2.0");
        Assert.Equal("on", config.GetBMSConfig<string>("ad"));
        config.SetBMS(bms, "3.0");
        Assert.Equal("off", config.GetBMSConfig<string>("ad"));
        // This JSON has no code, no Default entry and no ad key, and the expected value is still
        // "off".
        config.SetBMS("{\"data\":{\"2.0\":{}}}", "3.0");
        Assert.Equal("off", config.GetBMSConfig<string>("ad"));
        // A missing key gives the default that was passed in, 7.
        Assert.Equal(7, config.GetBMSConfig<int>("missing", 7));

        Assert.Equal("99", config.ConvertNumber(99));
        Assert.Equal("500", config.ConvertNumber(500));
        // 99 and 500 stay whole; 12340 gives 12.34k and 1500000 gives 1.5m, with no trailing zero
        // after the point.
        Assert.Equal("12.34k", config.ConvertNumber(12340));
        Assert.Equal("1.5m", config.ConvertNumber(1500000));
        // Expected costs and profits for unit ids 11 and 21 at the given second arguments; unit 21
        // is expected to have a profit of 0 at 1 and 5 at 2.
        Assert.Equal(140m, config.GetUnitCost(11, 3));
        Assert.Equal(1200m, config.GetUnitCost(21, 1));
        Assert.Equal(6m, config.GetUnitProfit(11, 2));
        Assert.Equal(0m, config.GetUnitProfit(21, 1));
        Assert.Equal(5m, config.GetUnitProfit(21, 2));
    }

    [Fact]
    public void PToggleGroupSelectsOnClickAndReportsGreyToggles()
    {
        GameObject Toggle(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<Image>();
            foreach (string child in new[] { "Down", "UnDown" })
            {
                GameObject state = new GameObject(child);
                state.transform.SetParent(go.transform);
                state.AddComponent<Image>();
                GameObject value = new GameObject("Value");
                value.transform.SetParent(state.transform);
                value.AddComponent<Text>();
            }
            return go;
        }
        // Each toggle needs Down and UnDown children, each with an Image and a Value Text, as the
        // local Toggle function builds them.
        PToggleGroup group = new PToggleGroup();
        List<string> calls = new List<string>();
        group.onValueChanged = i => calls.Add("changed " + i);
        group.onInteractableClicked = i => calls.Add("grey " + i);
        GameObject first = Toggle("First");
        GameObject second = Toggle("Second");
        group.AddToggle(first);
        group.AddToggle(second);

        group.Select(1);
        // Selecting the already selected index again raises no second changed call.
        group.Select(1);
        Click(first);
        group.SetLabel(1, "Shop");
        // Greys toggle 1, with its label wrapped in grey markup; clicking it then reports "grey 1"
        // instead of changing the selection.
        group.SetToggleGray(1, true, true);
        Click(second);
        Assert.Equal("<color=#808080FF>Shop</color>", second.transform.Find("UnDown/Value").GetComponent<Text>().text);
        // Un-greying puts the plain label back, while Down stays shown only on the last real
        // selection, index 0.
        group.SetToggleGray(1, false, true);

        Assert.Equal(new[] { "changed 1", "changed 0", "grey 1" }, calls);
        Assert.True(first.transform.Find("Down").gameObject.activeSelf);
        Assert.False(second.transform.Find("Down").gameObject.activeSelf);
        Assert.Equal("Shop", second.transform.Find("UnDown/Value").GetComponent<Text>().text);
        Assert.Equal("Shop", group.GetLabel(1));
    }

    [Fact]
    public void UIGradientColoursAlongItsAxisAndMirrors()
    {
        Color32 red = new Color32(255, 0, 0, 255);
        Color32 blue = new Color32(0, 0, 255, 255);
        VertexHelper Quad()
        {
            VertexHelper vh = new VertexHelper();
            foreach (Vector2 p in new[] { new Vector2(-50, -50), new Vector2(-50, 50), new Vector2(50, 50), new Vector2(50, -50) })
            {
                vh.AddVert(new UIVertex { position = p, color = Color.white });
            }
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
            return vh;
        }
        UIVertex Vert(VertexHelper vh, int i)
        {
            UIVertex v = new UIVertex();
            vh.PopulateUIVertex(ref v, i);
            return v;
        }
        GameObject go = new GameObject("Gradient");
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        UIGradient gradient = go.AddComponent<UIGradient>();
        gradient.StartColor = red;
        gradient.EndColor = blue;

        VertexHelper plain = Quad();
        gradient.ModifyMesh(plain);
        // Vertical by default: the two vertices at y -50 get StartColor red and the two at y 50
        // get EndColor blue.
        Assert.Equal(new[] { red, blue, blue, red }, new[] { 0, 1, 2, 3 }.Select(i => Vert(plain, i).color));

        gradient.Horizontal = true;
        gradient.MirrorEffect = true;
        VertexHelper mirrored = Quad();
        // Mirrored horizontally, the quad is split at x 0 into two halves, giving 6 vertices: red
        // at both outer edges and blue along the middle.
        gradient.ModifyMesh(mirrored);
        Assert.Equal(6, mirrored.currentVertCount);
        Assert.Equal(new[] { red, red, blue, blue, red, red }, Enumerable.Range(0, 6).Select(i => Vert(mirrored, i).color));
        Assert.Equal(new[] { -50f, -50f, 0f, 0f, 50f, 50f }, Enumerable.Range(0, 6).Select(i => Vert(mirrored, i).position.x));
        List<UIVertex> stream = new List<UIVertex>();
        mirrored.GetUIVertexStream(stream);
        // 12 indices make four triangles, two for each half.
        Assert.Equal(12, stream.Count);

        go.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(0, 0), new Rect(0, 0, 40, 20), Vector2.zero);
        gradient.SetNativeSize();
        // With MirrorEffect and Horizontal on, the native size doubles the sprite's width from 40
        // to 80; with the mirror off it is 40 by 20.
        Assert.Equal(new Vector2(80, 20), go.GetComponent<RectTransform>().sizeDelta);
        gradient.MirrorEffect = false;
        gradient.SetNativeSize();
        Assert.Equal(new Vector2(40, 20), go.GetComponent<RectTransform>().sizeDelta);
    }

    [Fact]
    public void AtlasImageSavesItsAtlasNameBeforeItHasASprite()
    {
        AtlasImage image = new GameObject("Icon").AddComponent<AtlasImage>();
        Atlas atlas = new Atlas { name = "Icons", sprites = new List<Sprite>() };
        image.atlas = atlas;

        image.SaveAtlasName();
        // Given "Icons$pig" after SaveAtlasName, the image keeps the same atlas object and stores
        // only "pig" as its sprite name.
        image.spriteName = "Icons$pig";

        Assert.Same(atlas, image.atlas);
        Assert.Equal("pig", image.spriteName);
    }

    [Fact]
    public void PolygonImageTakesHitsOnlyInsideItsPolygon()
    {
        GameObject go = new GameObject("Shape");
        go.AddComponent<RectTransform>();
        PolygonImage image = go.AddComponent<PolygonImage>();
        // The PolygonCollider2D is already on the object once PolygonImage is added; its points
        // make a triangle with corners (-1,-1), (1,-1) and (0,1).
        go.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(0, 1) };
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        camera.orthographic = true;

        Assert.True(image.raycastTarget);
        // The screen point (360, 640) is expected to fall inside the triangle, while (360, 1200)
        // and (700, 600) fall outside.
        Assert.True(image.IsRaycastLocationValid(new Vector2(360, 640), camera));
        Assert.False(image.IsRaycastLocationValid(new Vector2(360, 1200), camera));
        Assert.False(image.IsRaycastLocationValid(new Vector2(700, 600), camera));
    }
}
