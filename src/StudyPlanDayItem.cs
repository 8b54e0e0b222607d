/*
 * Shows one study plan day: Init stores the panel, the day and the target flag, then UpdateView
 * colours the images by the day's status, toggles the target marker and writes the day label.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudyPlanDayItem : MonoBehaviour {
    [SerializeField] private GameObject targetGo;
    [SerializeField] private Text dayText;
    [SerializeField] private Image bgImage;
    [SerializeField] private Image frontImage;
    [SerializeField] private Color finishedColor;
    [SerializeField] private Color currentColor;
    [SerializeField] private Color pendingColor;

    [HideInInspector] public StudyPlanPanel panel;
    [HideInInspector] public MiraPlanDay planDay;
    private bool isTargetDay;

    public void Init(StudyPlanPanel panel, MiraPlanDay day, bool isTargetDay) {
        this.panel = panel;
        this.planDay = day;
        this.isTargetDay = isTargetDay;
        UpdateView();
    }

    public void UpdateView() {
        // Pending keeps the front image white, while Finished and Current tint both images. None
        // or any other status logs an error and leaves the colours unchanged.
        switch (planDay.status) {
            case MiraPlanDay.Status.Pending:
                bgImage.color = pendingColor;
                frontImage.color = Color.white;
                break;
            case MiraPlanDay.Status.Finished:
                bgImage.color = finishedColor;
                frontImage.color = finishedColor;
                break;
            case MiraPlanDay.Status.Current:
                bgImage.color = currentColor;
                frontImage.color = currentColor;
                break;
            case MiraPlanDay.Status.None:
            default:
                Debug.LogError("状态有误");
                break;
        }

        targetGo.SetActive(this.isTargetDay);

        // Orders below 10 get a leading zero, so order 7 shows "Day 07" and order 12 shows "Day
        // 12".
        if (planDay.order < 10) {
            dayText.text = "Day 0" + planDay.order;
        }
        else {
            dayText.text = "Day " + planDay.order;
        }
    }
}
