using System.Collections.Generic;
using UnityEngine;

namespace VocalSharp
{
    public static class VSMath
    {
        public static int LimitRange(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
        public static float LimitRange(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
        public static float LineLerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
        public static List<byte> Clone(List<byte> list)
        {
            return new List<byte>(list);
        }
        public static List<short> Clone(List<short> list)
        {
            return new List<short>(list);
        }
        /// <summary>
        /// 曲线在x处的值, straight between points and flat past the ends.
        /// </summary>
        public static float GetValue(List<Vector2> points, float x)
        {
            if (x <= points[0].x) return points[0].y;
            for (int i = 1; i < points.Count; i++)
            {
                if (x <= points[i].x)
                    return LineLerp(points[i - 1].y, points[i].y, (x - points[i - 1].x) / (points[i].x - points[i - 1].x));
            }
            return points[points.Count - 1].y;
        }
        /// <summary>
        /// The points with y mapped from the span of the first and last y onto 0..height.
        /// </summary>
        public static List<Vector2> ToNormalized(List<Vector2> points, float height)
        {
            float first = points[0].y, span = points[points.Count - 1].y - first;
            return points.ConvertAll(point => new Vector2(point.x, span == 0 ? 0 : (point.y - first) / span * height));
        }
        /// <summary>
        /// 埃尔米特插值: the cubic Hermite curve through the points, read at xs. Interior slopes
        /// are the neighbours' differences; the ends take the given slopes.
        /// </summary>
        public static List<float> HermiteLerp(List<Vector2> points, List<float> xs, float startSlope, float endSlope)
        {
            int n = points.Count;
            float[] slopes = new float[n];
            slopes[0] = startSlope;
            slopes[n - 1] = endSlope;
            for (int i = 1; i < n - 1; i++)
                slopes[i] = (points[i + 1].y - points[i - 1].y) / (points[i + 1].x - points[i - 1].x);
            List<float> values = new List<float>();
            int k = 0;
            foreach (float x in xs)
            {
                while (k < n - 2 && x > points[k + 1].x) k++;
                float h = points[k + 1].x - points[k].x;
                float t = h == 0 ? 0 : LimitRange((x - points[k].x) / h, 0f, 1f);
                float t2 = t * t, t3 = t2 * t;
                values.Add((2 * t3 - 3 * t2 + 1) * points[k].y + (t3 - 2 * t2 + t) * h * slopes[k] + (-2 * t3 + 3 * t2) * points[k + 1].y + (t3 - t2) * h * slopes[k + 1]);
            }
            return values;
        }
    }
}
