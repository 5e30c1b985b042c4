/*
 * Wraps an opened AssetBundle with a reference count starting at 1 and an unload callback. Callers
 * pair AddRef with CutRef and call OnUnload when CutRef reports zero, which unloads the bundle and
 * then notifies the onUnload listener.
 */
using System;
using UnityEngine;

namespace RaldaDor
{
    public class LoadedAssetBundle
    {
        public AssetBundle assetBundle { get; protected set; }
        public int RefCount { get; protected set; }

        public Action onUnload;

        public void OnUnload(bool unloadAll = false)
        {
            assetBundle.Unload(unloadAll);
            if (onUnload != null)
                onUnload();
        }

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            this.assetBundle = assetBundle;
            RefCount = 1;
        }

        public void AddRef()
        {
            ++RefCount;
        }

        public bool CutRef()
        {
            --RefCount;
            return RefCount == 0;
        }
    }

}
