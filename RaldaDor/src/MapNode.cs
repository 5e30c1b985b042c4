/*
 * Builds and runs one chapter's repair scene. LoadMap fetches the chapter's camera, light, sky and
 * floor at once and loads the map model in the background; when the returned request completes,
 * MapObj is instantiated. Init has to run after that, because it finds each configured unit type's
 * root under MapObj, numbers its children from 1 and shows only as many as the saved count.
 * DoFitUp then raises that count in the shared ChapterNode, reveals the next child with an
 * animation and refreshes profit. On a type's last child it marks the part complete, and it can
 * also mark the chapter complete. A background task plays the cylinder slice effect on queued
 * parts one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RaldaDor;
using RaldaDor.Event;
using P;
using PSDK;
using UnityEngine;

public class MapNode : PMonoBehaviour
{
    #region 变量
    /// <summary>
    /// 相机
    /// </summary>
    public GameObject CamObj { get; private set; }
    /// <summary>
    /// 光源
    /// </summary>
    public GameObject LightObj { get; private set; }
    public Camera SceneCamera { get; private set; }
    public GameObject SkyObj { get; private set; }
    public GameObject MapObj { get; private set; }
    public GameObject BGObj { get; private set; }

    /// <summary>
    /// Unit type → (1-based child index → part transform), filled by Init; a child's index is the
    /// saved count at which it becomes visible.
    /// </summary>
    private Dictionary<int, Dictionary<int, Transform>> mPartMap;
    /// <summary>
    /// Unit types found under MapObj, sorted by the sibling order of their roots; completing the
    /// last entry finishes the chapter in DoFitUp.
    /// </summary>
    private List<int> mUnitTypes;
    private ChapterCfg mChapterCfg;
    /// <summary>
    /// 当前关卡数据
    /// </summary>
    private ChapterNode mChapterInfo;
    /// <summary>
    /// Unit type → root transform under MapObj, filled by Init.
    /// </summary>
    private Dictionary<int, Transform> mRootMap;
    /// <summary>
    /// Cache of ChapterInfoCfg per unit type; DoFitUp adds an entry the first time it builds each
    /// type.
    /// </summary>
    private Dictionary<int, ChapterInfoCfg> mChapterInfoCfgMap;
    /// <summary>
    /// Pending background map load; cleared in OnLoadedMapObj once MapObj exists.
    /// </summary>
    private ResourceRequest mResourceReq;
    /// <summary>
    /// Makes Init run once for each use of this pooled node; OnRecycle clears it.
    /// </summary>
    private bool mIsInited = false;
    private Task mCylinderTask;
    private GameObject mCylinderObj = null;
    /// <summary>
    /// Parts waiting for the cylinder slice effect; CylinderProgress takes them one at a time.
    /// </summary>
    private readonly Queue<Transform> mCylinderQueue = new Queue<Transform>();
    #endregion

    /// <summary>
    /// 加载地图
    /// </summary>
    /// <param name="chapterId"></param>
    /// <returns></returns>
    public ResourceRequest LoadMap(int chapterId)
    {
        // EnterMap reads mChapterCfg, so the config must be set before it is called.
        mChapterCfg = DataConfig.Instance.GetChapterCfg(chapterId);
        EnterMap();

        CamObj = GameObjectManager.Instance.GetObject(string.Format("Villa/{0}/Cam", mChapterCfg.ResNo));
        if (CamObj != null)
        {
            // The camera goes first among this node's children; light, sky and floor are each
            // moved to the end as they are added.
            CamObj.SetRoot(CachedTransform, true);
            CamObj.transform.SetAsFirstSibling();

            SceneCamera = CamObj.GetComponentInChildren<Camera>();
            //因为使用了通用UI相机，所以这里把场景相机的UI层和Exhibition层忽略
            SceneCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));
            SceneCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Exhibition"));
        }

        // Unity expects a single active AudioListener, so the one on the scene camera is
        // destroyed.
        var listener = SceneCamera.GetComponent<AudioListener>();
        if (listener != null)
        {
            Destroy(listener);
        }

        LightObj = GameObjectManager.Instance.GetObject(string.Format("Villa/{0}", mChapterCfg.LightPath));
        if (LightObj != null)
        {
            LightObj.SetRoot(CachedTransform, true);
            LightObj.transform.SetAsLastSibling();
        }

        SkyObj = GameObjectManager.Instance.GetObject(string.Format("Villa/{0}", mChapterCfg.SkyPath));
        if (SkyObj != null)
        {
            SkyObj.SetRoot(CachedTransform, true);
            // Sky and floor are raised one unit above their prefab position relative to this node.
            SkyObj.transform.localPosition += Vector3.up;
            SkyObj.transform.SetAsLastSibling();
        }

        BGObj = GameObjectManager.Instance.GetObject(string.Format("Villa/{0}", mChapterCfg.FloorPath));
        if (BGObj != null)
        {
            BGObj.SetRoot(CachedTransform, true);
            BGObj.transform.localPosition += Vector3.up;
            BGObj.transform.SetAsLastSibling();
        }

        // Only the map loads in the background; callers wait on the returned request, and
        // OnLoadedMapObj sets MapObj before Init may run.
        mResourceReq = GameObjectManager.Instance.GetObjectAsync(string.Format("Villa/{0}/Map", mChapterCfg.ResNo));
        mResourceReq.completed += OnLoadedMapObj;
        return mResourceReq;
    }

    /// <summary>
    /// 加载完地图的回调
    /// </summary>
    /// <param name="ao"></param>
    private void OnLoadedMapObj(AsyncOperation ao)
    {
        if (mResourceReq != null)
        {
            // The handler unsubscribes itself so it does not run a second time for this request.
            mResourceReq.completed -= OnLoadedMapObj;
        }
        // The loaded asset is the prefab; it is the new instance that gets parented under this
        // node.
        MapObj = GameObject.Instantiate(mResourceReq.asset) as GameObject;
        MapObj.SetRoot(CachedTransform, true);
        mResourceReq = null;
    }

    /// <summary>
    /// 进入地图
    /// </summary>
    public void EnterMap()
    {
        // Loaded again only when the node's chapter changes; otherwise later calls keep the same
        // ChapterNode, so changes made here go straight into the player's save data.
        if (mChapterInfo == null || mChapterInfo.ID != mChapterCfg.ID)
        {
            mChapterInfo = PlayerCtrl.Instance.GetChapterInfo(mChapterCfg.ID);
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <returns></returns>
    public IEnumerator Init()
    {
        if (mIsInited)
        {
            yield break;
        }
        mIsInited = true;
        mPartMap = new Dictionary<int, Dictionary<int, Transform>>();
        mRootMap = new Dictionary<int, Transform>();
        mUnitTypes = new List<int>();
        // Counts children across all unit types; after every 100 the coroutine yields a frame to
        // spread the work.
        int counter = 0;
        var unitTypes = DataConfig.Instance.GetUnitMappingKeys();
        for (int i = 0; i < unitTypes.Count; i++)
        {
            UnitMappingCfg unitInfoCfg = DataConfig.Instance.GetUnitMappingCfg(unitTypes[i]);
            var childMap = new Dictionary<int, Transform>();
            // A unit type whose named root is missing from MapObj is skipped and appears in none
            // of the maps.
            Transform trans = this.GetComponentByName<Transform>(unitInfoCfg.Name, MapObj.transform);
            if (trans != null)
            {
                mUnitTypes.Add(unitTypes[i]);
                mRootMap.Add(unitTypes[i], trans);
                for (int j = 0; j < trans.childCount; j++)
                {
                    // Children are keyed from 1, so key N is shown once N parts of this type are
                    // built.
                    childMap.Add(j + 1, trans.GetChild(j));

                    bool isSet = false;
                    if (mChapterInfo != null && mChapterInfo.PartCntMap != null)
                    {
                        if (mChapterInfo.PartCntMap.ContainsKey(unitTypes[i].ToString()))
                        {
                            // Child j+1 should be active only when the saved count is at least
                            // j+1; for example, a count of 3 with 5 children shows children 1–3
                            // and hides 4 and 5. SetActive runs only when the current state
                            // differs.
                            if (!childMap[j + 1].gameObject.activeSelf.Equals(mChapterInfo.PartCntMap[unitTypes[i].ToString()] >= j + 1))
                            {
                                childMap[j + 1].gameObject.SetActive(mChapterInfo.PartCntMap[unitTypes[i].ToString()] >= j + 1);
                            }
                            isSet = true;
                        }

                    }

                    // A unit type with no saved count starts with all of its children hidden.
                    if (!isSet && childMap[j + 1].gameObject.activeSelf)
                    {
                        childMap[j + 1].gameObject.SetActive(false);
                    }

                    counter++;
                    if (counter >= 100)
                    {
                        counter = 0;
                        yield return null;
                    }
                }
                mPartMap.Add(unitTypes[i], childMap);
            }
        }

        // Ordering by sibling index makes the build order follow the map hierarchy, not the config
        // order.
        mUnitTypes.Sort(SortUnitList);
        
        StopUpdate = false;

        // An earlier cylinder task is stopped before a new one starts, so one task at a time reads
        // the queue.
        if (mCylinderTask != null && mCylinderTask.Running)
        {
            mCylinderTask.Stop();
        }

        mCylinderTask = TaskManager.Instance.CreateTask(CylinderProgress());
    }

    /// <summary>
    /// Compares two unit types by the sibling index of their roots under MapObj, looking both roots
    /// up by config name on every comparison.
    /// </summary>
    private int SortUnitList(int unitA, int unitB)
    {
        UnitMappingCfg aUnitInfoCfg = DataConfig.Instance.GetUnitMappingCfg(unitA);
        UnitMappingCfg bUnitInfoCfg = DataConfig.Instance.GetUnitMappingCfg(unitB);
        Transform trans = this.GetComponentByName<Transform>(aUnitInfoCfg.Name, MapObj.transform);
        Transform nextTrans = this.GetComponentByName<Transform>(bUnitInfoCfg.Name, MapObj.transform);
        return trans.GetSiblingIndex().CompareTo(nextTrans.GetSiblingIndex());
    }

    private IEnumerator CylinderProgress()
    {
        while(true)
        {
            if(mCylinderQueue != null && mCylinderQueue.Count > 0)
            {
                var trans = mCylinderQueue.Dequeue();
                // One cylinder object is created on first use and reused for later parts; it is
                // parented to the first part's parent.
                if(mCylinderObj == null)
                {
                    mCylinderObj = GameObjectManager.Instance.GetObject("Part/Cylinder");
                    mCylinderObj.SetRoot(trans.parent, true);
                }
                mCylinderObj.transform.position = trans.position;
                // The cutting controller and slice material are put on the part before it is
                // shown, so the cylinder's motion can cut it.
                var controller = trans.gameObject.AddComponent<OnePlaneCuttingController>();
                trans.gameObject.GetComponent<MeshRenderer>().material = ResourceManager.Instance.LoadAsset<Material>("Boat/SliceMaterial");
                trans.gameObject.SetActive(true);
                controller.Show(mCylinderObj);
                // The cylinder moves down by six times the part's local Y scale over 0.8 s; for
                // example, a position y of 1 and a scale y of 0.5 give a target y of −2.
                var tween = mCylinderObj.transform.DOMoveEx(new Vector3(trans.position.x, trans.position.y-(trans.localScale.y*6), trans.position.z), 0.8f);
                // One frame passes before polling so the tween has started; the loop then waits
                // until the tween is no longer active or playing.
                yield return null;
                while(tween != null && tween.IsActive() && tween.IsPlaying())
                {
                    yield return null;
                }
                Destroy(controller);
                // After the sweep the controller is removed and the part object itself is
                // destroyed through GameObjectManager.
                GameObjectManager.Instance.DestroyObject(trans.gameObject, true);
            }
            yield return null;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnRecycle()
    {
        base.OnRecycle();

        // Clearing the flag lets Init rebuild the maps when this pooled node is used again.
        mIsInited = false;
    }

    /// <summary>
    /// 修缮部件
    /// </summary>
    /// <param name="unitType"></param>
    /// <returns></returns>
    public Transform DoFitUp(int unitType)
    {
        // Builds one more part of unitType. The saved count rises by one and the new count picks
        // the child to reveal: a count of 2 becomes 3 and child 3 is animated in. Returns that
        // child, or null on errors and when the chapter completes.
        if (mChapterInfo == null)
        {
            LogUtil.LogError("Chapter info is null.");
            return null;
        }

        if (!mPartMap.ContainsKey(unitType))
        {
            LogUtil.LogError("PartMap isn't contains : {0}", unitType);
            return null;
        }

        // Saved counts are keyed by the unit type's decimal string, matching Init and the
        // int.Parse in RefreshProfit.
        var keyStr = unitType.ToString();

        if (mChapterInfo.PartCntMap == null)
        {
            mChapterInfo.PartCntMap = new Dictionary<string, int>();
        }

        if (!mChapterInfo.PartCntMap.ContainsKey(keyStr))
        {
            mChapterInfo.PartCntMap.Add(keyStr, 0);
        }

        // The count lives in the player's ChapterNode, so it is saved along with the player data.
        mChapterInfo.PartCntMap[keyStr] += 1;

        var cnt = mChapterInfo.PartCntMap[keyStr];
        if (!mPartMap[unitType].ContainsKey(cnt))
        {
            LogUtil.LogError("PartMap_{0} isn't contains : {1}", unitType, cnt);
            return null;
        }

        OnFitUp(unitType, mPartMap[unitType][cnt]);

        if (mChapterInfoCfgMap == null)
        {
            mChapterInfoCfgMap = new Dictionary<int, ChapterInfoCfg>();
        }

        if (!mChapterInfoCfgMap.ContainsKey(unitType))
        {
            mChapterInfoCfgMap.Add(unitType, DataConfig.Instance.GetChapterInfoCfg(mChapterInfo.ID, unitType));
        }
        // Profit is recomputed after the count changes, so the per-second income includes the new
        // part.
        PlayerCtrl.Instance.RefreshProfit();

        bool bCameraMove = true;

        // Reaching the child count completes the part: with 4 children, a new count of 4 completes
        // it. The camera then does not move.
        if (cnt >= GetUnitTotalCnt(unitType))
        {
            PlayerCtrl.Instance.BuildingPartCompleted(mChapterInfo.ID, unitType);
            bCameraMove = false;

            var info = DataConfig.Instance.GetUnitMappingCfg(unitType);
            if (info != null)//渠道统计
            {
                SDKManager.Instance.ReportEvent("Finish", "Chapter" + mChapterInfo.ID, info.Name, false);
            }
            PEventSystem.Instance.BroadcastEvent(PEvent.RefreshUnitList, this);
            // Completing the last unit type in sibling order finishes the chapter. The next
            // chapter's finger hint is signalled, a ribbon effect plays on the main UI, the
            // chapter is marked complete, and the next chapter is unlocked if it is configured.
            if (mUnitTypes.IndexOf(unitType) + 1 >= mUnitTypes.Count)
            {
                PEventSystem.Instance.BroadcastEvent(PEvent.CheckShowFinger, this, mChapterInfo.ID + 1);
                var ui = UIManager.Instance.TryGetUI<UIMain>();
                if (ui != null)
                {
                    var fx = GameObjectManager.Instance.AddEffect("Fx/caidai_xiao", ui.CachedTransform);
                    fx.Play();
                }

                mChapterInfo.IsCompleted = true;
                var nextChapterCfg = DataConfig.Instance.GetChapterCfg(mChapterInfo.ID + 1);
                if (nextChapterCfg != null)
                {
                    PlayerCtrl.Instance.UnlockChapter(nextChapterCfg.ID);
                }

                // The chapter-finishing path returns null and skips the camera move.
                return null;
            }
        }
        // CameraMove gets false when a part was just completed and true otherwise.
        MainCtrl.Instance.CameraMove(bCameraMove);
        return mPartMap[unitType][cnt];
    }


    /// <summary>
    /// 部件修缮完毕
    /// </summary>
    /// <param name="unitType"></param>
    /// <param name="trans"></param>
    private void OnFitUp(int unitType, Transform trans)
    {
        //特效
        ParticlePoolService fx = GameObjectManager.Instance.AddEffect("FX/FrothEffect", trans.parent);
        // The froth effect is parented to the part's parent and placed at the part's world
        // position.
        fx.Play();
        fx.CachedTransform.position = trans.position;

        //渐显动画
        var mode = (EFitUpMode)DataConfig.Instance.GetUnitMappingCfg(unitType).FitUpMode;
        // Each listed mode activates the part and tweens it into place; any other mode only plays
        // the effect and leaves the part's active state as it was.
        switch (mode)
        {
            case EFitUpMode.PosMove:
                {
                    var targetPos = trans.position;
                    // The part starts 1.2 units above its final world position and drops back in
                    // 0.4 s.
                    trans.position += Vector3.up * 1.2f;
                    trans.gameObject.SetActive(true);
                    trans.DOMoveEx(targetPos, 0.4f);
                }
                break;
            case EFitUpMode.CylinderQueue:
            // CylinderQueue gets the same pop-in as Scale here: the scale is halved, then tweened
            // to double that, its original size, over 0.5 s.
            case EFitUpMode.Scale:
                {
                    trans.gameObject.SetActive(true);
                    trans.localScale *= 0.5f;
                    trans.DOScaleEx(trans.localScale * 2f, 0.5f);
                }
                break;
            case EFitUpMode.ScaleY:
                {
                    trans.gameObject.SetActive(true);
                    var target = trans.localScale;
                    // Only Y is flattened to zero, then restored over 0.5 s, so the part grows
                    // along Y from its pivot.
                    trans.localScale = new Vector3(trans.localScale.x, 0f, trans.localScale.z);
                    trans.DOScaleEx(target, 0.5f);
                }
                break;
        }
    }

    /// <summary>
    /// 获取当前已经建造的总数
    /// </summary>
    /// <returns></returns>
    public int GetUnitCnt(int unitType)
    {
        // Returns the saved count, or 0 when no chapter is loaded or no part of that type has been
        // built.
        if (mChapterInfo != null && mChapterInfo.PartCntMap != null && mChapterInfo.PartCntMap.ContainsKey(unitType.ToString()))
        {
            return mChapterInfo.PartCntMap[unitType.ToString()];
        }
        return 0;
    }


    public int GetAvailableUnitCount()
    {
        if (mUnitTypes == null)
        {
            return 0;
        }
        return mUnitTypes.Count;
    }

    public List<int> GetAvailableUnitTypes()
    {
        if (mUnitTypes == null)
        {
            // Returns null before Init; after that, the node's own sorted list rather than a copy,
            // so changes made by callers affect the last-type check in DoFitUp.
            return null;
        }
        return mUnitTypes;
    }

    public int GetUnitType(int index)
    {
        // Returns −1 for an index at or past the end, and before Init.
        if (mUnitTypes != null && mUnitTypes.Count > index)
        {
            return mUnitTypes[index];
        }
        return -1;
    }

    public int GetUnitTotalCnt(int unitType)
    {
        // The total is the root's child count found during Init, and 0 for types not found under
        // MapObj.
        if (mPartMap.ContainsKey(unitType))
        {
            return mPartMap[unitType].Count;
        }

        return 0;
    }
}
