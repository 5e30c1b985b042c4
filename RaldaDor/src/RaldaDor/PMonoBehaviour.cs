/*
 * Base MonoBehaviour that caches its game object, transform and RectTransform on first access and
 * routes Unity's Awake, Start and Update into the overridable OnAwake, OnStart and OnUpdate.
 * Update is off by default, so OnUpdate runs only after StopUpdate is set to false. Recycle calls
 * OnRecycle, and the name lookups search under this transform unless another root is given.
 */
using P.Tools;
using UnityEngine;

namespace RaldaDor
{
/// <summary>
/// Mono对象混存了座位，对transform等调用，有额外的C#,c++交互的损耗
/// 这里缓存起来，优化代码
/// </summary>
public class PMonoBehaviour : MonoBehaviour
{
	GameObject mCachedGameObject;
	Transform mCachedTransform;
	RectTransform mCachedRect;

    public GameObject CachedGameObject
    {
        get
        {
            if(mCachedGameObject == null)
            {
                mCachedGameObject = gameObject;
            }

            return mCachedGameObject;
        }
    }

	public Transform CachedTransform 
	{
		get 
		{
			if (mCachedTransform == null) {
				mCachedTransform = transform;
			}
			return mCachedTransform;
		}
	}

	public RectTransform CachedRect
	{
		get {
			// On a plain Transform the cast gives null, so the field stays null and the cast is
			// retried on each access.
			if(mCachedRect == null)
			{
				mCachedRect = CachedTransform as RectTransform;
			}

			return mCachedRect;
		}
	}

	void Awake (){
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }

	void Start(){
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// 是否停止Update
    /// </summary>
    public bool StopUpdate
    {
        get
        {
            return mStopUpdate;
        }

        set
        {
            mStopUpdate = value;
        }
    }

    /// <summary>
    /// Starts true, so OnUpdate never runs until a subclass or caller clears it.
    /// </summary>
    private bool mStopUpdate = true;

    void Update()
    {
        if (mStopUpdate)
        {
            return;
        }

        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    protected GameObject GetGameObjectByName(string name, Transform root = null)
    {
        if(root == null)
        {
            root = CachedTransform;
        }

        return GameUtils.GetGameObjectByName(name, root);
    }

    protected T GetComponentByName<T>(string name, Transform root = null) where T : Component
    {
        if (root == null)
        {
            root = CachedTransform;
        }

        return GameUtils.GetComponentByName<T>(name, root);
    }

	public virtual void Recycle(){
		OnRecycle ();
	}

	protected virtual void OnRecycle(){}
}
}
