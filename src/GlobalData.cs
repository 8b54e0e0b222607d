/*
 * Holds the selected instrument and the installed module names as static state, persisted through
 * PlayerPrefs. Assigning CurrInstrument also records that instrument as an installed module.
 * ReadPrefs restores both values and WritePrefs saves them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GlobalData
{

    private  const string key_currInstrument = "currInstrument14";
    private const string key_modules = "modules1";

    public const string kAlunWXId = "sample_account";

    /// <summary>
    /// 实际对应的课本ID
    /// </summary>
    public static string StudyPlanName {

        get {
            // Only Guitar and Ukulele have a plan. Any other value, including Instrument.Null,
            // logs an error and returns an empty string.
            switch (CurrInstrument)
            {
                case Instrument.Guitar:
                    return "TestStudyPlan01";
                case Instrument.Ukulele:
                    return "UkuleleStudyPlan01";
                default:

                    Debug.LogError("New instrument Need a Plan, Get it from the server!");
                    return string.Empty;

            }
        }
    
    }

    private static Instrument _CurrInstrment = Instrument.Null;

    /// <summary>
    /// 当前选择的曲库乐器
    /// </summary>
    public static Instrument CurrInstrument {

        get
        {
            return _CurrInstrment;
        }
        set {
            _CurrInstrment = value;
            // Instrument.Ukulele adds "ukulele" only once, so assigning the same instrument again
            // leaves the list unchanged.
            string m = _CurrInstrment.ToString().ToLower();
            if (!installedModules.Contains(m))
            {
                installedModules.Add(m);
            }
        }
        
    
    }


    public static List<string> installedModules = new List<string>();

    public static void ReadPrefs()
    {
        // Sets the backing field directly, so restoring does not add a module entry. With no saved
        // key the instrument is Instrument.Null.
        _CurrInstrment = PlayerPrefs.HasKey(key_currInstrument) == false ? Instrument.Null : (Instrument)PlayerPrefs.GetInt(key_currInstrument);

        if (PlayerPrefs.HasKey(key_modules))
        {
            string[] ms = PlayerPrefs.GetString(key_modules).Split(',');
            // Appends without clearing, so calling ReadPrefs twice repeats every entry.
            installedModules.AddRange(ms);
        }
        else {
            installedModules.Add("base");
        }

    }

    public static void WritePrefs()
    {
        PlayerPrefs.SetInt(key_currInstrument, (int)_CurrInstrment);
        // Writes a comma-joined string that ReadPrefs splits again. The list needs at least one
        // entry, or indexing 0 throws.
        string ms = installedModules[0];
        for (int i = 1; i < installedModules.Count; ++i) {
            ms += "," + installedModules[i];
        }

        PlayerPrefs.SetString(key_modules,ms);
    }

}
