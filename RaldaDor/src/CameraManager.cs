/*
 * Holds one Camera per ECameraType: registering a type again replaces the previous camera, and
 * GetCamera returns null for a type that was never registered.
 */
using System.Collections.Generic;
using RaldaDor;
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
    private Dictionary<ECameraType, Camera> mCameraMap = new Dictionary<ECameraType, Camera>();

    protected override void OnInit()
    {
        base.OnInit();
    }

    public void RegisterCamera(Camera cam, ECameraType camType)
    {
        if (mCameraMap.ContainsKey(camType))
        {
            mCameraMap[camType] = cam;
        }
        else
        {
            mCameraMap.Add(camType, cam);
        }
    }

    public Camera GetCamera(ECameraType ct)
    {
        if (!mCameraMap.ContainsKey(ct))
        {
            return null;
        }

        return mCameraMap[ct];
    }
}
