// Stands in for Unity's animation and particles: animators, curves and particle systems keep plain state and move nothing.
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] mKeys;

        public AnimationCurve(params Keyframe[] keys)
        {
            mKeys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])mKeys.Clone(); }
            set { mKeys = (Keyframe[])value.Clone(); }
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < mKeys.Length && mKeys[index].time < key.time)
                index++;
            if (index < mKeys.Length && mKeys[index].time == key.time)
                return -1;
            Keyframe[] grown = new Keyframe[mKeys.Length + 1];
            Array.Copy(mKeys, grown, index);
            grown[index] = key;
            Array.Copy(mKeys, index, grown, index + 1, mKeys.Length - index);
            mKeys = grown;
            return index;
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public void RemoveKey(int index)
        {
            Keyframe[] shrunk = new Keyframe[mKeys.Length - 1];
            Array.Copy(mKeys, shrunk, index);
            Array.Copy(mKeys, index + 1, shrunk, index, mKeys.Length - index - 1);
            mKeys = shrunk;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            Keyframe[] keys = mKeys;
            if (keys.Length == 0)
                return 0f;
            // Times outside the keys give the first or last value, like Unity's default wrap
            // modes; this curve has no preWrapMode or postWrapMode to change that.
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time <= b.time)
                {
                    float dt = b.time - a.time;
                    if (dt <= 0f)
                        return b.value;
                    float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                        + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>
    /// Empty here; Unity's ParticleSystem has members such as Play, Stop and main.
    /// </summary>
    public class ParticleSystem : Component
    {
    }
}
