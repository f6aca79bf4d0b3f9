// Stand-in for UnityEngine's Animator, AnimatorStateInfo, AnimationEvent, AnimationCurve and Keyframe
// (Unity is not available here). An Animator plays states that the host registers with AddState.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])keys.Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>Linear between the keys, held flat before the first and after the last.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>A call made when a playing state reaches time (seconds): functionName on the Animator's
    /// object, with the one parameter that is set (string, then float, then int) or none.</summary>
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => this.name == name;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class State
        {
            public string name;
            public float length;
            public AnimationEvent[] events;
        }

        public float speed = 1;

        /// <summary>Host side: the state entered whenever the Animator becomes active, as a controller's default state.</summary>
        public string DefaultState;
        /// <summary>The state playing, as the last Play/SetTrigger (or the default state) set it.</summary>
        public string CurrentState;
        /// <summary>Triggers set that name no registered state.</summary>
        public List<string> Triggers = new List<string>();

        List<State> states = new List<State>();
        float time;
        int nextEvent, plays;
        [NonSerialized] bool seen;
        [NonSerialized] int lastFrame;

        /// <summary>Host side: registers a state with its length (seconds) and animation events.</summary>
        public void AddState(string name, float length, params AnimationEvent[] events)
        {
            var sorted = (AnimationEvent[])events.Clone();
            Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
            states.RemoveAll(s => s.name == name);
            states.Add(new State { name = name, length = length, events = sorted });
        }

        State Find(string name) => states.Find(s => s.name == name);

        // EngineUpdate runs every frame while active, so a gap means the Animator was just (re)activated.
        bool JustActivated => !seen || lastFrame < Time.frameCount - 1;

        /// <summary>As Unity resets an Animator on disable, a (re)activated one starts in DefaultState.</summary>
        void Activate()
        {
            if (JustActivated)
            {
                CurrentState = null;
                if (DefaultState != null) Enter(DefaultState, 0);
            }
            seen = true;
            lastFrame = Time.frameCount;
        }

        void Enter(string name, float normalizedTime)
        {
            State s = Find(name);
            bool restart = !float.IsNegativeInfinity(normalizedTime) || name != CurrentState;
            CurrentState = name;
            if (!restart) return;
            time = s == null || float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * s.length;
            nextEvent = 0;
            while (s != null && nextEvent < s.events.Length && s.events[nextEvent].time < time) nextEvent++;
            plays++;
        }

        /// <summary>As Unity, an inactive or disabled Animator ignores Play (it warns there).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Animator is not playing an AnimatorController"); return; }
            Activate();
            Enter(stateName, normalizedTime);
        }

        /// <summary>Plays the state of that name if one is registered, else records the trigger.</summary>
        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Animator is not playing an AnimatorController"); return; }
            if (Find(name) != null) Play(name, 0, 0);
            else Triggers.Add(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = Find(CurrentState);
            float length = s?.length ?? 0;
            return new AnimatorStateInfo { name = CurrentState, length = length, normalizedTime = length > 0 ? time / length : 0 };
        }

        internal override void EngineUpdate()
        {
            Activate();
            State s = Find(CurrentState);
            if (s == null) return;
            time = Math.Min(time + Time.deltaTime * speed, s.length);
            int play = plays;
            while (play == plays && nextEvent < s.events.Length && s.events[nextEvent].time <= time)
            {
                AnimationEvent e = s.events[nextEvent++];
                object arg = e.stringParameter != null ? e.stringParameter : e.floatParameter != 0 ? e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : null;
                if (arg == null) gameObject.Message(e.functionName);
                else gameObject.Message(e.functionName, arg);
                if (!isActiveAndEnabled) return;
            }
        }
    }
}
