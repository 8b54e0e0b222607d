using UnityEngine;

using UnityEngine.UI;

public class SwitchSprite : MonoBehaviour
{
    public PracticeManager practiceManager;
    public Sprite performSprite;
    public Sprite practiceSprite;

    private Image image;
    private RectTransform rectRTF;


    // Use this for initialization
    void Awake()
    {

        // Update needs an Image on this same GameObject.
        this.image = GetComponent<Image>();


    }

    // Update is called once per frame
    void Update()
    {

        // Polled every frame, so mode changes appear without events; every mode but Performance
        // shows the practice sprite.
        if (practiceManager.ModelType == ModelType.Performance) {
            image.sprite = performSprite;
        }
        else {
            image.sprite = practiceSprite;
        }




    }
}
