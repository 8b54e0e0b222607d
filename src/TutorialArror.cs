/*
 * Animates a tutorial arrow. The child Image moves right at 240 units/s from 0 until x reaches
 * LimitX, 80, then jumps to -80. After that it repeats a 160-unit sweep about every 0.67 s. SetPos
 * places the whole object at a target plus an offset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialArror : MonoBehaviour
{
    Image arrorImage;
    RectTransform arrorRect;
    float LimitX = 80f;
    float speed = 240f;

    private void Awake()
    {
        arrorImage = transform.FindChild<Image>("Image");
        arrorRect = arrorImage.GetComponent<RectTransform>();
        arrorRect.localPosition = Vector3.zero;
    }

    void Update()
    {
        if (arrorRect.localPosition.x < LimitX)
            arrorRect.localPosition += Vector3.right * Time.deltaTime * speed;
        else
            arrorRect.localPosition = new Vector3(-LimitX, arrorRect.localPosition.y, arrorRect.localPosition.z);
    }

    public void SetPos(Vector2 targetPos, Vector2 offset)
    {
        GetComponent<RectTransform>().anchoredPosition = targetPos + offset;
    }

}
