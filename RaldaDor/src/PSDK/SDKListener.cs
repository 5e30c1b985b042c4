/*
 * Defines the abstract callback set for SDK events, plus matching string overloads that take raw
 * JSON. Each string version parses with LitJson, builds an ADResult or a JsonData tree, and hands
 * off to the abstract version, which a subclass such as SDKCallBackHandler implements.
 */
using LitJson;
using RaldaDor;

namespace PSDK
{
    public abstract class SDKListener : PMonoBehaviour
    {
        public abstract void OnInitSuccess();
        public abstract void OnExitSuccess();
        public abstract void OnRewardAd(ADResult result);
        public abstract void OnForceAd(ADResult result);
        public abstract void OnBannerAd(ADResult result);
        public abstract void OnExtendFunc(JsonData json);

        /// <summary>
        /// The JSON argument is ignored, and only the parameterless callback runs.
        /// </summary>
        public void OnInitSuccess(string json)
        {
            OnInitSuccess();
        }

        public void OnPaySuccess(string json)
        {
        }
        public void OnPayFailed(string json)
        {
        }
        public void OnPayCancel(string json)
        {
        }
        public void OnExitSuccess(string json)
        {
            OnExitSuccess();
        }

        public void OnRewardAd(string json)
        {
            ADResult result = new ADResult();            
            JsonData jsonData = JsonMapper.ToObject(json);
            // "status" must be present and hold a JSON integer for this cast. "err" is optional
            // and stays unset when it is absent.
            result.status = (int)jsonData["status"];
            if (jsonData.ContainsKey("err"))
            {
                result.err = jsonData["err"].ToString();
            }
            OnRewardAd(result);
        }

        public void OnForceAd(string json)
        {
            ADResult result = new ADResult();
            JsonData jsonData = JsonMapper.ToObject(json);
            result.status = (int)jsonData["status"];
            if (jsonData.ContainsKey("err"))
            {
                result.err = jsonData["err"].ToString();
            }
            OnForceAd(result);
        }

        public void OnBannerAd(string json)
        {
            ADResult result = new ADResult();
            JsonData jsonData = JsonMapper.ToObject(json);
            result.status = (int)jsonData["status"];
            if (jsonData.ContainsKey("err"))
            {
                result.err = jsonData["err"].ToString();
            }
            OnBannerAd(result);
        }

        public void OnExtendFunc(string json)
        {
            // The whole payload is parsed and passed on as a JsonData tree, and the subclass reads
            // whatever fields it needs.
            var jsonData = JsonMapper.ToObject(json);
            OnExtendFunc(jsonData);
        }
    }
}
