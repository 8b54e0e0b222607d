/*
 * Reply shape listing maps, each with an id and a name.
 */
using UnityEngine;
using System;

[Serializable]
public class Json_listAllMap
{
    public Json_Map[] maps;
}

[Serializable]
public class Json_Map
{
    public string _id;
    public string name;
}
