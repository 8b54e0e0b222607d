// Stand-in for Unity's serialization and prefab loading (the engine is not rebuilt): fills serialized fields as a loaded prefab would hold them, makes prefab templates for script names, and deep-clones hierarchies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefabs
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static Dictionary<string, Type> scriptTypes;
        private static int scannedAssemblies;

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> found = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                    {
                        found.Add(f);
                    }
                }
            }
            return fieldCache[type] = found.ToArray();
        }

        private static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            }
            if (t.IsGenericType)
            {
                return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0], false);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object) || t.IsAbstract)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
        }

        internal static void Fill(Component owner) => Fill(owner, owner, 0);

        private static void Fill(Component owner, object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                // A [HideInInspector] reference cannot be wired in the editor: the prefab holds none, the code sets it.
                if (typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector), false))
                {
                    continue;
                }
                object v = f.GetValue(target);
                if (v is Object uo ? !uo : v == null)
                {
                    // When a field is unset, this stub makes up a value for it, and how depends on
                    // the type. A reference field is wired to a child object, a component or a
                    // blank asset. A plain class field gets a new instance. An array field gets
                    // elements. Unity's loader instead leaves an unassigned object reference null,
                    // and gives an unset string an empty string and a serialized array or list an
                    // empty one.
                    object blank = f.FieldType.IsArray ? Elements(owner, f) : Blank(owner, f.Name, f.FieldType, depth);
                    if (blank != null)
                    {
                        f.SetValue(target, blank);
                    }
                }
                else if (v is Array slots)
                {
                    FillSlots(owner, slots, f.FieldType.GetElementType(), depth);
                }
            }
        }

        // Unity's loader leaves no empty slot in a serialized array: a [Serializable] element is a new instance, and a
        // missing asset (not a GameObject or component) is a blank one.
        private static void FillSlots(Component owner, Array slots, Type type, int depth)
        {
            bool asset = typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type);
            if (!asset && (!type.IsClass || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || !Serializable(type, false)))
            {
                return;
            }
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots.GetValue(i) == null)
                {
                    // A null slot for an asset type gets a new blank asset here. For a
                    // serializable class type it gets a new instance. Unity would keep a missing
                    // asset reference null.
                    slots.SetValue(asset ? (type.IsAbstract ? null : Blank(type)) : Blank(owner, "", type, depth), i);
                }
            }
        }

        private static object Blank(Component owner, string field, Type type, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType)
            {
                return Activator.CreateInstance(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(owner, field, type);
            }
            // Nested serializable class fields are only made while depth is below 7, so a
            // component's own fields count as depth 0 and at most seven levels are built. Unity's
            // serializer goes down to ten levels.
            if (type.IsClass && depth < 7 && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object inst = Activator.CreateInstance(type, true);
                Fill(owner, inst, depth + 1);
                return inst;
            }
            return null;
        }

        // An array holds as many elements as the scripts reach by a constant index (items[5] means six), each a
        // child named after the field and its index, carrying the element type, or a blank asset.
        private static Array Elements(Component owner, FieldInfo f)
        {
            Type type = f.FieldType.GetElementType();
            // Only a non-abstract element type deriving from Object gets a length, counted from
            // the constant indexes the scripts use. Any other element type gives an empty array.
            // In Unity, a prefab's array holds the length that was saved in the asset.
            int n = typeof(Object).IsAssignableFrom(type) && !type.IsAbstract ? IndexedLength(f) : 0;
            Array items = Array.CreateInstance(type, n);
            for (int i = 0; i < n; i++)
            {
                string name = f.Name + "_" + i;
                if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
                {
                    GameObject child = Child(owner, name);
                    items.SetValue(type == typeof(GameObject) ? (object)child : child.transform, i);
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    items.SetValue(GameObject.CanAdd(type) ? Child(owner, name).AddComponent(type) : null, i);
                }
                else
                {
                    items.SetValue(Blank(type), i);
                }
            }
            return items;
        }

        private static readonly Dictionary<Module, Dictionary<int, int>> indexed = new Dictionary<Module, Dictionary<int, int>>();

        // The highest constant index + 1 that any method of the field's module uses on it: "ldfld f; ldc.i4 k; ldelem".
        private static int IndexedLength(FieldInfo f)
        {
            if (!indexed.TryGetValue(f.Module, out Dictionary<int, int> lengths))
            {
                lengths = new Dictionary<int, int>();
                foreach (MethodBase m in Methods(f.Module))
                {
                    ScanIL(m, lengths);
                }
                indexed[f.Module] = lengths;
            }
            return lengths.TryGetValue(f.MetadataToken, out int n) ? n : 0;
        }

        // Every method and constructor of the module's types, whose IL the scans read.
        private static IEnumerable<MethodBase> Methods(Module module)
        {
            const BindingFlags all = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            return module.GetTypes().SelectMany(t => t.GetMethods(all).Concat<MethodBase>(t.GetConstructors(all)));
        }

        private static void ScanIL(MethodBase m, Dictionary<int, int> lengths)
        {
            byte[] il = m.GetMethodBody()?.GetILAsByteArray();
            for (int i = 0; il != null && i + 6 < il.Length; i++)
            {
                if (il[i] != 0x7B && il[i] != 0x7E)
                {
                    continue;
                }
                int token = BitConverter.ToInt32(il, i + 1);
                int at = i + 5, k;
                if (il[at] >= 0x16 && il[at] <= 0x1E)
                {
                    k = il[at] - 0x16;
                    at += 1;
                }
                else if (il[at] == 0x1F)
                {
                    k = (sbyte)il[at + 1];
                    at += 2;
                }
                else if ((il[at] >= 0x06 && il[at] <= 0x09) || il[at] == 0x11)
                {
                    // An index kept in a local that a script method returned (items[GetIndex(x)]): as many as that method's constants reach.
                    k = ReturnedIndex(m, il, il[at] == 0x11 ? il[at + 1] : il[at] - 0x06);
                    at += il[at] == 0x11 ? 2 : 1;
                }
                else
                {
                    continue;
                }
                if (at < il.Length && (il[at] == 0x9A || il[at] == 0x8F || il[at] == 0xA3 || il[at] == 0xA2 || il[at] == 0xA4) && k >= 0)
                {
                    lengths[token] = Math.Max(lengths.TryGetValue(token, out int n) ? n : 0, k + 1);
                }
            }
        }

        // The highest small constant returned by the method whose result the method m stores in the local (call M; stloc), or -1.
        private static int ReturnedIndex(MethodBase m, byte[] il, int local)
        {
            int max = -1;
            for (int j = 5; j < il.Length; j++)
            {
                bool store = local < 4 ? il[j] == 0x0A + local : il[j] == 0x13 && j + 1 < il.Length && il[j + 1] == local;
                if (store && il[j - 1] >= 0x16 && il[j - 1] <= 0x1E)
                {
                    // or a small constant that m itself stores in the local (index = 3; items[index])
                    max = Math.Max(max, il[j - 1] - 0x16);
                }
                if (!store || il[j - 5] != 0x28 || il[j - 1] != 0x06)
                {
                    continue;
                }
                try
                {
                    byte[] body = m.Module.ResolveMethod(BitConverter.ToInt32(il, j - 4))?.GetMethodBody()?.GetILAsByteArray();
                    for (int i = 0; body != null && i + 1 < body.Length; i++)
                    {
                        bool next = body[i + 1] == 0x2A || (body[i + 1] >= 0x0A && body[i + 1] <= 0x0D) || body[i + 1] == 0x13;
                        if (body[i] >= 0x16 && body[i] <= 0x1E && next)
                        {
                            max = Math.Max(max, body[i] - 0x16);
                        }
                    }
                }
                catch (Exception)
                {
                    // a byte that only looked like a call, or a method outside the scripts
                }
            }
            return max;
        }

        private static object Reference(Component owner, string field, Type type)
        {
            // In this stub, an unwired GameObject, Transform or RectTransform field becomes a new
            // child named after the field. In Unity, such a field stays null until the inspector
            // wires it.
            if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform))
            {
                GameObject child = Child(owner, field);
                return type == typeof(GameObject) ? (object)child : child.transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // The search walks from the owner up through its parents and takes the first
                // component of the type it finds. It only adds a new child carrying the component
                // when none is found and the type can be added. Unity does no such search and
                // leaves the field null.
                for (Transform x = owner.transform; x != null; x = x.parent)
                {
                    Component c = x.gameObject.Find(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
                if (!GameObject.CanAdd(type))
                {
                    return null;
                }
                Component made = Child(owner, field).AddComponent(type);
                // A script that a prefab holds under its root has its inspector-wired buttons too.
                if (owner.transform.root.gameObject.template && type.Module == owner.GetType().Module && type.Module != typeof(Prefabs).Module)
                {
                    AddHandlerButtons(made);
                }
                return made;
            }
            // Abstract types, Object itself, AssetBundle and AssetBundleManifest stay null. Any
            // other asset type becomes a blank instance named after the field, or null when it has
            // no parameterless constructor. Unity would hold null for an asset the prefab does not
            // reference.
            if (type.IsAbstract || type == typeof(Object) || type == typeof(AssetBundle) || type == typeof(AssetBundleManifest))
            {
                return null;
            }
            Object asset = Blank(type);
            if (asset != null)
            {
                asset.name = field;
            }
            return asset;
        }

        internal static Object Blank(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            return (Object)Activator.CreateInstance(type, true);
        }

        private static GameObject Child(Component owner, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        internal static Type ScriptType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (scriptTypes == null || (!scriptTypes.ContainsKey(name) && assemblies.Length != scannedAssemblies))
            {
                scannedAssemblies = assemblies.Length;
                scriptTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, t => t != null);
                    }
                    foreach (Type t in types)
                    {
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && (!scriptTypes.ContainsKey(t.Name) || a != typeof(Object).Assembly))
                        {
                            scriptTypes[t.Name] = t;
                        }
                    }
                }
            }
            return scriptTypes.TryGetValue(name, out Type type) ? type : null;
        }

        internal static GameObject Template(string name, Type script)
        {
            // The template is built in code from the script name and taken out of the engine's
            // root list, rather than loaded from a saved prefab asset as Unity does. Its contents
            // come only from the script: the component itself, handler buttons, and the children
            // its methods look up.
            GameObject go = new GameObject(name);
            Engine.roots.Remove(go);
            go.template = true;
            go.prefabRoot = true;
            if (script != null)
            {
                Component made = go.AddComponent(script);
                AddHandlerButtons(made);
                const BindingFlags own = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                foreach (MethodInfo m in script.GetMethods(own))
                {
                    byte[] il = m.GetMethodBody()?.GetILAsByteArray();
                    AddMatchedChildren(made, m, il);
                    AddListedChildren(made, m, il);
                }
            }
            return go;
        }

        // A script that picks its widgets out of its children by name (child.name == "...", or a switch on it, or a
        // method of its own that looks a child up by name, as getChild("_up")) finds them: the prefab held a child of
        // each name that a method reading names compares with or is given.
        private static void AddMatchedChildren(Component script, MethodInfo m, byte[] il)
        {
            List<string> compared = new List<string>(), looked = new List<string>();
            for (int i = 0; il != null && i + 9 < il.Length; i++)
            {
                MethodBase callee = il[i] == 0x72 && il[i + 4] == 0x70 ? Called(m.Module, il, i + 5) : null;
                if (callee?.Name == "op_Equality")
                {
                    compared.Add(m.Module.ResolveString(BitConverter.ToInt32(il, i + 1)));
                }
                else if (callee != null && callee.Module == m.Module && ReadsNames(callee) && callee.GetParameters().Length == 1)
                {
                    looked.Add(m.Module.ResolveString(BitConverter.ToInt32(il, i + 1)));
                }
            }
            foreach (string name in ReadsNames(m) ? compared.Concat(looked) : looked)
            {
                script.transform.Find(name);
            }
        }

        private static bool ReadsNames(MethodBase m)
        {
            byte[] il = m.GetMethodBody()?.GetILAsByteArray();
            return il != null && Enumerable.Range(0, il.Length).Any(i => Called(m.Module, il, i)?.Name == "get_name");
        }

        // A container whose children a script copies into an array field (Find("path"); new T[box.childCount]) held
        // as many children, each carrying a T (an Image for a Graphic), as the scripts index that array by a constant.
        private static void AddListedChildren(Component script, MethodInfo m, byte[] il)
        {
            string path = null;
            for (int i = 0; il != null && i + 15 < il.Length; i++)
            {
                if (il[i] == 0x72 && il[i + 4] == 0x70 && Called(m.Module, il, i + 5)?.Name == "Find")
                {
                    path = m.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
                }
                if (path != null && Called(m.Module, il, i)?.Name == "get_childCount" && il[i + 5] == 0x8D && il[i + 10] == 0x7D)
                {
                    FieldInfo f = m.Module.ResolveField(BitConverter.ToInt32(il, i + 11));
                    Type item = typeof(UI.Graphic).IsAssignableFrom(f.FieldType.GetElementType()) ? typeof(UI.Image) : f.FieldType.GetElementType();
                    Transform box = script.transform.Find(path);
                    // Children are only added past those the container already has, up to the
                    // highest constant index used on the field. A container whose childCount
                    // already reaches that length is left as it is.
                    for (int k = box.childCount; k < IndexedLength(f); k++)
                    {
                        GameObject child = new GameObject(k.ToString());
                        child.transform.SetParent(box, false);
                        if (GameObject.CanAdd(item))
                        {
                            child.AddComponent(item);
                        }
                    }
                }
            }
        }

        // The method that a call or callvirt at i names, or null.
        private static MethodBase Called(Module module, byte[] il, int i)
        {
            if ((il[i] != 0x28 && il[i] != 0x6F) || i + 4 >= il.Length || (il[i + 4] != 0x0A && il[i + 4] != 0x06))
            {
                return null;
            }
            try
            {
                return module.ResolveMethod(BitConverter.ToInt32(il, i + 1));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static readonly string[] messages = { "Awake", "Start", "Update", "LateUpdate", "FixedUpdate", "OnEnable", "OnDisable", "OnDestroy", "OnGUI", "Reset", "OnApplicationPause", "OnApplicationQuit", "OnApplicationFocus" };
        private static readonly Dictionary<Module, HashSet<int>> calledTokens = new Dictionary<Module, HashSet<int>>();
        private static readonly Dictionary<Module, HashSet<string>> literals = new Dictionary<Module, HashSet<string>>();

        // A prefab wires its buttons to the script's handlers in the inspector: a public, parameterless void method of the
        // prefab's script that no code calls, names or overrides is such a handler, and the prefab held a button named
        // after it whose click calls it.
        internal static void AddHandlerButtons(Component script)
        {
            Module module = script.GetType().Module;
            ScanCalls(module);
            for (Type t = script.GetType(); t != null && t.Module == module; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName && !m.IsGenericMethod
                        && m.GetBaseDefinition() == m && Array.IndexOf(messages, m.Name) < 0
                        && !calledTokens[module].Contains(m.MetadataToken) && !literals[module].Contains(m.Name)
                        && script.transform.Find(m.Name).GetComponents<UI.Button>().Length == 0)
                    {
                        // Here the button and its persistent listener are inferred from the
                        // script's methods. In Unity, they exist only if the prefab asset was
                        // saved with them.
                        script.transform.Find(m.Name).gameObject.AddComponent<UI.Button>().onClick.AddPersistentListener(script, m.Name);
                    }
                }
            }
        }

        private static void ScanCalls(Module module)
        {
            if (calledTokens.ContainsKey(module))
            {
                return;
            }
            HashSet<int> tokens = new HashSet<int>();
            HashSet<string> strings = new HashSet<string>();
            foreach (MethodBase m in Methods(module))
            {
                byte[] il = m.GetMethodBody()?.GetILAsByteArray();
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                {
                    // call, callvirt, newobj, ldftn and ldvirtftn name a method; ldstr a string (a method called by name).
                    if (il[i] == 0x28 || il[i] == 0x6F || (il[i] == 0x06 || il[i] == 0x07) && i > 0 && il[i - 1] == 0xFE)
                    {
                        int token = BitConverter.ToInt32(il, i + 1);
                        if (token >> 24 == 0x06)
                        {
                            tokens.Add(token);
                        }
                    }
                    else if (il[i] == 0x72)
                    {
                        try
                        {
                            strings.Add(module.ResolveString(BitConverter.ToInt32(il, i + 1)));
                        }
                        catch (Exception)
                        {
                            // a byte that only looked like ldstr
                        }
                    }
                }
            }
            calledTokens[module] = tokens;
            literals[module] = strings;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Engine.batch++;
            try
            {
                GameObject root = CloneTree(src, map);
                root.name = src.name + "(Clone)";
                root.prefabRoot = src.prefabRoot;
                root.facts = src.facts;
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        foreach (FieldInfo f in SerializedFields(from.GetType()))
                        {
                            f.SetValue(pair.Value, Copy(f.GetValue(from), map, 0));
                        }
                    }
                }
                // Parenting always keeps local values first. When worldPositionStays is true, the
                // clone is then moved to the source's world position and rotation, which roughly
                // matches Unity's instantiate-in-world-space overload. Scale is not adjusted in
                // that case.
                root.transform.SetParent(parent, false);
                if (worldPositionStays)
                {
                    root.transform.position = src.transform.position;
                    root.transform.rotation = src.transform.rotation;
                }
                return map[original];
            }
            finally
            {
                Engine.EndBatch();
            }
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            Transform st = src.transform;
            RectTransform t = (RectTransform)go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform sr)
            {
                t.anchorMin = sr.anchorMin;
                t.anchorMax = sr.anchorMax;
                t.pivot = sr.pivot;
                t.sizeDelta = sr.sizeDelta;
            }
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    Component copy = go.AddRaw(c.GetType());
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).SetEnabledRaw(b.enabled);
                    }
                    map[c] = copy;
                }
            }
            foreach (Transform child in st.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            }
            return go;
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        arr.SetValue(Copy(a.GetValue(i), map, depth), i);
                    }
                    return arr;
                case IList list:
                    IList copyList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        copyList.Add(Copy(item, map, depth));
                    }
                    return copyList;
            }
            Type type = value.GetType();
            // Value types, objects nested seven or more levels deep, and types without a
            // parameterless constructor are shared rather than copied. Unity's Instantiate copies
            // serialized class fields by value down to its own depth limit.
            if (type.IsValueType || depth >= 7 || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return value;
            }
            object inst = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(inst, Copy(f.GetValue(value), map, depth + 1));
            }
            return inst;
        }

        internal static void Reset() => scriptTypes = null;
    }
}
