using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace PSDK
{
    /// <summary>
    /// The product type comment reads "unused for now, reserved"; 0 normal, 1 monthly card, 2 VIP
    /// card.
    /// </summary>
    public class PurchaseNode
    {
        public string ProductId;   //商品ID
        public int ProductType;    //商品类型（暂时不用，预支接口） 0-普通，1-月卡，2-vip卡
    }

    public class ReportNode
    {
        public string eventId;
        public Dictionary<string, string> map;
    }

    public class ErrorMsg
    {
        public string errMsg;
    }

    /// <summary>
    /// Builds JSON requests tagged with a FuncType "type" field and sends them to the platform
    /// implementation.
    /// </summary>
    public class SDKImp
    {
        private IPlatformImp _platform;
        public SDKImp()
        {
            _platform = Application.platform == RuntimePlatform.Android ? new AndroidImp() : null;
            if (_platform == null)
            {
                _platform = new PCImp();
            }
        }

        public void SetListener(SDKListener listener)
        {
            JsonData jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.Init;
            // The native side calls back through SendMessage, so the listener GameObject name must
            // be unique and stable.
            jsonData["listenerGOName"] = listener.gameObject.name;
            _platform.request(jsonData.ToJson());
        }

        public void Exit()
        {
            JsonData jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.Exit;
            _platform.request(jsonData.ToJson());
        }

        public void ReportEvent(JsonData data)
        {
            // Writes "type" into the caller's JsonData, overwriting any existing "type" key.
            data["type"] = (int)FuncType.Report;
            _platform.request(data.ToJson());
        }

        public string GetConfig(ConfigType ct)
        {
            return _platform.getConfig((int)ct);
        }

        public void InitPay(JsonData jsonData)
        {
            jsonData["type"] = (int)FuncType.InitPay;
            _platform.request(jsonData.ToJson());
        }

        public void Pay(JsonData data)
        {
            data["type"] = (int)FuncType.Pay;
            _platform.request(data.ToJson());
        }

        public void ShowRewardAd(int rewardIdx)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.RewardAd;
            jsonData["idx"] = rewardIdx;
            _platform.request(jsonData.ToJson());
        }

        public void LoadRewardAd(int rewardIdx)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.LoadRewardAd;
            jsonData["idx"] = rewardIdx;
            _platform.request(jsonData.ToJson());
        }

        public void ShowForceAd(int forceIdx)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.ForceAd;
            jsonData["idx"] = forceIdx;
            _platform.request(jsonData.ToJson());
        }

        public void LoadForceAd(int forceIdx)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.LoadForceAd;
            jsonData["idx"] = forceIdx;
            _platform.request(jsonData.ToJson());
        }

        public void ShowBannerAd(int bannerIdx, int status)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.BannerAd;
            jsonData["idx"] = bannerIdx;
            jsonData["status"] = status;
            _platform.request(jsonData.ToJson());
        }

        public void ShowInfoStreamAd(int status)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.InfoStreamAd;
            jsonData["status"] = status;
            _platform.request(jsonData.ToJson());
        }

        public void ShowSplashAd()
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.SplashAd;
            _platform.request(jsonData.ToJson());
        }

        public void DoVibrate(int mode)
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.Vibrate;
            jsonData["mode"] = mode;
            _platform.request(jsonData.ToJson());
        }

        public void OpenRealNameView()
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.OpenRealNameView;
            _platform.request(jsonData.ToJson());
        }

        public void ShowRating()
        {
            var jsonData = new JsonData();
            jsonData["type"] = (int)FuncType.ShowRating;
            _platform.request(jsonData.ToJson());
        }
    }

}
