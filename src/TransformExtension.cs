/*
 * Extension helpers for a Transform's children: cloning a template child under the same parent,
 * and choosing which children stay active.
 */
using UnityEngine;

public static class TransformExtension
{
    /// <summary>
    /// Transform.Find looks the name up among children, so a missing child gives a null template.
    /// </summary>
    public static Transform[] CopyChild(this Transform parent, string childName, int count)
    {
        return CopyChild(parent, parent.Find(childName), count);
    }
    public static Transform[] CopyChildren(this Transform parent, int childIdx, int count)
    {
        return CopyChild(parent, parent.GetChild(childIdx), count);
    }
    /// <summary>
    /// Slot 0 holds the template itself, so count 3 yields the template plus two clones; count 0
    /// throws at ret[0].
    /// </summary>
    private static Transform[] CopyChild(Transform parent, Transform template, int count)
    {
        Transform[] ret = new Transform[count];
        ret[0] = template;
        for (int i = 1; i < count; i++)
        {
            Transform newTf = GameObject.Instantiate(template.gameObject).transform;
            // SetParent keeps the world position by default, so scale and local position are reset
            // afterwards to match the template at the parent's origin.
            newTf.SetParent(parent);
            newTf.localScale = template.localScale;
            newTf.localPosition = Vector3.zero;
            ret[i] = newTf;
        }
        return ret;
    }
    public static void ActiveOnly(this Transform parent,string childName)
    {
        if (parent == null)
        {
            return;
        }
        int n = parent.childCount;
        for (int i = 0; i < n; i++)
        {
            var tf = parent.GetChild(i);
            // Any child named "Text" also stays active alongside the chosen one.
            tf.gameObject.SetActive(tf.name == childName || tf.name.Equals("Text"));
        }
    }
    public static void ActiveOnly(this Transform parent, int childIdx)
    {
        if (parent == null)
        {
            return;
        }
        int n = parent.childCount;
        for (int i = 0; i < n; i++)
        {
            var tf = parent.GetChild(i);
            // An index outside the child range hides every child.
            tf.gameObject.SetActive(childIdx == i);
        }
    }
    public static void HideAllChildren(this Transform parent)
    {
        if (parent == null)
        {
            return;
        }
        int n = parent.childCount;
        for (int i = 0; i < n; i++)
        {
            var tf = parent.GetChild(i);
            tf.gameObject.SetActive(false);
        }
    }
}
