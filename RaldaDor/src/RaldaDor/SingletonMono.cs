/*
 * Single instance per component type, living on a game object that survives scene loads. Instance
 * searches the scene first; failing that, it creates a game object named after the type and adds
 * T. When T is the subclass itself, AddComponent runs Awake at once, and Create fills the static
 * before the getter returns it. Create also marks the instance DontDestroyOnLoad and destroys a
 * later duplicate's game object. OnDestroy clears the static only when the destroyed object holds
 * the instance.
 */
using UnityEngine;

namespace RaldaDor
{
/// <summary>
/// 挂载脚本在gameobject上
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonMono<T> : PMonoBehaviour where T : Component
{
    protected static T mInstance;

    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = (T)FindObjectOfType(typeof(T));
                if (mInstance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    go.AddComponent<T>();
                }
            }

            return mInstance;
        }
    }

    private bool mIsCreated = false;

    public void Create()
    {
        if (mIsCreated)
            return;
        mIsCreated = true;

        if (mInstance != null && mInstance.gameObject != gameObject)
        {
            Destroy(gameObject);
        }
        else if (mInstance == null)
        {
            mInstance = GetComponent<T>();
        }

        DontDestroyOnLoad(mInstance);
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        Create();
    }


    /// <summary>
    /// 是否做了手动释放,后续获取这个对象必须会从play lic重新加载出来一份
    /// </summary>
    public static void DestroyInstance()
    {
        // Destroys the instance's object and clears the static, so the next Instance access finds
        // or builds a new one.
        if (mInstance != null)
        {
            //清理场景中添加的挂载对象
            Destroy(mInstance.gameObject);
        }

        mInstance = default(T);
    }

    protected void OnDestroy()
    {
        if (mInstance != null)
        {
            if(mInstance.gameObject == gameObject)
            {
                // 只有当自己被删除了，才将instance 清空
                // 重制单例
                mInstance = default(T);
            }
        }
    }
}
}
