/*
 * Serializable shape for a main title, subtitle and description.
 */
using UnityEngine;
using System;
[Serializable]
public class Json_studyTarget
{
    public string mainTitle;
    public string subTitle;
    public string description;
}
