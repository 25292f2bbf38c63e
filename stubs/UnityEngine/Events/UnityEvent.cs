// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// A listener set in the editor: kept with the event's object and copied by Instantiate.
    [Serializable]
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        protected List<Delegate> Listeners => listeners ??= new List<Delegate>();
        public void RemoveAllListeners() => Listeners.Clear();

        /// What the editor does when a listener is wired in the inspector (the host's builders act as the editor).
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                var methods = call.target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                var m = Array.Find(methods, x => x.Name == call.methodName && x.GetParameters().Length == (call.argument != null ? 1 : args.Length))
                    ?? Array.Find(methods, x => x.Name == call.methodName && x.GetParameters().Length == 0);
                try { m.Invoke(call.target, m.GetParameters().Length == 0 ? null : call.argument != null ? new[] { call.argument } : args); }
                catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
        protected void Add(Delegate d) => Listeners.Add(d);
        /// <summary>
        /// Removes only the last matching registration; Unity's RemoveListener drops every
        /// registration of that delegate.
        /// </summary>
        protected void Remove(Delegate d) { var i = Listeners.LastIndexOf(d); if (i >= 0) Listeners.RemoveAt(i); }
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (var d in Listeners.ToArray())
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); InvokeAll(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 a) { InvokePersistent(a); InvokeAll(d => ((UnityAction<T0>)d)(a)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 a, T1 b) { InvokePersistent(a, b); InvokeAll(d => ((UnityAction<T0, T1>)d)(a, b)); }
    }
}
