/*
 * Base for mini-game panels that keep a score on a 0–100 scale and a progress index. The score is
 * divided by 100 before it goes to the lesson state or the score panel. GetInstance returns
 * whichever panel ran this Awake most recently.
 */
using UnityEngine;

public abstract class GamePanel : Panel
{
    [HideInInspector]
    public float score;
    [HideInInspector]
    public int index;
    [HideInInspector]
    public string scoreStr = "得分：";
    [HideInInspector]
    public string sliderStr = "/";

    public abstract void RefreshView();

    public AudioClip rightClip;
    public AudioClip errorClip;
    /// <summary>
    /// Last Awake wins; a subclass that declares its own Awake hides this one and never registers.
    /// </summary>
    private static GamePanel instance;
    public static GamePanel GetInstance()
    {
        return instance;
    }
    protected void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Resets progress and lets the subclass redraw through RefreshView.
    /// </summary>
    public virtual void Again()
    {
        score = 0;
        index = 0;
        RefreshView();
    }

    /// <summary>
    /// 游戏结束按钮
    /// </summary>
    public void SendGameScore()
    {
        // The current lesson state must be a GameState; otherwise the as cast yields null.
        GameState gs = app.playgroundManager.GetLessonState() as GameState;
        // For example, a score of 85 becomes 0.85.
        float normalScore = score / 100f;
        gs.score = normalScore;

        app.playgroundManager.FinishCurrentLesson();
    }

    /// <summary>
    /// 打开评分页panel
    /// </summary>
    public void OpenScorePanel()
    {
        app.canvasManager.PushPanel(MiraPanel.ScorePanel);
        string mapName = app.playgroundManager.GetMapData().mapName;
        CourseType courseType = app.playgroundManager.GetCourseData().type;
        LessonType lessonType = app.playgroundManager.GetLessonData().type;
        float lastHighestScore = (app.playgroundManager.GetLessonState() as GameState).highestScore;
        // score is a float, so this is float division: 85 shows as 0.85.
        ScorePanel.GetInstance().Show(score / 100, 0, 0, lastHighestScore, mapName, courseType, lessonType);
    }
}
