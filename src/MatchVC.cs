/*
 * Drives the tuner needle. EvalMatch turns the gap between the detected pitch and the target note
 * into a target angle, a fill bar and a readout. Update eases the needle toward that angle each
 * frame and picks the too-high or too-low hint. Reset returns every element to its idle look.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchVC : MonoBehaviour
{
    private GuitarHeadVC guitarHead;

    private RectTransform matchPointer;
    private RectTransform matchPointerFill;
    private RectTransform matchPass;
    private Text midiDifferenceText;

    private GameObject tooHighGo;
    private GameObject tooLowGo;
    private Text hintText;

    private float angle;
    [HideInInspector]
    public float targetAngle;
    private float maxAngle = 55f;
    private Image matchPointerImage;
    [HideInInspector]
    public bool isStartTuner = false;
    private Color originColor = new Color(250.0f / 255.0f, 238.0f / 255.0f, 210 / 255.0f, 1);
    private Color errorColor = new Color(28.0f / 255.0f, 35.0f / 255.0f, 81.0f / 255.0f, 1);
    /// <summary>
    /// Cleared by EvalMatch when the detected note differs from the target; Update then shows the
    /// wrong-string hint in place of any other.
    /// </summary>
    private bool targetEqualsCurrent = true;

    void Start()
    {
        matchPointer = TransformHelper.FindChild<RectTransform>(transform, "MatchPointer");
        matchPointerFill = matchPointer.transform.GetChild(0).GetComponent<RectTransform>();
        matchPass = TransformHelper.FindChild<RectTransform>(transform, "MatchPass");
        midiDifferenceText = TransformHelper.FindChild<Transform>(transform, "MidiDifferenceText").GetComponent<Text>();

        tooHighGo = TransformHelper.FindChild<Transform>(transform, "TooHigh").gameObject;
        tooLowGo = TransformHelper.FindChild<Transform>(transform, "TooLow").gameObject;
        hintText = TransformHelper.FindChild<Transform>(transform.parent, "HintText").GetComponent<Text>();

        matchPointerImage = matchPointer.GetComponent<Image>();
        matchPointerImage.color = errorColor;
    }

    /// <summary>
    /// 根据调音算法 将指针移动位置
    /// </summary>
    public void EvalMatch(Note targetNote, Note currentNote)
    {
        // The GuitarHeadVC is looked up once, as the first child of the sibling InstrumentMt, and
        // kept for Update.
        if (guitarHead == null)
        {
            guitarHead = TransformHelper.FindChild<Transform>(transform.parent, "InstrumentMt").GetChild(0).GetComponent<GuitarHeadVC>();
        }
        // The needle starts animating even when targetNote is null; a non-null target needs a
        // non-null currentNote.
        isStartTuner = true;
        if (targetNote == null)
        {
            return;
        }
        targetEqualsCurrent = targetNote.midiPitch == currentNote.midiPitch;
        float progress = targetNote.GetProgress();
        float midiDifference = currentNote.getPitch - targetNote.midiPitch;
        // 100 degrees per MIDI unit, clamped to plus or minus 55. Example: getPitch 45.3 against
        // 45 gives 30, outside the 15-degree window, so the fill is emptied and the pass mark is
        // hidden. 45.1 gives 10, so the fill spans progress times the pointer width, and a
        // progress of 1 or more shows the pass mark. The readout uses the unclamped value, here
        // 30.0 or 10.0.
        targetAngle = midiDifference * 100.0f;
        targetAngle = targetAngle > maxAngle ? maxAngle : targetAngle < -maxAngle ? -maxAngle : targetAngle;
        if (Mathf.Abs(targetAngle) <= 15f)
        {
            if (progress >= 1.0f)
            {
                progress = 1.0f;
                matchPass.gameObject.SetActive(true);
            }

            matchPointerFill.sizeDelta = new Vector2(matchPointer.sizeDelta.x * progress, 0);
        }
        else
        {
            matchPass.gameObject.SetActive(false);
            matchPointerFill.sizeDelta = new Vector2(0, 0);
        }

        matchPointerImage.color = originColor;
        float value = midiDifference * 100.0f;
        midiDifferenceText.text = value.ToString("f1");
    }

    public void Update()
    {
        if (!isStartTuner)
        {
            return;
        }
        float speedArg = 0.05f;
        // Moves 5% of the remaining gap each frame, so the speed depends on the frame rate: going
        // from 0 toward 30, the angle reads 1.5 and then 2.925.
        angle = angle * (1 - speedArg) + targetAngle * (speedArg);
        matchPointer.localRotation = Quaternion.AngleAxis(-angle, Vector3.forward);

        if (Mathf.Abs(angle) <= 15f)
        {
            tooLowGo.SetActive(false);
            tooHighGo.SetActive(false);
            hintText.text = string.Empty;
        }
        else if (angle > 0)
        {
            tooHighGo.SetActive(true);
            // Directional hints appear only while some string is not yet matched.
            if (!guitarHead.GetTunerResult())
            {
                hintText.text = "音太高啦, 要拧松些旋钮哦";
            }
        }
        else
        {
            tooLowGo.SetActive(true);
            if (!guitarHead.GetTunerResult())
            {
                hintText.text = "音太低啦, 要拧紧些旋钮哦";
            }
        }
        // Checked last, so it replaces any hint set above.
        if (!targetEqualsCurrent)
        {
            hintText.text = "音雄，请确认一下拨动的弦是选中的弦";
        }
    }

    public void Reset()
    {
        targetEqualsCurrent = true;
        targetAngle = 0f;
        matchPass.gameObject.SetActive(false);
        midiDifferenceText.text = string.Empty;
        matchPointerFill.sizeDelta = new Vector2(0, 0);
        matchPointer.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
        matchPointerImage.color = errorColor;
        tooLowGo.SetActive(false);
        tooHighGo.SetActive(false);
        hintText.text = string.Empty;
        angle = 0;
    }
}
