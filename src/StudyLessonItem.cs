/*
 * Fills one card of the course carousel: it stores the lesson, its state and the manager, then
 * shows name, description, video length or stars, and the study plan day badge. InitView must come
 * first because every other member reads the stored fields, and it hands itself to the entry
 * button before the first UpdateView. PlayStarAnim blocks scrolling while stars animate and may
 * advance to the next card when done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StudyLessonItem : MiraElement {
    [HideInInspector]
    public StudyCourseManager manager;

    public StudyLessonEntryItem entryItem;

    // 准备阶段
    [SerializeField] Text text_Description;
    [SerializeField] Text text_LessonName;

    // 视频
    [Header("视频")]
    [SerializeField] GameObject videoGo;
    [SerializeField] Text videoLengthText;

    // 练习或游戏
    [Header("练习或游戏")]
    [SerializeField] GameObject practiceOrGameGo;
    [SerializeField] StarController starController;

    // 我的课程
    [Header("我的课时")]
    [SerializeField] Image planDayImage;
    [SerializeField] Text planDayText;
    [SerializeField] Color finishedColor;
    [SerializeField] Color currentColor;
    [SerializeField] Color pendingColor;

    [HideInInspector]
    public StudyLessonPoint lessonPoint;

    [HideInInspector]
    public MiraLesson lessonData;

    [HideInInspector]
    public LessonState lessonState;

    /// <summary>
    /// Fields are set before entryItem.Init and UpdateView because both read them.
    /// </summary>
    public void InitView(StudyCourseManager manager, MiraLesson lesson, LessonState state) {
        this.manager = manager;
        lessonData = lesson;
        lessonState = state;
        entryItem.Init(this);
        UpdateView();
    }

    /// <summary>
    /// Scrolling is locked at the start; only the practice and game branches unlock it again in
    /// their completion callback, so the video and error branches leave Touchable false.
    /// </summary>
    public void PlayStarAnim() {
        manager.scrollController.Touchable = false;
        switch (lessonData.type) {
        case LessonType.Video: {
            Debug.LogError("视频不需要播放星星动画");
        }
        break;
        case LessonType.Practice: {
            int starCount = MiraTools.ScoreToStarLevel((lessonState as PracticeState).highestScore);
            starController.SetViewWithAnim(0.5f, 0.5f, starCount, () => {
                manager.scrollController.Touchable = true;
                // When the state asks for it, the carousel moves one card right once the stars
                // finish.
                if (lessonState.isGoToNextLesson) {
                    manager.scrollController.RollRight();
                }
            });
        }
        break;
        case LessonType.Game: {
            int starCount = MiraTools.ScoreToStarLevel((lessonState as GameState).highestScore);
            starController.SetViewWithAnim(0.5f, 0.5f, starCount, () => {
                manager.scrollController.Touchable = true;
                if (lessonState.isGoToNextLesson) {
                    manager.scrollController.RollRight();
                }
            });
        }
        break;
        case LessonType.Null_Invalid: {
            Debug.LogError("LessonType Error!");
        }
        break;
        default: {
            Debug.LogError("LessonType Error!");
        }
        break;
        }
    }

    public void UpdateView() {
        // A '^' in the description marks a line break.
        text_Description.text = lessonData.description.Replace('^', '\n');
        text_LessonName.text = lessonData.chineseName;
        switch (lessonData.type) {
        case LessonType.Video: {
            videoGo.SetActive(true);

            MiraVideo jalbetorVideo = lessonData as MiraVideo;
            // Length is in seconds: 125 shows as "2分5秒", 45 as "45秒" with no minutes part.
            int min = jalbetorVideo.videoLength / 60;
            int sec = jalbetorVideo.videoLength % 60;
            if (min > 0) {
                videoLengthText.text = min + "分" + sec + "秒";
            } else {
                videoLengthText.text = sec + "秒";
            }
        }
        break;
        case LessonType.Practice: {
            practiceOrGameGo.SetActive(true);
            int starCount = MiraTools.ScoreToStarLevel((lessonState as PracticeState).highestScore);
            starController.SetViewImmediate(starCount);
        }
        break;
        case LessonType.Game: {
            practiceOrGameGo.SetActive(true);
            int starCount = MiraTools.ScoreToStarLevel((lessonState as GameState).highestScore);
            starController.SetViewImmediate(starCount);
        }
        break;

        default: 
            Debug.LogError("TypeError"); break;
        }

        // The badge appears only when this lesson's id belongs to a plan day.
        MiraPlanDay planDay = app.userManager.plan.GetPlanDayByContentId(lessonData.id);
        
        if (planDay == null) {
            planDayImage.gameObject.SetActive(false);
        } else {
            planDayImage.gameObject.SetActive(true);

            // Orders below 10 get a leading zero, so day 7 shows as "07".
            string day = planDay.order < 10 ? "0" + planDay.order : planDay.order.ToString();
            planDayText.text = "Day\n<size=50>" + day + "</size>";

            switch (planDay.status) {
            case MiraPlanDay.Status.Pending:
                planDayImage.color = pendingColor; break;
            case MiraPlanDay.Status.Finished:
                planDayImage.color = finishedColor; break;
            case MiraPlanDay.Status.Current:
                planDayImage.color = currentColor; break;
            case MiraPlanDay.Status.None:
            default: Debug.LogError("状态有误"); break;
            }
        }

        entryItem.UpdateView();
    }
}
