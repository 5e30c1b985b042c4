/*
 * Holds and saves the player's data. InitData runs once: it loads a JSON PlayerInfo from
 * PlayerPrefs, or creates one with chapter 1 unlocked, and hooks the per-frame, pause and quit
 * callbacks. Each frame it pays TotalProfit gold once per elapsed second, doubled while the
 * runtime double timer runs, and it saves every 300 seconds. TotalProfit is summed from every
 * chapter's built counts, which MapNode updates in the same ChapterNode objects that
 * GetChapterInfo hands out. The unlock and completion methods edit each chapter's lists, and
 * completing a part unlocks further parts whose conditions pass.
 */
using LitJson;
using RaldaDor;
using RaldaDor.Event;
using UnityEngine;
using UBDA;

/// <summary>
/// 玩家相关的数据，存档，缓存。
/// </summary>
public class PlayerCtrl : Singleton<PlayerCtrl>
{
    /// <summary>
    /// Set only by InitData; the methods below dereference it without a null check, except
    /// RefreshProfit.
    /// </summary>
    public PlayerInfo Info { get; private set; }
    /// <summary>
    /// Created on first access and not part of the save, so its timers start from zero each launch.
    /// </summary>
    private RuntimePlayerInfo mRuntimeInfo = null;

    /// <summary>
    /// 运行时数据
    /// </summary>
    public RuntimePlayerInfo RuntimeInfo
    {
        get
        {
            if (mRuntimeInfo == null)
            {
                mRuntimeInfo = new RuntimePlayerInfo();
            }
            return mRuntimeInfo;
        }
    }

    /// <summary>
    /// 存档使用key
    /// </summary>
    private readonly string PLAYER_DATA_SAVE_KEY = "bigvilla.player.data";
    /// <summary>
    /// Makes InitData a one-time call; later calls return at once.
    /// </summary>
    private bool mIsPlayerDataLoaded = false;

    /// <summary>
    /// 收益计时器
    /// </summary>
    private float mTimer;
    /// <summary>
    /// 自动存档计时器
    /// </summary>
    private float mAutoSaveDataTimer;

    /// <summary>
    /// 自动存档时间
    /// </summary>
    public const int AUTO_SAVE_PLAYER_DATA_TIME = 300; // seconds

    /// <summary>
    /// 初始化玩家数据
    /// </summary>
    public void InitData()
    {
        if (mIsPlayerDataLoaded)
        {
            return;
        }
        mIsPlayerDataLoaded = true;

        //监听应用退出
        SingletonMono<BaseApp>.Instance.RegisterAppQuit(OnAppQuit);
        SingletonMono<BaseApp>.Instance.RegisterAppPause(OnAppPause);
        SingletonMono<BaseApp>.Instance.RegisterUpdate(OnUpdate);

        //读取存档
        var jsonStr = PlayerPrefs.GetString(PLAYER_DATA_SAVE_KEY, string.Empty);
        // With no save, a new player starts on chapter 1, which is unlocked so that its
        // ChapterNode exists.
        if (string.IsNullOrEmpty(jsonStr))
        {
            Info = new PlayerInfo();
            Info.CreateTimeUnix = SingletonMono<BaseApp>.Instance.NowUnixTime;
            Info.PlayingChapterId = 1;//游戏第一个章节id

            UnlockChapter(Info.PlayingChapterId);
        }
        else
        {
            // LitJson fills PlayerInfo's public fields from the stored string.
            Info = JsonMapper.ToObject<PlayerInfo>(jsonStr);
        }

        // Does nothing until MainCtrl.CurCfg is set; MainCtrl.OnLoadedMap refreshes it then.
        RefreshProfit(false);

        //离线收益
        CheckOutlineReward(true);

        // The saved sound setting is applied to the audio manager on load.
        SingletonMono<AudioManager>.Instance.EnableWork = Info.EnableSound;
    }

