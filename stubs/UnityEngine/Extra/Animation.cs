// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Legacy Animation and Animator: clips have no curves here, only a length and events; playing
// advances time each frame and fires the clip's events by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Unity computes the length from the curves; this stand-in has none, so it is set directly.
        public float length { get; set; }

        // A copy of the clip's events, as Unity returns.
        public AnimationEvent[] events => m_Events.ToArray();

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }

        // Fires the events whose time lies in (from, to] (an event at 0 also fires when starting
        // from 0). Stops early when keepGoing says the state was changed by a receiver.
        internal void FireEvents(GameObject go, float from, float to, Func<bool> keepGoing)
        {
            if (to <= from)
                return;
            var list = new List<AnimationEvent>(m_Events);
            list.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (AnimationEvent e in list)
            {
                if (!(e.time > from || (from == 0 && e.time == 0)) || e.time > to)
                    continue;
                if (!keepGoing())
                    return;
                // The engine passes the parameter only to a receiver that takes one, as Unity.
                go.SendMessage(e.functionName, e.stringParameter);
            }
        }
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float length => clip.length;

        public static implicit operator bool(AnimationState state)
        {
            return state != null;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips and their state names (arrays replaced, never changed, so copies can share
        // them); the states are this object's own, made from them.
        [SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];
        [SerializeField] string[] m_Names = new string[0];
        PerObject<List<AnimationState>> m_StateList;

        List<AnimationState> m_States => m_StateList.Get(this, () =>
        {
            var list = new List<AnimationState>();
            for (int i = 0; i < m_Clips.Length; i++)
                list.Add(new AnimationState(m_Names[i], m_Clips[i]));
            return list;
        });

        public AnimationState this[string name] => m_States.Find(s => s.name == name);

        public bool isPlaying => m_States.Exists(s => s.enabled);

        public void AddClip(AnimationClip clip, string newName)
        {
            List<AnimationState> states = m_States;
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(newName, clip));
            m_Clips = states.ConvertAll(s => s.clip).ToArray();
            m_Names = states.ConvertAll(s => s.name).ToArray();
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        // Stops the other states; a state already playing goes on without rewinding, as in Unity.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in m_States)
                if (other != state)
                    Stop(other);
            state.enabled = true;
            return true;
        }

        // Stopping rewinds to the start.
        public void Stop()
        {
            foreach (AnimationState state in m_States)
                Stop(state);
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
                Stop(state);
        }

        static void Stop(AnimationState state)
        {
            state.enabled = false;
            state.time = 0;
        }

        // Would apply the states' curves at their current times; clips here carry none.
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_States).GetEnumerator();
        }

        void Update()
        {
            foreach (AnimationState state in new List<AnimationState>(m_States))
            {
                if (!state.enabled)
                    continue;
                float from = state.time;
                float to = from + Time.deltaTime;
                state.time = to;
                state.clip.FireEvents(gameObject, from, to, () => this && state.enabled && state.time == to);
                // A clip that reaches its end stops, unless a receiver moved or stopped it.
                if (state.enabled && state.time == to && to >= state.length)
                    Stop(state);
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        // The states of this stand-in's controller: one per clip, the first the default.
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float time, float length)
        {
            normalizedTime = length > 0 ? time / length : 0;
        }

        // Whole part: completed passes; not clamped.
        public float normalizedTime { get; }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        AnimationClip m_State;
        float m_Time;
        bool m_Evaluated;

        public float speed { get; set; } = 1;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; m_State = null; m_Time = 0; m_Evaluated = false; }
        }

        // The current state's clip; the controller's first clip until another state is played.
        AnimationClip Current
        {
            get
            {
                if (m_State == null && m_Controller != null && m_Controller.animationClips.Length > 0)
                    m_State = m_Controller.animationClips[0];
                return m_State;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimationClip clip = m_Controller == null ? null
                : Array.Find(m_Controller.animationClips, c => c != null && (c.name == stateName || "Base Layer." + c.name == stateName));
            if (clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (clip != Current)
                    m_Time = 0;
            }
            else
            {
                m_Time = normalizedTime * clip.length;
            }
            m_State = clip;
        }

        // Advances the current state by deltaTime scaled by speed, firing the clip's events.
        public void Update(float deltaTime)
        {
            AnimationClip clip = Current;
            if (clip == null)
                return;
            float from = m_Time;
            float to = from + deltaTime * speed;
            m_Time = to;
            m_Evaluated = true;
            clip.FireEvents(gameObject, from, to, () => this && m_State == clip && m_Time == to);
        }

        void Update()
        {
            Update(Time.deltaTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = Current;
            return clip == null ? new AnimatorStateInfo() : new AnimatorStateInfo(m_Time, clip.length);
        }

        // Empty, as in Unity, until the animator has evaluated a first frame (an Update).
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = Current;
            return clip == null || !m_Evaluated ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip) };
        }
    }
}
