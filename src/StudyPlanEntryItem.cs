/*
 * Start button for the study plan. Init wires the click and labels the button by comparing the
 * current day with the target day. A click makes sure the study map is loaded, then selects and
 * loads the first unpassed lesson of the current day.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudyPlanEntryItem : MiraElement {
    [HideInInspector] public StudyPlanPanel panel;

    [SerializeField] private Button button;
    [SerializeField] private Text text;

    public void Init(StudyPlanPanel panel) {
        this.panel = panel;
        button.onClick.AddListener(OnButtonClick);
        UpdateButtonText();
    }

    private void UpdateButtonText() {
        MiraStudyPlan plan = panel.plan;
        // Ahead of the target day the label reads "超前学习" (study ahead), on it "去上课吧" (go to
        // class), and behind it "去补课吧" (catch up).
        if (plan.currentPlanDay.order > plan.targetPlanDay.order) {
            text.text = "超前学习";
        }
        else if (plan.currentPlanDay.order == plan.targetPlanDay.order) {
            text.text = "去上课吧";
        }
        else {
            text.text = "去补课吧";
        }
    }

    private void OnButtonClick() {
        //叫出当天的课程
        if (app.canvasManager.Contains(MiraPanel.TopPanel)) {
            UmengSender.Send_Click("首页-今日课程-去上课");
        }

        Http_LogEvent_ArgUserId.LogEventToServer("clickStudyPlanPanelStartButton");

        // If StudyMap isn't loaded yet, GoToTargetCourse runs as the LoadMap callback instead of
        // immediately.
        if (app.playgroundManager.GetMapData(MapName.StudyMap).isLoaded) {
            GoToTargetCourse();
        }
        else {
            app.playgroundManager.LoadMap(MapName.StudyMap, GoToTargetCourse);
        }
    }

    private void GoToTargetCourse() {
        MiraPlanDay currentPlanDay = panel.plan.currentPlanDay;

        // A day with no lessons is logged and nothing is loaded.
        if (panel.plan.currentPlanDay.lessons.Count <= 0) {
            Debug.LogError("当前Day的Lesson数量有误");
            return;
        }

        // Stays at course 0, content 0, after logging an error, when the current day has no
        // unpassed lesson.
        int courseOrder = 0;
        int contentOrderInCourse = 0;


        //获取当前Day中第一个未通课的课
        if (currentPlanDay.GetFirstUnPassedLesson() != null) {
            courseOrder = currentPlanDay.GetFirstUnPassedLesson().courseOrderInMap;
            contentOrderInCourse = currentPlanDay.GetFirstUnPassedLesson().contentOrderInCourse;
        }
        else {
            Debug.LogError("目标课程为空");
        }

        // The lesson must be set before LoadCourse, which is given only the course order.
        app.playgroundManager.SetCurrentLesson(MapName.StudyMap, courseOrder, contentOrderInCourse);

        app.playgroundManager.LoadCourse(courseOrder, null);
    }
}
