/*
 * Treats null, empty, or the nullStr sentinel as an absent value in one check.
 */
using UnityEngine;

public static class Http_Field
{
    public const string nullStr = "ZENVAREL_MIRAMUSIC_UNITY_NULL";


    public static bool IsNullOrEmpty(string str) {
        return string.IsNullOrEmpty(str) || str == nullStr;
    }
}
