// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (the engine is not rebuilt): lookups forward to the GameObject; coroutines, Invoke and messages run in EngineLoop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component GetComponent(Type type) => go.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public Component[] GetComponents(Type type) => go.GetComponents(type);

        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);

        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);

        public void SendMessage(string methodName) => go.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool enableSent;

        internal void SetEnabledRaw(bool value) => isEnabled = value;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && go.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Activate(this);
                    }
                    else
                    {
                        Engine.Deactivate(this, false);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartNamed(methodName, null, false);

        public Coroutine StartCoroutine(string methodName, object value) => StartNamed(methodName, value, true);

        private Coroutine StartNamed(string methodName, object value, bool withArg)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, withArg);
            if (m == null)
            {
                Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
                return null;
            }
            return Engine.Call(this, m, value) is IEnumerator e ? Engine.StartRoutine(this, e, methodName) : null;
        }

        public void StopCoroutine(string methodName) => Engine.StopRoutines(this, r => r.name == methodName);

        public void StopCoroutine(IEnumerator routine) => Engine.StopRoutines(this, r => r.root == routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopRoutines(this, r => r == routine);

        public void StopAllCoroutines() => Engine.StopRoutines(this, r => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        /// <summary>
        /// Here a rate of 0 fires every frame and a negative rate fires once; Unity fires a rate of
        /// 0 once and throws for negative rates.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.owner == this && i.method == methodName);
    }
}
