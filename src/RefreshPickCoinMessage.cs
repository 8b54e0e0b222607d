/*
 * Message that carries the current pick-coin count; constructing it immediately passes it to
 * MessageManager.DispatchMessage, so creating it is sending it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RSG;

public class RefreshPickCoinMessage : Message
{
    public int currentPickCoinCount;

    public RefreshPickCoinMessage(int currentPickCoinCount)
    {
        this.currentPickCoinCount = currentPickCoinCount;
        
        MessageManager.DispatchMessage(this);
    }
}
