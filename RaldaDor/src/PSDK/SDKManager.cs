/*
 * Fronts the platform SDK for the game. The singleton creates an SDKImp in OnInit, and each public
 * call forwards to it, often after packing arguments into a LitJson object. For reward ads it
 * keeps the caller's callbacks from ShowRewardAd and releases each one once, when the SDK result
 * comes back through the listener into OnRewardAdShown or OnRewardCompleted. IsStopBannerAd can
 * block banner display, and vibration follows the player's setting.
 */
using LitJson;
using RaldaDor;
using System;
using System.Collections.Generic;

namespace PSDK
{
    /// <summary>
    /// android SDK mgr
    /// </summary>
    public class SDKManager : Singleton<SDKManager>
    {
        private SDKImp mSDKImp;
        protected override void OnInit()
        {
            base.OnInit();
            mSDKImp = new SDKImp();
        }

        public void SetListener(SDKListener listener)
        {
            // Passes the listener down so SDKImp can route native results to it. OnInit must have
            // run first, because mSDKImp is null until then.
            mSDKImp.SetListener(listener);
        }

        public void Exit()
        {
            mSDKImp.Exit();
        }

        public void InitPay(List<PurchaseNode> list)
        {
        }
        public void Pay(int moneyCent, int status)
        {
            var data = new JsonData();
            data["moneyCent"] = moneyCent;
            data["status"] = status;
            mSDKImp.Pay(data);
        }

        #region Report
        public void ReportEvent(string eventId, string key, string value, bool useBMS, params object[] param_arr)
        {
            if (param_arr != null && param_arr.Length > 0)
            {
                // Example: value "stage_{0}_{1}" with arguments 3 and 2 becomes "stage_3_2". With
                // no arguments the value is sent unformatted, and any braces in it stay as they
                // are.
                value = string.Format(value, param_arr);
            }

            var data = new JsonData();
            data["eventId"] = eventId;
            data["key"] = key;
            data["value"] = value;
            mSDKImp.ReportEvent(data);

        }
        #endregion


        public string GetConfig(ConfigType ct)
        {
            return mSDKImp.GetConfig(ct);
        }

        #region 广告
        public void LoadRewardAd(int idx)
        {
            mSDKImp.LoadRewardAd(idx);
        }

        private Action onRewardCompleted;
        private Action onRewardAdShown;
        private Action onForceCompleted;

        public void ShowRewardAd(Action onReward, Action onRewardAdShown, int rewardIdx = 0)
        {
            // A new call overwrites any callbacks still waiting from an earlier ad, so only the
            // latest request's callbacks can fire.
            this.onRewardCompleted = onReward;
            this.onRewardAdShown = onRewardAdShown;
            mSDKImp.ShowRewardAd(rewardIdx);
        }

        /// <summary>
        /// 回调激励广告
        /// </summary>
        public void OnRewardAdShown(bool bJustClear = false)
        {
            // Each callback runs at most once, because it is cleared after running. bJustClear
            // drops it without running it.
            if (bJustClear)
            {
                onRewardAdShown = null;
            }
            else
            {
                if (onRewardAdShown != null)
                {
                    onRewardAdShown();
                }
                onRewardAdShown = null;
            }
        }

        /// <summary>
        /// 奖励已完成
        /// </summary>
        public void OnRewardCompleted(bool bJustClear = false)
        {
            // SDKCallBackHandler calls this with no argument when a reward ad is skipped, and with
            // true for other non-Show statuses.
            if (bJustClear)
            {
                onRewardCompleted = null;
            }
            else
            {
                if (onRewardCompleted != null)
                {
                    onRewardCompleted();
                }
                onRewardCompleted = null;
            }
        }

        public float ForceAdTime;
        public void LoadForceAd(int idx)
        {
            mSDKImp.LoadForceAd(idx);
        }

        public void ShowForceAd(int forceIdx, Action onForce)
        {
            mSDKImp.ShowForceAd(forceIdx);

            // onForce runs straight after the show request is handed off, not when the ad
            // finishes.
            if (onForce != null)
            {
                onForce();
            }
        }

        /// <summary>
        /// 强制广告已完成
        /// </summary>
        public void OnForceCompleted()
        {
        }

        public bool IsStopBannerAd;

        public void ShowBannerAd(int bannerIdx, int status)
        {
            if (IsStopBannerAd)
            {
                return;
            }

            mSDKImp.ShowBannerAd(bannerIdx, status);
        }

        public void ShowInfoStreamAd(int status)
        {
            mSDKImp.ShowInfoStreamAd(status);
        }
        public void ShowSplashAd()
        {
            mSDKImp.ShowSplashAd();
        }
        #endregion

        public void DoVibrate(int mode)
        {
            // Vibration is skipped entirely when the player has turned it off.
            if (Singleton<PlayerCtrl>.Instance.Info.EnableVibrate)
            {
                mSDKImp.DoVibrate(mode);
            }
        }

        /// <summary>
        /// android实名认证
        /// </summary>
        public void OpenRealNameView()
        {
            mSDKImp.OpenRealNameView();
        }

        public void ShowRating()
        {
            mSDKImp.ShowRating();
        }
    }
}
