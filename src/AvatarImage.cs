/*
 * Shows the current user's avatar texture in the attached RawImage and an avatar frame sprite,
 * then swaps the texture each time a RefreshAvatarMessage is broadcast, until the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarImage : MiraElement
{
    
    UnityEngine.UI.RawImage image;
    void Start()
    {
        image = this.GetComponent<UnityEngine.UI.RawImage>();
        MessageManager.RegisterMessage(typeof(RefreshAvatarMessage), UpdateAvatar);
        if (app.userManager.me.AvatarTex != null)
        {
            image.texture = app.userManager.me.AvatarTex;
        }
		if(touXiangKuangImage!=null)
		{
			touXiangKuangImage.sprite = app.userManager.GetAvatarFrameByOrder(app.userManager.me.avatarFrameOrder);
		}
    }

    public Image	touXiangKuangImage;

    void UpdateAvatar(Message refreshAvatarMessage)
    {
        RefreshAvatarMessage dataParam = (RefreshAvatarMessage)refreshAvatarMessage;
        image.texture = dataParam.avatarTex;
    }

    void OnDestroy()
    {
        // Removes the same handler registered in Start, so a destroyed component no longer
        // receives refreshes.
        MessageManager.RemoveMessage(typeof(RefreshAvatarMessage), UpdateAvatar);
    }
}
