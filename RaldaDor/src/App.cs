/*
 * Drives startup as a chain of coroutines. After base init it sets frame rate, sleep and tween
 * capacity, creates the resource manager and runs the resource check task. It then waits for the
 * SDK callback handler to report initialization, removes the update screen and starts the game.
 * The resource helpers share mLocalInfo, mServerInfo and mLocalInfoMap: they read the local
 * version file and the server list, diff them with Utility.GetUpdateResList, copy or download only
 * the changed bundles and write the merged list back. Results leave the coroutines through
 * ClassWrapper<bool>, since iterator methods cannot take ref or out parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using P.Tools;
using RaldaDor;
using PSDK;
using UnityEngine;
using UnityEngine.Networking;

public class App : BaseApp
{
    /// <summary>
    /// 加载升级界面相关
    /// </summary>
    UIUpdating mUpdatingUI;

    /// <summary>
    /// Version list read from the local version file. It is replaced by an empty ResourcesInfo when
    /// reading fails, and overwritten with the merged result after copying or downloading.
    /// </summary>
    ResourcesInfo mLocalInfo;
    /// <summary>
    /// Version list taken from the export folder's BundleVersion in the editor path, or from the
    /// remote BundleVersion file.
    /// </summary>
    ResourcesInfo mServerInfo;
    /// <summary>
    /// Maps each file name to the rest of its version entry, the part after the first '|'. It is
    /// filled from mLocalInfo, updated as each download completes, and is the source for the
    /// ResList written back.
    /// </summary>
    Dictionary<string, string> mLocalInfoMap = new Dictionary<string, string>();

    protected override void OnInitCompleted()
    {
        base.OnInitCompleted();
        // EnterGameProgress runs as a task so the whole startup sequence can wait across frames.
        SingletonMono<TaskManager>.Instance.CreateTask(EnterGameProgress());
    }

    IEnumerator EnterGameProgress()
    {
        // Log InitLogUtilHelper
        LogUtilHelper.InitLogUtil();

        //——设置帧率
        Application.targetFrameRate = 30;
        // Keeps the screen awake through the long unzip and download steps.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Turns on DOTween recycling and safe mode with verbose logging, and reserves room for 200
        // tweeners and 10 sequences.
        DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(200, 10);

        Singleton<ResourceManager>.Instance.Create();

        //检测资源
        Task checkResourcesTask = SingletonMono<TaskManager>.Instance.CreateTask(CheckResources());
        // The task is yielded and then polled through Running, so SDK setup only begins after the
        // resource check has finished.
        yield return checkResourcesTask;
        while (checkResourcesTask.Running)
        {
            yield return null;
        }
        // The SDK handler is added only at this point, and the loop spins until it reports
        // IsInited; there is no timeout.
        SDKCallBackHandler sdk = CachedGameObject.AddComponent<SDKCallBackHandler>();
        while (!sdk.IsInited)
        {
            yield return null;
        }

        //——销毁更新界面
        if (mUpdatingUI != null)
        {
            // The field is checked rather than the property, because reading UpdatingUI would
            // instantiate the screen only to destroy it.
            UpdatingUI.DestroySelf();
        }

        // 起手展示
        Singleton<MainCtrl>.Instance.StartGame();
        yield return null;
    }

    /// <summary>
    /// Shows a preparing message unless an earlier step broke off with an error. It then attaches
    /// an SDK callback handler and waits frame by frame until the AssetBundleManager initialization
    /// reports IsDone.
    /// </summary>
    IEnumerator LoadingGame(bool bErrorBreak)
    {
        if (!bErrorBreak)
        {
            UpdatingUI.ShowProgress("正在准备进入游戏...", 0.5f);
        }
        yield return null;

        // SDK
        gameObject.AddComponent<SDKCallBackHandler>();

        // init localpkg

        var initOperation = Singleton<AssetBundleManager>.Instance.Initialize();
        while (!initOperation.IsDone())
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Creates the update screen on first access from the UIUpdating prefab in Resources. It is
    /// parented under the Canvas2D child with unit scale and zero position, kept inactive until
    /// Show, and Init is run on it. Later reads return the same instance.
    /// </summary>
    UIUpdating UpdatingUI
    {
        get
        {
            if (mUpdatingUI == null)
            {
                GameObject t = GameObject.Instantiate(Resources.Load<GameObject>("UIUpdating"));
                if (t != null)
                {
                    Transform c2d = transform.Find("Canvas2D");
                    t.transform.SetParent(c2d);
                    t.transform.localScale = Vector3.one;
                    t.transform.localPosition = Vector3.zero;
                    t.SetActive(false);
                    mUpdatingUI = t.GetComponent<UIUpdating>();
                    if (mUpdatingUI != null)
                    {
                        mUpdatingUI.Init();
                    }
                }
            }
            return mUpdatingUI;
        }
    }

    private string mBundleLanguage;
    /// <summary>
    /// Taken by ResUnzip from the first line of the version text asset; its last dot-separated part
    /// is compared with the local list's Version.
    /// </summary>
    private string mPackageVersion;
    /// <summary>
    /// Second line of the version text asset; selects which MultiLanguageResMap entry is copied
    /// from the server list after a download.
    /// </summary>
    private string mPackageLanguage;

    public string CDN_URL
    {
        get { return string.Empty; }
    }

    IEnumerator CheckResources()
    {
        yield return null;
    }

    /// <summary>
    /// Editor path that mirrors bundles from the project's AssetBundles export folder into abPath
    /// instead of downloading them. bSuccessful is a value parameter, so what the callbacks record
    /// never reaches the caller.
    /// </summary>
    IEnumerator ResEditorLogic(string versionFile, string abPath, bool bSuccessful)
    {
        if (File.Exists(versionFile))
        {
            bool bCompleted = false;
            // The same delegate serves as both the success and the error callback, so the flag
            // lets the loop below wait for whichever one fires.
            ResManagerEventDelegate onComplete = (WWWRequestHandle dele) =>
            {
                bCompleted = true;
                bSuccessful = string.IsNullOrEmpty(dele.error);
                if (bSuccessful)
                {
                    mLocalInfo = BinarySerialization.DeserializeObject<ResourcesInfo>(dele.RetainAsBytes());
                }
            };
            Singleton<ResourceManager>.Instance.RequestWWW(Utility.ConverWWWUrl(versionFile), onComplete, onComplete);
            while (!bCompleted)
            {
                yield return null;
            }

            // The second callback stores the export folder's list in mServerInfo rather than
            // mLocalInfo.
            onComplete = (WWWRequestHandle dele) =>
            {
                bCompleted = true;
                bSuccessful = string.IsNullOrEmpty(dele.error);
                if (bSuccessful)
                {
                    mServerInfo = BinarySerialization.DeserializeObject<ResourcesInfo>(dele.RetainAsBytes());
                }
            };
            // Reset before the second request; otherwise the wait loop would exit at once on the
            // first request's completion.
            bCompleted = false;
            Singleton<ResourceManager>.Instance.RequestWWW(Utility.ConverWWWUrl(Application.dataPath + "/../AssetBundles/" + Utility.GetPlatformName() + "/BundleVersion"), onComplete, onComplete);
            while (!bCompleted)
            {
                yield return null;
            }

            Dictionary<string, long> needDownloadStorageMap = new Dictionary<string, long>();
            // needDownloadMap holds the entries to update and needDownloadStorageMap receives
            // their sizes. Only the map keys are used here.
            Dictionary<string, string> needDownloadMap = Utility.GetUpdateResList(mLocalInfo, mServerInfo, ref needDownloadStorageMap);

            UpdatingUI.ShowProgress("编辑器模式下复制资源", 0.1f);
            yield return null;
            var nowCnt = 0;
            foreach (var kv in needDownloadMap)
            {
                // Keys missing from the export folder are skipped but still counted, so the shown
                // count always reaches the map's total.
                if (File.Exists(Application.dataPath + "/../AssetBundles/" + Utility.GetPlatformName() + kv.Key))
                {
                    var dirInfo = Directory.GetParent(abPath + "/" + kv.Key);
                    if (!dirInfo.Exists)
                    {
                        Directory.CreateDirectory(dirInfo.FullName);
                    }
                    File.Copy(Application.dataPath + "/../AssetBundles/" + Utility.GetPlatformName() + kv.Key, abPath + "/" + kv.Key, true);
                }
                ++nowCnt;
                UpdatingUI.ShowProgress(string.Format("复制资源中...{0}/{1}", nowCnt, needDownloadMap.Count), 0.1f);
            }
            yield return null;
            // After copying, the export list becomes the local list and is saved, so the next run
            // only copies what changed since.
            mLocalInfo = mServerInfo;
            Utility.WriteFile(BinarySerialization.SerializeObjectToByteArray(mLocalInfo), null, versionFile, Utility.StorageType.Custom);
        }
        else
        {
            UpdatingUI.ShowProgress("编辑器模式下首次运行，复制资源...", 0.1f);
            yield return null;

            // 从Bundle目录下复制全部的文件到abPath目录下
            if (!Directory.Exists(Application.dataPath + "/../AssetBundles/" + Utility.GetPlatformName()))
            {
                // Without exported bundles there is nothing to copy, so the app logs the error and
                // quits.
                Debug.LogError("请先导出Bundle！！！");
                Application.Quit();
                yield break;
            }
            // A first run copies the whole platform folder; no version file is written on this
            // branch.
            Utility.CopyDir(Application.dataPath + "/../AssetBundles/" + Utility.GetPlatformName(), abPath);
        }

        yield return null;
    }

    /// <summary>
    /// Loads the local version list and checks that the packaged archive in StreamingAssets can be
    /// read. It then reads the package version and language from the version text asset. When the
    /// package's patch number is newer than the local list, it empties abPath and sets bFirst.Value
    /// to false so ResFirstInstall unzips again.
    /// </summary>
    IEnumerator ResUnzip(string versionFile, bool bSuccessful, string abPath, ClassWrapper<bool> bFirst)
    {
        if (File.Exists(versionFile))
        {
            // 本地版本信息
            bool bLocalComplete = false;
            ResManagerEventDelegate onComplete = (WWWRequestHandle dele) =>
            {
                bLocalComplete = true;
                bSuccessful = string.IsNullOrEmpty(dele.error);
                if (bSuccessful)
                {
                    mLocalInfo = BinarySerialization.DeserializeObject<ResourcesInfo>(dele.RetainAsBytes());
                }
            };
            Singleton<ResourceManager>.Instance.RequestWWW(Utility.ConverWWWUrl(versionFile), onComplete, onComplete);
            while (!bLocalComplete)
            {
                yield return null;
            }
        }
        // When the version file is absent, the bSuccessful passed in decides whether mLocalInfo is
        // reset to an empty list.
        if (!bSuccessful)
        {
            mLocalInfo = new ResourcesInfo();
        }

        //——担心文件压缩时损坏了，在这里再检测到本地文件列表是否存在问题
        bool bRes = false;
        var targetPath = Utility.GetFullPath(string.Empty, "AssetBundles.png", Utility.StorageType.StreamingAssets);
        {
            using UnityWebRequest wwwTemp = UnityWebRequest.Get(targetPath);
            yield return wwwTemp.SendWebRequest();
            // The archive is read through UnityWebRequest because StreamingAssets is not a plain
            // file path on every platform. bRes is true only for a non-empty read with no error.
            bRes = (string.IsNullOrEmpty(wwwTemp.error) && wwwTemp.downloadHandler.data != null && wwwTemp.downloadHandler.data.Length > 0);
        }

        var version = Resources.Load("version", typeof(TextAsset)) as TextAsset;
        if (version != null && !string.IsNullOrEmpty(version.text))
        {
            // CRLF is replaced before LF so Windows line endings leave no stray carriage return.
            // Line one is the package version and line two the language.
            var allInfo = version.text.Replace("\r\n", "!").Replace("\n", "!").Split('!');
            if (allInfo.Length > 0)
            {
                mPackageVersion = allInfo[0];
            }
            if (allInfo.Length > 1)
            {
                mPackageLanguage = allInfo[1];
            }
        }

        //——比较info表中的Version是否与母包中的Version相同
        if (!string.IsNullOrEmpty(mLocalInfo.Version) && bRes)
        {
            //——截取最后的一位数位补丁版本
            string[] packageVersionItems = mPackageVersion.Split('.');
            int localInfoVersion = 0;
            int.TryParse(mLocalInfo.Version, out localInfoVersion);
            int packageVersion = 0;
            // Only the last dot part of the package version is compared. For example, package
            // "1.2.7" gives 7 and a local Version of "5" gives 5, so 7 > 5 empties abPath. A part
            // that fails to parse counts as 0.
            int.TryParse(packageVersionItems?.Length > 0 ? packageVersionItems[packageVersionItems.Length - 1] : string.Empty, out packageVersion);
            if (packageVersion > localInfoVersion)
            {
                Utility.DeleteAllFile(abPath);
                // Makes ResFirstInstall unzip even though the installed flag is already set.
                bFirst.Value = false;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Unzips the packaged archive into the persistent bundle folder when the install flag in
    /// PlayerPrefs is unset or bFirst is false.
    /// </summary>
    IEnumerator ResFirstInstall(bool bFirst, ClassWrapper<bool> bErrorBreak, float startTime)
    {
        //——执行解压操作==========
        if ((PlayerPrefs.GetInt(StringUtils.STR_APPINSTALLED, 0) == 0) || !bFirst)
        {
            // 直接解压操作
            String zipFile = Utility.GetFullPath(String.Empty, "AssetBundles.png", Utility.StorageType.StreamingAssets);
            UpdatingUI.Show();
            if (bFirst)
            {
                UpdatingUI.ShowProgress("首次运行游戏，检测资源中...", 0.1f);
            }
            yield return null;

            bool bStartZip = false;
            // Runs once the unzip actually starts; bStartZip records that, so a failure before
            // starting can be told apart from one during it.
            Action startAction = () =>
            {
                if (bFirst)
                {
                    UpdatingUI.ShowProgress("首次运行游戏，准备进行解压...", 0.1f);
                }
                else
                {
                    UpdatingUI.ShowProgress("准备进行解压...", 0.1f);
                }
                bStartZip = true;
            };

            ClassWrapper<bool> resultCallBack = new ClassWrapper<bool>();
            yield return ZipUtility.UnzipAsync(zipFile, Utility.GetFullPath(Utility.AssetBundlesOutputPath, string.Empty, Utility.StorageType.Persistent), resultCallBack, UpdatingUI.ZipHandler, startAction);
            // Only a failure after the unzip began sets bErrorBreak. A failure before the start
            // leaves the flag and the install mark untouched, so the next launch tries again.
            if (!resultCallBack.Value)
            {
                if (bStartZip)
                {
                    bErrorBreak.Value = true;
                    UpdatingUI.ShowProgress("直接进入更新流程", 0.1f);
                }
            }
            else
            {
                // Saved right away, so later launches skip the unzip unless ResUnzip resets
                // bFirst.
                PlayerPrefs.SetInt(StringUtils.STR_APPINSTALLED, 1);
                PlayerPrefs.Save();
                UpdatingUI.ZipHandler(1, 1);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fetches the server BundleVersion list and loads the local list. When CompareVersion of local
    /// against server is zero or less, it downloads every changed bundle in batches of four once
    /// the player confirms, then writes the merged list to versionFile. A failed server request
    /// only sets bErrorBreak.
    /// </summary>
    IEnumerator ResDownloading(string remotePath, bool bSuccessful, string versionFile, ClassWrapper<bool> bErrorBreak)
    {
        UpdatingUI.Show();
        UpdatingUI.ShowProgress("检测更新中...", 0.1f);

        var serverBuildVersion = string.Format("{0}/{1}", remotePath, "BundleVersion");
        using UnityWebRequest www = UnityWebRequest.Get(serverBuildVersion);
        yield return www.SendWebRequest();

        if (www.error == null) // not error
        {
            mServerInfo = BinarySerialization.DeserializeObject<ResourcesInfo>(www.downloadHandler.data);
            // Reset so that a missing version file leads to an empty local list below.
            bSuccessful = false;
            // 本地版本信息，用于增量更新
            if (File.Exists(versionFile))
            {
                bool bLocalComplete = false;
                ResManagerEventDelegate onComplete = (WWWRequestHandle dele) =>
                {
                    bLocalComplete = true;
                    bSuccessful = string.IsNullOrEmpty(dele.error);
                    if (bSuccessful)
                    {
                        mLocalInfo = BinarySerialization.DeserializeObject<ResourcesInfo>(dele.RetainAsBytes());
                    }
                };
                Singleton<ResourceManager>.Instance.RequestWWW(Utility.ConverWWWUrl(versionFile), onComplete, onComplete);
                while (!bLocalComplete)
                {
                    yield return null;
                }
            }
            if (!bSuccessful)
            {
                mLocalInfo = new ResourcesInfo();
            }

            //——如果本地版本不高于服务器版本，检查需要更新的资源
            if (Utility.CompareVersion(mLocalInfo.Version, mServerInfo.Version) <= 0)
            {
                Dictionary<string, long> needDownloadStorageMap = new Dictionary<string, long>();
                Dictionary<string, string> needDownloadMap = Utility.GetUpdateResList(mLocalInfo, mServerInfo, ref needDownloadStorageMap);

                if (needDownloadMap.Count > 0)
                {
                    // 构建文件一致性比较表
                    UpdatingUI.ShowProgress("正在准备进行更新...", 0.1f);
                    yield return null;

                    string fileName = "";
                    string fileInfo = "";
                    int badFileFormatCnt = 0;
                    // Loads each local entry as name to the rest of the line. "a|h|s" maps a to
                    // "h|s", while a two-part "a|h" maps a to "h" and counts in badFileFormatCnt.
                    // Every entry needs at least two parts and a unique name, or the index or
                    // Dictionary.Add throws.
                    for (int i = 0; mLocalInfo.ResList != null && i < mLocalInfo.ResList.Count; ++i)
                    {
                        var splitItems = mLocalInfo.ResList[i].Split('|');
                        fileName = splitItems[0];
                        fileInfo = splitItems.Length >= 3 ? splitItems[1] + "|" + splitItems[2] : splitItems[1];
                        badFileFormatCnt += splitItems.Length >= 3 ? 0 : 1;
                        mLocalInfoMap.Add(fileName, fileInfo);
                    }


                    long totalStorage = 0;
                    long downloadStorage = 0;
                    int curCnt = 0;
                    var downloadQueue = new Queue<string>();
                    foreach (var item in needDownloadMap.Keys)
                    {
                        totalStorage += needDownloadStorageMap[item];
                        downloadQueue.Enqueue(item);
                    }

                    bool bToUpdate = false;
                    // Size in whole megabytes, truncated: 5,767,168 bytes is 5.5 MB and shows as
                    // 5.
                    var updateDesc = string.Format("本次更新内容大约为{0}MB，是否现在进行下载更新？", (int)(totalStorage / 1048576.0f));
                    UpdatingUI.ShowPopup("提示更新", updateDesc);
                    // The coroutine waits until Sure is pressed. UIUpdating clears onSureHandle
                    // after the click, and Cancel with no cancel handler quits the app.
                    UpdatingUI.onSureHandle = () =>
                    {
                        bToUpdate = true;
                    };
                    while (!bToUpdate)
                    {
                        yield return null;
                    }
                    UpdatingUI.HidePopup();

                    UpdatingUI.ShowProgress("正在开始进行更新...", 0.1f);
                    var startT = Time.realtimeSinceStartup;
                    // Up to four downloads run per batch, and the next batch starts only after
                    // every active one has completed or failed.
                    int perDownloadCnt = 4;
                    var downloads = new RaldaDor.Tools.Downloader[perDownloadCnt];

                    int cnt = 0;
                    long nowStorage = 0;
                    int activeCnt = 0;
                    System.Action<string, long, long> downloadingHandler = (string url, long curPos, long totalSize) =>
                    {
                        nowStorage += curPos;
                    };

                    // The key is recovered by removing remotePath from the URL. Its entry becomes
                    // the needDownloadMap value plus the size from needDownloadStorageMap.
                    System.Action<string, string> downloadedHandler = (url, requestData) =>
                    {
                        string resPath = url.Replace(remotePath, "");
                        var resInfo = string.Format("{0}|{1}", needDownloadMap[resPath], needDownloadStorageMap[resPath]);
                        if (mLocalInfoMap.ContainsKey(resPath))
                        {
                            mLocalInfoMap[resPath] = resInfo;
                        }
                        else
                        {
                            mLocalInfoMap.Add(resPath, resInfo);
                        }
                        ++cnt;
                    };

                    System.Action<string, System.Exception> downloadfailedHandle = (url, excep) =>
                    {
                        // A failure also counts toward cnt, so a batch does not wait forever on a
                        // file that cannot be fetched.
                        ++cnt;
                        LogUtil.LogError(LogType.Res, "download file from {0} failed,and the error info is {1}", url, excep.StackTrace);
                    };

                    while (downloadQueue.Count > 0)
                    {
                        string url = "";
                        activeCnt = 0;
                        // With 10 queued files the batches are 4, 4 and 2; in the last one, slots
                        // 2 and 3 are set to null and logged.
                        for (int i = 0; i < perDownloadCnt; ++i)
                        {
                            url = downloadQueue.Count > 0 ? downloadQueue.Dequeue() : "";
                            if (!string.IsNullOrEmpty(url))
                            {
                                downloads[i] = new RaldaDor.Tools.Downloader();
                                downloads[i].OnDownloadCompleted = downloadedHandler;
                                downloads[i].OnDownloadProgress = downloadingHandler;

                                var target = remotePath + url;
                                var targetPath = Utility.GetFullPath(Utility.AssetBundlesOutputPath, url, Utility.StorageType.Persistent);
                                downloads[i].DownloadFileAsync(target, false, targetPath);
                                ++activeCnt;
                            }
                            else
                            {
                                downloads[i] = null;
                                LogUtil.LogError(LogType.Res, "Download url is null");
                            }
                        }

                        cnt = 0;
                        nowStorage = 0;
                        //——如果一批小于4个，剩余全部下载完成后启动
                        do
                        {
                            nowStorage = 0;
                            for (int i = 0; i < downloads.Length; ++i)
                            {
                                // Downloads still in state None are skipped. Failing ones get the
                                // failure handler attached before Update, and completed ones add
                                // their totalBytes to this frame's byte count.
                                if (downloads[i] != null && !downloads[i].DownloadTask.asyncTaskState.Equals(RaldaDor.Tools.AsyncTaskState.None))
                                {
                                    if (downloads[i].DownloadTask.asyncTaskState.Equals(RaldaDor.Tools.AsyncTaskState.Faulting))
                                    {
                                        downloads[i].OnDownloadFailed = downloadfailedHandle;
                                        downloads[i].Update();
                                    }
                                    else if (downloads[i].DownloadTask.asyncTaskState.Equals(RaldaDor.Tools.AsyncTaskState.Completed))
                                    {
                                        nowStorage += downloads[i].DownloadTask.totalBytes;
                                        downloads[i].Update();
                                    }
                                    else
                                    {
                                        downloads[i].Update();
                                    }
                                }
                            }

                            // The shown counts and bytes are the earlier batches' totals plus this
                            // batch's finished files and completed bytes.
                            UpdatingUI.ShowDownloadProgress(curCnt + cnt, needDownloadMap.Count, nowStorage + downloadStorage, totalStorage);
                            yield return null;

                        } while (cnt < activeCnt);
                        // cnt equals activeCnt once every started download has reported back, and
                        // then the batch's bytes join the running total.
                        curCnt += cnt;
                        downloadStorage += nowStorage;
                    }

                    //——写md5文件
                    // Only files that did download are listed, so a failed one is fetched again
                    // on the next check.
                    mLocalInfo.Version = mServerInfo.Version;
                    mLocalInfo.BuildTime = mServerInfo.BuildTime;
                    // ResList is rebuilt from mLocalInfoMap as "name|rest" lines, the same form
                    // parsed above.
                    mLocalInfo.ResList = new List<string>();
                    foreach (var item in mLocalInfoMap)
                    {
                        mLocalInfo.ResList.Add(item.Key + "|" + item.Value);
                    }
                    if (mLocalInfo.MultiLanguageResMap == null)
                    {
                        mLocalInfo.MultiLanguageResMap = new Dictionary<string, List<string>>();
                    }
                    // Only the package language's entry is taken from the server list; other
                    // language entries keep what the local list had.
                    mLocalInfo.MultiLanguageResMap[mPackageLanguage] = mServerInfo.MultiLanguageResMap[mPackageLanguage];

                    // The list is saved only after the whole queue has run, so an interrupted
                    // update leaves the old list for the next check.
                    Utility.WriteFile(BinarySerialization.SerializeObjectToByteArray(mLocalInfo), null, versionFile, Utility.StorageType.Custom);
                }
            }
        }
        else
        {
            bErrorBreak.Value = true;
        }

        yield return null;
    }

    /// <summary>
    /// Adds nothing beyond the base per-frame update.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
    }
}
