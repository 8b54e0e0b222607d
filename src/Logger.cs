using UnityEngine;

/// <summary>
/// Tagged log lines through Debug, e.g. Log("net", "End time:1.2") prints "[net] End time:1.2".
/// </summary>
public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// message is a string or a JsonNode, printed with ToString.
    /// </summary>
    public static void Log(string tag, object message)
    {
        Debug.Log("[" + tag + "] " + message);
    }

    public static void Error(string tag, string message)
    {
        Debug.LogError("[" + tag + "] " + message);
    }
}
