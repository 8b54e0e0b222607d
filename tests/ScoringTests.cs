using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The scoring rules of a practice (TablatureViewController, MiraTools): note results weigh Perfect 1,
/// Good 0.95, Ok 0.8 over all the song's notes; stars follow the score.
/// </summary>
public class ScoringTests
{
    static NoteScore Result(int id, HitType type, float rhythm)
    {
        return new NoteScore { noteId = id, isHit = type != HitType.Miss, hitType = type, rhythm = rhythm };
    }

    [Fact]
    public void ScorePitchAndRhythmCountEveryNoteOnceOverTheWholeSong()
    {
        using (App app = SongLessonTests.OpenPractice(null))
        {
            TablatureViewController tab = PracticeManager.getInstance().tablatureVC;
            tab.ResetRollsCount();
            tab.AddNoteScore(Result(0, HitType.Perfect, 1f));
            tab.AddNoteScore(Result(1, HitType.Good, 0.8f));
            tab.AddNoteScore(Result(2, HitType.Ok, 0.6f));
            tab.AddNoteScore(Result(3, HitType.Miss, -1f));
            // 12 notes in the song: (1 + 0.95 + 0.8) / 12; 3 hits of 12; rhythm over the 3 that have one.
            Assert.Equal(2.75f / 12, tab.GetScore(), 4);
            Assert.Equal(3f / 12, tab.GetPitch(), 4);
            Assert.Equal(0.8f, tab.GetRhythm(), 4);
            // Playing a note again replaces its result.
            tab.AddNoteScore(Result(3, HitType.Perfect, 1f));
            Assert.Equal(3.75f / 12, tab.GetScore(), 4);
        }
    }

    // The onset heard against the note's time grades it (Perfect within 100 ms, Good within 150, Ok within 200, both ways);
    // a wrong pitch or a note heard past the window misses. The first note, at the song's start, is heard on time too.
    [Fact]
    public void OnsetAndPitchGradeEachNote()
    {
        float[] late = { 0, 0.14f, 0.19f, -0.11f, -0.16f, 0, 0.3f, 0, 0, 0, 0, 0 };
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, SongLessonTests.Sounded(i => late[i], i => i == 5 ? 1 : 0));
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = SongLessonTests.OpenPractice(mic))
        {
            app.Do("wait 17", "click SharePanel/backButton", "wait 1");
            string screen = app.Screen();
            // Score (1 + 0.95 + 0.8 + 0.95 + 0.8 + 5 * 1) / 12, pitch 10 hits of 12, rhythm (1 + 0.8 + 0.6 + 0.8 + 0.6 + 5) / 10.
            Assert.Contains("ScorePanel/_Score/Value: 79", screen);
            Assert.Contains("ScorePanel/_Pitch/Value: 83", screen);
            Assert.Contains("ScorePanel/_Rhythm/Value: 88", screen);
            Assert.Equal(2, SongLessonTests.Stars());
        }
        File.Delete(mic);
    }

    [Fact]
    public void StarsStartAtSixtyPercent()
    {
        Assert.Equal(new[] { 0, 1, 1, 2, 3, 3 }, new[] { 0.59f, 0.6f, 0.74f, 0.75f, 0.85f, 1f }.Select(MiraTools.ScoreToStarLevel));
    }
}
