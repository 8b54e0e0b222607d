/*
 * Map model and map state built from the same map JSON: each course's summary goes into MiraMap's
 * courses and its enabled flag into MapState, both keyed by the course's parsed order.
 */
using System.Collections.Generic;

public class MiraMap
{
	public string id;

	public string mapName = "Null";

	Dictionary<int, MiraCourse> courses;

	public bool isLoaded;

	public MiraMap()
	{
		courses = new Dictionary<int, MiraCourse>();
	}

	public void SetData(Json_listByMapIdWithUnlock data)
	{
		id = data._id;
		mapName = data.name;
		isLoaded = true;

		// Logs when the parsed name equals the field's default placeholder.
		if (mapName == "Null")
			UnityEngine.Debug.LogError("mapName parse error");

		if (courses.Count > 0)
		{
			courses.Clear();
		}

		// Courses are keyed by parsed order, so a repeated order makes Add throw.
		for (int i = 0; i < data.courses.Length; i++)
		{
			MiraCourse course = new MiraCourse();
			course.SetData(data.courses[i]);
			courses.Add(int.Parse(data.courses[i].order), course);
		}
	}

	public int GetCourseCount()
	{
		return courses.Count;
	}

	/// <summary>
	/// Throws for an order that is not present.
	/// </summary>
	public MiraCourse GetCourseData(int idx)
	{
		if (courses == null)
		{
			return null;
		}
		return courses[idx];
	}

	/// <summary>
	/// Empties courses and clears isLoaded; the next SetData sets it again.
	/// </summary>
	public void Reset()
	{
		courses.Clear();
		isLoaded = false;
	}
}

public class MapState
{
	Dictionary<int, CourseState> courseStates;

	public MapState()
	{
		courseStates = new Dictionary<int, CourseState>();
	}

	public void SetState(Json_listByMapIdWithUnlock data)
	{
		if (courseStates.Count > 0)
		{
			courseStates.Clear();
		}

		for (int i = 0; i < data.courses.Length; i++)
		{
			CourseState courseState = new CourseState();
			courseState.SetState(data.courses[i]);
			courseStates.Add(int.Parse(data.courses[i].order), courseState);
		}
	}

	public CourseState GetCourseState(int idx)
	{
		if (courseStates == null)
		{
			return null;
		}
		return courseStates[idx];
	}
}
