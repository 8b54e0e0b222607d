// Stand-in for the Unity player loop (the engine is not rebuilt): the object registry, message calls by reflection, coroutines, Invoke, deferred Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Invocation
    {
        internal MonoBehaviour owner;
        internal string method;
        internal float time;
        internal float rate;
        internal int frame;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> scripts = new List<Component>();
        internal static readonly List<Component> pendingAwake = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<KeyValuePair<string, AsyncOperation>> sceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int batch;
        internal static Component awaking;
        internal static readonly List<Component> deferred = new List<Component>();
        internal static bool quit;

        internal static void EndBatch()
        {
            if (--batch > 0)
            {
                return;
            }
            while (pendingAwake.Count > 0)
            {
                Component[] list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (Component c in list)
                {
                    if (c && c.go.activeInHierarchy)
                    {
                        Activate(c);
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (batch > 0)
            {
                if (!pendingAwake.Contains(c))
                {
                    pendingAwake.Add(c);
                }
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                if (!(c is Transform))
                {
                    scripts.Add(c);
                }
                Component outer = awaking;
                int mark = deferred.Count;
                awaking = c;
                Call(c, "Awake");
                awaking = outer;
                List<Component> after = deferred.GetRange(mark, deferred.Count - mark);
                deferred.RemoveRange(mark, after.Count);
                batch++;
                pendingAwake.AddRange(after);
                EndBatch();
                if (!c || !c.go.activeInHierarchy)
                {
                    return;
                }
            }
            if (c is Behaviour b && b.enabled && !b.enableSent)
            {
                b.enableSent = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Deactivate(Component c, bool stopRoutines)
        {
            if (c is Behaviour b && b.enableSent)
            {
                b.enableSent = false;
                Call(c, "OnDisable");
            }
            if (stopRoutines && c is MonoBehaviour mb)
            {
                StopRoutines(mb, r => true);
            }
        }

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c)
                {
                    continue;
                }
                if (!active)
                {
                    Deactivate(c, true);
                }
                else if (go.activeInHierarchy)
                {
                    Activate(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy == active)
                {
                    Propagate(child.gameObject, active);
                }
            }
        }

        internal static List<GameObject> SceneObjects(bool includeInactive)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
            {
                AddTree(root, all, includeInactive);
            }
            return all;
        }

        private static void AddTree(GameObject go, List<GameObject> all, bool includeInactive)
        {
            if (!go || (!includeInactive && !go.activeSelf))
            {
                return;
            }
            all.Add(go);
            foreach (Transform child in go.transform.children)
            {
                AddTree(child.gameObject, all, includeInactive);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + withArg;
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (int argc = withArg ? 1 : 0; argc >= 0 && found == null; argc--)
            {
                for (Type t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
                        {
                            found = m;
                            break;
                        }
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        internal static object Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, false);
            return m == null ? null : Call(c, m, null);
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Report(e);
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            Console.Error.WriteLine(e.ToString());
        }

        internal static bool Send(GameObject go, string name, object value, bool withArg)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            bool any = go.facts != null && !withArg && PrefabFacts.Apply(go, name);
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = c && !(c is Transform) ? FindMethod(c.GetType(), name, withArg) : null;
                if (m != null)
                {
                    any = true;
                    Call(c, m, value);
                }
            }
            return any;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.go.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, root = routine, name = name };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in routines)
            {
                if (co.owner == owner && match(co))
                {
                    co.done = true;
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (Wait(co, top.Current))
                {
                    return;
                }
            }
        }

        private static bool Wait(Coroutine co, object y)
        {
            co.frame = Time.frameCount;
            co.eof = false;
            co.until = 0f;
            co.ready = null;
            switch (y)
            {
                case null:
                    return true;
                case WaitForSeconds w:
                    co.until = Time.time + w.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.eof = true;
                    return true;
                case Coroutine other:
                    co.ready = () => other.done;
                    return true;
                case CustomYieldInstruction cy:
                    co.ready = () => !cy.keepWaiting;
                    return true;
                case AsyncOperation op:
                    co.ready = () => op.isDone;
                    return true;
                case IEnumerator nested:
                    co.stack.Push(nested);
                    return false;
            }
            // Unity treats any other yielded object as a one-frame wait. Here, an object with a
            // bool keepWaiting or isDone property is polled through reflection until it reports
            // finished. Only objects without such a property fall back to the next-frame wait.
            PropertyInfo p = y.GetType().GetProperty("keepWaiting") ?? y.GetType().GetProperty("isDone");
            if (p != null && p.PropertyType == typeof(bool))
            {
                bool invert = p.Name == "keepWaiting";
                co.ready = () => (bool)p.GetValue(y) != invert;
            }
            return true;
        }

        private static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done || co.eof != endOfFrame)
                {
                    continue;
                }
                if (!co.owner || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (!endOfFrame && (co.frame == Time.frameCount || Time.time < co.until))
                {
                    continue;
                }
                if (co.ready != null)
                {
                    bool ready;
                    try
                    {
                        ready = co.ready();
                    }
                    catch (Exception e)
                    {
                        Report(e);
                        co.done = true;
                        continue;
                    }
                    if (!ready)
                    {
                        continue;
                    }
                }
                Step(co);
            }
            routines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, rate = rate, frame = Time.frameCount });
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.frame == Time.frameCount || Time.time < inv.time)
                {
                    continue;
                }
                if (inv.rate < 0 || !inv.owner)
                {
                    invokes.Remove(inv);
                }
                else
                {
                    inv.time += inv.rate;
                    inv.frame = Time.frameCount;
                }
                if (!inv.owner)
                {
                    continue;
                }
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, false);
                if (m == null)
                {
                    Console.Error.WriteLine("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                }
                else
                {
                    Call(inv.owner, m, null);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                AddTree(go, tree, true);
                foreach (GameObject g in tree)
                {
                    if (g.activeInHierarchy)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            Deactivate(c, true);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Finish(c);
                    }
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                }
                go.transform.SetParent(null, false);
                roots.Remove(go);
            }
            else if (obj is Transform)
            {
                Console.Error.WriteLine("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c.go.activeInHierarchy)
                {
                    Deactivate(c, true);
                }
                Finish(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Finish(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c.awoken && !(c is Transform))
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopRoutines(mb, r => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0)
                {
                    break;
                }
                destroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due)
                {
                    DestroyNow(p.Key);
                }
            }
            scripts.RemoveAll(c => c.destroyed);
        }

        internal static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in roots.ToArray())
            {
                if (!go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            try
            {
                build();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static void RunSceneLoads()
        {
            foreach (KeyValuePair<string, AsyncOperation> load in sceneLoads.ToArray())
            {
                // A load jumps straight to 0.9 progress. Once activation is allowed, it is built
                // and marked done within this same frame, whereas Unity's progress rises while the
                // scene data loads.
                load.Value.SetProgress(0.9f);
                if (load.Value.allowSceneActivation)
                {
                    sceneLoads.Remove(load);
                    LoadSceneNow(load.Key);
                    load.Value.SetDone();
                }
            }
        }

        private static bool Runs(Component c) => c && c.started && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        private static void Message(string name)
        {
            foreach (Component c in scripts.ToArray())
            {
                MethodInfo m = Runs(c) ? FindMethod(c.GetType(), name, false) : null;
                if (m != null)
                {
                    Call(c, m, null);
                }
            }
        }

        internal static void Frame()
        {
            WebTransport.AwaitPending();
            Time.Advance();
            AudioPlayerClock.Tick(Time.deltaTime);
            Input.NextFrame();
            foreach (Component c in scripts.ToArray())
            {
                if (!c.started && c && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                {
                    c.started = true;
                    if (Call(c, "Start") is IEnumerator e && c is MonoBehaviour mb)
                    {
                        StartRoutine(mb, e, null);
                    }
                }
            }
            // FixedUpdate runs exactly once per frame here, right before Update; Unity runs it
            // zero or more times per frame to keep a fixed timestep.
            Message("FixedUpdate");
            Message("Update");
            RunInvokes();
            ResumeRoutines(false);
            Message("LateUpdate");
            // End-of-frame waits resume right after LateUpdate, since nothing is rendered here; in
            // Unity they resume only after the frame has been rendered.
            ResumeRoutines(true);
            // Due entries in destroyQueue are destroyed only here, after the end-of-frame
            // coroutines have run. Unity finishes its delayed destroys before rendering, which is
            // before WaitForEndOfFrame resumes.
            RunDestroys();
            RunSceneLoads();
        }

        internal static void Reset()
        {
            AudioPlayerClock.Reset();
            foreach (GameObject go in roots.ToArray())
            {
                DestroyNow(go);
            }
            roots.Clear();
            scripts.Clear();
            pendingAwake.Clear();
            awaking = null;
            deferred.Clear();
            routines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            sceneLoads.Clear();
            batch = 0;
            quit = false;
        }
    }
}
