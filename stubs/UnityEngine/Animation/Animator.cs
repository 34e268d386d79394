// Stand-in for Unity's UnityEngine.Animator: records triggers and bools; animates nothing.
// Animation events: the host names, per trigger, the methods that the clip started by that trigger
// calls (AddEvent); they are sent to this GameObject after their delay of game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { UnscaledTime }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        public bool IsName(string name) { return stateName != null && stateName == name; }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class AnimationEvent
        {
            public string trigger;
            public string method;
            public float delay;
        }

        // Set once any animator has events on its entry state; until then BeginFrame skips its scan.
        static bool anyEntryEvents;

        AnimationEvent[] events = new AnimationEvent[0];   // replaced, never changed, so clones may share it
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        // Runtime state: a clone starts fresh, as Unity resets an instantiated animator.
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] string state = "";
        [NonSerialized] bool entered;

        /// <summary>
        /// Host-facing: the clip that <paramref name="trigger"/> starts ("" = the entry state,
        /// started on the animator's first live frame) calls
        /// <paramref name="method"/> on this GameObject after <paramref name="delay"/> seconds.
        /// </summary>
        public void AddEvent(string trigger, string method, float delay = 0f)
        {
            var list = new List<AnimationEvent>(events);
            list.Add(new AnimationEvent { trigger = trigger ?? "", method = method, delay = delay });
            events = list.ToArray();
            if (string.IsNullOrEmpty(trigger)) anyEntryEvents = true;
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var names = new List<string>(bools.Keys);
                foreach (string t in triggers) if (!names.Contains(t)) names.Add(t);
                foreach (AnimationEvent e in events) if (e.trigger != "" && !names.Contains(e.trigger)) names.Add(e.trigger);
                return names.ConvertAll(n => new AnimatorControllerParameter { name = n }).ToArray();
            }
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Fire(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        /// <summary>For a trigger, true while it is set, as in Unity.</summary>
        public bool GetBool(string name)
        {
            bool value;
            if (bools.TryGetValue(name, out value)) return value;
            return triggers.Contains(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = state };
        }

        public void Rebind()
        {
            bools.Clear();
            triggers.Clear();
            state = "";
        }

        void Fire(string trigger)
        {
            foreach (AnimationEvent e in events)
            {
                if (e.trigger != trigger) continue;
                string method = e.method;
                Engine.After(e.delay, () =>
                {
                    // A clip stops with its animator: nothing is sent once it is gone or switched off.
                    if (this != null && isActiveAndEnabled) Engine.SendMessageTo(gameObject, method);
                });
            }
        }

        // Called by Input.BeginFrame, the engine's first step of each frame: starts the entry state
        // of each animator on its first live, enabled frame.
        internal static void BeginFrame()
        {
            if (!anyEntryEvents) return;
            foreach (Animator a in new List<Animator>(Engine.Live<Animator>()))
            {
                if (a.entered || !a.enabled) continue;
                a.entered = true;
                a.Fire("");
            }
        }
    }
}
