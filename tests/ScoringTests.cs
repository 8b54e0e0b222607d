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

    [Fact]
    public void StarsStartAtSixtyPercent()
    {
        Assert.Equal(new[] { 0, 1, 1, 2, 3, 3 }, new[] { 0.59f, 0.6f, 0.74f, 0.75f, 0.85f, 1f }.Select(MiraTools.ScoreToStarLevel));
    }
}
