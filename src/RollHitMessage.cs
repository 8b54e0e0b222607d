/*
 * Message naming the Roll that was hit; constructing it immediately passes it to
 * MessageManager.DispatchMessage.
 */
using UnityEngine;
using UnityEngine.UI;

    public class RollHitMessage : Message
    {
        public Roll hitRoll;

        public RollHitMessage(Roll roll)
        {
            hitRoll = roll;

            MessageManager.DispatchMessage(this);
        }
    }
