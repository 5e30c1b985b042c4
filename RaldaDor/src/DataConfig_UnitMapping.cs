/*
 * Loads Cfg/UnitMapping once into a map keyed by each entry's ID, and serves key lists and single
 * lookups from it. The unitType argument of GetUnitMappingCfg is matched against that ID. A
 * missing file yields an empty cached map, so every lookup then returns null rather than throwing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using P.Tools;
using RaldaDor;
using PSDK;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class DataConfig : Singleton<DataConfig>
{
    Dictionary<int, UnitMappingCfg> mUnitMappingCfgMap;

    public Dictionary<int, UnitMappingCfg> UnitMappingCfgMap
    {
        get
        {
            if (null == mUnitMappingCfgMap)
            {
                mUnitMappingCfgMap = new Dictionary<int, UnitMappingCfg>();

                var arr = LoadCfg<UnitMappingCfg>("UnitMapping");
                for (int i = 0; arr != null && i < arr.Length; i++)
                {
                    mUnitMappingCfgMap.Add(arr[i].ID, arr[i]);
                }
            }

            return mUnitMappingCfgMap;
        }
    }

    /// <summary>
    /// Returns a new list, so callers can modify it without affecting the cache.
    /// </summary>
    public List<int> GetUnitMappingKeys()
    {
        if (null != UnitMappingCfgMap)
        {
            return new List<int>(UnitMappingCfgMap.Keys);
        }
        return default;
    }

    public UnitMappingCfg GetUnitMappingCfg(int unitType)
    {
        if (null != UnitMappingCfgMap &&
            UnitMappingCfgMap.ContainsKey(unitType))
        {
            return UnitMappingCfgMap[unitType];
        }

        return null;
    }
    
}
