/*
 * Extension helpers for parenting and resetting transforms, looking up components by path, and
 * copying objects through a JSON round trip. All three SetRoot overloads funnel into the Transform
 * version.
 */
using System;
using UnityEngine;

public static class MonoBehavioreExtend
{
    /// <summary>
    /// SetParent keeps the world position, so the Reset that follows is what snaps the child onto
    /// the parent's origin with unit scale and no rotation. A null parent unparents the object and
    /// leaves its layer alone.
    /// </summary>
    public static void SetRoot(this Transform trans, Transform parent, bool bChangeLayer = true)
    {
        trans.SetParent(parent);

        Reset(trans);
        if (bChangeLayer && parent != null) P.Tools.GameUtils.ChangeLayer(trans, parent.gameObject.layer, true);
    }

    public static void SetRoot(this GameObject go, Transform parent, bool bChangeLayer = true)
    {
        SetRoot(go.transform, parent, bChangeLayer);
    }

    public static void SetRoot(this RaldaDor.PMonoBehaviour pMono, Transform parent, bool bChangeLayer = true)
    {
        SetRoot(pMono.CachedTransform, parent, bChangeLayer);
    }

    public static void Reset(this Transform trans)
    {
        trans.localPosition = Vector3.zero;
        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// The path is resolved relative to tran by GameUtils.GetComponentByName.
    /// </summary>
    public static T GetCom<T>(this Transform tran ,string path) where T : UnityEngine.Component
    {
        return P.Tools.GameUtils.GetComponentByName<T>(path, tran);
    }

    #region 尝试增加一个ClassA对ClassB的转换方法扩展
    /// <summary>
    /// 尝试增加一个ClassA对ClassB的转换方法扩展
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static T Clone<T>(this System.Object obj)
    {
        // Serializes with LitJson and parses the text as T, so T may differ from the source type.
        // Only members LitJson maps by name carry over.
        return LitJson.JsonMapper.ToObject<T>(LitJson.JsonMapper.ToJson(obj));
    }
    #endregion

}
