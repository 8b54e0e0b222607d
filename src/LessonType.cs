/// <summary>
/// The kind of a lesson (MiraLesson.type), set by the MiraVideo, MiraPractice and MiraGame
/// constructors from the server's contentType "video", "practice" or "game". Null_Invalid is 0, so
/// an unset type reads as invalid.
/// </summary>
public enum LessonType
{
    Null_Invalid = 0,
    Video = 1,
    Practice = 2,
    Game = 3
}
