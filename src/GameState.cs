/// <summary>
/// Game-lesson runtime state: SetState loads the best score and purchase flag, availability needs
/// both enabled and purchased, and Finish folds the latest score into the best one.
/// </summary>
public class GameState : LessonState
{
	public float score;
	public float highestScore;

	public bool isPurchased;

	public GameState()
	{

	}

	public override void SetState(Json_lessonsWithUnlock data)
	{
		base.SetState(data);
		highestScore = float.Parse(data.highestScore, System.Globalization.CultureInfo.InvariantCulture);

		isPurchased = ParseHelper.ToBool(data.isPurchased);
	}

	public override bool GetEnabledStateConsideringPurchase()
	{
		return isEnabled && isPurchased;
	}

    public override void Finish()
    {
        // Only a strictly higher score counts; the star animation flag is set here when the star
        // level rises, never cleared.
        if (score > highestScore)
        {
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
