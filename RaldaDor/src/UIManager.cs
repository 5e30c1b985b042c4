/// <summary>
//  负责UI管理：加载，释放，初始化，层级，缓存
/// </summary>
using UnityEngine;
using RaldaDor;
using System.Collections.Generic;
using P;

/// <summary>
/// Keeps one cached instance per key, loading from Resources under "View/" on first use and
/// parenting it to the 2D canvas.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// 缓存所有UI
    /// </summary>
    Dictionary<string, BaseUI> mUIMap = new Dictionary<string, BaseUI>();
    /// <summary>
    /// Keys listed here are spared by DestroyAllUI.
    /// </summary>
    List<string> mTopUIs = new List<string>();

    public Vector2 SCREEN_SIZE { get; private set; }
    /// <summary>
    /// If "App/Canvas2D" is missing, Canvas2D stays null and SCREEN_SIZE stays zero.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        GameObject root = GameObject.Find("App/Canvas2D");
        if (root != null)
        {
            // Uses a 750x1334 reference. An aspect of 0.6 or more fits height: 1200x1600 (0.75)
            // gives 1000.5x1334. A narrower one fits width: 1080x1920 gives 750x1333.3.
            mCanvas2D = root.transform as RectTransform;

            //根据屏幕尺寸适配
            if ( (1f * Screen.width / Screen.height) >= 0.6f)
            {
                //以高适配
                SCREEN_SIZE = new Vector2(1334f * Screen.width / Screen.height, 1334f);
            }
            else
            {
                //以宽适配
                SCREEN_SIZE = new Vector2(750f, 750f * Screen.height / Screen.width);
            }

            Camera cam = root.GetComponentInChildren<Camera>();
            if (cam != null)
            {
                Singleton<CameraManager>.Instance.RegisterCamera(cam, ECameraType.e2D);
            }
        }
    }

    /// <summary>
    ///返回一个指定ui GameObject
    /// </summary>
    public BaseUI GetUI(string key)
    {
        BaseUI ui = null;
        // A key whose cached object was destroyed compares equal to null under Unity rules and is
        // reloaded.
        if (!mUIMap.ContainsKey(key) || mUIMap[key] == null)
        {
            GameObject assetObj = ResourceManager.Instance.LoadAsset<GameObject>("View/" + key, null, null);

            if (assetObj == null)
            {
                LogUtil.LogError(LogType.UI, "Can't get ui source:{0}", key);
                return null;
            }

            Transform parent = mCanvas2D;

            // The root of the prefab must carry a BaseUI. When it does not, null is returned and
            // the new instance is left under the canvas.
            ui = GameObject.Instantiate(assetObj, parent).GetComponent<BaseUI>();

            if (ui == null)
            {
                LogUtil.LogError(LogType.UI, "UI hasn't attach UIBase Component:{0}", key);
                return null;
            }

            ui.CachedGameObject.name = key;
            // SetRoot resets the local pose and copies the canvas layer. The UI starts hidden, so
            // the caller must activate it.
            ui.SetRoot(parent);
            ui.CachedGameObject.SetActive(false);

            //将ui加入缓存中
            if (mUIMap.ContainsKey(key))
            {
                mUIMap[key] = ui;
            }
            else
            {
                mUIMap.Add(key, ui);
            }
        }
        else
        {
            ui = mUIMap[key];
        }

        return ui;
    }

    public T GetUI<T>() where T : BaseUI
    {
        // typeof(T).ToString() is the namespace-qualified name, so the prefab must sit at
        // View/<full type name>.
        string key = typeof(T).ToString();
        return GetUI(key) as T;
    }


    /// <summary>
    /// Never loads anything. It can return a destroyed reference, because DestroyUI keeps the key.
    /// </summary>
    public BaseUI TryGetUI(string key)
    {
        if (!mUIMap.ContainsKey(key))
        {
            return null;
        }

        return mUIMap[key];
    }

    public T TryGetUI<T>() where T : BaseUI
    {
        string key = typeof(T).ToString();
        return TryGetUI(key) as T;
    }

    public bool ContainsUI(string key)
    {
        return mUIMap.ContainsKey(key);
    }

    public bool ContainsUI<T>() where T : BaseUI
    {
        string key = typeof(T).ToString();
        return ContainsUI(key);
    }
    /// <summary>
    ///  销毁指定的UI
    /// </summary>
    public void DestroyUI(string key)
    {
        // The key stays in the map, so a later GetUI reloads the UI. RemoveUIFromMap drops the key
        // itself.
        if (!mUIMap.ContainsKey(key))
        {
            return;
        }

        if (mUIMap[key] != null)
        {
            mUIMap[key].DestroySelf();
        }
    }

    public void RemoveUIFromMap(string key)
    {
        if (mUIMap.ContainsKey(key))
        {
            mUIMap.Remove(key);
        }
    }

    /// <summary>
    ///  销毁指定的UI
    /// </summary>
    public void DestroyUI<T>() where T : BaseUI
    {
        string key = typeof(T).ToString();
        DestroyUI(key);
    }


    RectTransform mCanvas2D;
    public RectTransform Canvas2D
    {
        get { return mCanvas2D; }
    }

    /// <summary>
    /// 销毁所有的UI
    /// </summary>
    public void DestroyAllUI()
    {
        // Every UI not listed in mTopUIs is destroyed, and the keys of destroyed ones stay in
        // mUIMap.
        List<string> keys = new List<string>();
        foreach (KeyValuePair<string, BaseUI> pair in mUIMap)
        {
            if (!mTopUIs.Contains(pair.Key))
            {
                keys.Add(pair.Key);
            }
        }
        for (int i = 0; i < keys.Count; i++)
        {
            DestroyUI(keys[i]);
        }
    }

}
