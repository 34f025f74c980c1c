using UnityEngine;
using System;

namespace DormeNix.Common.Math.Curves
{

    public class Curve
    {
        Vector3[] _points;

        /// <summary>
        /// this method returns the interpolation point with a catmull-rom spline
        /// </summary>
        /// <param name="p0">the first node of the spline</param>
        /// <param name="p1">the second node of the spline</param>
        /// <param name="p2">the third node of the spline</param>
        /// <param name="p3">the fourth node of the spline</param>
        /// <param name="t">value between 0 and 1 indicating the percentage of the spline to interpolate</param>
        /// <returns>a vector3 with the interpolation point coordinates</returns>
        public static Vector3 Catmull(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            // Standard Catmull-Rom form with tension 0.5; the curve passes through p1 at t=0 and
            // p2 at t=1.
            Vector3 a = 2f * p1;
            Vector3 b = p2 - p0;
            Vector3 c = 2f * p0 - 5f * p1 + 4f * p2 - p3;
            Vector3 d = -p0 + 3f * p1 - 3f * p2 + p3;

            Vector3 pos = 0.5f * (a + (b * t) + (c * t * t) + (d * t * t * t));
            return pos;
        }

        /// <summary>
        /// Interpolate a point on a bezier curve
        /// </summary>
        /// <param name="points">
        ///  bezier curve points to interpole (can only be 2,3 or 4)
        /// </param>
        /// <param name="percentage">percentage of the curve to interpole</param>
        /// <returns>interpolated point</returns>
        public static Vector3 Bezier(Vector3[] points, float percentage)
        {
            // Control point counts other than 2, 3 or 4 return zero instead of throwing.
            switch (points.Length)
            {
                case 2:
                    percentage = Mathf.Clamp01(percentage);
                    return points[0] + percentage * (points[1] - points[0]);
                case 3:
                    percentage = Mathf.Clamp01(percentage);
                    float inverseT = 1f - percentage;
                    float inverseTsqr = inverseT * inverseT;
                    float tsqr = percentage * percentage;
                    Vector3 point = default(Vector3);
                    point += inverseTsqr * points[0];
                    point += 2f * inverseT * percentage * points[1];
                    point += tsqr * points[2];
                    return point;
                // The cubic case does not clamp percentage, unlike the 2 and 3 point cases, so
                // values outside 0–1 extrapolate.
                case 4:
                    float inverseT2 = 1f - percentage;
                    float tsqrT = percentage * percentage;
                    float inverseTsqr2 = inverseT2 * inverseT2;
                    float inverseT3 = inverseT2 * inverseT2 * inverseT2;
                    float tCubed = percentage * percentage * percentage;
                    Vector3 point2 = inverseT3 * points[0];
                    point2 += (3f * inverseTsqr2) * percentage * points[1];
                    point2 += (3f * inverseT2 * tsqrT) * points[2];
                    point2 += tCubed * points[3];
                    return point2;
                default:
                    return Vector3.zero;
            }
        }

        /// <summary>
        /// Get Distance of a Bezier Path.
        /// </summary>
        /// <param name="path">The Path containing 4 points.</param>
        /// <returns>The Distance of the path</returns>
        /// <exception cref="Exception">Thrown if the path does not 4 points</exception>
        public static float GetDistance(Vector3[] path)
        {
            if (path.Length != 4)
                throw new Exception("GetDistance recieved Curve coordinates that did not have 4 points");

            // The summed lengths of the three control segments. For segments 3, 4 and 0 it gives 7.
            float curveDistance = Vector3.Distance(path[0], path[1])
                + Vector3.Distance(path[1], path[2])
                + Vector3.Distance(path[2], path[3]);
            return curveDistance;
        }

        /// <summary>
        /// Linearly interpolate between the two input Bezier control points.
        /// </summary>
        /// <param name="p0">Control Point 0</param>
        /// <param name="p1">Control Point 1</param>
        /// <param name="t">The value to interpolate by (0 to 1)</param>
        /// <returns>Vector3 Point</returns>
        public static Vector3 Bezier(Vector3 p0, Vector3 p1, float t)
        {
            t = Mathf.Clamp01(t);
            Vector3 o = p0 + t * (p1 - p0);
            return o;
        }
        /// <summary>
        /// Linearly interpolate between the two input Bezier control points.
        /// </summary>
        /// <param name="p0">Control Point 0</param>
        /// <param name="p1">Control Point 1</param>
        /// <param name="p2">Control Point 2</param>
        /// <param name="t">The value to interpolate by (0 to 1)</param>
        /// <returns>Vector3 Point</returns>
        public static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            t = Mathf.Clamp01(t);
            float iT = 1f - t;
            float iTSquared = iT * iT;
            float tSquared = t * t;
            Vector3 output = default(Vector3);
            output += (iTSquared) * p0;
            output += (2f * iT * t) * p1;
            output += tSquared * p2;

            return output;
        }
        /// <summary>
        /// Linearly interpolate between the two input Bezier control points.
        /// </summary>
        /// <param name="p0">Control Point 0</param>
        /// <param name="p1">Control Point 1</param>
        /// <param name="p2">Control Point 2</param>
        /// <param name="p3">Control Point 3</param>
        /// <param name="t">The value to interpolate by (0 to 1)</param>
        /// <returns>Vector3 Point</returns>
        public static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            // Cubic Bernstein form; t is not clamped here either.
            float iT = 1f - t;
            float tSquared = t * t;
            float iTSquared = iT * iT;
            float iTCubic = (1 - t) * (1 - t) * (1 - t);
            float tCubic = t * t * t;
            Vector3 output = iTCubic * p0;
            output += (3f * iTSquared) * t * p1;
            output += (3f * iT * tSquared) * p2;
            output += tCubic * p3;
            return output;
        }
    }
}
