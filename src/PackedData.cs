using System;
using UnityEngine;
using MiraClient;

/// <summary>
/// Server reply envelope. JsonUtility does not fill nullable fields, so error stays null after
/// parsing.
/// </summary>
[Serializable]
public class PackedData<S>
{
    public bool? error;
    public S payload;
}
