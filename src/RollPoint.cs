/*
 * Pooled dot image drawn between linked rolls. InitColor records a base color that ResetColor
 * restores after any recoloring.
 */
using UnityEngine;
using UnityEngine.UI;

public class RollPoint : MonoBehaviour
{
    public Image image;
    private Color originColor;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public void InitColor(Color color)
    {
        image.color = color;
        originColor = color;
    }

    public void ResetColor()
    {
        image.color = originColor;
    }
}
