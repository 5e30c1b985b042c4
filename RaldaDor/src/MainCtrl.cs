/*
 * Scene controller. OnInit finds the Core root and MapRoot and registers a per-frame update.
 * StartGame prepares player data and then runs a coroutine that builds, loads, initializes and
 * hides one MapNode per chapter before showing the player's current chapter through LoadMap.
 * LoadMap makes one map active, takes its camera and scene objects, and records the camera's
 * starting pose. Each frame, UpdateCamera turns the camera parent toward whatever DoFitUp last
 * focused. The unit query methods forward to the active map and return 0, -1 or null before any
 * map is shown.
 */
using System;
using DG.Tweening;
using RaldaDor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P.Tools;
using Random = UnityEngine.Random;

public class MainCtrl : Singleton<MainCtrl>
{
    public Transform SceneRoot;
    public Transform MapRoot;

    protected override void OnInit()
    {
        base.OnInit();

        SceneRoot = GameObject.Find("Core").transform;
        MapRoot = GameUtils.GetComponentByName<Transform>("MapRoot", SceneRoot);

        // OnUpdate then runs every frame; UpdateCamera returns early until a map supplies a camera
        // and a focus target exists.
        SingletonMono<BaseApp>.Instance.RegisterUpdate(OnUpdate);
    }

    private void OnUpdate()
    {
        UpdateCamera();
        UpdateTouch();
    }

    
    
    private float mCurTouchDis;
    private float mLastTouchDis;
    private float mTouchOffset;
    private float mFov;

    /// <summary>
    /// Player data must be initialized first because the loading coroutine ends by reading
    /// Info.PlayingChapterId.
    /// </summary>
    public void StartGame()
    {
        Singleton<PlayerCtrl>.Instance.InitData();

        InitAllMap();
    }

    private void UpdateTouch()
    {
    }

    private bool mIsMapLoaded;

    #region Camera

    private Dictionary<int, MapNode> mMapNodeMap;
    private MapNode mMap;

    private GameObject mCamObj;
    private GameObject mLightObj;
    private Camera mSceneCamera;
    private Vector3 mSceneCameraStartPos;
    private Vector3 mCameraParentStartPos;
    private float mSceneCameraStartFOV;

    private GameObject mSkyObj;
    private GameObject mMapObj;
    private GameObject mBGObj;

    #endregion

    private void InitAllMap()
    {
        SingletonMono<TaskManager>.Instance.CreateTask(LoadAllMapProcess(), true,false);
    }

    /// <summary>
    /// Loading progress gives 90% to asset loads and 10% to Init, each split evenly across maps.
    /// With 4 maps, one map's load advances the bar by up to 0.225 and its Init adds 0.025,
    /// reaching 1.0 after the last map.
    /// </summary>
    IEnumerator LoadAllMapProcess()
    {
        var mapList = Singleton<DataConfig>.Instance.GetChapterCfgKeys();
        var mapCnt = mapList.Count;
        var progress = 0f;
        while (mapList.Count > 0)
        {
            if (null == mMapNodeMap)
            {
                mMapNodeMap = new Dictionary<int, MapNode>();
            }

            GameObject mapObj =
                new GameObject(Singleton<DataConfig>.Instance.GetChapterCfg(mapList[0]).ResNo);

            mapObj.SetRoot(MapRoot);
            MapNode mapNode = mapObj.AddComponent<MapNode>();
            var req = mapNode.LoadMap(mapList[0]);
            while (null != req &&
                   !req.isDone)
            {
                UILoading.Instance.SetLoading(true, "加载地图中...", progress + req.progress / mapCnt * 0.9f);
                yield return null;
            }
            
            progress += 1f / mapCnt * 0.9f;
            UILoading.Instance.SetLoading(true, "加载地图中...", progress);

            // Waits for the map's Init to finish before the map is registered and counted as done.
            yield return mapNode.Init();

            progress += 1f / mapCnt * 0.1f;
            UILoading.Instance.SetLoading(true, "加载地图中...", progress);

            mMapNodeMap.Add(mapList[0], mapNode);
            mapList.RemoveAt(0);
            
            // Each map is hidden as soon as it is ready, so only the map later chosen by LoadMap
            // becomes visible.
            if (null != mapNode && mapNode.CachedGameObject.activeSelf)
            {
                mapNode.CachedGameObject.SetActive(false);
            }
        }
        
        SingletonMono<AudioManager>.Instance.PlayAudio("bgm", AudioManager.SoundType.BGM);

        // Must run after the loop, because LoadMap indexes mMapNodeMap directly and throws
        // KeyNotFoundException for a chapter not yet loaded.
        LoadMap(Singleton<PlayerCtrl>.Instance.Info.PlayingChapterId);
    }

    public ChapterCfg CurCfg { get; protected set; }

