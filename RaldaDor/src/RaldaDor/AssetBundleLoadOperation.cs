/*
 * Loading operations that a manager ticks with Update and that coroutines can yield on, since each
 * one is an IEnumerator whose MoveNext keeps returning true until IsDone. Update returns true
 * while the operation still needs ticking and false once it has nothing left to do. Download
 * operations produce a LoadedAssetBundle or an error string. The level, asset and manifest
 * operations poll the AssetBundleManager singleton every tick until their named bundle is loaded,
 * then start a Unity async scene or asset load. They report done when that request finishes, or
 * when the manager has returned a download error before any request was started.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using P.Tools;

namespace RaldaDor
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        /// <summary>
        /// Yielding null makes a coroutine wait one frame between MoveNext calls.
        /// </summary>
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returning true keeps the coroutine suspended, so it resumes only after IsDone turns
        /// true.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {

        }

        public abstract bool Update();

        public abstract bool IsDone();
    }

    /// <summary>
    /// Opens one bundle: once downloadIsDone turns true, FinishDownload runs a single time and
    /// sets either assetBundle or error; Update then returns false so the manager takes the result.
    /// </summary>
    public abstract class AssetBundleDownloadOperation : AssetBundleLoadOperation
    {
        private bool mDone;

        public string assetBundleName { get; private set; }
        public LoadedAssetBundle assetBundle { get; protected set; }
        public string error { get; protected set; }

        protected abstract bool downloadIsDone { get; }
        protected abstract void FinishDownload();
        public abstract string GetSourceURL();

        public AssetBundleDownloadOperation(string assetBundleName)
        {
            this.assetBundleName = assetBundleName;
        }

        /// <summary>
        /// The mDone flag makes FinishDownload run exactly once, even if Update keeps being called
        /// after completion.
        /// </summary>
        public override bool Update()
        {
            if (!mDone && downloadIsDone)
            {
                FinishDownload();
                mDone = true;
            }
            return !mDone;
        }

        public override bool IsDone()
        {
            return mDone;
        }
    }

    public class AssetBundleOpenFromLocalOperation : AssetBundleDownloadOperation
    {
        private string path;
        public AssetBundleOpenFromLocalOperation(string assetBundleName, string path) : base(assetBundleName)
        {
            this.path = path;
        }
        /// <summary>
        /// Always ready, so the first Update call opens the bundle synchronously in FinishDownload.
        /// </summary>
        protected override bool downloadIsDone
        {
            get { return true; }
        }

        protected override void FinishDownload()
        {
            // A null bundle, such as from a missing or invalid file, sets error and leaves
            // assetBundle null.
            AssetBundle b = AssetBundle.LoadFromFile(path);
            if (b == null)
            {
                error = string.Format("{0} is not a valid asset bundle.", assetBundleName);
            }
            else
            {
                assetBundle = new LoadedAssetBundle(b);
            }
        }

        public override string GetSourceURL() { return path; }
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string mAssetBundleName;
        protected string mLevelName;
        protected bool mIsAdditive;
        protected string mDownloadingError;
        protected AsyncOperation mRequest;
        public AsyncOperation Request { get { return mRequest; } }

        public AssetBundleLoadLevelOperation(string assetBundleName, string levelName, bool isAdditive)
        {
            mAssetBundleName = assetBundleName;
            mLevelName = levelName;
            mIsAdditive = isAdditive;
        }

        /// <summary>
        /// Once the scene request exists no more ticking is needed; until the bundle is loaded,
        /// Update keeps returning true.
        /// </summary>
        public override bool Update()
        {
            if (mRequest != null)
                return false;

            // mDownloadingError is refreshed on every tick from the manager, and IsDone reads it.
            LoadedAssetBundle bundle = Singleton<AssetBundleManager>.Instance.GetLoadedAssetBundle(mAssetBundleName, out mDownloadingError);
            if (bundle != null)
            {
                // Additive keeps the currently open scenes; Single replaces them.
                mRequest = SceneManager.LoadSceneAsync(mLevelName, mIsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool IsDone()
        {
            // Return if meeting downloading error.
            if (mRequest == null && mDownloadingError != null)
            {
                LogUtil.LogError(LogType.Res, mDownloadingError);
                return true;
            }

            return mRequest != null && mRequest.isDone;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string mAssetBundleName;
        protected string mAssetName;
        protected string mDownloadingError;
        protected System.Type mType;
        protected AssetBundleRequest mRequest;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            mAssetBundleName = bundleName;
            mAssetName = assetName;
            mType = type;
        }

        public override bool Update()
        {
            if (mRequest != null)
                return false;

            // The same polling as the level operation, but it starts an asset load of mType from
            // the bundle instead of a scene load.
            LoadedAssetBundle bundle = Singleton<AssetBundleManager>.Instance.GetLoadedAssetBundle(mAssetBundleName, out mDownloadingError);
            if (bundle != null)
            {
                mRequest = bundle.assetBundle.LoadAssetAsync(mAssetName, mType);
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool IsDone()
        {
            if (mRequest == null && mDownloadingError != null)
            {
                LogUtil.LogError(LogType.Res, mDownloadingError);
                return true;
            }
            return mRequest != null && mRequest.isDone;
        }

        /// <summary>
        /// Null until the asset request has finished, or when the asset is not a T.
        /// </summary>
        public override T GetAsset<T>()
        {
            return mRequest != null && mRequest.isDone ? mRequest.asset as T : null;
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type) : base(bundleName, assetName, type)
        {

        }

        /// <summary>
        /// base.Update starts the asset request once the bundle is loaded. After that request
        /// finishes, the manifest is loaded synchronously by its fixed name and stored on the
        /// manager, and true is returned until that has happened.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            LoadedAssetBundle bundle = Singleton<AssetBundleManager>.Instance.GetLoadedAssetBundle(mAssetBundleName, out mDownloadingError);
            if (mRequest != null && mRequest.isDone && bundle != null && bundle.assetBundle != null)
            {
                Singleton<AssetBundleManager>.Instance.AssetBundleMainfestObject = bundle.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
