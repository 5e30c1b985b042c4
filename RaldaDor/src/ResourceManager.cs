//负责资源管理和加载功能
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RaldaDor;
using P.UI;
using System.IO;
using P.Tools;

/// <summary>
/// The signature shared by download completion and error callbacks; each receives the handle that
/// finished.
/// </summary>
public delegate void ResManagerEventDelegate(WWWRequestHandle handle);

/// <summary>
/// Downloads run one at a time from a per-frame update. A finished request is parked raw in
/// mFetchedWWWMap until the first Retain call decodes it into a typed, reference-counted entry in
/// fetchedResourceMap.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
    #region Field Function
    public enum EType
    {
        bytes,
        assetbundle,
        audioclip,
        text,
        texture
    }

    /// <summary>
    /// Holds one decoded resource; type decides which payload field is filled and returned.
    /// </summary>
    class FetchedResourceRef
    {
        public EType type;
        public byte[] bytes;
        public AssetBundle assetBundle;
        public AudioClip audioClip;
        public string text;
        public Texture2D texture;
        private int refCount;

        public object GetObj()
        {
            switch (type)
            {
                case EType.assetbundle: return assetBundle;
                case EType.audioclip: return audioClip;
                case EType.text: return text;
                case EType.texture: return texture;
                case EType.bytes:
                default: return bytes;
            }
        }

        /// <summary>
        /// For textures, the 2x2 placeholder is resized by LoadImage to the decoded image's size.
        /// </summary>
        public void SetObj(UnityWebRequest req)
        {
            switch (type)
            {
                case EType.assetbundle: assetBundle = AssetBundle.LoadFromMemory(req.downloadHandler.data); break;
                case EType.audioclip: audioClip = DownloadHandlerAudioClip.GetContent(req); break;
                case EType.text: text = req.downloadHandler.text; break;
                case EType.texture:
                    texture = new Texture2D(2, 2);
                    texture.LoadImage(req.downloadHandler.data);
                    break;
                case EType.bytes:
                default: bytes = req.downloadHandler.data; break;
            }
        }
        public int AddRef()
        {
            return ++refCount;
        }
        /// <summary>
        /// Once the count reaches zero or below, the payload is dropped. Asset bundles are unloaded
        /// with Unload(true), which also unloads assets loaded from them. The returned count tells
        /// the caller when to remove the map entry.
        /// </summary>
        public int Release()
        {
            if (--refCount <= 0)
            {
                switch (type)
                {
                    case EType.assetbundle:
                        if (assetBundle != null) assetBundle.Unload(true);
                        assetBundle = null;
                        break;
                    case EType.audioclip:
                        audioClip = null;
                        break;
                    case EType.text:
                        text = null;
                        break;
                    case EType.texture:
                        texture = null;
                        break;
                    case EType.bytes:
                    default:
                        bytes = null; break;
                }
            }
            return refCount;
        }
        public int DebugGetRefCount()
        {
            return refCount;
        }
    }
    /// <summary>
    /// 已拷贝到本地的资源，这里用的是Application.persistentDataPath下的文件路径
    /// </summary>
    private Dictionary<string, FetchedResourceRef> fetchedResourceMap = new Dictionary<string, FetchedResourceRef>();

    /// <summary>
    /// 已拷贝到本地的，使用WWW类加载过的资源
    /// </summary>
    private Dictionary<string, UnityWebRequest> mFetchedWWWMap = new Dictionary<string, UnityWebRequest>();


    /// <summary>
    /// The in-flight handle stays at index 0 until it finishes, which is why completion, error and
    /// abort all remove index 0.
    /// </summary>
    private List<WWWRequestHandle> mFetchingQueue = new List<WWWRequestHandle>();
    private WWWRequestHandle mWorkingReqHandler = null;
    private UnityWebRequest mWorkingReq = null;

    /// <summary>
    /// Scratch reference kept so callbacks receive the handle after the working fields have been
    /// cleared.
    /// </summary>
    private WWWRequestHandle _wwwRH = null;

    private List<string> TEXTASSET_EXTENSION = new List<string>() { ".txt", ".bytes" };
    #endregion 

    #region System Function

    /// <summary>
    /// All queue processing depends on BaseApp calling OnUpdate.
    /// </summary>
    public ResourceManager()
    {
        SingletonMono<BaseApp>.Instance.RegisterUpdate(OnUpdate);
    }

    /// <summary>
    /// When idle, OnUpdate looks at the head of the queue. A URL that is already held completes at
    /// once without downloading and ends this frame's work, so cached requests drain one per frame.
    /// Otherwise it starts a GET for the head.
    /// </summary>
    void OnUpdate()
    {
        if (Singleton<AssetBundleManager>.HaveInstance())
        {
            Singleton<AssetBundleManager>.Instance.Tick();
        }

        if (mWorkingReqHandler == null)
        {
            if (mFetchingQueue.Count > 0)
            {
                _wwwRH = mFetchingQueue[0];
                if (HasResource(_wwwRH.url))
                {
                    mFetchingQueue.RemoveAt(0);
                    _wwwRH.IsDone = true;
                    if (_wwwRH.completeCallback != null) { _wwwRH.completeCallback(_wwwRH); }

                    return;
                }

                //开始加载
                mWorkingReqHandler = _wwwRH;

                mWorkingReq = UnityWebRequest.Get(mWorkingReqHandler.url);
                mWorkingReq.SendWebRequest().priority = (int)mWorkingReqHandler.priority;

            }
        }
        else
        {
            //下载过程中
            if (mWorkingReq.error != null)
            {
                // A cancellation error releases the handle silently, with no callback.
                if (mWorkingReq.error.Contains("WWW request was cancelled"))
                {
                    mWorkingReqHandler.Release();
                    mWorkingReq.Dispose();
                    mWorkingReq = null;
                    mWorkingReqHandler = null;
                    mFetchingQueue.RemoveAt(0);
                    return;
                }

                // Any other error is copied onto the handle before the error callback runs.
                // Without an error callback, the handle is released instead.
                _wwwRH = mWorkingReqHandler;
                _wwwRH.error = mWorkingReq.error;
                mWorkingReq.Dispose();
                mWorkingReq = null;
                mWorkingReqHandler = null;
                mFetchingQueue.RemoveAt(0);
                if (_wwwRH.errorCallback != null) { _wwwRH.errorCallback(_wwwRH); }
                else _wwwRH.Release();
            }
            else if (mWorkingReq.isDone)
            {
                //加载完成
                mWorkingReqHandler.IsDone = true;
                // The raw request is stored under its URL for a later Retain* call to decode. The
                // completion callback runs after the queue has advanced.
                mFetchedWWWMap[mWorkingReqHandler.url] = mWorkingReq;
                mWorkingReq = null;

                _wwwRH = mWorkingReqHandler;
                mWorkingReqHandler = null;
                mFetchingQueue.RemoveAt(0);
                if (_wwwRH.completeCallback != null) { _wwwRH.completeCallback(_wwwRH); }

            }
        }
    }
    #endregion

    #region Core Logic

    /// <summary>
    /// True if the URL is held either decoded or as a raw finished request.
    /// </summary>
    public bool HasResource(string url)
    {
        FetchedResourceRef fetchedRes = FindFetchedRes(url);
        if (fetchedRes == null)
        {
            UnityWebRequest fetchedReq = FindFetchedReq(url);
            if (fetchedReq == null) return false;
        }
        return true;
    }

    /// <summary>
    /// Handles are appended with no de-duplication. A second request for the same URL is completed
    /// from cache when it reaches the head. A null URL returns null and queues nothing.
    /// </summary>
    public WWWRequestHandle RequestWWW(string url, ResManagerEventDelegate completeCallback, ResManagerEventDelegate errorCallback, ThreadPriority priority = ThreadPriority.Normal, int version = -1)
    {
        if (url == null) return null;//error
        WWWRequestHandle handle = new WWWRequestHandle();
        handle.version = version;
        handle.url = url;
        handle.completeCallback = completeCallback;
        handle.errorCallback = errorCallback;

        mFetchingQueue.Add(handle);
        return handle;
    }

    /// <summary>
    /// Loads at once through Resources; the callbacks are not called on this path.
    /// </summary>
    public T LoadAsset<T>(string path, ResManagerEventDelegate completeCallback = null, ResManagerEventDelegate errorCallback = null) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }


    /// <summary>
    /// Aborting the active handle disposes its request and pops the head without calling either
    /// callback. A queued handle has its callbacks cleared and is removed.
    /// </summary>
    public void Abort(WWWRequestHandle handle)
    {
        if (handle == null) return;
        if (mWorkingReqHandler == handle)
        {
            mWorkingReq.Dispose();
            mWorkingReq = null;
            mWorkingReqHandler = null;
            mFetchingQueue.RemoveAt(0);

        }
        else
        {
            handle.completeCallback = null;
            handle.errorCallback = null;
            mFetchingQueue.Remove(handle);
        }
    }

    /// <summary>
    /// Returns 0 while queued and live progress while downloading. Any handle no longer in the
    /// queue, including finished, aborted or unknown ones, reports 1.
    /// </summary>
    public float QueryProgress(WWWRequestHandle handle)
    {
        if (handle == null) return 0;
        if (mWorkingReqHandler == handle)
        {
            return mWorkingReq.downloadProgress;
        }
        else if (mFetchingQueue.Contains(handle))
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// An existing decoded entry just gains a reference, and the requested type is ignored. A raw
    /// request is decoded with the requested type, starts at count 1, and is then disposed and
    /// dropped from the raw map. With neither, the result is null, and the Retain* wrappers then
    /// throw NullReferenceException.
    /// </summary>
    FetchedResourceRef RetainInternal(string url, EType type)
    {
        FetchedResourceRef fetchedRes = FindFetchedRes(url);
        UnityWebRequest fetchedWWW = FindFetchedReq(url);
        if (fetchedRes == null && fetchedWWW == null)
            return null; //错误
        else if (fetchedRes != null)
        {
            fetchedRes.AddRef();
            return fetchedRes;
        }
        else if (fetchedWWW != null)
        {
            FetchedResourceRef res = new FetchedResourceRef();
            res.type = type;
            res.SetObj(fetchedWWW);
            res.AddRef();
            fetchedResourceMap[url] = res;
            fetchedWWW.Dispose();
            mFetchedWWWMap.Remove(url);
            return res;
        }
        //Error
        throw new Exception("entering impossible code path");
    }

    public byte[] RetainAsBytes(string url) { return RetainInternal(url, EType.bytes).bytes; }
    public AssetBundle RetainAsAssetBundle(string url) { return RetainInternal(url, EType.assetbundle).assetBundle; }
    public AudioClip RetainAsAudioClip(string url) { return RetainInternal(url, EType.audioclip).audioClip; }
    public string RetainAsText(string url) { return RetainInternal(url, EType.text).text; }
    public Texture2D RetainAsTexture(string url) { return RetainInternal(url, EType.texture).texture; }

    /// <summary>
    /// Unknown URLs are ignored. When the last reference goes, the entry leaves the map, so the
    /// next use of that URL needs a fresh request.
    /// </summary>
    public void Release(string url)
    {
        FetchedResourceRef res = FindFetchedRes(url);
        if (res == null)
            return; //错误
        else if (res.Release() <= 0)
        {
            fetchedResourceMap.Remove(url);
        }
    }

    FetchedResourceRef FindFetchedRes(string url)
    {
        if (url == null) return null;
        if (!fetchedResourceMap.ContainsKey(url)) return null;
        return fetchedResourceMap[url];
    }

    UnityWebRequest FindFetchedReq(string url)
    {
        if (url == null) return null;
        if (!mFetchedWWWMap.ContainsKey(url)) return null;
        return mFetchedWWWMap[url];
    }

    //获取AB路径:
    public string GetABResourcesPath(string assetBundleName, string assetName = null, Type type = null)
    {
        // Returns "" for an empty bundle name or when no file matches.
        string resPath = "";
        if (!string.IsNullOrEmpty(assetBundleName))
        {
            if (!string.IsNullOrEmpty(assetName))
            {
                assetBundleName = assetBundleName + "/" + assetName;
            }

            //多包情况下。优先加载自定义文件夹内的AB
            DirectoryInfo parentDir = Directory.GetParent(Utility.GetFullPath("Assets/SourceRes", assetBundleName, Utility.StorageType.Custom));
            // The last path segment is used as a file stem matched against any extension. Example:
            // "ui/login" plus type GameObject searches the parent folder for "login.*" and picks
            // login.prefab.
            if (parentDir.Exists)
            {
                string[] tempStr = assetBundleName.Split('/');
                FileInfo[] tempFiles = parentDir.GetFiles(tempStr[tempStr.Length - 1] + ".*");
                for (int i = 0; i < tempFiles.Length; i++)
                {
                    // .meta files are always skipped. Atlas must be .asset, GameObject must be
                    // .prefab, and TextAsset must be .txt or .bytes. Any other or null type takes
                    // the first other match.
                    if (!tempFiles[i].Extension.Equals(".meta") && (type == null || !type.Equals(typeof(Atlas)) || tempFiles[i].Extension.Equals(".asset")) && (type == null || !type.Equals(typeof(GameObject)) || tempFiles[i].Extension.Equals(".prefab")) && (type == null || !type.Equals(typeof(TextAsset)) || TEXTASSET_EXTENSION.Contains(tempFiles[i].Extension)))
                    {
                        // Cuts the full path at its first "Assets" so the result is
                        // project-relative.
                        resPath = tempFiles[i].FullName.Substring(tempFiles[i].FullName.IndexOf("Assets"));
                        break;
                    }
                }
            }
        }

        return resPath;
    }

    /// <summary>
    /// Returns the text after the last '/'. With no slash, the index is -1 and the whole name comes
    /// back; "a/b/c" gives "c".
    /// </summary>
    string GetABName(string prefabName)
    {
        int index = prefabName.LastIndexOf('/');
        return prefabName.Substring(index + 1);
    }
    #endregion
}
