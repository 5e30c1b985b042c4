/// <summary>
/// Save record that PlayerCtrl stores as JSON in PlayerPrefs: gold, timestamps, the playing
/// chapter, per-chapter progress keyed by chapter ID string, and settings.
/// </summary>
public class PlayerInfo
{
    public decimal Gold;
    public long CreateTimeUnix;
    public long OutlineTimeUnix;

    public int PlayingChapterId;

    public System.Collections.Generic.Dictionary<string, ChapterNode> ChapterMap;

    /// <summary>
    /// 震动开关
    /// </summary>
    public bool EnableVibrate = true;

    /// <summary>
    /// 音乐开关
    /// </summary>
    public bool EnableSound = true;
}
