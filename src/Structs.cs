/// <summary>
/// Shared definitions with no behavior: enums for instruments, hit grades, UI panels, course types,
/// playback states, send, view and upload states, plus plain data structs for a note's score and an
/// announcement, and string constants for navigation progress. Nothing here holds state or runs
/// logic.
/// </summary>
public enum Instrument
{
    Null = 0,
    Guitar = 10,
    Ukulele = 20
}

/// <summary>
/// Values follow declaration order, Perfect 0 to Miss 3, so inserting or reordering members shifts
/// every later integer.
/// </summary>
public enum HitType
{
    Perfect,
    Good,
    Ok,
    Miss
}

/// <summary>
/// A default NoteScore has isHit false yet hitType Perfect, since Perfect is 0; nothing here keeps
/// the two fields consistent.
/// </summary>
public struct NoteScore
{
    public int noteId;
    public bool isHit;
    public float rhythm;//每个note下的各个噪点的均值
    public HitType hitType;
}

/// <summary>
/// Each panel has a distinct explicit number from 0 to 34, so a new panel needs an unused value
/// such as 35.
/// </summary>
public enum MiraPanel
{
    NullPanel=0,
    SettingPanel = 1,
    StudyMapPanel = 2,
    PracticeMapPanel = 3,
    PlayMapPanel = 4,
    TunerPanel = 5,
    ProfilePanel = 6,
    PracticePanel = 7,
    ScorePanel = 8,
    LoginPanel = 9,
    StudyCoursePanel = 10,
    SharePanel = 11,
    SpoilerPanel = 12,
    KryptonGoldPanel = 13,
    LeaderboardPanel=14,
    LevelSplash = 15,
    MessageBox = 16,
    StudyPlanPanel = 17,
    FirstMiniGamePanel = 18,
    SecondMiniGamePanel = 19,
    ThirdMiniGamePanel = 20,
    FourthMiniGamePanel = 21,
    PlayCoursePanel = 22,
    PracticeCoursePanel = 23,
    DailyAttendancePanel = 24,
    AnnouncementPanel = 25,
    ProfileSharePanel = 26,
    DailyQuestPanel = 27,
    TopPanel = 28,
    LevelSpoilerPanel = 29,
    GiftBagPanel = 30,
    ClockInSharePanel = 31,
    ChordTrainerPanel = 32,
    MapPanel = 33,
    MessageTip = 34
}

public enum CourseType
{
    Performance = 0,
    Theory = 1,
    PracticeIsland = 2,
    PlayIsland = 3,
    Seminar = 4,
    Null_Invalid = 5
}

public enum E_States
{
    Downloading = 0,
    Initializing = 1,
    Playing = 2,
    Pause = 3,
    Seeking = 4,
    Ending = 5,
    Stopped = 6,
    Empty = 7
}

/// <summary>
/// Being const, these strings are copied into code compiled against them, so changing one needs
/// that code rebuilt.
/// </summary>
public static class NavigationProgressDefine
{
    public const string PROGRESS_FLOW1 = "flow1";
    public const string PROGRESS_STUDYMAP1 = "studymap1";
    public const string PROGRESS_TUNER1 = "tuner1";
    public const string PROGRESS_PRACTICEMAP1 = "practicemap1";
    public const string PROGRESS_PLAYMAP1 = "playmap1";
    public const string PROGRESS_PRACTICE1 = "practice1";
    public const string PROGRESS_PRACTICE2 = "practice2";
    public const string PROGRESS_PRACTICE3 = "practice3";
    public const string PROGRESS_PRACTICE4 = "practice4";
    public const string PROGRESS_PRACTICE5 = "practice5";
    public const string PROGRESS_PRACTICE6 = "practice6";
    public const string UPROGRESS_PRACTICE2 = "upractice2";
    public const string UPROGRESS_PRACTICE3 = "upractice3";
    public const string UPROGRESS_PRACTICE4 = "upractice4";
    public const string UPROGRESS_PRACTICE5 = "upractice5";
    public const string UPROGRESS_PRACTICE6 = "upractice6";
}

public struct Announcement
{
    public string _id;
    public string payload;
    public string title;
    public bool isRead;
    public string mailType;
    public string rewardType;
}

public enum LastWordSendStatus
{
    BeforeSend = 0,
    Sending = 1,
    AfterSend = 2
}

public enum E_ViewType
{
    NullType,
    MoonCard
}

/// <summary>
/// An uninitialized UploadState is noupload, its implicit 0.
/// </summary>
public enum UploadState
{
    noupload,
    uploaded
}
