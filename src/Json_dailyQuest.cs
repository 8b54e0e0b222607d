/*
 * A current daily quest wraps its quest definition with replaceability, completion and progress
 * values. The definition holds title, description, reward and category, all strings.
 */
using System;
using UnityEngine;

[Serializable]
public class Json_currentDailyQuest
{
    public string _id;
    public Json_dailyQuest dailyQuest;
    public string replaceability;
    public string completed;
    public string currentProgress;
    public string targetProgress;
}

[Serializable]
public class Json_dailyQuest
{
    public string title;
    public string description;
    public string rewardAmount;
    public string dailyQuestCategory;
}
