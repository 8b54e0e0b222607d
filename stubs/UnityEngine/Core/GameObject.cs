// Stand-in for UnityEngine's GameObject (the engine is not rebuilt): components, activation with Awake/OnEnable/OnDisable, tags, finds and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template;
        // The root of a prefab that a bundle or Resources made for a script, and of its instances.
        internal bool prefabRoot;
        // A prefab root's fact lines (PrefabFacts), which its instances keep for the messages they receive.
        internal string[] facts;
        internal bool keepOnLoad;
        private bool active = true;
        private readonly Transform t;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here. Unity gives a plain Transform to objects
            // made this way.
            t = new RectTransform();
            t.go = this;
            components.Add(t);
            Engine.roots.Add(this);
        }

        public Transform transform => t;

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (t.parent == null ? !template && !destroyed : t.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Engine.Propagate(this, !was);
            }
        }

        internal void SetActiveRaw(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return t;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in rc.types)
                {
                    if (req != null && Find(req) == null)
                    {
                        AddComponent(req);
                    }
                }
            }
            Engine.batch++;
            try
            {
                Component c = AddRaw(type);
                if (c is MonoBehaviour)
                {
                    Prefabs.Fill(c);
                }
                return c;
            }
            finally
            {
                Engine.EndBatch();
            }
        }

        internal Component AddRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.pendingAwake.Add(c);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && c)
                {
                    return c;
                }
            }
            return null;
        }

        internal static bool CanAdd(Type type) => typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            Component c = Find(type);
            // A missing component is added and returned here. Unity's GetComponent returns null
            // and never adds one.
            return c == null ? AddMissing(type) : c;
        }

        private static readonly HashSet<Type> adding = new HashSet<Type>();

        // The component the prefab would have held; one that is asked for again while its own adding (its Awake)
        // is still running stays missing, so that nothing nests without end.
        private Component AddMissing(Type type)
        {
            if (!CanAdd(type) || !adding.Add(type))
            {
                return null;
            }
            // Held beside a component whose Awake asks for it, it wakes in its own turn, after that Awake.
            bool beside = Engine.awaking != null && Engine.awaking.go == this;
            Engine.batch += beside ? 1 : 0;
            try
            {
                Component c = AddComponent(type);
                // A script the prefab held on one of its children has its inspector-wired buttons too.
                if (transform.root.gameObject.prefabRoot && type.Module != typeof(GameObject).Module)
                {
                    Prefabs.AddHandlerButtons(c);
                }
                if (beside && Engine.pendingAwake.Remove(c))
                {
                    Engine.deferred.Add(c);
                }
                return c;
            }
            finally
            {
                adding.Remove(type);
                if (beside)
                {
                    Engine.EndBatch();
                }
            }
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)Find(typeof(T));
            return component != null;
        }

        public T[] GetComponents<T>() => Collect<T>(this, false, false);

        public Component[] GetComponents(Type type) => components.FindAll(c => type.IsInstanceOfType(c) && c).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = FindInChildren(type, includeInactive);
            // As with GetComponent, a type found nowhere in the hierarchy is added to this object.
            // Unity returns null instead.
            return c == null ? AddMissing(type) : c;
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            Component c = Find(type);
            if (c != null)
            {
                return c;
            }
            for (int i = 0; i < t.children.Count; i++)
            {
                GameObject child = t.children[i].gameObject;
                if (includeInactive || child.activeSelf)
                {
                    c = child.FindInChildren(type, includeInactive);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => Collect<T>(this, false, true);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(this, includeInactive, true);

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (Transform p = t; p != null; p = p.parent)
            {
                Component c = p.gameObject.Find(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        internal static T[] Collect<T>(GameObject go, bool includeInactive, bool deep)
        {
            List<T> found = new List<T>();
            CollectInto(go, found, includeInactive, deep);
            return found.ToArray();
        }

        private static void CollectInto<T>(GameObject go, List<T> found, bool includeInactive, bool deep)
        {
            foreach (Component c in go.components)
            {
                if (c is T tc && c)
                {
                    found.Add(tc);
                }
            }
            if (deep)
            {
                foreach (Transform child in go.t.children)
                {
                    if (includeInactive || child.gameObject.activeSelf)
                    {
                        CollectInto(child.gameObject, found, includeInactive, true);
                    }
                }
            }
        }

        public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);

        private void Send(string methodName, object value, bool withArg, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value, withArg) && options == SendMessageOptions.RequireReceiver)
            {
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                Transform x = go.t;
                int i = parts.Length - 1;
                while (i >= 0 && x != null && x.gameObject.name == parts[i])
                {
                    x = x.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || x == null))
                {
                    return go;
                }
            }
            // As with tags: a scene object named after what it carries (the "Canvas") is the one carrying that type.
            return parts.Length == 1 ? Engine.SceneObjects(false).Find(go => go.components.Exists(c => c && c.GetType().Name == parts[0])) : null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            List<GameObject> all = Engine.SceneObjects(false);
            GameObject found = all.Find(go => go.tag == tag);
            // An undefined tag falls back to a component type name in this stub. Unity throws for
            // a tag that is not defined.
            return found ?? all.Find(go => go.components.Exists(c => c && c.GetType().Name == tag));
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
    }
}
