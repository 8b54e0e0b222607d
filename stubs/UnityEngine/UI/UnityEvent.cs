// Stand-in for UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>): runtime listeners, and the persistent calls a prefab holds (a target, a method name and its argument).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// The event's argument is never handed to persistent calls in this stub, unlike Unity, where a
    /// persistent call set to take the event's dynamic value receives it; here a persistent call
    /// gets only its stored argument or none.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public string argument;
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        // Persistent calls run after the runtime listeners are copied, and skip a destroyed target, as Unity's do.
        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target)
                {
                    MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length == (call.argument == null ? 0 : 1));
                    m?.Invoke(call.target, call.argument == null ? null : new[] { Convert.ChangeType(call.argument, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
            InvokePersistent();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
            InvokePersistent();
        }
    }
}
