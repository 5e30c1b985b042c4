/*
 * Runs the main game screen: the gold and income readout, the unit upgrade list, map selection,
 * the sound and vibrate toggles, the tap-for-gold pig button, and three reward-ad offers
 * (auto-click, double gold and a flying pig). OnInit binds widgets by hierarchy path and
 * subscribes to gold, profit and unit-list events, whose handler in OnEvent rewrites text and
 * refreshes lists. Each OnUpdate drives three independent timers, reading and writing the
 * countdowns stored in PlayerCtrl's RuntimeInfo. EnterMap fills both lists and sends the events
 * itself, so the screen is populated before Show.
 */
using BezierSolution;
using DG.Tweening;
using RaldaDor;
using RaldaDor.Event;
using P.Tools;
using P.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UBDA;
using PSDK;

public class UIMain : BaseUI
{
    private GameObject mDrag;
    #region 飞天铂金猪
    /// <summary>
    /// Walker that moves the flying pig along a spline; a null spline means no flight is in
    /// progress, which FlyPigUpdate checks before it starts a new one.
    /// </summary>
    private BezierWalkerWithTime mFlyPig;
    /// <summary>
    /// Candidate flight paths; each flight picks one at random.
    /// </summary>
    private BezierSpline[] mFlyPigPaths;
    private RectTransform mGoldZone;
    private AtlasImage mGoldIcon;
    private Text mGoldValue;
    private Text mGoldIncrease;
    private LoopListView mScrollView;
    private LoopListView mMapSelect;
    private GameObject mSoundBtn;
    private AtlasImage mSoundIcon;
    private GameObject mVibrateBtn;
    private AtlasImage mVibrateIcon;
    private AtlasImage mPigLight;
    private GameObject mPigBtn;
    private GameObject mPigTimer;
    private AtlasImage mPigFinger;
    private Text mPigTimerLabel;
    private GameObject mAutoClickBtn;
    private AtlasImage mAutoClickSlider;
    private GameObject mGoldx2Btn;
    private Text mGoldx2Label;
    private GameObject mGoldx2Timer;
    private Text mGoldx2TimerLabel;
    /// <summary>
    /// Accumulates frame time between automatic gold ticks; only 0.25 s is taken off per tick, so
    /// the remainder carries into the next tick.
    /// </summary>
    private float mAutoClickTimer;
    /// <summary>
    /// Countdown in seconds until the auto-click offer reappears; -1 means not started, and the
    /// next idle frame sets it to 20.
    /// </summary>
    private float mAutoClickCDTime = -1;
    /// <summary>
    /// Seconds the offer's slider takes to drain; it also sets how many times the button pulses.
    /// </summary>
    private int mAutoClickTweenTime = 10;
    /// <summary>
    /// The slider drain tween; while it is active, AutoClickUpdate's idle branch is skipped, so the
    /// offer stays on screen.
    /// </summary>
    private Tweener mAutoClickTw;
    private float mCameraRotateSpeed = 2.5f;
    /// <summary>
    /// Seconds since the last flight ended; a new flight starts once this reaches 20.
    /// </summary>
    private float mFlyPigCDTime;
    /// <summary>
    /// True while the pig is flying, which freezes FlyPigUpdate; OnFlyPigCompleted clears it.
    /// </summary>
    private bool mIsStopUpdateFlyPig = false;
    private List<int> mChapterIds;
    /// <summary>
    /// Unit types shown in mScrollView, filled and sorted by the RefreshUnitList handler; it stays
    /// null until that event is handled.
    /// </summary>
    private List<int> mAvailableUnitTypes;
    /// <summary>
    /// This field and the eight after it are scratch space for SortUnitList, overwritten on every
    /// comparison.
    /// </summary>
    private ChapterNode mChapterNode;
    private ChapterInfoCfg mChapterInfoCfgA;
    private ChapterInfoCfg mChapterInfoCfgB;
    private int mCurCntA;
    private int mCurCntB;
    private int mTotalCntA;
    private int mTotalCntB;
    private bool mIsUnlockedA;
    private bool mIsUnlockedB;
    #endregion
    #region 界面方法
    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);
        mDrag = GetGameObjectByName("Center/Drag");
        mFlyPig = GetComponentByName<BezierWalkerWithTime>("Center/FlyPig");
        // A fresh UnityEvent drops any listeners already attached, so the end of a path only calls
        // OnFlyPigCompleted.
        mFlyPig.onPathCompleted = new UnityEvent();
        mFlyPig.onPathCompleted.AddListener(OnFlyPigCompleted);
        // Passing true also collects splines on inactive children.
        mFlyPigPaths = GetGameObjectByName("Center/FlyPigPath").GetComponentsInChildren<BezierSpline>(true);
        // For each path, the first and last control points are passed through NumberLimit with
        // bounds of half the screen size plus 100 horizontally and plus 50 vertically. With a
        // screen width of 1080, x is bounded to [-640, 640].
        for (int i = 0; i < mFlyPigPaths.Length; i++)
        {
            mFlyPigPaths[i][0].transform.localPosition = new Vector3(GameUtils.NumberLimit(mFlyPigPaths[i][0].transform.localPosition.x, -100 - Singleton<UIManager>.Instance.SCREEN_SIZE.x / 2, 100 + Singleton<UIManager>.Instance.SCREEN_SIZE.x / 2), GameUtils.NumberLimit(mFlyPigPaths[i][0].transform.localPosition.y, -50 - Singleton<UIManager>.Instance.SCREEN_SIZE.y / 2, 50 + Singleton<UIManager>.Instance.SCREEN_SIZE.y / 2), 0);
            mFlyPigPaths[i][mFlyPigPaths[i].Count - 1].transform.localPosition = new Vector3(GameUtils.NumberLimit(mFlyPigPaths[i][mFlyPigPaths[i].Count - 1].transform.localPosition.x, -100 - Singleton<UIManager>.Instance.SCREEN_SIZE.x / 2, 100 + Singleton<UIManager>.Instance.SCREEN_SIZE.x / 2), GameUtils.NumberLimit(mFlyPigPaths[i][mFlyPigPaths[i].Count - 1].transform.localPosition.y, -50 - Singleton<UIManager>.Instance.SCREEN_SIZE.y / 2, 50 + Singleton<UIManager>.Instance.SCREEN_SIZE.y / 2), 0);
        }
        mGoldZone = GetComponentByName<RectTransform>("Top/Gold");
        mGoldIcon = GetComponentByName<AtlasImage>("Top/Gold/Icon");
        mGoldValue = GetComponentByName<Text>("Top/Gold/Value");
        mGoldIncrease = GetComponentByName<Text>("Top/Gold/Increase");
        mScrollView = GetComponentByName<LoopListView>("Bottom/HandleZone/ScrollView");
        // Both lists start with zero items; EnterMap sets the real counts.
        mScrollView.InitListView(0, OnRefreshFitUpItem);
        mMapSelect = GetComponentByName<LoopListView>("Bottom/HandleZone/MapSelect");
        mMapSelect.InitListView(0, OnRefreshMapItem);
        mSoundBtn = GetGameObjectByName("Bottom/HandleZone/SoundBtn");
        mSoundIcon = GetComponentByName<AtlasImage>("Bottom/HandleZone/SoundBtn/Icon");
        mVibrateBtn = GetGameObjectByName("Bottom/HandleZone/VibrateBtn");
        mVibrateIcon = GetComponentByName<AtlasImage>("Bottom/HandleZone/VibrateBtn/Icon");
        mPigLight = GetComponentByName<AtlasImage>("Bottom/HandleZone/Right/PigZone/Light");
        mPigBtn = GetGameObjectByName("Bottom/HandleZone/Right/PigZone/Btn");
        mPigTimer = GetGameObjectByName("Bottom/HandleZone/Right/PigZone/Time");
        mPigTimerLabel = GetComponentByName<Text>("Bottom/HandleZone/Right/PigZone/Time/Value");
        mPigFinger = GetComponentByName<AtlasImage>("Bottom/HandleZone/Right/PigZone/Finger");
        mAutoClickBtn = GetGameObjectByName("Bottom/HandleZone/Right/AutoClickBtn");
        mAutoClickSlider = GetComponentByName<AtlasImage>("Bottom/HandleZone/Right/AutoClickBtn/Slider");
        mGoldx2Btn = GetGameObjectByName("Bottom/HandleZone/Left/Goldx2Btn");
        mGoldx2Label = GetComponentByName<Text>("Bottom/HandleZone/Left/Goldx2Btn/EffectTime");
        mGoldx2Timer = GetGameObjectByName("Bottom/HandleZone/Left/Goldx2Timer");
        mGoldx2TimerLabel = GetComponentByName<Text>("Bottom/HandleZone/Left/Goldx2Timer/Value");
        ClickEventTriggerListener.Get(mFlyPig.gameObject).onClick = OnClickFlyPig;
        ClickEventTriggerListener.Get(mPigBtn).onClick = OnClickPigBtn;
        ClickEventTriggerListener.Get(mAutoClickBtn).onClick = OnClickAutoClickBtn;
        ClickEventTriggerListener.Get(mGoldx2Btn).onClick = OnClickGoldx2Btn;
        ClickEventTriggerListener.Get(mSoundBtn).onClick = OnClickSoundBtn;
        ClickEventTriggerListener.Get(mVibrateBtn).onClick = OnClickVibrateBtn;
        EventTriggerListener.Get(mDrag).onDrag = OnDragScreen;
        Singleton<PEventSystem>.Instance.RegisterEvent(PEvent.GoldChanged, this);
        Singleton<PEventSystem>.Instance.RegisterEvent(PEvent.ProfitChanged, this);
        Singleton<PEventSystem>.Instance.RegisterEvent(PEvent.RefreshUnitList, this);
        mPigLight.CachedRect.DOLocalRotateEx(Vector3.forward * 360, 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        // The hint finger starts as fully transparent white and fades in with a bounce, looping
        // until OnAddGold kills the tween and hides it.
        mPigFinger.color = GameUtils.ConverHexToColor("FFFFFF00");
        mPigFinger.DOColorEx(Color.white, 2.0f).SetEase(Ease.OutBounce).SetLoops(-1);
        // These self-assignments run the setters, so the icons and AudioManager match the stored
        // settings.
        mSoundFlag = mSoundFlag;
        mVibrateFlag = mVibrateFlag;
        ReportSender.SendReport(UbdaEvents.show.fiveMinGoldx2.show_5MinGoldx2);

        StopUpdate = false;
    }
    /// <summary>
    /// Stored in PlayerCtrl's Info; the setter also switches AudioManager and swaps the icon
    /// sprite.
    /// </summary>
    private bool mSoundFlag
    {
        get { return Singleton<PlayerCtrl>.Instance.Info.EnableSound; }
        set
        {
            Singleton<PlayerCtrl>.Instance.Info.EnableSound = value;
            SingletonMono<AudioManager>.Instance.EnableWork = value;
            mSoundIcon.spriteName = value ? "icon_voice-a" : "icon_voice-b";
            mSoundIcon.SetNativeSize();
        }
    }
    /// <summary>
    /// Stored in PlayerCtrl's Info; the setter only updates the icon, and nothing here triggers
    /// vibration.
    /// </summary>
    private bool mVibrateFlag
    {
        get { return Singleton<PlayerCtrl>.Instance.Info.EnableVibrate; }
        set
        {
            Singleton<PlayerCtrl>.Instance.Info.EnableVibrate = value;
            mVibrateIcon.spriteName = value ? "icon_zd-a" : "icon_zd-b";
            mVibrateIcon.SetNativeSize();
        }
    }
    public override bool OnEvent(PEvent evt, PEventInfo evtInfo = null)
    {
        switch (evt)
        {
            case PEvent.GoldChanged:
                mGoldValue.text = Singleton<DataConfig>.Instance.ConvertNumber(Singleton<PlayerCtrl>.Instance.Info.Gold, 3);
                // Refreshes the upgrade list as well, so its items are redrawn when the gold
                // amount changes.
                mScrollView.RefreshShownItems();
                break;
            case PEvent.ProfitChanged:
                // Shown income is doubled while the double-gold timer runs, so this event is
                // resent whenever that timer starts or ends, or the button reappears.
                mGoldIncrease.text = "+" + Singleton<DataConfig>.Instance.ConvertNumber(Singleton<PlayerCtrl>.Instance.TotalProfit *
                            (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Timer > 0 ? 2 : 1), 3) +"/s";
                break;
            case PEvent.RefreshUnitList:
                // The list is rebuilt and re-sorted on every event, because an item's rank depends
                // on unlock state and counts that change during play.
                mAvailableUnitTypes = Singleton<MainCtrl>.Instance.GetAvailableUnitTypes().Clone<List<int>>();
                mAvailableUnitTypes.Sort(SortUnitList);
                mScrollView.RefreshShownItems();
                break;
        }
        return base.OnEvent(evt, evtInfo);
    }
    protected override void OnRecycle()
    {
        base.OnRecycle();
    }
    protected override void OnShown(params object[] parameters)
    {
        base.OnShown(parameters);
    }
    protected override void OnHiden(params object[] parameters)
    {
        base.OnHiden(parameters);
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();
        // The three updates are independent; each reads its own RuntimeInfo countdown.
        AutoClickUpdate();
        Goldx2Update();
        FlyPigUpdate();
    }
    #region 自动点击
    private void AutoClickUpdate()
    {
        // While auto-click time remains, the offer is hidden, the remaining time is shown and the
        // offer countdown is reset to -1, so it restarts at 20 s when auto-click ends.
        if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.AutoClickTimer > 0)
        {
            if (mAutoClickBtn.activeSelf)
                mAutoClickBtn.SetActive(false);
            if (!mPigTimer.activeSelf)
                mPigTimer.SetActive(true);
            mPigTimerLabel.text = GameUtils.ConvertTime2((int)Singleton<PlayerCtrl>.Instance.RuntimeInfo.AutoClickTimer);
            if (mAutoClickCDTime >= 0)
                mAutoClickCDTime = -1;
            // Gives 4 taps per second. At 60 fps, about 15 frames make one tick. At most one tick
            // fires per frame, so a frame longer than 0.25 s leaves a surplus that later frames
            // work off.
            mAutoClickTimer += Time.deltaTime;
            if (mAutoClickTimer >= 0.25f)
            {
                mAutoClickTimer -= 0.25f;
                OnAddGold();
            }
        }
        else if (mAutoClickTw == null || !mAutoClickTw.IsActive())
        {
            if (mPigTimer.activeSelf)
                mPigTimer.SetActive(false);
            if (mAutoClickCDTime < 0)
                mAutoClickCDTime = 20;
            mAutoClickCDTime -= Time.deltaTime;
            // When the countdown ends, the button pops in over 0.2 s, and the slider then drains
            // from full to empty over 10 s. The pulse yoyos 20 times at 0.5 s each, which also
            // lasts 10 s. After the drain ends, the leftover negative countdown is reset to 20 on
            // the next idle frame, and the else branch hides the button.
            if (mAutoClickCDTime <= 0)
            {
                if (!mAutoClickBtn.activeSelf)
                    mAutoClickBtn.SetActive(true);

                // Sent each time the offer appears.
                ReportSender.SendReport(UbdaEvents.show.AutoClick.show_AutoClick);

                mAutoClickBtn.transform.localScale = Vector3.zero;
                mAutoClickSlider.fillAmount = 1;
                mAutoClickBtn.transform.DOScaleEx(1f, 0.2f);
                mAutoClickTw = mAutoClickSlider.DOFillAmountEx(0, mAutoClickTweenTime)
                                .SetDelay(0.2f)
                                .SetEase(Ease.Linear);
                mAutoClickBtn.transform
                    .DOScaleEx(1.1f, 0.5f)
                    .SetDelay(0.2f)
                    .SetLoops(mAutoClickTweenTime * 2, LoopType.Yoyo)
                    .SetEase(Ease.OutSine);
            }
            else
            {
                // Keeps the offer hidden during the countdown.
                if (mAutoClickBtn.activeSelf)
                    mAutoClickBtn.SetActive(false);
            }
        }
    }
    #endregion
    #region 金币X2
    private void Goldx2Update()
    {
        // Showing or hiding the timer resends ProfitChanged, so the income text switches between
        // doubled and normal on the same frame.
        if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Timer > 0)
        {
            if (!mGoldx2Timer.activeSelf)
            {
                mGoldx2Timer.SetActive(true);
                Singleton<PEventSystem>.Instance.SendEvent(PEvent.ProfitChanged, this, this);
            }
            mGoldx2TimerLabel.text = GameUtils.ConvertTime2((int)Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Timer);
        }
        else
        {
            if (mGoldx2Timer.activeSelf)
            {
                mGoldx2Timer.SetActive(false);
                Singleton<PEventSystem>.Instance.SendEvent(PEvent.ProfitChanged, this, this);
            }
            // With no double-gold time left, the offer returns to its first (5-minute) tier.
            Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level = 1;
        }

        // Level 1 offers 5 minutes and level 2 offers 15; above 2, both have been used, so the
        // button stays hidden until the timer runs out and the line above resets the level.
        if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level > 2)
        {
            if (mGoldx2Btn.activeSelf)
                mGoldx2Btn.SetActive(false);
        }
        else
        {
            if (!mGoldx2Btn.activeSelf)
            {
                // Reported only when the button becomes visible, not on every frame.
                if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 1)
                    ReportSender.SendReport(UbdaEvents.show.fiveMinGoldx2.show_5MinGoldx2);
                else if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 2)
                    ReportSender.SendReport(UbdaEvents.show.fifteenMinGoldx2.show_15MinGoldx2);

                mGoldx2Btn.SetActive(true);
                Singleton<PEventSystem>.Instance.SendEvent(PEvent.ProfitChanged, this, this);
            }
            // Level 1 shows 5 and level 2 shows 15, followed by the localized word for minutes.
            mGoldx2Label.text = (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 1 ? 5 : 15) + Singleton<DataConfig>.Instance.GetLocalization("MINUTE");
        }
    }
    #endregion
    #region 飞天铂金猪
    private void FlyPigUpdate()
    {
        if (mIsStopUpdateFlyPig)
            return;
        // The 20 s wait counts from screen init or from the end of the last flight.
        if (mFlyPigCDTime < 20)
        {
            mFlyPigCDTime += Time.deltaTime;
        }
        else if (mFlyPig.spline == null)
        {
            ReportSender.SendReport(UbdaEvents.show.FlyGoldenPig.show_FlyGoldenPig);

            // The integer Random.Range excludes its upper bound, so any path can be picked.
            mFlyPig.spline = mFlyPigPaths[UnityEngine.Random.Range(0, mFlyPigPaths.Length)];
            mFlyPig.CachedGameObject.SetActive(true);
            // The pig is placed on the path's first point before the walk restarts from
            // NormalizedT 0, which avoids a jump from its old position.
            mFlyPig.CachedTransform.position = mFlyPig.spline[0].position;
            // Each flight lasts 10 s.
            mFlyPig.travelTime = 10;
            mFlyPig.NormalizedT = 0f;
            mIsStopUpdateFlyPig = true;
        }
    }
    /// <summary>
    /// Called when the walker finishes a path and also after a rewarded ad for the pig. It clears
    /// the spline and restarts the 20 s wait.
    /// </summary>
    private void OnFlyPigCompleted()
    {
        mIsStopUpdateFlyPig = false;
        mFlyPigCDTime = 0;
        mFlyPig.spline = null;
        mFlyPig.gameObject.SetActive(false);
    }
    #endregion
    #endregion
    #region 界面刷新
    public void EnterMap()
    {

        mChapterIds = Singleton<DataConfig>.Instance.GetChapterCfgKeys();
        // One more item than there are chapters; OnRefreshMapItem gives the extra slot the id -1.
        mMapSelect.SetListItemCount(mChapterIds.Count + 1, true);
        mMapSelect.RefreshShownItems();

        // The RefreshUnitList handler in OnEvent is what fills mAvailableUnitTypes, so the count
        // read just below depends on that event having been handled.
        Singleton<PEventSystem>.Instance.SendEvent(PEvent.RefreshUnitList, this, this);

        mScrollView.SetListItemCount(mAvailableUnitTypes.Count, true);
        mScrollView.RefreshShownItems();

        Singleton<PEventSystem>.Instance.SendEvent(PEvent.GoldChanged, this, this);
        Singleton<PEventSystem>.Instance.SendEvent(PEvent.ProfitChanged, this, this);
        Show();
    }
    /// <summary>
    /// Sort comparator. Once the current chapter is complete, every pair compares equal; List.Sort
    /// is not stable, so their order is then not guaranteed. Otherwise, unlocked types come before
    /// locked ones, then types below their total count come before full ones, and ties fall back to
    /// the config No in ascending order. Example: A unlocked with 3 of 5 and B unlocked with 5 of 5
    /// gives -1, so A is listed first.
    /// </summary>
    private int SortUnitList(int unitTypeA, int unitTypeB)
    {
        // Looked up again on every comparison, because the scratch fields keep nothing between
        // calls.
        mChapterNode = Singleton<PlayerCtrl>.Instance.GetChapterInfo(Singleton<MainCtrl>.Instance.CurCfg.ID);
        if (mChapterNode != null && mChapterNode.IsCompleted)
            return 0;
        mIsUnlockedA = Utils.CheckCondition(Singleton<MainCtrl>.Instance.CurCfg.ID, unitTypeA);
        mIsUnlockedB = Utils.CheckCondition(Singleton<MainCtrl>.Instance.CurCfg.ID, unitTypeB);
        if (mIsUnlockedA.Equals(mIsUnlockedB) == false)
        {
            if (mIsUnlockedA == false)
                return 1;
            else
                return -1;
        }
        mCurCntA = Singleton<MainCtrl>.Instance.GetUnitCnt(unitTypeA);
        mCurCntB = Singleton<MainCtrl>.Instance.GetUnitCnt(unitTypeB);
        mTotalCntA = Singleton<MainCtrl>.Instance.GetUnitTotalCnt(unitTypeA);
        mTotalCntB = Singleton<MainCtrl>.Instance.GetUnitTotalCnt(unitTypeB);
        // A type counts as full when its current count is at least its total.
        if ((mCurCntA >= mTotalCntA).Equals(mCurCntB >= mTotalCntB) == false)
        {
            if (mCurCntA < mTotalCntA)
                return -1;
            else
                return 1;
        }
        mChapterInfoCfgA = Singleton<DataConfig>.Instance.GetChapterInfoCfg(Singleton<MainCtrl>.Instance.CurCfg.ID, unitTypeA);
        mChapterInfoCfgB = Singleton<DataConfig>.Instance.GetChapterInfoCfg(Singleton<MainCtrl>.Instance.CurCfg.ID, unitTypeB);
        return mChapterInfoCfgA.No.CompareTo(mChapterInfoCfgB.No);
    }
    private void OnRefreshMapItem(LoopListViewItem item)
    {
        if (item == null)
            return;
        MapItem mapItem = item.GetComponent<MapItem>();
        if (mapItem != null)
            mapItem.SetData(mChapterIds.Count > item.ItemIndex ? mChapterIds[item.ItemIndex] : -1);
    }
    private void OnRefreshFitUpItem(LoopListViewItem item)
    {
        if (item == null)
            return;
        FitUpItem listItem = item.GetComponent<FitUpItem>();
        if (listItem != null)
            listItem.SetData(mAvailableUnitTypes[item.ItemIndex]);
        // Reported after every refresh so that items whose content changes height are laid out
        // again.
        mScrollView.OnItemSizeChanged(item.ItemIndex);
    }
    #endregion
    #region 点击事件
    private Vector3 mRangle;
    private float mMaxXAngle;
    private void OnDragScreen(GameObject go, PointerEventData eventData)
    {
        mRangle = Vector3.zero;
        // Only the sign of the horizontal drag is used, so every drag event turns the camera by a
        // fixed 2.5 steps whatever the drag speed; a drag with no horizontal movement turns nothing.
        mRangle.y = System.Math.Sign(eventData.delta.x) * mCameraRotateSpeed;
        Singleton<MainCtrl>.Instance.CameraParentRotate(mRangle);
    }
    private void OnClickFlyPig()
    {
        ReportSender.SendReport(TopUbdaEvents.Click_GoldenPig, true);
        // Only the success callback does anything: it grants 200 times TotalProfit, which is 200
        // seconds of the income shown as "/s", and ends the flight early. The failure callback is
        // empty.
        Singleton<SDKManager>.Instance.ShowRewardAd((() =>
        {
            ReportSender.SendReport(TopUbdaEvents.Video_FlyGoldenPig, true);
            Singleton<PlayerCtrl>.Instance.ChangedGold(Singleton<PlayerCtrl>.Instance.TotalProfit * 200, true);
            OnFlyPigCompleted();
        })
        , (() =>
        {
        }));
    }
    private void OnClickPigBtn()
    {
        // A manual tap vibrates and then goes through the same OnAddGold path as the auto-click
        // ticks.
        Singleton<SDKManager>.Instance.DoVibrate(2);
        OnAddGold();
    }
    /// <summary>
    /// Shared by manual taps and auto-click ticks. The first call hides the hint finger, each call
    /// restarts the press bounce, and gold is added only when a pooled fly item is obtained.
    /// </summary>
    private void OnAddGold()
    {
        if (mPigFinger != null && mPigFinger.CachedGameObject.activeSelf)
        {
            mPigFinger.DOKillEx(false);
            mPigFinger.CachedGameObject.SetActive(false);
        }
        // Killing the running bounce and resetting the scale keeps rapid taps from leaving the
        // button shrunk.
        mPigBtn.transform.DOKillEx(false);
        mPigBtn.transform.localScale = Vector3.one;
        mPigBtn.transform
            .DOScaleEx(0.9f, 0.1f)
            .SetLoops(2, LoopType.Yoyo)
            .SetEase(Ease.OutQuad);
        AssetsFlyItem assetsFlyItem = Singleton<GameObjectManager>.Instance.GetObject<AssetsFlyItem>("ViewItem/AssetsFlyItem");
        if (assetsFlyItem != null)
        {
            assetsFlyItem.Init();
            assetsFlyItem.SetRoot(CachedTransform);
            // 1000 gold per tap while double gold is active, otherwise 500.
            int goldCnt = Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Timer > 0 ? 1000 : 500;
            Singleton<PlayerCtrl>.Instance.ChangedGold(goldCnt);
            assetsFlyItem.SetData(1, goldCnt, mPigBtn.transform.position, mGoldValue.transform.position);
        }
    }
    private void OnClickAutoClickBtn()
    {
        ReportSender.SendReport(TopUbdaEvents.Click_AutoClick, true);
        Singleton<SDKManager>.Instance.ShowRewardAd((() =>
        {
            ReportSender.SendReport(TopUbdaEvents.Video_AutoClick, true);
            // Resets the tick accumulator, so the first tick of the new period comes a full 0.25 s
            // later.
            mAutoClickTimer = 0;
            // Adds 60 s, which stacks onto any auto-click time still left.
            Singleton<PlayerCtrl>.Instance.RuntimeInfo.AutoClickTimer += 60;
        })
        , (() =>
        {
        }));
    }
    private void OnClickGoldx2Btn()
    {
        // No offer is left once both tiers have been used.
        if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level > 2)
            return;
        if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 1)
            ReportSender.SendReport(TopUbdaEvents.Click_5MinGoldX2, true);
        else if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 2)
            ReportSender.SendReport(TopUbdaEvents.Click_15MinGoldX2, true);
        // The level is read when the ad completes. Level 1 adds 300 s and level 2 adds 900 s, each
        // stacking onto the remaining time, and the level then goes up. After two views, the
        // button hides until Goldx2Update resets the level to 1.
        Singleton<SDKManager>.Instance.ShowRewardAd((() => {
            if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 1)
            {
                ReportSender.SendReport(TopUbdaEvents.Video_5MinGoldX2, true);
                Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Timer += 300;
            }
            else if (Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level == 2)
            {
                ReportSender.SendReport(TopUbdaEvents.Video_15MinGoldX2, true);
                Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Timer += 900;
            }
            Singleton<PlayerCtrl>.Instance.RuntimeInfo.Goldx2Level++;
        }), (() => {
        }));
    }
    private void OnClickSoundBtn()
    {
        // Toggling through the property saves the new value and updates the icon in one step.
        mSoundFlag = !mSoundFlag;
    }
    private void OnClickVibrateBtn()
    {
        mVibrateFlag = !mVibrateFlag;
    }
    #endregion
}