    /// <summary>
    /// 保存存档
    /// </summary>
    public void SaveInfo()
    {
        // Serializes the whole PlayerInfo under one key and flushes PlayerPrefs to disk.
        PlayerPrefs.SetString(PLAYER_DATA_SAVE_KEY, JsonMapper.ToJson(Info));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 更新
    /// </summary>
    void OnUpdate()
    {
        if (TotalProfit > 0)
        {
            mTimer += Time.deltaTime;
            // Pays once per whole second and keeps the fraction: an mTimer of 1.03 becomes 0.03.
            // With a profit of 5 and the double timer above 0, each payout is 10.
            if (mTimer >= 1)
            {
                mTimer--;
                ChangedGold(TotalProfit * (RuntimeInfo.Goldx2Timer > 0 ? 2 : 1));
            }
        }

        // Autosave counts accumulated frame time every frame, whether or not there is profit.
        mAutoSaveDataTimer += Time.deltaTime;
        if (mAutoSaveDataTimer >= AUTO_SAVE_PLAYER_DATA_TIME)
        {
            mAutoSaveDataTimer = 0;
            SaveInfo();
        }

        // Counts down the double-gold and auto-click timers.
        RuntimeInfo.Update();
    }

    /// <summary>
    /// 应用推前台、后台时
    /// （注：仅限Android或iOS平台）
    /// </summary>
    /// <param name="pause"></param>
    private void OnAppPause(bool pause)
    {
        // Going to the background stores the time and saves; coming back checks how long the app
        // was away.
        if (pause)//来到后台
        {
            OnSaveOutlineTime();
        }
        else//来到前台
        {
            CheckOutlineReward();
        }
    }

    /// <summary>
    /// 应用退出
    /// </summary>
    private void OnAppQuit()
    {
        OnSaveOutlineTime();
    }

    /// <summary>
    /// 保存在线时间
    /// </summary>
    private void OnSaveOutlineTime()
    {
        // The stored time marks when the player left; CheckOutlineReward measures from it.
        Info.OutlineTimeUnix = SingletonMono<BaseApp>.Instance.NowUnixTime;
        SaveInfo();
    }

    /// <summary>
    /// 结算离线收益
    /// </summary>
    /// <param name="isStartUp"></param>
    private void CheckOutlineReward(bool isStartUp = false)
    {
        var now = SingletonMono<BaseApp>.Instance.NowUnixTime;
        var diffTime = now - Info.OutlineTimeUnix;
        // A stored time is cleared only after at least 120 s away. Leaving at 1000 and returning
        // at 1100 keeps it, while returning at 1130 clears it; a stored time of 0 is skipped.
        if (Info.OutlineTimeUnix > 0 && diffTime >= 120)//至少间隔2分钟
        {
            Info.OutlineTimeUnix = 0;
        }
    }

    /// <summary>
    /// 改变金币的数量
    /// </summary>
    /// <param name="offset"></param>
    public void ChangedGold(decimal offset,bool bNeedBroadcast = true)
    {
        Info.Gold += offset;
        // The result rounds up to a whole number for gains and losses alike: 10 + 2.3 gives 13,
        // and 10 − 2.3 gives 8.
        Info.Gold = decimal.Ceiling(Info.Gold); // gold保留整数
        if (bNeedBroadcast)
        {
            PEventSystem.Instance.BroadcastEvent(PEvent.GoldChanged, this);
        }
    }

    /// <summary>
    /// 当前本章节的总收益
    /// </summary>
    public decimal TotalProfit { get; protected set; }
    /// <summary>
    /// 刷新当前章节的总收益
    /// </summary>
    public void RefreshProfit(bool bNeedBroadcast = true)
    {
        // Until MainCtrl.CurCfg is set, TotalProfit keeps its previous value and nothing is
        // broadcast.
        if (Info == null || Info.ChapterMap == null || MainCtrl.Instance.CurCfg == null)
        {
            return;
        }

        TotalProfit = 0;
        ChapterInfoCfg info;
        int unitType;

        // Sums over every chapter in the save, not only the one being played.
        foreach (var item in Info.ChapterMap)
        {
            if (item.Value.PartCntMap != null)
            {
                foreach (var section in item.Value.PartCntMap)
                {
                    // Keys must parse as integers; int.Parse throws otherwise.
                    unitType = int.Parse(section.Key);
                    info = DataConfig.Instance.GetChapterInfoCfg(item.Value.ID, unitType);
                    if (section.Value > 0)
                    {
                        // Each built type adds ceiling((A × count + B) / C): A 3, count 4, B 1 and
                        // C 2 give 13 / 2 = 6.5, rounded up to 7.
                        TotalProfit += decimal.Ceiling((decimal)((info.Coefficient_A * section.Value + info.Coefficient_B) / info.Coefficient_C));
                    }
                }
            }
        }

        if (bNeedBroadcast)
        {
            PEventSystem.Instance.BroadcastEvent(PEvent.ProfitChanged, this);
        }
    }

    /// <summary>
    /// 解锁章节
    /// </summary>
    /// <param name="chapterId"></param>
    public void UnlockChapter(int chapterId)
    {
        var keyStr = chapterId.ToString();
        if (Info.ChapterMap == null)
        {
            Info.ChapterMap = new System.Collections.Generic.Dictionary<string, ChapterNode>();
        }

        // A chapter is added only once, so a repeated unlock changes nothing and sends no report.
        if (!Info.ChapterMap.ContainsKey(keyStr))
        {
            Info.ChapterMap.Add(keyStr, new ChapterNode()
            {
                ID = chapterId
            });

            var list = DataConfig.Instance.GetChapterInfoCfgs(chapterId);
            for(int i=0;i<list.Count;i++)
            {
                // Only the first config entry with both condition lists empty is unlocked here;
                // BuildingPartCompleted unlocks others later.
                if(list[i].Condition1.Count<=0&&list[i].Condition2.Count<=0)
                {
                    UnlockUnitType(chapterId,list[i].UnitType);
                    break;
                }
            }

            ReportSender.SendReport(UbdaEvents.unlock.unlockLevel,false,"关卡-" + chapterId);
        }
    }

    /// <summary>
    /// 解锁部件
    /// </summary>
    /// <param name="chapterId"></param>
    /// <param name="unitType"></param>
    public void UnlockUnitType(int chapterId, int unitType)
    {
        var keyStr = chapterId.ToString();
        // Does nothing when the chapter hasn't been unlocked, and never adds a unit type twice.
        if (Info.ChapterMap != null && Info.ChapterMap.ContainsKey(keyStr) && Info.ChapterMap[keyStr] != null)
        {
            if (Info.ChapterMap[keyStr].UnlockList == null)
            {
                Info.ChapterMap[keyStr].UnlockList = new System.Collections.Generic.List<int>();
            }

            if (!Info.ChapterMap[keyStr].UnlockList.Contains(unitType))
            {
                Info.ChapterMap[keyStr].UnlockList.Add(unitType);
            }
        }
    }

    /// <summary>
    /// 完成一个部件的修缮
    /// </summary>
    /// <param name="chapterId"></param>
    /// <param name="unitType"></param>
    public void BuildingPartCompleted(int chapterId, int unitType)
    {
        var keyStr = chapterId.ToString();
        if (Info.ChapterMap != null && Info.ChapterMap.ContainsKey(keyStr) && Info.ChapterMap[keyStr] != null)
        {
            var chapterNode = Info.ChapterMap[keyStr];
            if (chapterNode.CompletedList == null)
            {
                chapterNode.CompletedList = new System.Collections.Generic.List<int>();
            }

            // Completion moves the type from UnlockList to CompletedList without creating
            // duplicates.
            if (!chapterNode.CompletedList.Contains(unitType))
            {
                chapterNode.CompletedList.Add(unitType);
            }

            if (chapterNode.UnlockList.Contains(unitType))
            {
                chapterNode.UnlockList.Remove(unitType);
            }

            var chapterInfoCfg = DataConfig.Instance.GetChapterInfoCfg(chapterId, unitType);
            if (chapterInfoCfg != null)
            {
                // Each type in the config's UnlockUnits is unlocked when Utils.CheckCondition
                // passes for this chapter; this method does not check again later for those that
                // fail.
                for (int i = 0; i < chapterInfoCfg.UnlockUnits.Count; i++)
                {
                    if (Utils.CheckCondition(chapterId, chapterInfoCfg.UnlockUnits[i]))
                    {
                        UnlockUnitType(chapterId, chapterInfoCfg.UnlockUnits[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 某个部件是否完成了修缮
    /// </summary>
    /// <param name="chapterId"></param>
    /// <param name="unitType"></param>
    /// <returns></returns>
    public bool IsBuildingCompleted(int chapterId, int unitType)
    {
        var tempChapterNode = GetChapterInfo(chapterId);
        // False when the chapter or its completed list is absent.
        return tempChapterNode != null && tempChapterNode.CompletedList != null && tempChapterNode.CompletedList.Contains(unitType);
    }

    /// <summary>
    /// 获取章节数据
    /// </summary>
    /// <param name="chapterId"></param>
    /// <returns></returns>
    public ChapterNode GetChapterInfo(int chapterId)
    {
        var keyStr = chapterId.ToString();
        // Returns the stored node itself, so edits by callers change the save data; returns null
        // when the chapter isn't unlocked.
        if (Info.ChapterMap != null && Info.ChapterMap.ContainsKey(keyStr))
        {
            return Info.ChapterMap[keyStr];
        }

        return null;
    }
}
