using System.Collections.Generic;

/// <summary>
/// 章节数据
/// </summary>
public class ChapterNode
{
    /// <summary>
    /// 章节ID
    /// </summary>
    public int ID;

    /// <summary>
    /// 是否达成（全部部件都完成修缮）
    /// </summary>
    public bool IsCompleted;

    /// <summary>
    /// 各个部件装配数量Dictionary（Key：UnitType，Value：装配数量）
    /// </summary>
    public Dictionary<string, int> PartCntMap;

    /// <summary>
    /// 已解锁部件列表
    /// </summary>
    public List<int> UnlockList;

    /// <summary>
    /// 已完成修缮的部件，通常情况是修缮完毕后部件已解锁
    /// </summary>
    public List<int> CompletedList;

}
