/*
 * Tracks asset bundles by name: which are opened, which are still being opened, which failed and
 * with what message, and which dependency list each was given, along with a list of pending load
 * operations. Initialize sets the base path, queues an open of the platform bundle and queues the
 * manifest operation. Tick must then be called regularly: it advances each queued operation and
 * hands finished ones to ProcessFinishedOperation, which moves results into the opened or failed
 * maps. Asynchronous loads go through LoadAssetBundle, which queues opens for a bundle and its
 * remapped dependencies, while LoadAsset opens bundles synchronously from files. Reusing an opened
 * bundle calls AddRef, and UnloadAssetBundle gives references back for a bundle and its recorded
 * dependencies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using P.Tools;

namespace RaldaDor
{
    /// <summary>
    /// Reached through Singleton&lt;AssetBundleManager&gt;.Instance, which builds it with the
    /// public parameterless constructor.
    /// </summary>
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        /// <summary>
        /// Every dependency lookup and variant remap reads this manifest, and nothing in this class
        /// assigns it except this setter. Until it is set, RemapVariantName, LoadDependencies,
        /// LoadAssetBundle for ordinary bundles and LoadAsset each log an error and stop.
        /// </summary>
        public AssetBundleManifest AssetBundleMainfestObject
        {
            get { return mAssetBundleManifest; }
            set { mAssetBundleManifest = value; }
        }

        /// <summary>
        /// Builds the base path from persistent storage and queues an open of the bundle named
        /// after the platform. The manifest flag is passed, so no manifest or dependency check runs
        /// for it. The manifest operation is then queued and returned. It also sits in the
        /// in-progress list, so Tick advances it, and setting mIsInitialized is what lets Tick run
        /// at all.
        /// </summary>
        public AssetBundleLoadManifestOperation Initialize()
        {
            mBaseDownloadingURL = Utility.GetFullPath(Utility.AssetBundlesOutputPath, "", Utility.StorageType.Persistent);

            var platformName = Utility.GetPlatformName();
            //加载所有文件的依赖表
            LoadAssetBundle(platformName, true);
            var operation = new AssetBundleLoadManifestOperation(platformName, "AssetBundleMainfest", typeof(AssetBundleManifest));
            mInProgressOperations.Add(operation);
            mIsInitialized = true;
            return operation;
        }

        /// <summary>
        /// Advances operations in list order. If Update returns true, the operation is kept and the
        /// index moves on. If it returns false, the operation is finished: it is removed at the
        /// same index and i stays put, so the next item, which slides into slot i, is not skipped.
        /// Count is reread on each step, so operations appended during the pass are reached in the
        /// same pass.
        /// </summary>
        public void Tick()
        {
            if (!mIsInitialized)
            {
                return;
            }

            for (int i = 0; i < mInProgressOperations.Count;)
            {
                // mOperation only holds the current item for this loop.
                mOperation = mInProgressOperations[i];
                if (mOperation.Update())
                {
                    i++;
                }
                else
                {
                    mInProgressOperations.RemoveAt(i);
                    ProcessFinishedOperation(mOperation);
                }
            }
        }

        /// <summary>
        /// True only once a bundle is in the opened map; a name that is still opening or that
        /// failed gives false, as do null and empty names.
        /// </summary>
        public bool IsAssetBundleDownloaded(string assetBundleName)
        {
            if(string.IsNullOrEmpty(assetBundleName))
            {
                return false;
            }

            return mLoadedAssetBundleMap.ContainsKey(assetBundleName);
        }

        /// <summary>
        /// Only download operations record results; a bundle that LoadAsset opened in the meantime
        /// gains a reference, a success adds the bundle and clears an earlier error, a failure
        /// stores or replaces its error message, and either way the name leaves the downloading
        /// list.
        /// </summary>
        private void ProcessFinishedOperation(AssetBundleLoadOperation operation)
        {
            AssetBundleDownloadOperation download = operation as AssetBundleDownloadOperation;
            if (download == null)
            {
                return;
            }

            if (mLoadedAssetBundleMap.ContainsKey(download.assetBundleName))
            {
                mLoadedAssetBundleMap[download.assetBundleName].AddRef();
            }
            else if (string.IsNullOrEmpty(download.error))
            {
                mLoadedAssetBundleMap.Add(download.assetBundleName, download.assetBundle);
                mDownloadingErrorMap.Remove(download.assetBundleName);
            }
            else
            {
                string msg = string.Format("Failed downloading bundle {0} from {1}: {2}",
                    download.assetBundleName, download.GetSourceURL(), download.error);
                if (!mDownloadingErrorMap.ContainsKey(download.assetBundleName))
                {
                    mDownloadingErrorMap.Add(download.assetBundleName, msg);
                }
                else
                {
                    mDownloadingErrorMap[download.assetBundleName] = msg;
                }
            }

            // Once the name is gone from this list and is not in the opened map, a later
            // LoadAssetBundleInternal call queues a fresh open, which is how a failed bundle gets
            // retried.
            mDownloadingBundles.Remove(download.assetBundleName);
        }

        /// <summary>
        /// Picks the variant bundle whose text before the first dot matches the requested name's
        /// text before its first dot, preferring the variant listed earliest in mActiveVariants.
        /// Example: for "ui.hd", with variant bundles "ui.hd" and "ui.sd" and mActiveVariants
        /// {"sd","hd"}, "ui.hd" fits at 1 and "ui.sd" at 0, so "ui.sd" is returned. An unlisted
        /// variant scores int.MaxValue - 1, which still beats the starting int.MaxValue, so any
        /// prefix match wins over none, and ties keep the first bundle found. With no match the
        /// name comes back unchanged; a null or empty name, or a missing manifest, gives null.
        /// </summary>
        protected string RemapVariantName(string assetBundleName)
        {
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return null;
            }

            if (mAssetBundleManifest == null)
            {
                LogUtil.LogError(LogType.Res, "[AB] RemapVariantName Please initialize first!");
                return null;
            }

            string[] bundlesWithVariant = mAssetBundleManifest.GetAllAssetBundlesWithVariant();
            string[] split = assetBundleName.Split('.');
            if (split == null || split.Length == 0)
            {
                LogUtil.LogError(LogType.Res, "[AB] RemapVariantName assetBundleName:{0}", assetBundleName);
                return null;
            }

            int bestFit = int.MaxValue;
            int bestFitIndex = -1;
            // Loop throug all bundles, selecting the one that matches best.

            var preStr = split[0];

            for (var i = 0; i < bundlesWithVariant.Length; i++)
            {
                var stringArrays = bundlesWithVariant[i].Split('.');
                // A variant bundle name needs at least two dot-separated parts; an entry with
                // fewer is logged and skipped.
                if (stringArrays == null || (stringArrays.Length < 2))
                {
                    LogUtil.LogError(LogType.Res, "[AB] RemapVariantName assetBundle:{0} bundlesWithVariant:{1}", assetBundleName, bundlesWithVariant[i]);
                    continue;
                }
                var bundlePrestr = stringArrays[0];
                var bundlePostStr = stringArrays[1];
                if (bundlePrestr.CompareTo(preStr) == 0)
                {
                    // Calculate index of the variant in the array
                    int curFit = Array.IndexOf(mActiveVariants, bundlePostStr);
                    // If not in the list, we give it a low priority
                    if (curFit == -1) curFit = int.MaxValue - 1;
                    if (curFit < bestFit)
                    {
                        bestFit = curFit;
                        bestFitIndex = i;
                    }
                }
            }
            if (bestFitIndex != -1)
                return bundlesWithVariant[bestFitIndex];
            else
                return assetBundleName;
        }
        
        /// <summary>
        /// Returns the manifest's dependency list for the bundle. Callers overwrite its entries
        /// with remapped names and store it in mDependenceMap. Null or empty names give null. The
        /// manifest is read without a check here; both callers test it before calling.
        /// </summary>
        private string[] GetAllDependencies(string assetBundleName)
        {
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return null;
            }

            string[] dependences = mAssetBundleManifest.GetAllDependencies(assetBundleName);
            for (int i = 0; dependences != null && i < dependences.Length; ++i)
            {
                if (dependences[i].ToLower().Contains("atlas"))
                {
                    continue;
                }
                if (dependences[i].ToLower().Contains("texture"))
                {
                    continue;
                }
            }
            return dependences;
        }

        //加载AB包完成情况
        protected bool LoadAssetBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            // Returns true when no new open is needed: an opened bundle gains a reference, and a
            // name already being opened is left as it is. Otherwise it queues an open from the
            // base path plus the name, records the name as in progress, and returns false.
            // LoadAssetBundle reads that false as its cue to load dependencies.
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return false;
            }

            //假设已经下载成功了，则直接返回
            LoadedAssetBundle bundle = null;
            mLoadedAssetBundleMap.TryGetValue(assetBundleName,out bundle);
            if (bundle != null)
            {
                // 增加引用计数
                bundle.AddRef();
                return true;
            }

            // 检测是否在下载中 
            if (mDownloadingBundles.Contains(assetBundleName))
            {
                return true;
            }

            // A separator is added only when it is missing, so both "base" and "base/" give
            // "base/name".
            string url = mBaseDownloadingURL;
            if(!url.EndsWith ("/"))
            {
                url = url + "/";
            }

            url = url + assetBundleName;

            mInProgressOperations.Add (new AssetBundleOpenFromLocalOperation(assetBundleName, url));
            // Recording the name stops a second call from queuing a duplicate open before Tick
            // finishes the first.
            mDownloadingBundles.Add (assetBundleName);
            return false;
        }

        // 加载AssetBundle对应的资源
        protected void LoadDependencies(string assetBundleName)
        {
            // Resolves each dependency to its preferred variant and records the list under the
            // bundle name, only the first time. It then passes each dependency to
            // LoadAssetBundleInternal, which either adds a reference to an opened bundle or queues
            // an open. The manifest's GetAllDependencies already includes indirect dependencies,
            // so nested ones are not walked separately. The stored list is what
            // GetLoadedAssetBundle waits on and what UnloadDependencies releases.
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return;
            }

            if (mAssetBundleManifest == null)
            {
                LogUtil.LogError(LogType.Res, "[AB] LoadDependencies Please initialize first!");
                return;
            }

            // 获取所依赖资源列表
            string[] dependencies = GetAllDependencies(assetBundleName);
            // 不依赖，不用处理
            if (dependencies.Length == 0)
            {
                return;
            }

            for (int i = 0, imax = dependencies.Length; i < imax; ++i)
            {
                dependencies[i] = RemapVariantName(dependencies[i]);
            }

            // Record and load all dependencies.
            if (!mDependenceMap.ContainsKey(assetBundleName))
            {
                mDependenceMap.Add(assetBundleName, dependencies);
            }

            for (int i = 0, imax = dependencies.Length; i < imax; ++i)
            {
                LoadAssetBundleInternal(dependencies[i], false);
            }
        }

        /// <summary>
        /// 加载AssetBundle
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="isLoadingAssetBundleManifest"></param>
        protected void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest = false)
        {
            // Loads dependencies only when LoadAssetBundleInternal queued a new open and this is
            // not the manifest bundle. A bundle that was already open or already opening keeps its
            // earlier dependency handling. Ordinary loads need the manifest set first, because
            // dependencies come from it.
            if(string.IsNullOrEmpty(assetBundleName))
            {
                return;
            }

            if (!isLoadingAssetBundleManifest && mAssetBundleManifest == null) 
            {
                LogUtil.LogError(LogType.Res, "Please initialize first!");
                return;
            }

            // mark assetBundle manifest
            var assetBundleLoaded = LoadAssetBundleInternal(assetBundleName, isLoadingAssetBundleManifest);
            if (!assetBundleLoaded && !isLoadingAssetBundleManifest)
            {

                LoadDependencies(assetBundleName);
            }
        }
  
        /// <summary>
        /// Tells whether the bundle can be used now. If the bundle or any recorded dependency
        /// failed, it returns null with that failure message in error. If the bundle or a
        /// dependency is still missing, it returns null with error null. Once the bundle and every
        /// dependency in mDependenceMap are opened, it returns the bundle. Example: for "a" with
        /// dependencies {"b","c"}, where "c" failed, the message for "c" comes back. A bundle with
        /// no recorded list is returned as soon as it is open.
        /// </summary>
        public LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName,out string error)
        {
            if(string.IsNullOrEmpty(assetBundleName))
            {
                error = "[AB] GetLoadedAssetBundle assetBundleName is null";
                return null;
            }

            if (mDownloadingErrorMap.TryGetValue(assetBundleName, out error))
            {
                return null;
            }

            LoadedAssetBundle bundle = null;
            mLoadedAssetBundleMap.TryGetValue(assetBundleName, out bundle);
            if (bundle == null)
            {
                return null;
            }

            string[] strs;
            if (!mDependenceMap.TryGetValue(assetBundleName, out strs))
            {
                return bundle;
            }

            for (var i = 0; i < strs.Length; i++)
            {
                if (mDownloadingErrorMap.TryGetValue(strs[i], out error))
                {
                    return null;
                }
                // Wait all dependencies loaded
                LoadedAssetBundle dependentBundle;
                mLoadedAssetBundleMap.TryGetValue(strs[i], out dependentBundle);
                if (dependentBundle == null)
                    return null;
            }
            return bundle;
        }
        
        /// <summary>
        /// Keeps the text after the last '/'. With no slash, LastIndexOf gives -1 and Substring(0)
        /// keeps the whole name; for example, "ui/panels/login" gives "login".
        /// </summary>
        private string GetABName(string prefabName)
        {
            int index = prefabName.LastIndexOf('/');
            return prefabName.Substring(index + 1);
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="assetName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public UnityEngine.Object LoadAsset(string assetBundleName, string assetName, Type type = null)
        {
            // Loads an asset synchronously, opening bundles straight from files instead of queuing
            // operations. The lower-cased name must exist as a file under the base path, and a
            // missing type defaults to GameObject. The dependency list is taken from
            // mDependenceMap, or built and stored. Each dependency that is not yet open is loaded
            // by a recursive LoadAsset call; each open one gains a reference. Returns null for an
            // empty name, a missing file, a missing manifest, or a bundle that fails to open.
            if(string.IsNullOrEmpty(assetBundleName))
            {
                return null;
            }

            if(type == null)
            {
                type = typeof(GameObject);        //default is gameObject
            }

			UnityEngine.Object obj = null;
			assetBundleName = assetBundleName.ToLower();	//避免大小写出现的问题
			string fullpath = System.IO.Path.Combine(mBaseDownloadingURL,assetBundleName);
			if (System.IO.File.Exists(fullpath) == false){
				return null;
			}
			if (mAssetBundleManifest == null)
			{
				LogUtil.LogError(LogType.Res, "[AB] LoadAsset Please initialize first!");
				return null;
			}
			{
				string[] strs = null;
				if (mDependenceMap.ContainsKey(assetBundleName))
				{
					strs = mDependenceMap[assetBundleName];
				}
				else
				{
					strs = this.GetAllDependencies(assetBundleName);
					// A freshly built list gets its entries replaced by their preferred variants
					// before it is stored, matching what LoadDependencies stores.
					for (var i = 0; i < strs.Length; i++)
					{
						strs[i] = this.RemapVariantName(strs[i]);
					}
					if (!mDependenceMap.ContainsKey(assetBundleName))
					{
						mDependenceMap.Add(assetBundleName, strs);
					}
				}

				for (var i = 0; i < strs.Length; i++)
				{
					if (mLoadedAssetBundleMap.ContainsKey(strs[i]) == false){
						// The recursive call passes no asset name, so it also tries to read a
						// GameObject named after the dependency's last path segment; that result
						// is dropped.
						this.LoadAsset(strs[i], null, null);
					}else{
						mLoadedAssetBundleMap[strs[i]].AddRef();
					}
				}
			}
			
			
			
            // With no asset name, the asset is taken to share the bundle's last path segment; for
            // example, bundle "ui/login" loads asset "login".
            if(string.IsNullOrEmpty(assetName))
            {
                //prefab name
                assetName = GetABName(assetBundleName);
            }

            // Remapping happens after the file check, so the file tested above is the unremapped
            // name; a new bundle is opened from the remapped one.
            assetBundleName = RemapVariantName(assetBundleName);
            fullpath = System.IO.Path.Combine(mBaseDownloadingURL, assetBundleName);


			LoadedAssetBundle bundle = null;
            AssetBundle assetBundle = null;
            if (mLoadedAssetBundleMap.ContainsKey(assetBundleName))
            {
                bundle = mLoadedAssetBundleMap[assetBundleName.ToLower()];
                if(bundle != null)
                {
                    assetBundle = bundle.assetBundle;
					bundle.AddRef();
                }
            }
			else{
				// Only a bundle that opened enters the map, so a failed one is tried again later.
				assetBundle = AssetBundle.LoadFromFile(fullpath);
				if (assetBundle != null)
				{
					bundle = new LoadedAssetBundle(assetBundle);
					mLoadedAssetBundleMap.Add(assetBundleName, bundle);
					mDownloadingErrorMap.Remove(assetBundleName);
				}
			}  
            if (assetBundle != null)
            {
                // Unity looks the asset up by name and type, and a mismatch in either gives null.
                obj = assetBundle.LoadAsset(assetName, type);
            }

            return obj;
        }

        /// <summary>
        /// 异步加载资源
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="assetName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            // Lower-cases and remaps the name, queues the bundle and its dependencies through
            // LoadAssetBundle, then queues an asset operation for Tick to advance. The name must
            // be non-null, since ToLower is called on it first.
            AssetBundleLoadAssetOperation operation = null;
            assetBundleName = assetBundleName.ToLower();

            assetBundleName = RemapVariantName(assetBundleName);

            LoadAssetBundle(assetBundleName);
            operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            mInProgressOperations.Add(operation);

            return operation;
        }

        /// <summary>
        /// 异步加载场景
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="levelName"></param>
        /// <param name="isAdditive"></param>
        /// <returns></returns>
        public AssetBundleLoadLevelOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            // Follows the same steps as LoadAssetAsync, but queues a level operation carrying the
            // scene name and the additive flag.
            AssetBundleLoadLevelOperation operation = null;
            assetBundleName = assetBundleName.ToLower();

            assetBundleName = RemapVariantName(assetBundleName);

            LoadAssetBundle(assetBundleName);
            operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
            mInProgressOperations.Add(operation);
            return operation;
        }

        public void UnloadAssetBundle(string assetBundleName, bool unloadAll = true)
        {
            // Normalises the name the same way the async loads do. It then releases one reference
            // on the bundle before its dependencies, so when CutRef reports the last reference,
            // the bundle leaves the opened map first and UnloadDependencies can drop its record.
            // unloadAll is passed to both.
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return;
            }

            assetBundleName = assetBundleName.ToLower();

            assetBundleName = RemapVariantName(assetBundleName);

            UnloadAssetBundleInternal(assetBundleName, unloadAll);
            UnloadDependencies(assetBundleName, unloadAll);
        }

        protected void UnloadDependencies(string assetBundleName, bool unloadAll = false)
        {
            // Releases one reference on each dependency recorded for the bundle, walking the list
            // from last to first. A bundle with no record releases nothing.
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return;
            }

            string[] dependencies;
            if (!mDependenceMap.TryGetValue(assetBundleName, out dependencies))
            {
                return;
            }

            // Loop dependencies.
            for(int i = dependencies.Length - 1; i >= 0 ; i--)
            {
                UnloadAssetBundleInternal(dependencies[i], unloadAll);
            }
            // The record stays while the bundle itself is still loaded, for its later unloads.
            if (!mLoadedAssetBundleMap.ContainsKey(assetBundleName))
            {
                mDependenceMap.Remove(assetBundleName);
            }
        }

        protected void UnloadAssetBundleInternal(string assetBundleName, bool unloadAll = false)
        {
            // Calls OnUnload with unloadAll and removes the map entry only when CutRef reports
            // that the bundle should go. Names not in the map, including those still opening, are
            // ignored.
            if(string.IsNullOrEmpty(assetBundleName))
            {
                return;
            }

            // Looked up directly, so a bundle with a failed or unloaded dependency is still
            // released here.
            LoadedAssetBundle bundle = null;
            mLoadedAssetBundleMap.TryGetValue(assetBundleName, out bundle);
            if (bundle == null)
                return;

            // 减少bundle引用计数，当计数小于等于0时，释放bundle
            if (bundle.CutRef())
			{
				bundle.OnUnload (unloadAll);
                mLoadedAssetBundleMap.Remove(assetBundleName);
            }
            
        }


        /// <summary>
        /// Public and parameterless, as the Singleton new() constraint requires.
        /// </summary>
        public AssetBundleManager()
        {
        }

        /// <summary>
        /// Base location joined with a bundle name for every open; it stays empty until Initialize
        /// sets it.
        /// </summary>
        private string mBaseDownloadingURL = string.Empty;
        private AssetBundleManifest mAssetBundleManifest   = null;
        /// <summary>
        /// Opened bundles by name. Being present here is what counts as downloaded, and every
        /// reference count change looks bundles up here.
        /// </summary>
        private Dictionary<string, LoadedAssetBundle> mLoadedAssetBundleMap = new Dictionary<string, LoadedAssetBundle>();
        /// <summary>
        /// Latest failure message for each bundle name. It is cleared when the bundle later opens,
        /// and GetLoadedAssetBundle checks it before the opened map.
        /// </summary>
        private Dictionary<string, string> mDownloadingErrorMap = new Dictionary<string, string>();
        /// <summary>
        /// Names whose open is queued but not yet finished; used to avoid queuing the same open
        /// twice.
        /// </summary>
        private List<string> mDownloadingBundles = new List<string>();
        /// <summary>
        /// Remapped dependency list for each bundle, written by LoadDependencies and LoadAsset and
        /// read for readiness checks and unloading.
        /// </summary>
        private Dictionary<string, string[]> mDependenceMap = new Dictionary<string, string[]>();
        /// <summary>
        /// Operations that Tick advances; each leaves the list once its Update returns false.
        /// </summary>
        private List<AssetBundleLoadOperation> mInProgressOperations = new List<AssetBundleLoadOperation>();

        /// <summary>
        /// Variant preference order for RemapVariantName, earliest first. It is empty, so every
        /// prefix match ties and the first matching bundle is chosen.
        /// </summary>
        private string[] mActiveVariants = new string[] { };
        private bool mIsInitialized = false;
        private AssetBundleLoadOperation mOperation;
    }

}
