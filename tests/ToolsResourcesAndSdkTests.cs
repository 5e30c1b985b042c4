// Tools, resources and the SDK through their own code: camera follower, collider relay, weighted picks, Utility, BinarySerialization, the download queue, asset bundles, unzip, Downloader and the SDK over PCImp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using P.Tools;
using PSDK;
using RaldaDor;
using RaldaDor.Tools;
using UBDA;
using UnityEngine;
using Xunit;

public class ToolsResourcesAndSdkTests : GameTest
{
    /// <summary>
    /// Steps frames until done holds (background requests land on a later frame); fails after 5 s.
    /// </summary>
    private static void StepUntil(Func<bool> done, Action frame = null)
    {
        // The limit is measured in wall-clock time rather than game time. The short sleep gives
        // background work a chance to run between steps. When done already holds, no frame is
        // stepped. By default each frame is one engine step of 1/30 s; the Downloader test passes
        // its Update instead.
        DateTime end = DateTime.UtcNow.AddSeconds(5);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            (frame ?? (() => EngineLoop.Step(1 / 30f)))();
            Thread.Sleep(5);
        }
    }

    private string WriteText(string name, string text)
    {
        // Creating the parent folder lets nested names such as src/dir/b.txt be written under
        // mDataPath. The full path is returned.
        string path = Path.Combine(mDataPath, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void CameraFollowerRegistersItsCameraAndGlidesAboveItsFollower()
    {
        GameObject go = new GameObject("Cam");
        Camera camera = go.AddComponent<Camera>();
        CameraFollower follower = go.AddComponent<CameraFollower>();
        PMonoBehaviour target = new GameObject("Target").AddComponent<PMonoBehaviour>();
        target.transform.position = new Vector3(10, 0, 0);

        // 120 steps of 1/30 s give 4 s of game time, enough for the camera to settle within 0.01
        // of 25 above and 25 behind the target at (10, 0, 0). Following makes the camera
        // orthographic and registers it as the e3D camera. Clearing the follower disables the
        // component and switches the camera to perspective with a field of view of 30.
        follower.SetFollower(target);
        for (int i = 0; i < 120; i++)
        {
            EngineLoop.Step(1 / 30f);
        }

        Assert.Same(camera, Singleton<CameraManager>.Instance.GetCamera(ECameraType.e3D));
        Assert.True(camera.orthographic);
        Assert.True((go.transform.position - new Vector3(10, 25, -25)).magnitude < 0.01f);
        follower.SetFollower(null);
        Assert.False(follower.enabled);
        Assert.False(camera.orthographic);
        Assert.Equal(30, camera.fieldOfView);
    }

    [Fact]
    public void ColliderAssistForwardsPhysicsMessagesToTheHandlersSet()
    {
        GameObject go = new GameObject("Trigger");
        ColliderAssist assist = go.AddComponent<ColliderAssist>();
        Collider other = new GameObject("Other").AddComponent<Collider>();
        Collision hit = new Collision();
        List<object> got = new List<object>();
        // Only the trigger-enter and collision-exit handlers are set, so only those two of the six
        // messages may be recorded, in send order. The four messages without a handler must pass
        // without an exception.
        assist.triggerEnterHandler = c => got.Add(c);
        assist.collisionExitHandler = c => got.Add(c);

        foreach (string message in new[] { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" })
        {
            go.SendMessage(message, other);
        }
        foreach (string message in new[] { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" })
        {
            go.SendMessage(message, hit);
        }

        Assert.Equal(new object[] { other, hit }, got);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void RandomHelperPicksDistinctItemsFavouringWeight()
    {
        // Only item 3 has weight, 1000000 against 0 for the rest, so it must be one of the two
        // distinct picks. Asking for as many items as the list holds returns the same list object.
        List<RandomObject> items = Enumerable.Range(0, 5).Select(i => new RandomObject { Weight = i == 3 ? 1000000 : 0 }).ToList();

        List<RandomObject> picked = RandomHelper.GetRandomList(items, 2);

        Assert.Equal(2, picked.Distinct().Count());
        Assert.Contains(items[3], picked);
        Assert.Same(items, RandomHelper.GetRandomList(items, 5));
    }

    [Fact]
    public void UtilityWritesReadsHashesAndDeletesFilesUnderPersistentData()
    {
        byte[] data = Encoding.UTF8.GetBytes("abc");
        Utility.StorageType persistent = Utility.StorageType.Persistent;

        // Folder and file are joined with '/' under mDataPath. The hash is a 32-digit lowercase
        // hex string of the written bytes, and GetFileName drops both the folder and the
        // extension.
        Assert.Equal(mDataPath + "/res/a.bytes", Utility.GetFullPath("res", "a.bytes", persistent));
        Assert.True(Utility.WriteFile(data, "res", "a.bytes", persistent));
        Assert.True(Utility.IsFileExist("res", "a.bytes", persistent));
        Assert.Equal(data, Utility.ReadFile("res", "a.bytes", persistent));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utility.CalculateMD5("res/a.bytes", persistent));
        Assert.Equal("a", Utility.GetFileName("res/a.bytes"));
        Assert.True(Utility.DeleteFile("res", "a.bytes", persistent));
        Assert.Null(Utility.ReadFile("res", "a.bytes", persistent));

        // The typed overloads store the object under the name plus .bytes. A file that does not
        // deserialise reads as null and is deleted.
        Utility.WriteFile("info", new ResourcesInfo { Version = "3" });
        Assert.Equal("3", Utility.ReadFile<ResourcesInfo>("info").Version);
        WriteText("info.bytes", "not a serialized object");
        Assert.Null(Utility.ReadFile<ResourcesInfo>("info"));
        Assert.False(File.Exists(Path.Combine(mDataPath, "info.bytes")));
    }

    [Fact]
    public void UtilityDesRoundTripUsesTheKeysFirstEightCharacters()
    {
        byte[] data = Encoding.UTF8.GetBytes("gold=12345");

        // The two keys differ only after their eighth character, and DES keys are eight bytes.
        // Decrypting with the second key still restores the data, which shows that only the first
        // eight characters are used.
        byte[] secret = Utility.DesEncrypt(data, "raldador-1");

        Assert.NotEqual(data, secret);
        Assert.Equal(data, Utility.DesDecrypt(secret, "raldador-2"));
    }

    [Fact]
    public void UtilityCompareVersionComparesNumbersPartByPart()
    {
        // Parts compare as numbers, so 9 is below 12 and 1.0.10 is above 1.0.9. An empty version
        // compares equal to 1.0.
        Assert.True(Utility.CompareVersion("9", "12") < 0);
        Assert.True(Utility.CompareVersion("1.0.10", "1.0.9") > 0);
        Assert.True(Utility.CompareVersion("2.0.0", "1.0.0") > 0);
        Assert.Equal(0, Utility.CompareVersion("1.2.3", "1.2.3"));
        Assert.Equal(0, Utility.CompareVersion("", "1.0"));
    }

    [Fact]
    public void UtilityUpdateResListHoldsNewAndChangedFilesWithTheirSizes()
    {
        // Entries read name|hash|size. a matches and is left out. b's hash changed, so it is
        // listed with the server's hash and the server's size of 25. c is new and has no size
        // field, so its size is 0. The null sizes dictionary comes back filled through ref.
        ResourcesInfo local = new ResourcesInfo { ResList = new List<string> { "a|111|10", "b|222|20" } };
        ResourcesInfo server = new ResourcesInfo { ResList = new List<string> { "a|111|10", "b|333|25", "c|444" } };
        Dictionary<string, long> sizes = null;

        Dictionary<string, string> update = Utility.GetUpdateResList(local, server, ref sizes);

        Assert.Equal(new Dictionary<string, string> { { "b", "333" }, { "c", "444" } }, update);
        Assert.Equal(new Dictionary<string, long> { { "b", 25 }, { "c", 0 } }, sizes);
    }

    [Fact]
    public void BinarySerializationRoundTripsAndAnswersNullForOtherTypes()
    {
        ResourcesInfo info = new ResourcesInfo { Version = "7", ResList = new List<string> { "a|1|2" } };

        // A ResourcesInfo round-trips through the string form. Bytes read back as another type
        // give null, and serialising a RandomObject gives null rather than throwing.
        ResourcesInfo back = BinarySerialization.DeserializeObject<ResourcesInfo>(BinarySerialization.SerializeObjectToString(info));

        Assert.Equal("7", back.Version);
        Assert.Equal(info.ResList, back.ResList);
        Assert.Null(BinarySerialization.DeserializeObject<List<string>>(BinarySerialization.SerializeObjectToByteArray(info)));
        Assert.Null(BinarySerialization.SerializeObjectToString(new RandomObject()));
    }

    [Fact]
    public void DownloadQueueFetchesALocalFileAndKeepsItWhileRetained()
    {
        string path = WriteText("note.txt", "hello");
        ResourceManager manager = Singleton<ResourceManager>.Instance;
        WWWRequestHandle done = null;
        string error = null;

        WWWRequestHandle handle = manager.RequestWWW(path, h => done = h, h => error = h.error);
        // Progress stays 0 until a frame has run. The completion callback receives this same
        // handle, which is by then done with progress 1.
        Assert.Equal(0, handle.Progress);
        StepUntil(() => done != null || error != null);

        Assert.Null(error);
        Assert.Same(handle, done);
        Assert.True(handle.IsDone);
        Assert.Equal(1, handle.Progress);
        Assert.Equal("hello", handle.RetainAsText());
        Assert.Equal("hello", manager.RetainAsText(path));
        // A second request for a cached path completes on the very next frame with its own handle.
        // Two Release calls are needed before the resource is gone.
        WWWRequestHandle again = manager.RequestWWW(path, h => done = h, null);
        EngineLoop.Step(1 / 30f);
        Assert.Same(again, done);
        manager.Release(path);
        Assert.True(manager.HasResource(path));
        manager.Release(path);
        Assert.False(manager.HasResource(path));
    }

    [Fact]
    public void DownloadQueueAnswersAMissingFileWithItsErrorAndGoesOn()
    {
        ResourceManager manager = Singleton<ResourceManager>.Instance;
        string missing = Path.Combine(mDataPath, "missing.txt");
        WWWRequestHandle failed = null;
        WWWRequestHandle completed = null;
        WWWRequestHandle next = null;

        // The missing file is queued first, so the second file completing shows that the queue
        // moves on after a failure. The failed handle reaches only the error callback, keeps
        // IsDone false and leaves nothing cached.
        manager.RequestWWW(missing, h => completed = h, h => failed = h);
        manager.RequestWWW(WriteText("next.txt", "next"), h => next = h, null);
        StepUntil(() => next != null);

        Assert.Null(completed);
        Assert.NotNull(failed.error);
        Assert.False(failed.IsDone);
        Assert.False(manager.HasResource(missing));
    }

    [Fact]
    public void AssetBundleManagerInitialisesAndAnswersAnAbsentBundleWithItsError()
    {
        // The ResourceManager is created before the bundles are initialised, and initialising
        // finishes in one frame. With an empty manifest set, loading an absent bundle also
        // finishes in one frame with a null asset. The bundle name is lowercased, and the error
        // names its path under mDataPath/AssetBundles.
        Singleton<ResourceManager>.Instance.Create();
        AssetBundleManager bundles = Singleton<AssetBundleManager>.Instance;

        AssetBundleLoadManifestOperation init = bundles.Initialize();
        EngineLoop.Step(1 / 30f);
        Assert.True(init.IsDone());
        bundles.AssetBundleMainfestObject = new AssetBundleManifest();
        AssetBundleLoadAssetOperation load = bundles.LoadAssetAsync("Missing", "Thing", typeof(GameObject));
        EngineLoop.Step(1 / 30f);

        Assert.True(load.IsDone());
        Assert.Null(load.GetAsset<GameObject>());
        Assert.Null(bundles.GetLoadedAssetBundle("missing", out string error));
        Assert.Equal("Failed downloading bundle missing from " + mDataPath + "/AssetBundles/missing: missing is not a valid asset bundle.", error);
        Assert.Null(bundles.LoadAsset("missing", "Thing"));
    }

    [Fact]
    public void ZipUtilityUnzipsOneEntryAFrameWithProgressOrFailsOnAMissingFile()
    {
        WriteText("src/a.txt", "alpha");
        WriteText("src/dir/b.txt", "beta!");
        string zip = Path.Combine(mDataPath, "res.zip");
        System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(mDataPath, "src"), zip);
        string target = Path.Combine(mDataPath, "out");
        ClassWrapper<bool> result = new ClassWrapper<bool>();
        List<string> progress = new List<string>();
        int starts = 0;

        // The two entries hold 5 bytes each, 10 in all. Progress therefore reports 5/10 and then
        // 10/10, one entry per MoveNext, and the start callback runs once.
        IEnumerator unzip = ZipUtility.UnzipAsync(zip, target, result, (now, all) => progress.Add(now + "/" + all), () => starts++);
        int frames = 0;
        while (unzip.MoveNext())
        {
            frames++;
        }

        Assert.True(result.Value);
        Assert.Equal(1, starts);
        Assert.Equal(new[] { "5/10", "10/10" }, progress);
        Assert.Equal(2, frames);
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "a.txt")));
        Assert.Equal("beta!", File.ReadAllText(Path.Combine(target, "dir", "b.txt")));

        // A missing archive sets the result to false without calling the start callback, so starts
        // stays at 1. A null progress callback is accepted.
        IEnumerator missing = ZipUtility.UnzipAsync(Path.Combine(mDataPath, "none.zip"), target, result, null, () => starts++);
        while (missing.MoveNext())
        {
        }
        Assert.False(result.Value);
        Assert.Equal(1, starts);
    }

    [Fact]
    public void DownloaderWritesALocalFileAnewOrResumesIt()
    {
        // The fixed seed keeps the 200000 random bytes the same on every run.
        byte[] data = new byte[200000];
        new System.Random(1).NextBytes(data);
        string source = Path.Combine(mDataPath, "source.bin");
        File.WriteAllBytes(source, data);
        string target = Path.Combine(mDataPath, "dl", "target.bin");
        Downloader downloader = new Downloader();
        string written = null;
        Exception failure = null;
        downloader.OnDownloadCompleted = (url, path) => written = path;
        downloader.OnDownloadFailed = (url, e) => failure = e;
        Directory.CreateDirectory(Path.GetDirectoryName(target));

        // The target starts longer than the source, holding 300000 zero bytes. A download without
        // resume must leave exactly the source's bytes.
        File.WriteAllBytes(target, new byte[300000]);
        downloader.DownloadFileAsync(source, false, target);
        StepUntil(() => written != null || failure != null, downloader.Update);
        Assert.Null(failure);
        Assert.Equal(target, written);
        Assert.Equal(data, File.ReadAllBytes(target));

        File.WriteAllBytes(target, data.Take(50000).ToArray());
        written = null;
        downloader.DownloadFileAsync("file://" + source, true, target);
        StepUntil(() => written != null || failure != null, downloader.Update);
        Assert.Null(failure);
        Assert.Equal(data, File.ReadAllBytes(target));
        Assert.Equal(data.Length, downloader.DownloadTask.totalBytes);

        // A missing source must reach OnDownloadFailed as a FileNotFoundException.
        downloader.DownloadFileAsync(Path.Combine(mDataPath, "none.bin"), false, target);
        StepUntil(() => failure != null, downloader.Update);
        Assert.IsType<FileNotFoundException>(failure);
    }

    /// <summary>
    /// Records every SDK answer that reaches the listener object.
    /// </summary>
    private class Recorder : SDKListener
    {
        /// <summary>
        /// Each status is cast to ADStatus so that the recorded answer carries its name.
        /// Extend-function answers are ignored.
        /// </summary>
        public readonly List<string> Answers = new List<string>();
        public override void OnInitSuccess() => Answers.Add("init");
        public override void OnExitSuccess() => Answers.Add("exit");
        public override void OnRewardAd(ADResult result) => Answers.Add("reward " + (ADStatus)result.status);
        public override void OnForceAd(ADResult result) => Answers.Add("force " + (ADStatus)result.status);
        public override void OnBannerAd(ADResult result) => Answers.Add("banner " + (ADStatus)result.status);
        public override void OnExtendFunc(LitJson.JsonData json) { }
    }

    [Fact]
    public void SdkOverPcImpInitsAnswersAdsAndReports()
    {
        // The listener and the callback handler share one object. One engine step runs before any
        // request, and init must be the first answer recorded.
        GameObject sdk = new GameObject("SDK");
        Recorder recorder = sdk.AddComponent<Recorder>();
        SDKCallBackHandler handler = sdk.AddComponent<SDKCallBackHandler>();
        SDKManager manager = Singleton<SDKManager>.Instance;
        bool rewarded = false;
        bool forced = false;
        EngineLoop.Step(1 / 30f);

        // Under PCImp both ads answer Skipped, yet their callbacks still run. Only the first
        // banner answers, because IsStopBannerAd is set before the second.
        manager.ShowRewardAd(() => rewarded = true, null);
        manager.ShowForceAd(0, () => forced = true);
        manager.ShowBannerAd(0, 1);
        manager.IsStopBannerAd = true;
        manager.ShowBannerAd(0, 1);
        manager.Exit();
        ReportSender.SendReport(UbdaEvents.unlock.unlockLevel, false, "关卡-1");
        manager.ReportEvent("show", "AutoClick", "{0}s", false, 60);

        Assert.True(handler.IsInited);
        Assert.Equal(new[] { "init", "reward Skipped", "force Skipped", "banner Show", "exit" }, recorder.Answers);
        Assert.True(rewarded);
        Assert.True(forced);
        // The force ad leaves ForceAdTime equal to the current real time and timeScale at 1. The
        // version code config reads Application.version, and both report calls must raise nothing.
        Assert.Equal(Time.realtimeSinceStartup, manager.ForceAdTime);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(Application.version, manager.GetConfig(ConfigType.VersionCode));
        Assert.Empty(mExceptions);
    }
}
