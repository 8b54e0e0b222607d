/// <summary>
/// One lesson entry in a study plan day, keeping a back-reference to its day and parsing orders and
/// pass status from text; int.Parse or bool.Parse throw on malformed strings.
/// </summary>
public class MiraPlanLesson
{
    public MiraPlanDay planDay;

    public string contentId;

    public string chineseName;

    public string type;

    public int contentOrderInCourse;

    public int courseOrderInMap;

    public bool isPassed;

    public MiraPlanLesson(MiraPlanDay planDay)
    {
        this.planDay = planDay;
    }

    public void SetData(Json_PlanContent data)
    {
        contentId = data.contentId;
        chineseName = data.chineseName;
        type = data.contentType;
        contentOrderInCourse = int.Parse(data.contentOrderInCourse);
        courseOrderInMap = int.Parse(data.courseOrderInMap);
        isPassed = bool.Parse(data.isPassed);
    }
}
