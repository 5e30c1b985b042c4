/*
 * Serves chapter configuration. The Chapter table is loaded once and keyed by ID. Each chapter's
 * detail table is loaded on demand from ChapterInfo<ResNo> and cached by ResNo, so chapters
 * sharing a ResNo share one table. The public detail getters go through CheckAndInitChapterCfg,
 * which ensures that chapter's table is in the cache before it is read.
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
    Dictionary<int, ChapterCfg> mChapterCfgMap;

    public Dictionary<int, ChapterCfg> ChapterCfgMap
    {
        get
        {
            if (null == mChapterCfgMap)
            {
                mChapterCfgMap = new Dictionary<int, ChapterCfg>();

                var arr = LoadCfg<ChapterCfg>("Chapter");
                for (int i = 0; arr != null && i < arr.Length; i++)
                {
                    mChapterCfgMap.Add(arr[i].ID, arr[i]);
                }
            }

            return mChapterCfgMap;
        }
    }

    /// <summary>
    /// Returns a fresh copy of the IDs, so callers may remove items without touching the cached
    /// map; MainCtrl consumes this list as its load queue.
    /// </summary>
    public List<int> GetChapterCfgKeys()
    {
        if (null != ChapterCfgMap)
        {
            return new List<int>(ChapterCfgMap.Keys);
        }

        return default;
    }

    public ChapterCfg GetChapterCfg(int chapterId)
    {
        if (null != ChapterCfgMap &&
            ChapterCfgMap.ContainsKey(chapterId))
        {
            return ChapterCfgMap[chapterId];
        }

        return null;
    }

    Dictionary<string, Dictionary<int, ChapterInfoCfg>> mChapterInfoCfgMap;

    /// <summary>
    /// Returns null for an unknown chapter and loads nothing. Otherwise it loads the chapter's
    /// ResNo table once, keyed by UnitType; a missing file caches an empty map, and a duplicate
    /// UnitType makes Add throw.
    /// </summary>
    private ChapterCfg CheckAndInitChapterCfg(int chapterId)
    {
        if (null == mChapterInfoCfgMap)
        {
            mChapterInfoCfgMap = new Dictionary<string, Dictionary<int, ChapterInfoCfg>>();
        }

        var chapterCfg = GetChapterCfg(chapterId);
        if (null == chapterCfg)
        {
            return null;
        }

        if (!mChapterInfoCfgMap.ContainsKey(chapterCfg.ResNo))
        {
            var map = new Dictionary<int, ChapterInfoCfg>();
            var arr = LoadCfg<ChapterInfoCfg>($"ChapterInfo{chapterCfg.ResNo}");
            for (int i = 0; arr != null && i < arr.Length; i++)
            {
                map.Add(arr[i].UnitType, arr[i]);
            }

            mChapterInfoCfgMap.Add(chapterCfg.ResNo, map);
        }

        return chapterCfg;
    }


    /// <summary>
    /// Returns a new list on each call, ordered by ascending No via SortChapterList; it is null
    /// only when the chapter ID is unknown.
    /// </summary>
    public List<ChapterInfoCfg> GetChapterInfoCfgs(int chapterId)
    {
        var chapterCfg = CheckAndInitChapterCfg(chapterId);

        if (null != chapterCfg &&
            null != mChapterInfoCfgMap &&
            mChapterInfoCfgMap.ContainsKey(chapterCfg.ResNo) &&
            null != mChapterInfoCfgMap[chapterCfg.ResNo])
        {
            var list = new List<ChapterInfoCfg>(mChapterInfoCfgMap[chapterCfg.ResNo].Values);
            list.Sort(SortChapterList);
            return list;
        }

        return null;
    }

    private int SortChapterList(ChapterInfoCfg cfgA, ChapterInfoCfg cfgB)
    {
        return cfgA.No.CompareTo(cfgB.No);
    }

    /// <summary>
    /// Null when either the chapter or that unit type is absent from the chapter's ResNo table.
    /// </summary>
    public ChapterInfoCfg GetChapterInfoCfg(int chapterId, int unitType)
    {
        var chapterCfg = CheckAndInitChapterCfg(chapterId);
        if (null != chapterCfg &&
            null != mChapterInfoCfgMap &&
            mChapterInfoCfgMap.ContainsKey(chapterCfg.ResNo) &&
            null != mChapterInfoCfgMap[chapterCfg.ResNo] &&
            mChapterInfoCfgMap[chapterCfg.ResNo].ContainsKey(unitType))
        {
            return mChapterInfoCfgMap[chapterCfg.ResNo][unitType];
        }

        return null;
    }
}
