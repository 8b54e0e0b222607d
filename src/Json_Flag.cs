/*
 * A serializable holder for a single string flag field.
 */
using System;
using UnityEngine;
using MiraClient;

[Serializable]
public class Json_Flag
{
	public string is20180501Survey;
}
