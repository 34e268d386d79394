// Stand-in for Unity's UnityEngine.Events: UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>
// and UnityEventCallState. Keeps a list of runtime listeners and calls them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState
    {
        Off = 0
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // The stand-in has no inspector (persistent) listeners: the scene adds its listeners at
        // run time, and those are not copied by Instantiate. So there is nothing to switch here.
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners;

        public UnityEvent() { listeners = new List<UnityAction>(); }

        List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke()
        {
            // A copy, so a listener may add or remove listeners while the event runs.
            foreach (UnityAction call in Listeners.ToArray())
                if (call != null) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners;

        public UnityEvent() { listeners = new List<UnityAction<T0>>(); }

        List<UnityAction<T0>> Listeners { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToArray())
                if (call != null) call(arg0);
        }
    }
}
