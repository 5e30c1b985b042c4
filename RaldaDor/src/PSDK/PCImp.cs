using LitJson;
using RaldaDor;
using UnityEngine;

namespace PSDK
{
    public class PCImp : IPlatformImp
    {
        GameObject _listener;
        public string getConfig(int type)
        {
            // Only VersionCode is answered; every other config type returns an empty string.
            var ct = (ConfigType)type;
            switch (ct)
            {
                case ConfigType.VersionCode:
                    return Application.version;
                default:
                    break;
            }
            return string.Empty;
        }

        public void request(string json)
        {
            var jsonData = JsonMapper.ToObject(json);
            int type = (int)jsonData["type"];
            if (type.Equals((int)FuncType.Init))
            {
                // Init finds the listener by the GameObject name sent in the JSON and reports
                // success only once.
                if (_listener == null)
                {
                    string GOName = jsonData["listenerGOName"].ToString();
                    _listener = GameObject.Find(GOName);
                    if (_listener == null)
                    {
                        LogUtil.LogError("pc sdk listener is null");
                        return;
                    }

                    _listener.SendMessage("OnInitSuccess", "");
                }
                return;
            }

            // Everything below assumes Init already found a listener; otherwise SendMessage is
            // called on null.
            JsonData retData = new JsonData();
            var func = (FuncType)type;
            switch (func)
            {
                case FuncType.Exit:
                    _listener.SendMessage("OnExitSuccess", retData.ToJson());
                    break;
                case FuncType.RewardAd:
                    var rewardData = new JsonData();
                    // Reward and force ads report Skipped right away so callers continue as if the
                    // ad had finished.
                    rewardData["status"] = (int)ADStatus.Skipped;
                    rewardData["err"] = string.Empty;
                    _listener.SendMessage("OnRewardAd", rewardData.ToJson());
                    break;
                case FuncType.ForceAd:
                    var forceData = new JsonData();
                    forceData["status"] = (int)ADStatus.Skipped;
                    forceData["err"] = string.Empty;
                    _listener.SendMessage("OnForceAd", forceData.ToJson());
                    break;
                case FuncType.BannerAd:
                    var bannerData = new JsonData();
                    bannerData["status"] = (int)ADStatus.Show;
                    bannerData["err"] = string.Empty;
                    _listener.SendMessage("OnBannerAd", bannerData.ToJson());
                    break;
                default:
                    break;
            }
        }
    }
}
