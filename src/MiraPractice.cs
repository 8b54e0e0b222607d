/// <summary>
/// Practice lesson model and its runtime state. MiraPractice reads the summary, a hardness level
/// and the text after the first '|' as its loading description, then a detail call adds audio and
/// tablature ids. PracticeState tracks scores, practice count and purchase, and Finish updates them
/// after a run.
/// </summary>
public class MiraPractice : MiraLesson
{
	public string mp3Id;

	public string tablatureId;

	public int hardness;

	public string loadingDescription = string.Empty;

	public MiraPractice()
	{

	}

	public override void SetData(Json_lessonsWithUnlock data)
	{
		base.SetData(data);
		type = LessonType.Practice;
		hardness = int.Parse(data.hardness);
		// For example "Sing along|Warm up first" gives description "Sing along" and
		// loadingDescription "Warm up first"; without '|' the loading text stays empty.
		string[] subStrs = data.description.Split('|');
		if (subStrs.Length >= 2)
		{
			loadingDescription = subStrs[1];
		}
		pickCoinRequirement = int.Parse(data.pickCoinRequirement);
	}

	public void SetData(Json_PracticeLessonDetails data)
	{
		id = data._id;
		chineseName = data.chineseName;
		mp3Id = data.mp3._id;
		tablatureId = data.tablature._id;

		isDetail = true;
	}
}


public class PracticeState : LessonState
{
	public float pitchScore;
	public float rhythmScore;

	public bool isFirstTimePassingThisPractice;

	public float betterThanOtherUsersPercentage;
	public int practiceTimes;

	public float score;
	public float highestScore;

	public bool isPurchased;

	public bool isPaid;

	public PracticeState()
	{

	}

	public override void SetState(Json_lessonsWithUnlock data)
	{
		base.SetState(data);
		practiceTimes = int.Parse(data.practiceTimes);
		highestScore = float.Parse(data.highestScore, System.Globalization.CultureInfo.InvariantCulture);

		isPurchased = ParseHelper.ToBool(data.isPurchased);
		isPaid = ParseHelper.ToBool(data.isPaid);
	}

	public override bool GetEnabledStateConsideringPurchase()
	{
		return isEnabled && isPurchased;
	}

	public override void SetData(Json_progress data)
	{
		base.SetData(data);
		// Invariant culture keeps a dotted decimal parseable on devices whose locale uses a comma.
		betterThanOtherUsersPercentage = float.Parse(data.practiceScoreBetterThanOtherUsersPercentage, System.Globalization.CultureInfo.InvariantCulture);
		isFirstTimePassingThisPractice = bool.Parse(data.isFirstTimePassingThisPractice);
	}

    /// <summary>
    /// Counts every run; only a new best changes the flags: going from below 0.6 to at least 0.6,
    /// such as 0.5 to 0.7, marks a first pass, and any other new best clears it.
    /// </summary>
    public override void Finish()
    {
		practiceTimes++;
        if (score > highestScore)
        {
            if (highestScore < 0.6f && score >= 0.6f)
            {
                isFirstTimePassingThisPractice = true;
            }
            else
            {
                isFirstTimePassingThisPractice = false;
            }

            int newStar = MiraTools.ScoreToStarLevel(score);
			int oldStar = MiraTools.ScoreToStarLevel(highestScore);
			if (newStar > oldStar)
			{
				isPlayStarAnim = true;
			}
            highestScore = score;
        }
    }
}
