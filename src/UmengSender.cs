using System.Collections.Generic;
using Umeng;

/// <summary>
/// The app's analytics events, sent as Umeng custom events: the event id names the kind and a
/// "label" attribute carries the detail, e.g. Send_Click("设置-反馈") sends event "Click" with
/// label "设置-反馈".
/// </summary>
public static class UmengSender
{
    public static void Send_Click(string label)
    {
        Send("Click", label);
    }

    /// <summary>
    /// label is "&lt;step&gt;_&lt;finished&gt;", e.g. "1_true".
    /// </summary>
    public static void Send_TutorialInfo(string label)
    {
        Send("TutorialInfo", label);
    }

    public static void Send_Login(string loginType)
    {
        Send("Login", loginType);
    }

    public static void Send_PracticeInfo(string label)
    {
        Send("PracticeInfo", label);
    }

    /// <summary>
    /// One event per questionnaire id, carrying the answers as attributes.
    /// </summary>
    public static void Send_Questionnaire(string questionnaireId, Dictionary<string, string> answers)
    {
        GA.Event("Questionnaire_" + questionnaireId, answers);
    }

    private static void Send(string eventId, string label)
    {
        GA.Event(eventId, new Dictionary<string, string> { { "label", label } });
    }
}
