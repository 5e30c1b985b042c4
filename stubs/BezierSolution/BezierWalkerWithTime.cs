// Stand-in for BezierSolution's BezierWalkerWithTime: carries its object along a spline in travelTime seconds.
using RaldaDor;
using UnityEngine;
using UnityEngine.Events;

namespace BezierSolution
{
    public class BezierWalkerWithTime : PMonoBehaviour
    {
        /// <summary>The walker stays put while this is null.</summary>
        public BezierSpline spline;
        public float travelTime;
        /// <summary>How far along the spline, 0 to 1; setting it back below 1 starts a new run.</summary>
        public float NormalizedT;
        /// <summary>Invoked once when NormalizedT reaches 1.</summary>
        public UnityEvent onPathCompleted;

        /// <summary>Declared here so it hides PMonoBehaviour's Update: the walker moves whatever StopUpdate says.</summary>
        private void Update()
        {
            if (spline == null || NormalizedT >= 1)
                return;
            NormalizedT = Mathf.Min(1, NormalizedT + Time.deltaTime / travelTime);
            CachedTransform.position = spline.GetPoint(NormalizedT);
            if (NormalizedT >= 1)
                onPathCompleted?.Invoke();
        }
    }
}
