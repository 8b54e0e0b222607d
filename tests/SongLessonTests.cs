using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// J28: a practice lesson opened in the app downloads its tablature and audio, plays along with the
/// native audio_player and scores what the microphone file says.
/// </summary>
public class SongLessonTests
{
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

    [Fact]
    public void PlayingInSilenceMissesEveryNoteAndTheServerCountsThePractice()
    {
        using (App app = OpenPractice(null))
        {
            Assert.Contains("_SongName: C大调音阶", app.Screen());
            app.Do("wait 12");
            // Under the share card that the campaign of this lesson opens.
            Assert.True(app.Mira.canvasManager.Contains(MiraPanel.ScorePanel));
            Assert.Equal(1, app.Me.PracticeTimes["g-practice-1"]);
            Assert.False(app.Me.BestScores.ContainsKey("g-practice-1"));
        }
    }
}
