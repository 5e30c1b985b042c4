/*
 * Caches atlases by name: a lookup returns the cached atlas, or drops an entry that now compares
 * equal to null and loads the atlas from the "Atlas/" resource path, caching whatever comes back.
 */
using System.Collections.Generic;
using UnityEngine;
using P.UI;
using RaldaDor;

public class AtlasManager : SingletonMono<AtlasManager>
{
    public Atlas GetAtlas(string atlasName)
    {
        if (mAtlasMap.ContainsKey(atlasName) && mAtlasMap[atlasName] != null)
        {
            return mAtlasMap[atlasName];
        }
        else if (mAtlasMap.ContainsKey(atlasName))
        {
            mAtlasMap.Remove(atlasName);
        }

        Atlas atlas = ResourceManager.Instance.LoadAsset<P.UI.Atlas>("Atlas/" + atlasName);
        mAtlasMap.Add(atlasName, atlas);
        return atlas;
    }

    private Dictionary<string, P.UI.Atlas> mAtlasMap = new Dictionary<string, Atlas>();
}
