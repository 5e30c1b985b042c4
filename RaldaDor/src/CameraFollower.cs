/// <summary> 
/// 摄像机跟随
/// </summary> 
using P;
using RaldaDor;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Acts as the 3D camera: on wake it registers its own Camera with CameraManager, and once it has a
/// target it glides each frame toward a point above and behind that target.
/// </summary>
public class CameraFollower : PMonoBehaviour
{
    private Camera mCamera;

    public Camera Cam
    {
        get { return mCamera; }
    }

    public float SizeTo = 12;
    public float Smooth = 5;
    public float DistanceAway;
    public float DistanceUp;

    /// <summary>
    /// The Camera must sit on this same object, because SetFollower reads mCamera without a null
    /// check.
    /// </summary>
    void Awake()
    {
        mCamera = GetComponent<Camera>();
        Singleton<CameraManager>.Instance.RegisterCamera(mCamera, ECameraType.e3D);
    }

    private PMonoBehaviour mFollower;
    /// <summary>
    /// A null follower disables the component, which stops LateUpdate. A non-null one enables it,
    /// sets 25/25 offsets and switches to an orthographic camera of size 12. Both branches reset
    /// the local pose to (0,7,-22) with a 45° pitch. The null branch goes back to a perspective
    /// camera with a 30° field of view and a far plane of 6000.
    /// </summary>
    public void SetFollower(PMonoBehaviour follower)
    {
        mFollower = follower;
        enabled = mFollower != null;
        if (enabled)
        {
            DistanceAway = 25;
            DistanceUp = 25;
            mCamera.transform.localPosition = new Vector3(0, 7, -22);
            mCamera.transform.localRotation = Quaternion.Euler(45, 0, 0);

            mCamera.orthographic = true;
            mCamera.orthographicSize = 12;
            mCamera.farClipPlane = 1000;
            mCamera.depth = -1;
        }
        else
        {
            DistanceAway = 0;
            DistanceUp = 0;
            mCamera.transform.localPosition = new Vector3(0, 7, -22);
            mCamera.transform.localRotation = Quaternion.Euler(45, 0, 0);
            mCamera.orthographic = false;
            mCamera.fieldOfView = 30;
            mCamera.farClipPlane = 6000;
        }
    }

    /// <summary>
    /// The target point is the follower's position plus (0, DistanceUp, -DistanceAway). The lerp
    /// factor is deltaTime*Smooth, so at 60 fps with Smooth 5 (about 0.083) the camera closes
    /// roughly 8% of the remaining gap each frame.
    /// </summary>
    void LateUpdate()
    {
        if (mFollower == null)
            return;
        //lerp位置
        CachedTransform.position = Vector3.Lerp(CachedTransform.position, mFollower.CachedTransform.position + new Vector3(0, DistanceUp, -DistanceAway), Time.deltaTime * Smooth);
    }
}
