// Stand-in for the Unity engine: animation curves (AnimationCurve, Keyframe).
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        float _time, _value, _inTangent, _outTangent;

        public Keyframe(float time, float value) { _time = time; _value = value; _inTangent = 0f; _outTangent = 0f; }

        public float time { get => _time; set => _time = value; }
        public float value { get => _value; set => _value = value; }
        public float inTangent { get => _inTangent; set => _inTangent = value; }
        public float outTangent { get => _outTangent; set => _outTangent = value; }
    }

    /// A curve through its keys: cubic Hermite between neighbours using their tangents,
    /// held at the first/last value outside the keys.
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public int length => _keys.Length;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// A straight line: both keys' tangents are the slope between them.
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Equal start and end times give two keys with zero slope here, so later times
            // evaluate to valueEnd; Unity instead builds a one-key curve that returns valueStart
            // everywhere.
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            var a = new Keyframe(timeStart, valueStart) { outTangent = slope, inTangent = slope };
            var b = new Keyframe(timeEnd, valueEnd) { outTangent = slope, inTangent = slope };
            return new AnimationCurve(a, b);
        }

        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
