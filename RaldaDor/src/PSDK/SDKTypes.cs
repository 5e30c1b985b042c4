// Values exchanged with the platform SDK: config keys, request types and ad results.
namespace PSDK
{
    public enum ConfigType
    {
        AppVersion,
        VersionCode,
    }

    /// <summary>
    /// Sent as the "type" field of every request.
    /// </summary>
    public enum FuncType
    {
        Init,
        Exit,
        Report,
        InitPay,
        Pay,
        RewardAd,
        LoadRewardAd,
        ForceAd,
        LoadForceAd,
        BannerAd,
        InfoStreamAd,
        SplashAd,
        Vibrate,
        OpenRealNameView,
        ShowRating,
    }

    /// <summary>
    /// Skipped means the ad ran to its end and the reward is earned.
    /// </summary>
    public enum ADStatus
    {
        Show,
        Skipped,
        Failed,
    }

    /// <summary>
    /// The "status" (an ADStatus value) and "err" fields of an ad callback's JSON.
    /// </summary>
    public class ADResult
    {
        public int status;
        public string err;
    }
}
