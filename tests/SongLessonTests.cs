using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J28: a practice lesson opened in the app downloads its tablature and audio, plays along with the
/// native audio_player and scores what the microphone file says.
/// </summary>
public class SongLessonTests
{
    // The guitar scale song's notes as MIDI, one a quarter note (0.75 s at its 80 bpm).
    internal static readonly int[] Scale = { 48, 50, 52, 53, 55, 57, 59, 60, 59, 57, 55, 52 };

    // A microphone file sounding the scale song's notes, each moved by the given seconds and semitones.
    internal static string Sounded(Func<int, float> late, Func<int, int> sharp)
    {
        return string.Concat(Scale.Select((midi, i) => FormattableString.Invariant($"{i * 0.75f + late(i)} {midi + sharp(i)}\n")));
    }

    // The first course's practice, guitar, opened from the study plan by a learner who watched the video before it and
    // bought it.
    internal static App OpenPractice(string micFile)
    {
        Environment.SetEnvironmentVariable("MIRA_MIC_FILE", micFile ?? "");
        App app = App.ByPhone(u => { u.Passed.Add("g-video-1"); u.Purchased.Add("g-practice-1"); });
        app.ToTodaysCourse();
        // The first lesson shows the new-movie card, then the guide asks whether to tune first.
        app.Do("click lesson1/entryItem", "wait 5", "click NewMoviePanel(Clone)/_CloseButton", "wait 2", "click _MainRect/_Button0");
        return app;
    }

    // The score screen's lit stars.
    internal static int Stars()
    {
        return ScorePanel.GetInstance().GetComponentsInChildren<StarItem>().Count(s => s.GetComponent<Image>().sprite.name == "yellowStar");
    }

    // Every note a semitone sharp misses them all; the replay with every note right scores full marks, three stars, and
    // the server keeps it as the best score, which the score screen shows.
    [Fact]
    public void ABetterTakeScoresHigherAndRaisesTheBestScore()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, Sounded(i => 0, i => 1));
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = OpenPractice(mic))
        {
            Assert.Contains("_SongName: C大调音阶", app.Screen());
            // Under the share card that the campaign of this lesson opens.
            app.Do("wait 17", "click SharePanel/backButton", "wait 1");
            Assert.Contains("ScorePanel/_Score/Value: 0", app.Screen());
            Assert.Equal(0, Stars());
            Assert.False(app.Me.BestScores.ContainsKey("g-practice-1"));

            File.WriteAllText(mic, Sounded(i => 0, i => 0));
            app.Do("click ScorePanel/_LeftButton", "wait 17");
            string screen = app.Screen();
            Assert.Contains("ScorePanel/_Score/Value: 100", screen);
            Assert.Contains("ScorePanel/_HighestScore/Value: 100", screen);
            Assert.Equal(3, Stars());
            Assert.Equal(1f, app.Me.BestScores["g-practice-1"]);
            Assert.Equal(2, app.Me.PracticeTimes["g-practice-1"]);
        }
        File.Delete(mic);
    }
}
