// The start, booted as the Player does.
using RaldaDor;
using UnityEngine;
using Xunit;

public class StartTest : GameTest
{
    [Fact]
    public void LoadsEveryMapThenShowsChapterOne()
    {
        Boot();
        // The pig light turns by itself, so its z angle must change within one second of waiting.
        Transform light = GameObject.Find("App/Canvas2D/UIMain/Bottom/HandleZone/Right/PigZone/Light").transform;
        float angle = light.localEulerAngles.z;
        Player.Program.Wait(1);
        Assert.NotEqual(angle, light.localEulerAngles.z);
        string screen = Play("screen");

        // On a fresh save the loading screen is gone and both gold and income show 0. The first
        // row offers unit 21 for 3k, with a gray button because the gold is short.
        Assert.DoesNotContain("UILoading", screen);
        Assert.Equal("App/Canvas2D/UIMain/Top/Gold/Value text=\"0\"", Line("Top/Gold/Value"));
        Assert.Equal("App/Canvas2D/UIMain/Top/Gold/Increase text=\"+0/s\"", Line("Top/Gold/Increase"));
        Assert.EndsWith("sprite=21_Wall", Line("Bottom/HandleZone/ScrollView/FitUpItem0/InCompleted/IconBG/Icon"));
        Assert.EndsWith("sprite=btn_gray", Line("Bottom/HandleZone/ScrollView/FitUpItem0/InCompleted/Btn"));
        Assert.EndsWith("text=\"3k\"", Line("Bottom/HandleZone/ScrollView/FitUpItem0/InCompleted/Btn/Value"));
        Assert.NotNull(Line("Bottom/HandleZone/MapSelect/MapItem1/CanClick"));
        Assert.NotNull(Line("Bottom/HandleZone/MapSelect/MapItem2/CantClick"));
        // Only the V_1 root is loaded. Its walls sit under Map(Clone) rather than directly under
        // V_1, and removing \r keeps the "\n" checks independent of line endings.
        Assert.Contains("Core/MapRoot/V_1\n", screen.Replace("\r", ""));
        Assert.DoesNotContain("Core/MapRoot/V_1/Wall/", screen);
        Assert.DoesNotContain("Core/MapRoot/V_2\n", screen.Replace("\r", ""));
        Assert.NotNull(Singleton<CameraManager>.Instance.GetCamera(ECameraType.eScene));
        Assert.Empty(mExceptions);
    }
}
