// The game played as the Player plays it: taps, drags, waits and the screen, from a fresh save.
using System;
using System.Linq;
using RaldaDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : GameTest
{
    private const string UI = "App/Canvas2D/UIMain/";
    /// <summary>
    /// HZ is the handle zone in the bottom bar, and PIG, BUY and ROW all point into it. BUY and ROW
    /// always address the first row, FitUpItem0, whichever unit that row is showing at the time.
    /// </summary>
    private const string HZ = "Bottom/HandleZone/";
    private const string PIG = HZ + "Right/PigZone/Btn";
    private const string BUY = HZ + "ScrollView/FitUpItem0/InCompleted/Btn";
    private const string ROW = HZ + "ScrollView/FitUpItem0/InCompleted/";
    /// <summary>
    /// WALL is a full scene path outside UIMain, so it is used only with GameObject.Find and never
    /// with Line or Text. V_1 holds chapter one's map.
    /// </summary>
    private const string WALL = "Core/MapRoot/V_1/Map(Clone)/Wall/";

    /// <summary>
    /// Gold reads the live player value, so each read after a tap or a wait sees the result of that
    /// step.
    /// </summary>
    private static decimal Gold => Singleton<PlayerCtrl>.Instance.Info.Gold;

    private void Tap(string path, int times = 1)
    {
        // Each tap is its own command in one Play call, so Tap(PIG, 5) sends five separate tap
        // commands. Buy can pass a count of zero, which plays an empty command list.
        Play(Enumerable.Repeat("tap " + UI + path, times).ToArray());
    }

    /// <summary>
    /// Taps the pig until the gold reaches the price, then taps the first row's buy button.
    /// </summary>
    private void Buy(decimal price)
    {
        // Without double gold a pig tap pays 500, so the tap count is the shortfall divided by 500
        // and rounded up. From 0 gold a 3000 price takes 6 taps; from 2500 gold a 4000 price takes
        // 3. When gold already covers the price, the negative count is clamped to 0. Under double
        // gold each tap pays 1000, so the taps overshoot but still cover the price.
        Tap(PIG, (int)Math.Max(0, Math.Ceiling((price - Gold) / 500)));
        Tap(BUY);
    }

    /// <summary>
    /// The text the screen shows at that path under UIMain, or null when it isn't shown.
    /// </summary>
    private string Text(string path)
    {
        string line = Line(path);
        // The offset 7 is the length of ` text="`, so a line ending in `Value text="500"` yields
        // 500 once the closing quote is trimmed.
        return line?.Substring(line.IndexOf(" text=\"") + 7).TrimEnd('"');
    }

    private static float Turn(float start, Transform parent)
    {
        // Adding 540 keeps the dividend positive for any difference above -360, because C# % keeps
        // the sign of the dividend. The result is the signed turn in [-180, 180). For example, a
        // start of 359 and a current angle of 1.5 give (1.5 - 359 + 540) % 360 - 180 = 2.5.
        return (parent.localEulerAngles.y - start + 540) % 360 - 180;
    }

    private void Relaunch()
    {
        // The save test calls this after a pause, after a quit, or after neither. It then checks
        // what the new Boot restores from the previous run.
        Restart();
        Boot();
    }

    [Fact]
    public void PigTapGivesFiveHundredAFlyItemAndHidesTheFinger()
    {
        Boot();
        // A fresh save shows the finger pointing at the pig. The first tap must both pay 500 and
        // hide the finger.
        Assert.NotNull(Line(HZ + "Right/PigZone/Finger"));
        Tap(PIG);
        Assert.Equal(500, Gold);
        Assert.Equal("+500", Text("AssetsFlyItem/Value"));
        Assert.Null(Line(HZ + "Right/PigZone/Finger"));
        // The fly item must have moved after 0.5 s and be gone by 1.2 s. Only then does the top
        // gold label read 500.
        Transform fly = GameObject.Find(UI + "AssetsFlyItem").transform;
        Vector3 start = fly.position;
        Play("wait 0.5");
        Assert.NotEqual(start, fly.position);
        Play("wait 0.7");
        Assert.Null(Line("AssetsFlyItem"));
        Assert.Equal("500", Text("Top/Gold/Value"));
        // Double gold doubles taps too, so one tap after switching it on adds 1000 and takes gold
        // from 500 to 1500.
        Tap(HZ + "Left/Goldx2Btn");
        Tap(PIG);
        Assert.Equal(1500, Gold);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void IncomePaysEverySecondAndTwiceUnderDoubleGold()
    {
        Boot();
        // After the first purchase, income is 30 per second, paid in whole-second steps. A 10 s
        // wait therefore holds 9 or 10 payments, depending on where it starts: 270 to 300, always
        // a multiple of 30. Under double gold the same holds in steps of 60.
        Buy(3000);
        Assert.Equal("+30/s", Text("Top/Gold/Increase"));
        decimal start = Gold;
        Play("wait 10");
        Assert.InRange(Gold - start, 270, 300);
        Assert.Equal(0, (Gold - start) % 30);
        Tap(HZ + "Left/Goldx2Btn");
        start = Gold;
        Play("wait 10");
        Assert.InRange(Gold - start, 540, 600);
        Assert.Equal(0, (Gold - start) % 60);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void BuyingTakesThePriceAndShowsTheNextPartOnlyWithEnoughGold()
    {
        Boot();
        // Five taps give 2500, which is short of the 3000 price, so tapping the gray button must
        // change nothing. The sixth tap turns the button yellow.
        Tap(PIG, 5);
        Tap(BUY);
        Assert.Equal(2500, Gold);
        Assert.EndsWith("sprite=btn_gray", Line(BUY));
        Assert.Equal("0/3", Text(ROW + "Slider/Progress"));
        Tap(PIG);
        Assert.EndsWith("sprite=btn_yellow", Line(BUY));
        // Buying spends exactly 3000 and leaves 0. The row moves to 1/3, the next price rises to
        // 4k, and income grows by 30/s. The button turns gray again because 0 is below 4000.
        Tap(BUY);
        Assert.Equal(0, Gold);
        Assert.Equal("1/3", Text(ROW + "Slider/Progress"));
        Assert.Equal("4k", Text(ROW + "Btn/Value"));
        Assert.Equal("30/s", Text(ROW + "AddGold"));
        Assert.Equal("+30/s", Text("Top/Gold/Increase"));
        Assert.EndsWith("sprite=btn_gray", Line(BUY));
        // The first purchase shows wall part W1 growing in. It is mid-scale right after the buy
        // and at full scale one second later, while W2 does not exist yet.
        Assert.True(GameObject.Find(WALL + "FrothEffect").GetComponent<ParticleSystem>().isPlaying);
        Assert.Null(GameObject.Find(WALL + "W2"));
        Transform part = GameObject.Find(WALL + "W1").transform;
        Assert.InRange(part.localScale.y, 0.01f, 0.99f);
        Play("wait 1");
        Assert.Equal(1f, part.localScale.y, 3);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void FinishingUnitsUnlocksTheirFollowersAndTheChapterUnlocksChapterTwo()
    {
        Boot();
        // chapter is fetched once and checked after later purchases, so the test relies on
        // UnlockList and IsCompleted being updated on this same object.
        ChapterNode chapter = Singleton<PlayerCtrl>.Instance.GetChapterInfo(1);
        // Chapter one's prices run 3000, 4000, 5000, 6000, 8000, 9000 and 12000. Unit 41 unlocks
        // with the third buy, after which the first row shows 41_Door, and unit 11 unlocks with
        // the fifth. Only the seventh buy completes the chapter, plays the ribbon effect, shows
        // the finger on map item 1 and creates chapter two's info.
        Buy(3000);
        Buy(4000);
        Assert.DoesNotContain(41, chapter.UnlockList);
        Buy(5000);
        Assert.Contains(41, chapter.UnlockList);
        Assert.DoesNotContain(11, chapter.UnlockList);
        Assert.EndsWith("sprite=41_Door", Line(ROW + "IconBG/Icon"));
        Buy(6000);
        Buy(8000);
        Assert.Contains(11, chapter.UnlockList);
        Buy(9000);
        Assert.Null(Line(HZ + "MapSelect/MapItem1/Finger"));
        Assert.Null(Singleton<PlayerCtrl>.Instance.GetChapterInfo(2));
        Buy(12000);
        Assert.True(chapter.IsCompleted);
        Assert.True(GameObject.Find(UI + "caidai_xiao").GetComponent<ParticleSystem>().isPlaying);
        Assert.NotNull(Line(HZ + "MapSelect/MapItem1/Finger"));
        Assert.NotNull(Singleton<PlayerCtrl>.Instance.GetChapterInfo(2));
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void BuyingInALockedChapterShowsTheUnlockTip()
    {
        Boot();
        // Thirty taps give 15000, which covers chapter two's 15k first price, so every refusal
        // below comes from a lock rather than a lack of gold. The second row's unit 41 is still
        // locked, so its button buys nothing and leaves gold at 15000.
        Tap(PIG, 30);
        Assert.EndsWith("sprite=41_Door", Line(HZ + "ScrollView/FitUpItem1/InCompleted/IconBG/Icon"));
        Tap(HZ + "ScrollView/FitUpItem1/InCompleted/Btn");
        Assert.Equal(15000, Gold);
        Assert.Equal(0, Singleton<MainCtrl>.Instance.GetUnitCnt(41));
        // MapItem1 opens chapter two while chapter one is unfinished. Its buy button stays gray,
        // and a tap keeps both gold and the 0/2 progress unchanged while the popup shows the
        // unlock tip.
        Tap(HZ + "MapSelect/MapItem1");
        Assert.EndsWith("sprite=btn_gray", Line(BUY));
        Tap(BUY);
        Assert.Equal(15000, Gold);
        Assert.Equal("0/2", Text(ROW + "Slider/Progress"));
        Assert.Contains("App/Canvas2D/UIPopupTips/QuickTipsRoot/PopupTipsItem/Value text=\"请先完成上一栋别墅\"", Play("screen"));
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void AutoTapOfferTapsFourTimesASecondForAMinute()
    {
        Boot();
        // The auto-tap offer is hidden at 14 s after boot and shown by 17 s. Its slider must lose
        // at least 0.05 of its fill per second.
        Play("wait 14");
        Assert.Null(Line(HZ + "Right/AutoClickBtn"));
        Play("wait 3");
        Assert.NotNull(Line(HZ + "Right/AutoClickBtn"));
        Image slider = GameObject.Find(UI + HZ + "Right/AutoClickBtn/Slider").GetComponent<Image>();
        float fill = slider.fillAmount;
        Play("wait 1");
        Assert.InRange(slider.fillAmount, 0.05f, fill - 0.05f);
        // Accepting the offer starts a one-minute countdown. At 4 taps a second and 500 per tap,
        // 30 s make 120 taps or 60000 gold, and the full minute makes 240 taps or 120000. The
        // lower bounds leave room for taps lost at the edges.
        Tap(HZ + "Right/AutoClickBtn");
        Assert.Null(Line(HZ + "Right/AutoClickBtn"));
        Assert.Equal("0:00:59", Text(HZ + "Right/PigZone/Time/Value"));
        Play("wait 30");
        Assert.Equal("0:00:29", Text(HZ + "Right/PigZone/Time/Value"));
        Assert.InRange(Gold, 59000, 61000);
        Play("wait 31");
        Assert.Null(Line(HZ + "Right/PigZone/Time"));
        Assert.InRange(Gold, 119500, 120000);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void DoubleGoldOffersFiveThenFifteenMinutesThenStartsOver()
    {
        Boot();
        Buy(3000);
        // The offers go 5 minutes, then 15, and taking both stacks them to 20 minutes: the timer
        // reads 0:19:59 and the button hides. After 1201 s the bonus has ended, income falls back
        // to 30/s and the offer restarts at 5 minutes, which again lasts only 300 s.
        Assert.Equal("5分钟", Text(HZ + "Left/Goldx2Btn/EffectTime"));
        Tap(HZ + "Left/Goldx2Btn");
        Assert.Equal("0:04:59", Text(HZ + "Left/Goldx2Timer/Value"));
        Assert.Equal("+60/s", Text("Top/Gold/Increase"));
        Assert.Equal("15分钟", Text(HZ + "Left/Goldx2Btn/EffectTime"));
        Tap(HZ + "Left/Goldx2Btn");
        Assert.Equal("0:19:59", Text(HZ + "Left/Goldx2Timer/Value"));
        Assert.Null(Line(HZ + "Left/Goldx2Btn"));
        Play("wait 1201");
        Assert.Null(Line(HZ + "Left/Goldx2Timer"));
        Assert.Equal("5分钟", Text(HZ + "Left/Goldx2Btn/EffectTime"));
        Assert.Equal("+30/s", Text("Top/Gold/Increase"));
        Tap(HZ + "Left/Goldx2Btn");
        Play("wait 301");
        Assert.Equal("+30/s", Text("Top/Gold/Increase"));
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void FlyingPigFliesTenSecondsAndPaysTwoHundredSecondsOfIncome()
    {
        Boot();
        Buy(3000);
        // The flying pig appears between 14 and 16 s after boot. It must be gone 10 s later and
        // must come back within the following 20 s.
        Play("wait 14");
        Assert.Null(Line("Center/FlyPig"));
        Play("wait 2");
        Transform pig = GameObject.Find(UI + "Center/FlyPig").transform;
        Vector3 start = pig.position;
        Play("wait 1");
        Assert.NotEqual(start, pig.position);
        Play("wait 10");
        Assert.Null(Line("Center/FlyPig"));
        Play("wait 20");
        Assert.NotNull(Line("Center/FlyPig"));
        decimal gold = Gold;
        // The tap pays 200 seconds of the 30/s income, which is 6000. The extra 30 in the upper
        // bound leaves room for one income payment landing in between.
        Tap("Center/FlyPig");
        Assert.InRange(Gold - gold, 6000, 6030);
        Assert.Null(Line("Center/FlyPig"));
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void SwitchesFlipIconsPauseMusicAndAreSaved()
    {
        Boot();
        AudioSource music = SingletonMono<AudioManager>.Instance.AudioSourceBGM;
        Assert.True(music.isPlaying);
        // Both switches are turned off. Their icons change to the -b sprites, the music stops and
        // vibration is off in the player info. All three must still hold after a quit and a
        // relaunch, and tapping the switches again restores them.
        Tap(HZ + "SoundBtn");
        Tap(HZ + "VibrateBtn");
        Assert.EndsWith("sprite=icon_voice-b", Line(HZ + "SoundBtn/Icon"));
        Assert.EndsWith("sprite=icon_zd-b", Line(HZ + "VibrateBtn/Icon"));
        Assert.False(music.isPlaying);
        Assert.False(Singleton<PlayerCtrl>.Instance.Info.EnableVibrate);
        Play("quit");
        Relaunch();
        Assert.EndsWith("sprite=icon_voice-b", Line(HZ + "SoundBtn/Icon"));
        Assert.EndsWith("sprite=icon_zd-b", Line(HZ + "VibrateBtn/Icon"));
        Assert.False(SingletonMono<AudioManager>.Instance.AudioSourceBGM.isPlaying);
        Tap(HZ + "SoundBtn");
        Tap(HZ + "VibrateBtn");
        Assert.True(SingletonMono<AudioManager>.Instance.AudioSourceBGM.isPlaying);
        Assert.EndsWith("sprite=icon_zd-a", Line(HZ + "VibrateBtn/Icon"));
        Assert.True(Singleton<PlayerCtrl>.Instance.Info.EnableVibrate);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void DragTurnsTheSceneCameraParentByTheDragSign()
    {
        Boot();
        Transform parent = Singleton<CameraManager>.Instance.GetCamera(ECameraType.eScene).transform.parent;
        float start = parent.localEulerAngles.y;
        // A drag of 40 turns the camera parent by 2.5 degrees, and each drag of -3 turns it back
        // by 2.5, ending at -2.5. So each drag turns by a fixed amount and only the drag's sign
        // counts. Turn handles the wrap past 0 and 360.
        Play("drag " + UI + "Center/Drag 40");
        Assert.Equal(2.5f, Turn(start, parent), 3);
        Play("drag " + UI + "Center/Drag -3", "drag " + UI + "Center/Drag -3");
        Assert.Equal(-2.5f, Turn(start, parent), 3);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void MapListShowsChapterTwoAndTheComingSoonTip()
    {
        Boot();
        Buy(3000);
        // Switching to chapter two loads the V_2 map in place of V_1 and keeps income at 30/s.
        // Removing \r lets the checks that end in "\n" hold with either line ending.
        Tap(HZ + "MapSelect/MapItem1");
        Assert.Equal("+30/s", Text("Top/Gold/Increase"));
        string screen = Play("screen").Replace("\r", "");
        Assert.Contains("Core/MapRoot/V_2/Map(Clone)\n", screen);
        Assert.DoesNotContain("Core/MapRoot/V_1\n", screen);
        Assert.Equal("15k", Text(ROW + "Btn/Value"));
        Assert.Equal("0/2", Text(ROW + "Slider/Progress"));
        Tap(HZ + "MapSelect/MapItem2");
        Assert.Contains("PopupTipsItem/Value text=\"新别墅即将到来\"", Play("screen"));
        // A new MapNode reports one unit 21 on map 1, matching the wall bought above, and none
        // after loading map 2. Loading a map therefore replaces the previous counts.
        MapNode reused = new GameObject("Reused").AddComponent<MapNode>();
        reused.LoadMap(1);
        Assert.Equal(1, reused.GetUnitCnt(21));
        reused.LoadMap(2);
        Assert.Equal(0, reused.GetUnitCnt(21));
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void PauseQuitAndEveryFiveMinutesSaveForTheNextRun()
    {
        Boot();
        // These seven prices complete chapter one, and the 15000 buy then takes chapter two's
        // first unit. The save therefore holds one finished chapter and one part-bought chapter.
        foreach (int price in new[] { 3000, 4000, 5000, 6000, 8000, 9000, 12000 })
        {
            Buy(price);
        }
        Tap(HZ + "MapSelect/MapItem1");
        Buy(15000);
        decimal income = Singleton<PlayerCtrl>.Instance.TotalProfit;
        decimal gold = Gold;
        // After a pause, the relaunch must restore chapter two as current, chapter one as
        // completed, 1/2 progress, W1 on V_2 and the same TotalProfit. Gold may only have grown by
        // up to five times TotalProfit over the restart.
        Play("pause");
        Relaunch();
        Assert.Equal(2, Singleton<MainCtrl>.Instance.CurCfg.ID);
        Assert.True(Singleton<PlayerCtrl>.Instance.GetChapterInfo(1).IsCompleted);
        Assert.Equal("1/2", Text(ROW + "Slider/Progress"));
        Assert.NotNull(GameObject.Find("Core/MapRoot/V_2/Map(Clone)/Wall/W1"));
        Assert.Equal(income, Singleton<PlayerCtrl>.Instance.TotalProfit);
        Assert.InRange(Gold, gold, gold + 5 * income);
        Tap(PIG, 2);
        gold = Gold;
        // A quit saves as well, so the two extra taps must survive the relaunch.
        Play("quit");
        Relaunch();
        Assert.InRange(Gold, gold, gold + 5 * income);
        // With neither a pause nor a quit before this relaunch, only the five-minute save holds
        // the state. Gold may therefore come back up to ten times TotalProfit below the value read
        // just before.
        Play("wait 300");
        gold = Gold;
        Relaunch();
        Assert.InRange(Gold, gold - 10 * income, gold + 5 * income);
        Assert.Empty(mExceptions);
    }
}
