using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

// The mini games (J38-J41) are in MiniGameTests.
public class GamesTests
{
    // J44: the settings show whether the latency is measured; the detect button (wired in the panel's prefab) starts the
    // Android latency activity, and the status turns measured at the next poll.
    [Fact]
    public void LatencyCalibrationFromTheSettingsMarksTheLatencyMeasured()
    {
        using (new Env("MIRA_LATENCY_MS", "-1"))
        using (App app = App.SignedIn())
        {
            app.Do("click button_setting", "wait 1");
            Assert.Contains("SettingPanel/detectionDescribeText: 未检测", app.Screen());
            // The detect button, wired in the panel's prefab.
            app.Do("click StartDetect", "wait 3");
            Assert.Contains("SettingPanel/detectionDescribeText: 已检测", app.Screen());
        }
    }

    // J43: the tuner from the home menu logs its page; a string sounded 30 cents sharp turns the needle up and says so,
    // the same string held in tune is matched and its tuning time logged; the back button returns and ends the page log,
    // flagged false since not every string was tuned.
    [Fact]
    public void TunerShowsHowFarOffAndMatchesAStringHeldInTune()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, "2 64.3 2\n5 64 3\n");
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = App.SignedIn())
        {
            app.Do("click Menu/button_tuner", "wait 3.5");
            JsonObject start = app.Server.State.Logs.Single(l => (string)l["path"] == "duration/tunerPageDuration");
            Assert.Equal("ZENVAREL_MIRAMUSIC_UNITY_NULL", (string)start["arg_flag"]);
            Assert.Contains("TunerPanel/MatchView/MidiDifferenceText: 30.0", app.Screen());
            Assert.Contains("TunerPanel/HintText: 音太高啦, 要拧松些旋钮哦", app.Screen());
            Assert.Equal(30, app.Mira.canvasManager.mainViews.GetComponentInChildren<MatchVC>().targetAngle, 1);

            app.Do("wait 5");
            JsonObject tuned = app.Server.State.Logs.Single(l => (string)l["path"] == "duration/tunerSingleDuration");
            Assert.Equal("1", (string)tuned["arg_index"]);
            Assert.Equal("True", (string)tuned["arg_flag"]);

            app.Do("click OnBackButtonClick", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
            JsonObject end = app.Server.State.Logs.Last(l => (string)l["path"] == "duration/tunerPageDuration");
            Assert.Equal((string)start["logId"], (string)end["arg_logId"]);
            Assert.Equal("false", (string)end["arg_flag"]);
        }
        File.Delete(mic);
    }

    // J43 manual mode: with the second string picked, the first string sounded is called the wrong one and nothing is
    // matched; the picked string sounded in tune is matched and logged as a manual tuning.
    [Fact]
    public void ManualTunerJudgesOnlyThePickedString()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, "2 64 1.5\n4.5 59 3\n");
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = App.SignedIn())
        {
            app.Do("click Menu/button_tuner", "wait 1", "click Switch", "click Note2", "wait 2.5");
            Assert.Contains("TunerPanel/HintText: 音雄，请确认一下拨动的弦是选中的弦", app.Screen());
            Assert.DoesNotContain(app.Server.State.Logs, l => (string)l["path"] == "duration/tunerSingleDuration");

            app.Do("wait 5");
            JsonObject tuned = app.Server.State.Logs.Single(l => (string)l["path"] == "duration/tunerSingleDuration");
            Assert.Equal("2", (string)tuned["arg_index"]);
            Assert.Equal("False", (string)tuned["arg_flag"]);
        }
        File.Delete(mic);
    }

    // J42: a learner on the plan's third day opens the chord trainer; the microphone file sounds C and G in turn but
    // never Am, so C and G score 100 each, and Am, skipped once its timer has run out, costs 10 (one skip of three chords
    // is past the 30 % mark): (100 + 100 - 10) / 3 = 63.
    [Fact]
    public void ChordTrainerScoresTheChordsHeardAndASkippedOne()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, C(2) + G(4));
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = OnTheChordTrainer())
        {
            app.Do("wait 8");
            Assert.Contains("_chordNameTxt: Am", app.Screen());
            app.Do("wait 70", "click _skipBtn", "wait 3");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.ScorePanel));
            Assert.Equal(0.63, app.Me.BestScores["g-game-21"], 2);
        }
        File.Delete(mic);
    }

    // J42: the score screen's replay starts again at the first chord and listens for it: the microphone file sounds C, G
    // and Am, then C again after the replay, which moves the trainer on to the second chord.
    [Fact]
    public void ChordTrainerReplayHearsTheFirstChordAgain()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, C(2) + G(4) + Am(6) + C(30));
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = OnTheChordTrainer())
        {
            // The trainer ends the plan's third day, so the clock-in card opens over the score screen.
            app.Do("wait 15", "click ClockInSharePanel/backButton", "wait 1", "click ScorePanel/_LeftButton", "wait 2");
            Assert.Contains("_progress/_indexTxt: 1/3", app.Screen());
            app.Do("wait 20");
            Assert.Contains("_progress/_indexTxt: 2/3", app.Screen());
        }
        File.Delete(mic);
    }

    internal static string C(int at) => $"{at} 64 2\n{at} 60 2\n{at} 55 2\n{at} 52 2\n{at} 48 2\n";

    internal static string G(int at) => $"{at} 67 2\n{at} 59 2\n{at} 55 2\n{at} 50 2\n{at} 47 2\n{at} 43 2\n";

    internal static string Am(int at) => $"{at} 64 2\n{at} 60 2\n{at} 57 2\n{at} 52 2\n{at} 45 2\n";

    // A learner on the plan's third day (with alsoPassed passed too), in the chord trainer that day holds.
    internal static App OnTheChordTrainer(params string[] alsoPassed)
    {
        string[] passed = { "g-video-1", "g-practice-1", "g-game-1", "g-practice-2", "g-game-2", "g-video-2", "g-practice-3" };
        App app = App.ByPhone(u => { u.Passed.UnionWith(passed.Concat(alsoPassed)); u.EnabledCourses.UnionWith(new[] { "g-course-study-1", "g-course-study-2" }); });
        app.ToTodaysCourse();
        app.Do("click lesson1/entryItem");
        return app;
    }

    // The chord trainer's count per string: three hits in a row start a string, each later hit adds 2 (12 is a full
    // string), and a miss takes 2 back.
    [Fact]
    public void ChordCountNeedsThreeHitsThenFillsByTwoAndMissesTakeBack()
    {
        ChordCaculator chords = new ChordCaculator();
        int[] hit = { 1, 0, 0, 0, 0, 0 }, miss = new int[6];
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(i < 2 ? i + 1 : 0, chords.ProcessChord(hit, 1)[0]);
        }
        int[] counts = null;
        for (int i = 0; i < 6; i++)
        {
            counts = chords.ProcessChord(hit, 1);
        }
        Assert.Equal(12, counts[0]);
        Assert.Equal(10, chords.ProcessChord(miss, 0)[0]);
    }
}
