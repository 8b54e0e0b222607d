/// <summary>
/// Game lesson: base fields plus Game type, payload and an integer pick-coin requirement.
/// </summary>
public class MiraGame : MiraLesson
{
	public MiraGame ()
	{

	}

	public override void SetData(Json_lessonsWithUnlock data)
	{
		base.SetData(data);
		type = LessonType.Game;
		payload = data.payload;
		pickCoinRequirement = int.Parse(data.pickCoinRequirement);
	}
}