    /// <summary>
    /// Calling this again with the current chapter does nothing, so the camera is not re-registered
    /// and its start pose is not recaptured.
    /// </summary>
    public void LoadMap(int chapterId)
    {
        if (null != CurCfg && CurCfg.ID.Equals(chapterId))
        {
            return;
        }

        if (null != mMap && mMap.CachedGameObject.activeSelf)
        {
            mMap.CachedGameObject.SetActive(false);
        }

        mIsMapLoaded = false;

        CurCfg = Singleton<DataConfig>.Instance.GetChapterCfg(chapterId);
        mMap = mMapNodeMap[chapterId];

        mCamObj = mMap.CamObj;
        mLightObj = mMap.LightObj;
        mSkyObj = mMap.SkyObj;
        mMapObj = mMap.MapObj;
        mBGObj = mMap.BGObj;
        mSceneCamera = mMap.SceneCamera;

        Singleton<CameraManager>.Instance.RegisterCamera(mSceneCamera, ECameraType.eScene);

        // The start pose is recaptured on every switch; CameraMove(true) returns to this position
        // and UpdateCamera eases the FOV back to this value.
        mSceneCameraStartPos = mSceneCamera.transform.localPosition;
        mCameraParentStartPos = mSceneCamera.transform.parent.position;
        mSceneCameraStartFOV = mSceneCamera.fieldOfView;

        if (null != mMap && !mMap.CachedGameObject.activeSelf)
        {
            mMap.CachedGameObject.SetActive(true);
        }

        mMap.EnterMap();

        // PlayingChapterId advances only to an unfinished chapter, so viewing a completed chapter
        // leaves the player's progress chapter unchanged.
        var chapNode = Singleton<PlayerCtrl>.Instance.GetChapterInfo(chapterId);
        if (null != chapNode &&
            !chapNode.IsCompleted)
        {
            Singleton<PlayerCtrl>.Instance.Info.PlayingChapterId = chapterId;
        }
        
        // Loading is synchronous here, so mIsMapLoaded goes false and back to true within this one
        // call.
        OnLoadedMap();
    }


    void OnLoadedMap()
    {
        mIsMapLoaded = true;
        Singleton<PlayerCtrl>.Instance.RefreshProfit(false);
        var mainUI = Singleton<UIManager>.Instance.GetUI<UIMain>();
        if (null != mainUI)
        {
            mainUI.Init();
            mainUI.EnterMap();
        }

        UILoading.Instance.SetLoading(false);
    }

    public int GetUnitCnt(int unitType)
    {
        if (null != mMap)
        {
            return mMap.GetUnitCnt(unitType);
        }

        return 0;
    }

    public int GetAvailableUnitCnt()
    {
        if (null != mMap)
        {
            return mMap.GetAvailableUnitCount();
        }

        return 0;
    }
    public List<int> GetAvailableUnitTypes()
    {
        if (null != mMap)
        {
            return mMap.GetAvailableUnitTypes();
        }

        return null;
    }

    public int GetUnitType(int index)
    {
        if (null != mMap)
        {
            return mMap.GetUnitType(index);
        }

        return -1;
    }

    public int GetUnitTotalCnt(int unitType)
    {
        if (null != mMap)
        {
            return mMap.GetUnitTotalCnt(unitType);
        }

        return 0;
    }
    

    #region Camera

    /// <summary>
    /// Stores the transform the map returns for this unit type; UpdateCamera then keeps turning
    /// toward it every frame.
    /// </summary>
    public void DoFitUp(int unitType)
    {
        //聚焦
        if (null != mMap)
        {
            mCameraLookObj = mMap.DoFitUp(unitType);
        }
    }

    private Transform mCameraLookObj = null;
    private Vector3 mObjPos = Vector3.zero;
    private Vector3 mCamPos;
    private Quaternion mQua;

    /// <summary>
    /// The target is flattened to the parent's starting height so the rotation stays level, and it
    /// faces along the direction from the target to the parent. Each frame the parent rotation
    /// closes 20% of the remaining angle, so about 89% after 10 frames (1 - 0.8^10); the speed
    /// therefore depends on frame rate. The FOV is eased back to its start value the same way.
    /// </summary>
    private void UpdateCamera()
    {
        
        if (null == mSceneCamera || null == mCameraLookObj)
        {
            return;
        }

        mObjPos = new Vector3(mCameraLookObj.position.x, mCameraParentStartPos.y, mCameraLookObj.position.z);

        mQua = Quaternion.LookRotation(mSceneCamera.transform.parent.position - mObjPos, Vector3.up);

        mSceneCamera.transform.parent.rotation =
            Quaternion.Lerp(mSceneCamera.transform.parent.rotation, mQua, 0.2f);

        mSceneCamera.fieldOfView = Mathf.Lerp(mSceneCamera.fieldOfView, mSceneCameraStartFOV, 0.2f);
    }

    private Vector3 mCamMovePos = Vector3.zero;

    /// <summary>
    /// Requires a loaded map, since mSceneCamera is used unchecked. Running tweens are killed first
    /// so that moves do not stack. The non-restore target is a fixed local offset of (0, 25, -40),
    /// with a duration argument of 1.
    /// </summary>
    public void CameraMove(bool bRestorePos)
    {
        mSceneCamera.transform.DOKillEx();

        mCamMovePos = bRestorePos ? mSceneCameraStartPos : new Vector3(0, 25, -40);

        mSceneCamera.transform.DOLocalMoveEx(mCamMovePos, 1);
    }

    /// <summary>
    /// Adds directly to the parent's local Euler angles; while a focus target is set, UpdateCamera
    /// keeps lerping the rotation back toward that target.
    /// </summary>
    public void CameraParentRotate(Vector3 offset)
    {
        if (null == mSceneCamera)
        {
            return;
        }

        mSceneCamera.transform.parent.localEulerAngles += offset;
    }

    #endregion
}
