using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A course station on a map. Pressing its button loads the course through PlaygroundManager and
/// then calls OnLoadCourse, which by default opens the course panel, or the spoiler panel for a
/// locked study course.
/// </summary>
public class CourseItem : MiraElement
{
    /// <summary>
    /// Seconds that an animated lock change takes.
    /// </summary>
    public float animDuration = 1f;
    [HideInInspector]
    public int order;
    [HideInInspector]
    public MiraCourse courseData;

    private static readonly Color lockedColor = new Color(0.66f, 0.66f, 0.66f, 1f);

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Takes the course with this order from the current map.
    /// </summary>
    public void Init(int order)
    {
        Init(order, app.playgroundManager.GetCourseData(app.playgroundManager.GetMapData().mapName, order));
    }

    public virtual void Init(int order, MiraCourse data)
    {
        this.order = order;
        courseData = data;
    }

    /// <summary>
    /// Greys the station out when locked and restores its colours when enabled.
    /// </summary>
    public void SetLockState(bool isEnabled, bool isAnim = false)
    {
        Color color = isEnabled ? Color.white : lockedColor;
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
        {
            if (isAnim)
            {
                graphic.DOColor(color, animDuration);
            }
            else
            {
                graphic.color = color;
            }
        }
    }

    private void OnClick()
    {
        app.playgroundManager.LoadCourse(order, OnLoadCourse);
    }

    /// <summary>
    /// Runs once the course details have arrived and the course is the current one.
    /// </summary>
    protected virtual void OnLoadCourse()
    {
        CourseType type = app.playgroundManager.GetCourseData().type;
        if (app.playgroundManager.GetCourseState().isEnabled || type == CourseType.PracticeIsland || type == CourseType.PlayIsland)
        {
            app.canvasManager.SwitchToCoursePanel();
        }
        else
        {
            app.canvasManager.PushPanel(MiraPanel.SpoilerPanel);
        }
    }
}
