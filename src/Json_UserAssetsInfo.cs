/*
 * A serializable holder for two user asset values, both kept as strings.
 */
using System;
using UnityEngine;
using SimpleJson;

[Serializable]
public class Json_UserAssetsInfo
{
	public string musicCell;
	public string pickCoin;
}
