/*
 * A serializable data class whose public fields are all strings, including identifiers, progress,
 * payload, sentiment and sensitivity markers, deletion and approval states and a type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Json_createOneLastWord {
    public string userId;
    public string practiceId;
    public string practiceProgress;
    public string payload;
    public string sentimentNegative;
    public string sensitivePolitics;
    public string sensitivePornography;
    public string deleted;
    public string approved;
    public string lastWordType;

    public Json_createOneLastWord() { }
}
