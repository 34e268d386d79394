// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: linear evaluation between keyframes.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] points = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            points = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(points, (a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>0 for no keys; the end values outside the keys; linear in between.</summary>
        public float Evaluate(float time)
        {
            if (points.Length == 0) return 0f;
            if (time <= points[0].time) return points[0].value;
            Keyframe last = points[points.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 1; i < points.Length; i++)
            {
                Keyframe a = points[i - 1], b = points[i];
                if (time <= b.time)
                {
                    if (b.time <= a.time) return b.value;
                    // This is a straight-line blend, unlike Unity, which uses keyframe tangents
                    // for a smooth curve.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return last.value;
        }
    }
}
