// Stand-in for UnityEngine's Object (the engine is not rebuilt): names, destroyed-equals-null, Destroy, Instantiate (deep clone), Find and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object CloneAsset() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original) => Prefabs.Clone(original, null, false);

        public static Object Instantiate(Object original, Transform parent) => Prefabs.Clone(original, parent, false);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Prefabs.Clone(original, parent, instantiateInWorldSpace);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object clone = Prefabs.Clone(original, parent, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && c)
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
