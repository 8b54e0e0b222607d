using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes this object's graphic pulse between its own colour and a highlight colour until Stop.
/// </summary>
public class GradientOfColor : MonoBehaviour
{
    private const float speed = 4f;
    private Graphic graphic;
    private Color originColor;
    private Color targetColor;

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
        originColor = graphic.color;
        targetColor = originColor;
    }

    public void SetColor(Color color)
    {
        targetColor = color;
    }

    private void Update()
    {
        graphic.color = Color.Lerp(originColor, targetColor, (Mathf.Sin(Time.time * speed) + 1f) / 2f);
    }

    /// <summary>
    /// Ends the pulse and gives the graphic its own colour back.
    /// </summary>
    public void Stop()
    {
        enabled = false;
        graphic.color = originColor;
    }
}
