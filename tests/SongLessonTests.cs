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
    // The lesson list of a study course calls these for the lesson item touched (the map and course
    // panels are other jobs): the first course's practice, guitar.
    internal static App OpenPractice(string micFile)
    {
        Environment.SetEnvironmentVariable("MIRA_MIC_FILE", micFile ?? "");
        App app = App.SignedIn();
        PlaygroundManager pm = app.Mira.playgroundManager;
        pm.LoadMap("GuitarStudyMap", () => pm.LoadCourse(0, () => { pm.SetCurrentLesson("GuitarStudyMap", 0, 1); pm.LoadLesson(); }));
        // The first lesson shows the new-movie card, then the guide asks whether to tune first.
        app.Do("wait 5", "click NewMoviePanel(Clone)/_CloseButton", "wait 2", "click _MainRect/_Button0");
        return app;
    }

    [Fact]
    public void PlayingInSilenceMissesEveryNoteAndTheServerCountsThePractice()
    {
        using (App app = OpenPractice(null))
        {
            Assert.Contains("_SongName: C大调音阶", app.Screen());
            app.Do("wait 12");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.ScorePanel));
            GameServerStandIn.User user = app.Server.State.UserById(app.Mira.userManager.me.id);
            Assert.Equal(1, user.PracticeTimes["g-practice-1"]);
            Assert.False(user.BestScores.ContainsKey("g-practice-1"));
        }
    }
}
