/*
 * Names scenes and classifies them. The predicates match by substring, and the properties build a
 * name from the current instrument's enum name.
 */
using UnityEngine;
using System;
/// <summary>
/// Represents the name to be used in Unitiy Scene Manager
/// </summary>
public class MapName
{
    public const string Null="Null";
    public const string GuitarStudyMap = "GuitarStudyMap";
    public const string UkuleleStudyMap = "UkuleleStudyMap";

    public static bool IsStudyMap(string mapname) {
        // Matches anywhere in the name, so both "GuitarStudyMap" and "UkuleleStudyMap" count.
        return mapname.Contains("StudyMap");
    }

    public static bool IsPracticeMap(string mapName)
    {
        return mapName.Contains("PracticeMap");
    }

    public static bool IsPlayMap(string mapName)
    {
        return mapName.Contains("PlayMap");
    }
    //------------根据乐器获取对应场景名称-----------
    public static string PracticeMap
    {
        get
        {
            // Guitar gives "GuitarPracticeMap". Instrument.Null gives "NullPracticeMap", which
            // does not match the Null constant.
            return GlobalData.CurrInstrument+"PracticeMap";
        }
    }

    public static  string StudyMap
    {
        get
        {
            return GlobalData.CurrInstrument+"StudyMap";
        }
    }

    public static string PlayMap
    {
        get
        {
            return GlobalData.CurrInstrument+"PlayMap";
        }
    }

}
