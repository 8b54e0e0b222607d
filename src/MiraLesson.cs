/// <summary>
/// Base lesson model and base lesson state: MiraLesson fills shared fields from lesson JSON,
/// keeping only the text before the first '|' of the description, and LessonState holds the enabled
/// flag plus the abstract Finish each subclass implements.
/// </summary>
public abstract class MiraLesson
{
	public string id;

	public string chineseName;

	public LessonType type;

	public string description;

	public int order;

	public bool isDetail;

    public string payload;

    public int pickCoinRequirement;

	protected MiraLesson()
	{

	}

	public virtual void SetData(Json_lessonsWithUnlock data)
	{
		id = data._id;
		chineseName = data.chineseName;
		order = int.Parse(data.order);
		string[] subStrs = data.description.Split('|');
		if (subStrs.Length >= 1)
		{
			description = subStrs[0];
		}
	}
}


/// <summary>
/// Enabled alone decides availability unless a subclass adds a purchase check; SetData is an empty
/// hook.
/// </summary>
public abstract class LessonState
{
	public bool isEnabled;
	public float progress;

	public bool isPlayStarAnim;

    public bool isGoToNextLesson;

	protected LessonState()
	{

	}

	public virtual void SetState(Json_lessonsWithUnlock data)
	{
		isEnabled = ParseHelper.ToBool(data.isEnabled);
    }

	public abstract void Finish();

	public virtual bool GetEnabledStateConsideringPurchase()
	{
		return isEnabled;
	}

	public virtual void SetData(Json_progress data)
	{
		
	}
}
