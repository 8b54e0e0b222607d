/*
 * Animates every child Image through the eyeSptrites array once StartEye has been called, and
 * counts frames in Update rather than seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkEye : MonoBehaviour {

    public Sprite[] eyeSptrites;

    private Image[] eyeImages;

    private bool isStart = false;
    private int originFrameTate;
    private int index = 0;
    private int frameRate = 6;

    void Awake () {
        eyeImages = this.GetComponentsInChildren<Image>();
	}
    
    void Update () {
        if (!isStart)
        {
            return;
        }

        frameRate--;
        if (frameRate <= 0)
        {
            for (int i = 0; i < eyeImages.Length; i++)
            {
                if(eyeSptrites[index%eyeSptrites.Length] != null)
                {
                    eyeImages[i].sprite = eyeSptrites[index % eyeSptrites.Length];
                    eyeImages[i].SetNativeSize();
                }
                else
                {
                    eyeImages[i].GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                }
            }
            index++;
            // After sprite 0 is shown, the wait is the base delay plus 60 frames; after any other
            // sprite it is the base delay. With three sprites and base 6, sprite 0 holds for 66
            // frames and sprites 1 and 2 hold for 6 each. A null entry collapses the images to
            // zero size.
            if (index % eyeSptrites.Length == 1)
            {
                frameRate = originFrameTate+60;
            }
            else
            {
                frameRate = originFrameTate;
            }
        }
    }

    public void StartEye() {
        isStart = true;
         originFrameTate= frameRate;
    }
}
