/*
 * Shows a status image per string, indexed from zero: a sprite is assigned and shown, and null
 * hides the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringStatus : MonoBehaviour
{
    public Image[] stringImages;

    public void SetStringStatus(int stringIndex, Sprite statusSprite)
    {
        if (statusSprite != null)
        {
            stringImages[stringIndex].sprite = statusSprite;
            stringImages[stringIndex].gameObject.SetActive(true);
        }
        else
        {
            stringImages[stringIndex].gameObject.SetActive(false);
        }
    }
}
