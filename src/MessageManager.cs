/*
 * Keeps a static registry of handler lists keyed by exact message type: RegisterMessage and
 * RemoveMessage edit the list for a type, and DispatchMessage calls every handler in the list for
 * the message's runtime type, in registration order.
 */
using System.Collections.Generic;
using UnityEngine;


public class MessageManager
{
    static Dictionary<System.Type, List<System.Action<Message>>> msgsHandlers = null;

    static List<System.Action<Message>> GetHandlers(System.Type msgType)
    {
        if (msgsHandlers == null)
        {
            msgsHandlers = new Dictionary<System.Type, List<System.Action<Message>>>();
        }

        if (msgsHandlers.ContainsKey(msgType))
        {
            return msgsHandlers[msgType];
        }
        else
        {
            List<System.Action<Message>> list = new List<System.Action<Message>>();
            msgsHandlers.Add(msgType, list);
            return list;
        }
    }

    public static void RegisterMessage(System.Type msgType, System.Action<Message> handler)
    {
        GetHandlers(msgType).Add(handler);
    }

    public static void DispatchMessage(Message msg)
    {
        // Lookup uses GetType(), so a handler registered for a base type is not called for
        // subclasses.
        var handlers = GetHandlers(msg.GetType());
        for (int i = 0; i < handlers.Count; i++)
            handlers[i](msg);
    }

    public static void RemoveMessage(System.Type msgType, System.Action<Message> handler)
    {
        GetHandlers(msgType).Remove(handler);
    }
}

public class Message
{

}

//测试用-------做事件就是这样
public class TestMsg : Message
{
    public string argument = string.Empty;
    public TestMsg(string arg)
    {
        this.argument = arg;
        // Constructing a TestMsg dispatches it at once to the handlers registered for TestMsg.
        MessageManager.DispatchMessage(this);
    }
}
