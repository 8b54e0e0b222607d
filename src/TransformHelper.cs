using UnityEngine;

public static class TransformHelper
{
    /// <summary>
    /// Finds the descendant named name at any depth (nearer levels first) and returns its T; when no
    /// descendant has that name, the child that Transform.Find gives for name.
    /// </summary>
    public static T FindChild<T>(this Transform parent, string name) where T : Component
    {
        Transform child = FindDescendant(parent, name);
        if (child == null)
        {
            child = parent.Find(name);
        }
        return child == null ? null : child.GetComponent<T>();
    }

    private static Transform FindDescendant(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).name == name)
            {
                return parent.GetChild(i);
            }
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform found = FindDescendant(parent.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
