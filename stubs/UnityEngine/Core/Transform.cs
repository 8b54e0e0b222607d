// Stand-in for UnityEngine's Transform and RectTransform (the engine is not rebuilt): a real hierarchy with local/world TRS; Find makes a missing child as the prefab would have held it; rect values are kept, nothing is laid out.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentT;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        // Set on a child that Find made by a single name: where the prefab's root is its parent, the prefab held such an
        // element inside a group of its own.
        internal bool made;

        public Transform parent
        {
            // When a script reaches for the parent of a made element (to show or hide its group, as
            // `text.transform.parent.gameObject.SetActive`), the group is made between them, so the
            // script toggles the element's group and not the whole prefab.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (made && parentT != null && parentT.go.prefabRoot && System.Reflection.Assembly.GetCallingAssembly() != typeof(Transform).Assembly)
                {
                    made = false;
                    Transform group = new GameObject(go.name + " (group)").transform;
                    group.SetParent(parentT, false);
                    group.SetSiblingIndex(GetSiblingIndex());
                    SetParent(group, false);
                }
                return parentT;
            }
            set { SetParent(value, true); }
        }

        public Transform root => parentT == null ? this : parentT.root;

        public int childCount => children.Count;

        // A child the prefab would have held at that index is made as an empty GameObject, as Find does.
        public Transform GetChild(int index)
        {
            // Unity throws for an index outside the children. Here a too-high index adds empty
            // children until it exists, while a negative index still fails at the list indexer.
            while (index >= children.Count && index >= 0)
            {
                new GameObject(go.name + "_" + children.Count).transform.SetParent(this, false);
            }
            return children[index];
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parentT == null ? w : parentT.TransformPoint(w);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
            Vector3 s = localScale;
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT || (p != null && p.IsChildOf(this)))
            {
                return;
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            bool was = go.activeInHierarchy;
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(go);
            }
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (!go.template)
            {
                Engine.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                Vector3 s = localScale;
                localScale = new Vector3(ps.x == 0 ? s.x : ws.x / ps.x, ps.y == 0 ? s.y : ws.y / ps.y, ps.z == 0 ? s.z : ws.z / ps.z);
            }
            if (was != go.activeInHierarchy)
            {
                Engine.Propagate(go, !was);
            }
        }

        public int GetSiblingIndex() => parentT != null ? parentT.children.IndexOf(this) : Engine.roots.IndexOf(go);

        public void SetSiblingIndex(int index)
        {
            if (parentT == null)
            {
                if (Engine.roots.Remove(go))
                {
                    Engine.roots.Insert(System.Math.Max(0, System.Math.Min(index, Engine.roots.Count)), go);
                }
                return;
            }
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform p)
        {
            for (Transform x = this; x != null; x = x.parentT)
            {
                if (x == p)
                {
                    return true;
                }
            }
            return false;
        }

        public Transform Find(string n)
        {
            Transform x = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                // Unlike Unity, a name also matches a same-named child inside a "(group)" child,
                // so lookups still reach an element after the parent getter has put a group above
                // it.
                Transform next = x.children.Find(c => c.go.name == part)
                    ?? x.children.Find(c => c.go.name == part + " (group)" && c.children.Exists(g => g.go.name == part))?.children.Find(g => g.go.name == part);
                // Unity's Find returns null here. This stub instead creates the missing part under
                // x, so Find never returns null and each miss adds a child to the hierarchy.
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(x, false);
                    next.made = !n.Contains("/");
                }
                x = next;
            }
            return x;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// Unity measures this from the anchor reference point, which differs from localPosition
        /// unless the anchors meet at the parent's pivot. This stub treats the two as the same.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        private Vector2 ParentSize
        {
            get
            {
                RectTransform p = parent as RectTransform;
                if (p == null)
                {
                    return new Vector2(Screen.width, Screen.height);
                }
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }
}
