/*
 * Drives the practice speed slider: while dragging it shows the resulting BPM, and on release, if
 * the value changed at hundredth precision, it logs the change to the server and applies it
 * through PracticeManager. Child controls are found by name in Awake, and OnEnable resets the
 * slider to normal speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class VariableSpeed : MonoBehaviour
{

    private Slider speedSlider;
    private Image handleBgImage;
    private Text bpmValueText;
    private Transform speedTextTf;
    float sliderValue;

    private Color blueColor = new Color(38f / 255, 54f / 255, 116f / 255);
    private Color yellowColor = new Color(243f / 255, 198f / 255, 65f / 255);
    void Awake()
    {
        speedSlider = TransformHelper.FindChild<Slider>(transform, "_SpeedSlider");
        handleBgImage = TransformHelper.FindChild<Image>(speedSlider.transform, "_bg");
        bpmValueText = TransformHelper.FindChild<Transform>(handleBgImage.transform, "_bpmValue").GetComponent<Text>();
        speedTextTf = TransformHelper.FindChild<Transform>(transform, "_speedText");
        speedTextTf.gameObject.SetActive(true);
    }

    public void OnValueChange()
    {
        // Slider value maps to a speed factor of 0.5 + 0.5 × value; with 120 BPM, value 0.6 gives
        // 0.8 and shows 96.
        var realSpeed = 0.5f + 0.5f * speedSlider.value;
        bpmValueText.text = (Mathf.RoundToInt(PracticeManager.getInstance().tablatureVC.musicData.per_minute * realSpeed)).ToString();
        speedTextTf.gameObject.SetActive(speedSlider.value > 0.56f);
        UmengSender.Send_Click("通用-学习/练习/演奏-速度调整");

    }

    public void OnPointerDown()
    {
        handleBgImage.color = yellowColor;
        // Stored rounded to hundredths so release can tell whether the value really moved.
        sliderValue = Mathf.Round(speedSlider.value * 100);

    }

    public void OnpointerUp()
    {
        handleBgImage.color = blueColor;
        float value = Mathf.Round(speedSlider.value * 100);
        if (sliderValue != value)
        {
            Debug.Log("speed slider value * 100 = " + value);
            var realSpeed = 0.5f + 0.5f * speedSlider.value;
            Http_PracticeLogEvent.LogEventToServer(PracticeManager.getInstance().practice.mp3Id, "adjustSpeed-" + realSpeed);
            // The applied speed uses the rounded value: 0.734 becomes 73, giving 0.865.
            PracticeManager.getInstance().AdjustSpeed(0.5f + 0.5f * value / 100);
        }
    }

    private void OnEnable()
    {
        // Value 1 is factor 1.0, so the shown BPM is the tune's own.
        sliderValue = 1;
        speedSlider.value = 1;
        speedTextTf.gameObject.SetActive(true);
        bpmValueText.text = PracticeManager.getInstance().tablatureVC.musicData.per_minute.ToString();
    }

}
