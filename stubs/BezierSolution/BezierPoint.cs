// Stand-in for BezierSolution's BezierPoint: one point of a spline, a child object of the BezierSpline.
using UnityEngine;

namespace BezierSolution
{
    public class BezierPoint : MonoBehaviour
    {
        public Vector3 position
        {
            get { return transform.position; }
        }
    }
}
