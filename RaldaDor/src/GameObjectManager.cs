/*
 * Hands out GameObject instances by prefab path. They are pooled per key when the prefab carries a
 * GOPBehaviour and instantiated plainly otherwise. The key defaults to GameUtils.GetFileName of
 * the path; it names the pool and renames each returned object. DestroyObject is the matching
 * release: pooled objects go back to their pool, which is dropped from the map once it reports it
 * can be freed, and other objects are destroyed outright. AddEffect adds a ParticlePoolService to
 * an object from GetObject.
 */
using System.Collections.Generic;
using UnityEngine;
using RaldaDor;
using P;
using P.Tools;

public class GameObjectManager : Singleton<GameObjectManager>
{
    private Dictionary<string, GameObjectPool> mObjectPoolMap = new Dictionary<string, GameObjectPool>();

    public GameObject GetObject(string prefabPath, string key = "", bool active = true)
    {
        GameObject go = null;

        if (string.IsNullOrEmpty(key))
            key = GameUtils.GetFileName(prefabPath);

        // An existing pool wins and prefabPath is not read, so two paths that share one key both
        // return objects from the first prefab.
        if (mObjectPoolMap.ContainsKey(key))
        {
            go = mObjectPoolMap[key].GetObject();
        }
        else
        {
            GameObject prefab = Singleton<ResourceManager>.Instance.LoadAsset<GameObject>(prefabPath);

            if (null != prefab)
            {
                var gop = prefab.GetComponent<GOPBehaviour>();
                if (null != gop)
                {
                    GameObjectPool pool = new GameObjectPool(key, prefab, gop.PreAllocateSize, gop.IncreaseAllocateSize);
                    mObjectPoolMap.Add(key, pool);
                    go = pool.GetObject();
                }
                else
                {
                    // Unpooled prefabs register nothing, so every call loads and instantiates
                    // again.
                    go = GameObject.Instantiate(prefab);
                }
            }
        }

        if (null != go)
        {
            go.name = key;
            if (go.activeSelf != active) go.SetActive(active);
        }

        return go;
    }

    public T GetObject<T>(string prefabPath, string key = "", bool active = true) where T : PMonoBehaviour
    {
        GameObject go = GetObject(prefabPath, key, active);
        if (null != go)
        {
            var t = go.GetComponent<T>();
            if (null == t) t = go.AddComponent<T>();

            return t;
        }
        return default(T);
    }

    public ResourceRequest GetObjectAsync(string prefabPath)
    {
        // Bypasses pools and ResourceManager; the request yields the loaded asset, not an
        // instance.
        return Resources.LoadAsync(prefabPath);
    }

    public void DestroyObject(GameObject obj, bool checkPool = true)
    {
        if (null == obj) return;

        var gop = obj.GetComponent<GOPBehaviour>();
        if (null != gop && null != gop.GOP)
        {
            gop.GOP.RecycleObject(obj);
            if (checkPool && gop.GOP.IsCanFree())
            {
                gop.GOP.DestroySelf();
                if (mObjectPoolMap.ContainsKey(gop.GOP.PoolName))
                    mObjectPoolMap.Remove(gop.GOP.PoolName);
            }
        }
        else
        {
            GameObject.Destroy(obj);
            obj = null;

            // Runs Unity's global unload of unreferenced assets after every non-pooled destroy.
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// 添加特效
    /// </summary>
    public ParticlePoolService AddEffect(string path, Transform root, bool isLoop = false, bool bLocal = false)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        ParticlePoolService fx = null;

        GameObject go = GetObject(path);
        if (null != go)
        {
            fx = go.GetComponent<ParticlePoolService>();
            if (null == fx)
                fx = go.AddComponent<ParticlePoolService>();

            fx.IsLoop = isLoop;

            fx.SetRoot(root, true);
            // With bLocal false the effect takes identity world rotation, whatever the rotation of
            // root.
            if(!bLocal) fx.CachedTransform.rotation = Quaternion.identity;
        }
        return fx;
    }
}
