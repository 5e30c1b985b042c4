/*
 * Bridges calls to the current Android activity, which it finds through the static currentActivity
 * field of the UnityPlayer class. getConfig and request forward to Java methods of the same names.
 */
using UnityEngine;

namespace PSDK
{
    public class AndroidImp : IPlatformImp
    {
        private AndroidJavaObject _ajo;
        public AndroidImp()
        {
            var ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
            Debug.LogFormat("Unity 2 Android : AndroidImp ajc:{0} _ajo:{1}", ajc, _ajo);
            InitPay();
        }

        void InitPay()
        {
        }

        public string getConfig(int type)
        {
            Debug.LogFormat("Unity 2 Android : getconfig {0}", type);
            if (_ajo != null)
            {
                return _ajo.Call<string>("getConfig", new object[] { type });
            }
            // Without an activity object no config can be read, so callers get an empty string
            // instead.
            return string.Empty;
        }

        public void request(string json)
        {
            Debug.LogFormat("Unity 2 Android : request {0}", json);
            if (_ajo != null)
            {
                _ajo.Call("request", json);
            }
        }
    }
}
