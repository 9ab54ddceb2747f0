/*
 * Evaluates a Bézier curve of any degree at parameter t by repeatedly blending neighbouring
 * control points (de Casteljau's method). The same algorithm is written once each for floats,
 * Vector2 and Vector3. Every call works on a clone of the input, so the caller's array is left
 * unchanged.
 */
using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// 贝塞尔助手
    /// </summary>
    public static class BezierHelper
    {
        /// <summary>
        /// Each round r shrinks the live part of tempPoints by one. After points.Length - 1 rounds
        /// only tempPoints[0] is left, and that is the curve value. For points {0, 10, 20} and t =
        /// 0.5, round 1 gives {5, 15} and round 2 gives 10. An empty array returns 0 and a null one
        /// throws. t is not clamped, so values outside 0..1 extrapolate past the end points.
        /// </summary>
        public static float GetBezierValue(float[] points, float t)
        {
            if (points.Length < 1)
            {
                return 0;
            }

            var tempCount = points.Length;
            // A copy of the points, so a single point is its own value.
            float[] tempPoints = (float[])points.Clone();
            for (var r = 1; r < tempCount; r++)
            {
                for (var i = 0; i < tempCount - r; i++)
                {
                    // Round 1 reads the caller's array and later rounds read the previous round's
                    // results; because tempPoints starts as a copy, both read the same values in
                    // round 1.
                    if (r == 1)
                    {
                        tempPoints[i] = points[i] * (1 - t) + points[i + 1] * t;
                    }
                    else
                    {
                        tempPoints[i] = tempPoints[i] * (1 - t) + tempPoints[i + 1] * t;
                    }
                }
            }

            return tempPoints[0];
        }

        /// <summary>
        /// Works like GetBezierValue, blending x and y separately; an empty array returns
        /// Vector2.zero.
        /// </summary>
        public static Vector2 GetBezierVector2(Vector2[] points, float t)
        {
            if (points.Length < 1)
            {
                return Vector2.zero;
            }

            var tempCount = points.Length;
            var tempPoints = (Vector2[])points.Clone();
            for (var r = 1; r < tempCount; r++)
            {
                for (var i = 0; i < tempCount - r; i++)
                {
                    if (r == 1)
                    {
                        tempPoints[i].x = points[i].x * (1 - t) + points[i + 1].x * t;
                        tempPoints[i].y = points[i].y * (1 - t) + points[i + 1].y * t;
                    }
                    else
                    {
                        tempPoints[i].x = tempPoints[i].x * (1 - t) + tempPoints[i + 1].x * t;
                        tempPoints[i].y = tempPoints[i].y * (1 - t) + tempPoints[i + 1].y * t;
                    }
                }
            }

            return tempPoints[0];
        }

        /// <summary>
        /// Works like GetBezierValue, blending x, y and z separately; an empty array returns
        /// Vector3.zero.
        /// </summary>
        public static Vector3 GetBezierVector3(Vector3[] points, float t)
        {
            if (points.Length < 1)
            {
                return Vector3.zero;
            }

            var tempCount = points.Length;
            var tempPoints = (Vector3[])points.Clone();
            for (var r = 1; r < tempCount; r++)
            {
                for (var i = 0; i < tempCount - r; i++)
                {
                    if (r == 1)
                    {
                        tempPoints[i].x = points[i].x * (1 - t) + points[i + 1].x * t;
                        tempPoints[i].y = points[i].y * (1 - t) + points[i + 1].y * t;
                        tempPoints[i].z = points[i].z * (1 - t) + points[i + 1].z * t;
                    }
                    else
                    {
                        tempPoints[i].x = tempPoints[i].x * (1 - t) + tempPoints[i + 1].x * t;
                        tempPoints[i].y = tempPoints[i].y * (1 - t) + tempPoints[i + 1].y * t;
                        tempPoints[i].z = tempPoints[i].z * (1 - t) + tempPoints[i + 1].z * t;
                    }
                }
            }

            return tempPoints[0];
        }
    }
}
