/*
 * Passes a cutting plane's world-space normal (its forward axis) and position to this object's
 * material as _PlaneNormal and _PlanePosition, so a shader can clip against that plane. Show must
 * be called first: it stores the plane and the renderer, pushes the values once and clears
 * StopUpdate. After that, OnUpdate resends both values on every update, so the cut follows the
 * plane as it moves or turns.
 */
using RaldaDor;
using UnityEngine;
public class OnePlaneCuttingController : PMonoBehaviour
{
    public GameObject mPlane;
    private Material mMat;
    private Vector3 mNormal;
    private Vector3 mPosition;
    private Renderer mRenderer;
    public void Show(GameObject plane)
    {
        mPlane = plane;
        mRenderer = GetComponent<Renderer>();
        // TransformVector applies the plane's scale, so this normal has unit length only when the
        // plane is unscaled.
        mNormal = mPlane.transform.TransformVector(Vector3.forward);
        mPosition = mPlane.transform.position;
        UpdateShaderProperties();

        StopUpdate = false;
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();
        UpdateShaderProperties();
    }
    private void UpdateShaderProperties()
    {
        if (mPlane == null)
            return;
        mNormal = mPlane.transform.TransformVector(Vector3.forward);
        mPosition = mPlane.transform.position;
        mRenderer.material.SetVector("_PlaneNormal", mNormal);
        mRenderer.material.SetVector("_PlanePosition", mPosition);
    }
}
