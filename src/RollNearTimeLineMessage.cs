/*
 * Message that carries a Roll; constructing it immediately passes it to
 * MessageManager.DispatchMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class RollNearTimeLineMessage : Message
{
    public Roll roll;

    public RollNearTimeLineMessage(Roll roll)
    {
        this.roll = roll;
        MessageManager.DispatchMessage(this);
    }
}
