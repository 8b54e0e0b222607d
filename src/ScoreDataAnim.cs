/*
 * Counts a number up from zero toward a target, one step per frame, showing it in the Value text
 * and filling CircleFront as a share of 100. StartAnim resets the count and arms Update. When the
 * target is reached, Update writes the exact target, fires the callback once and stops.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 数据动画
/// </summary>
public class ScoreDataAnim : MonoBehaviour
{
    private Text valueText;
    private Image circleImage;

    private int targetValue;
    private int currentValue;
    private UnityAction animCompleteCallback;

    private bool isStart;

    private void Awake()
    {
        valueText = TransformHelper.FindChild<Text>(transform, "Value");
        circleImage = TransformHelper.FindChild<Image>(transform, "CircleFront");

        valueText.text = "0";
    }

    public void StartAnim(int targetValue, UnityAction animCompleteCallback)
    {
        // A second StartAnim before completion replaces the earlier callback, which then never
        // runs.
        this.animCompleteCallback = animCompleteCallback;

        this.targetValue = targetValue;
        currentValue = 0;

        isStart = true;
    }

    private void Update()
    {
        if (isStart)
        {
            //计算数据

            if (currentValue < targetValue)
            {
                // The text shows the value before the increment and the fill shows the value after
                // it. A target of 85 counts for 85 frames and completes on the next with fill
                // 0.85; a target of zero or less completes on the first frame.
                valueText.text = (currentValue++).ToString();

                if (circleImage != null)
                {
                    circleImage.fillAmount = currentValue * 1f / 100;
                }
            }
            else
            {
                //计算完成
                valueText.text = targetValue.ToString();

                if (circleImage != null)
                {
                    circleImage.fillAmount = targetValue * 1f / 100;
                }

                if (animCompleteCallback != null)
                {
                    animCompleteCallback();
                }

                isStart = false;
            }
        }
    }
}
