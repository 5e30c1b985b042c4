// Stand-in for BezierSolution's BezierSpline: a smooth curve through the BezierPoint children, in sibling order.
using UnityEngine;

namespace BezierSolution
{
    public class BezierSpline : MonoBehaviour
    {
        private BezierPoint[] mPoints;

        private BezierPoint[] Points
        {
            get { return mPoints ??= GetComponentsInChildren<BezierPoint>(true); }
        }

        public int Count
        {
            get { return Points.Length; }
        }

        public BezierPoint this[int index]
        {
            get { return Points[index]; }
        }

        /// <summary>
        /// World position at t (0 first point, 1 last point), each segment taking an equal share of t.
        /// A segment is a cubic Bezier whose handles come from the neighbouring points (Catmull-Rom tangents).
        /// </summary>
        public Vector3 GetPoint(float t)
        {
            int last = Count - 1;
            if (last <= 0)
                return Points[0].position;
            t = Mathf.Clamp01(t) * last;
            int i = Mathf.Min((int)t, last - 1);
            t -= i;
            Vector3 p0 = Points[i].position, p3 = Points[i + 1].position;
            Vector3 p1 = p0 + (p3 - Points[Mathf.Max(i - 1, 0)].position) / 6f;
            Vector3 p2 = p3 - (Points[Mathf.Min(i + 2, last)].position - p0) / 6f;
            float u = 1 - t;
            return p0 * (u * u * u) + p1 * (3 * u * u * t) + p2 * (3 * u * t * t) + p3 * (t * t * t);
        }
    }
}
