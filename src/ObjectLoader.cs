/*
 * Holds inspector-configured groups of Unity objects and looks objects up by group name plus
 * object name or index. Groups that share a name are all searched in array order, and the first
 * hit is returned; anything not found gives null.
 */
using System;
using SimpleJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class ObjectLoader : MonoBehaviour
{
    [Serializable]
    public class Group
    {
        public string groupName = "Group0";
        public Object[] objects = new Object[1];
    }
    [SerializeField]
    private Group[] _groups = new Group[1];

    /// <summary>
    /// Uses the first group's name, so a null or empty _groups array throws here instead of
    /// returning null.
    /// </summary>
    public Object GetObject(string objName)
    {
        return GetObject(_groups[0].groupName, objName);
    }
    public Object GetObject(string groupName, string objName)
    {
        if (_groups == null || _groups.Length == 0)
        {
            return null;
        }
        for (int i = 0; i < _groups.Length; i++)
        {
            Group group = _groups[i];
            if (group.groupName != groupName) continue;
            if (group.objects != null && group.objects.Length > 0)
            {
                for (int j = 0; j < group.objects.Length; j++)
                {
                    // Matches on Object.name, so the first object in the group with that name
                    // wins.
                    if (group.objects[j].name == objName)
                    {
                        return group.objects[j];
                    }
                }
            }
        }
        return null;
    }
    public Object GetObject(string groupName, int idx)
    {
        if (_groups == null || _groups.Length == 0)
        {
            return null;
        }
        for (int i = 0; i < _groups.Length; i++)
        {
            Group group = _groups[i];
            if (group.groupName != groupName) continue;
            // A same-named group holding too few objects is skipped, and later groups with that
            // name are still tried.
            if (group.objects != null && group.objects.Length>idx)
            {
                return group.objects[idx];
            }
        }
        return null;
    }

}
