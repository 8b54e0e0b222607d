/*
 * A video lesson fills the base lesson data, sets its type to Video and parses videoLength,
 * throwing on non-integers. Its state's Finish does nothing.
 */
using UnityEngine;
public class MiraVideo : MiraLesson {
	public int videoLength;
	public override void SetData(Json_lessonsWithUnlock data)
	{
		base.SetData (data);
		type = LessonType.Video;
		videoLength = int.Parse(data.videoLength);
	}
}
public class VideoState : LessonState{
	public override void Finish ()
	{
	}
}
