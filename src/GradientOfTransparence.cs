using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes this object's graphic fade in and out until Stop.
/// </summary>
public class GradientOfTransparence : MonoBehaviour
{
    private const float speed = 4f;
    private Graphic graphic;
    private Color originColor;

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
        originColor = graphic.color;
    }

    private void Update()
    {
        Color color = originColor;
        color.a = originColor.a * (Mathf.Sin(Time.time * speed) + 1f) / 2f;
        graphic.color = color;
    }

    /// <summary>
    /// Ends the fading and makes the graphic fully visible again.
    /// </summary>
    public void Stop()
    {
        enabled = false;
        graphic.color = originColor;
    }
}
