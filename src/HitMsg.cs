/*
 * Message that carries a Roll; constructing it immediately passes it to
 * MessageManager.DispatchMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HitMsg : Message
{

    public Roll roll;

    public HitMsg(Roll roll)
    {
        this.roll = roll;

        MessageManager.DispatchMessage(this);
    }
}
