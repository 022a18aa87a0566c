// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvents holding runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are runtime-only, as in Unity: a copied event starts without them.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Calls;
        private List<Delegate> Calls => m_Calls ?? (m_Calls = new List<Delegate>());

        protected void Add(Delegate call) { if (call != null) Calls.Add(call); }
        protected Delegate[] Snapshot() => Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction c in Snapshot()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Snapshot()) c(arg0); }
    }
}
