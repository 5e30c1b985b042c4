/*
 * Receives parsed SDK results as a MonoBehaviour that registers itself with SDKManager on Awake,
 * and turns ad outcomes into game-side effects. A reward ad pauses game time while it is shown and
 * restores it on any other status. A skipped force ad records its end time. Other callbacks set
 * IsInited or forward JSON to onExtendHandler.
 */
using LitJson;
using RaldaDor;
using System;
using UnityEngine;

namespace PSDK
{
    public class SDKCallBackHandler : SDKListener
    {
        public Action<JsonData> onExtendHandler;
        public Action onInitSuccessHandler;
        public Action<ErrorMsg> onInitFailedHandler;

        public bool IsInited { get; private set; }

        private void Awake()
        {
            // Registration happens in Awake, so callbacks reach this handler only once its
            // GameObject has awakened.
            Singleton<SDKManager>.Instance.SetListener(this);
        }

        public override void OnExitSuccess()
        {
            Log("OnExitSuccess");
        }

        public override void OnExtendFunc(JsonData jsonData)
        {
            Log("OnExtendFunc");
            if (onExtendHandler != null)
            {
                onExtendHandler(jsonData);
            }
        }

        public override void OnInitSuccess()
        {
            Log("OnInitSuccess");
            IsInited = true;
        }

        public override void OnRewardAd(ADResult result)
        {
            Log("OnRewardAd " + result.status);
            switch (result.status)
            {
                case (int)ADStatus.Show:    // 广告已经显示
                    // A timeScale of 0 freezes scaled game time while the ad is on screen, and
                    // every other status sets it back to 1.
                    Time.timeScale = 0;
                    break;
                case (int)ADStatus.Skipped:    //广告已经跳过
                    Time.timeScale = 1;
                    // Skipped runs the stored reward callback and then drops it, while any other
                    // non-Show status drops it without running it.
                    Singleton<SDKManager>.Instance.OnRewardCompleted();
                    break;
                default:
                    Time.timeScale = 1;
                    Singleton<SDKManager>.Instance.OnRewardCompleted(true);
                    break;
            }
        }

        public override void OnForceAd(ADResult result)
        {
            Log("OnForceAd");
            switch (result.status)
            {
                case (int)ADStatus.Show:
                    break;
                case (int)ADStatus.Skipped:
                    // Stores real time since startup, which timeScale does not affect, as the
                    // moment a skipped force ad ended.
                    Singleton<SDKManager>.Instance.ForceAdTime = Time.realtimeSinceStartup;
                    Singleton<SDKManager>.Instance.OnForceCompleted();
                    break;
                default:
                    Singleton<SDKManager>.Instance.OnForceCompleted();
                    break;
            }
        }

        public override void OnBannerAd(ADResult result)
        {
            Log("OnBannerAd");
            switch (result.status)
            {
                case (int)ADStatus.Show:
                    break;
            }
        }

        void Log(string msg)
        {
        }
    }
}
