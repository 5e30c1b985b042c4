/*
 * Decides whether a unit type is unlocked in a chapter by checking the two building lists in its
 * config.
 */
using RaldaDor;
using System;

public class Utils
{
    public static bool CheckCondition(int chapterId, int unitType)
    {
        ChapterInfoCfg cfg = Singleton<DataConfig>.Instance.GetChapterInfoCfg(chapterId, unitType);
        // A list is met when it is null or empty, or when any one of its buildings is completed;
        // the loop stops at the first completed one. Both lists must be met. Example: Condition1
        // {3, 7} with only 7 done and an empty Condition2 gives true.
        bool condition1 = cfg.Condition1 == null || cfg.Condition1.Count <= 0;
        for (int i = 0; !condition1 && i < cfg.Condition1.Count; i++)
            condition1 |= Singleton<PlayerCtrl>.Instance.IsBuildingCompleted(chapterId, cfg.Condition1[i]);
        bool condition2 = cfg.Condition2 == null || cfg.Condition2.Count <= 0;
        for (int i = 0; !condition2 && i < cfg.Condition2.Count; i++)
            condition2 |= Singleton<PlayerCtrl>.Instance.IsBuildingCompleted(chapterId, cfg.Condition2[i]);
        return condition1 && condition2;
    }
}
