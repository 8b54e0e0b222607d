/*
 * Message that carries an avatar Texture2D; constructing it immediately passes it to
 * MessageManager.DispatchMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RSG;

public class RefreshAvatarMessage : Message
{
    public Texture2D avatarTex;

    public RefreshAvatarMessage(Texture2D avatarTex)
    {
        this.avatarTex = avatarTex;
        
        MessageManager.DispatchMessage(this);
    }

}
