using UnityEngine;

public static class TransformHelper
{
    /// <summary>
    /// Finds the descendant named name at any depth (nearer levels first) and returns its T. When no
    /// descendant has that name, Transform.Find is asked for a direct child, which the engine makes
    /// as the prefab would have held it.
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
