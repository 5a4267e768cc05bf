// Stand-in for the Unity engine (UnityEngine): Animator (keeps its parameters, the last trigger
// and the state it was sent to), the legacy Animation component, AnimationCurve with Keyframe
// (cubic Hermite between keys), and ParticleSystem (playing or not).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No state machine runs here: Play(state) names the current state, and a trigger moves to the
    /// state of the same name. The host reads currentStateName and lastTrigger to show them.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private float playbackSpeed = 1f;

        /// <summary>For the host: the state last played or triggered.</summary>
        public string currentStateName { get; private set; }

        /// <summary>For the host: the last trigger set.</summary>
        public string lastTrigger { get; private set; }

        public float speed { get { return playbackSpeed; } set { playbackSpeed = value; } }

        public void Play(string stateName) => currentStateName = stateName;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            currentStateName = name;
        }

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    /// <summary>The legacy animation component; the scripts only look for it.</summary>
    public class Animation : Behaviour { }

    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Keys;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        /// <summary>A copy of the keys, sorted by time.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>Cubic Hermite between the keys, using their tangents; held flat before the first and after the last key.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys == null || m_Keys.Length == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (m_Keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i - 1];
            Keyframe k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }

    /// <summary>
    /// Plays from Play() until Stop(); a system that does not loop stops by itself after its
    /// duration of game time. duration can be set by the host that builds the effect.
    /// </summary>
    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 1f;
        [SerializeField]
        private bool m_Loop;

        private bool playing;
        private double startedAt;

        public float duration { get { return m_Duration; } set { m_Duration = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool isPlaying => playing && (m_Loop || Engine.time - startedAt < m_Duration);

        public void Play()
        {
            playing = true;
            startedAt = Engine.time;
        }

        public void Stop() => playing = false;

        public void Clear() { }
    }
}
