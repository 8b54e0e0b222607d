using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// J29-J36: the practice lesson's controls and its score screen (replay, practice, rank, share,
/// bullet comment), from the practice island's first lesson played by a guest in silence.
/// </summary>
public class ScoreScreenTests
{
    static App PlayingIslandLesson()
    {
        App app = App.SignedIn();
        app.Do("click TopPanel/Practice", "wait 5", "click Content/Content_0", "wait 5", "click Lessons/View Port/Content/Content_0", "wait 4");
        return app;
    }

    static App OnScoreScreen()
    {
        App app = PlayingIslandLesson();
        app.Do("wait 16");
        Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.ScorePanel));
        return app;
    }

    static string Pm(App app) => PracticeManager.getInstance().state.ToString();

    // J32: a missed island song offers replay and practice; replay plays again, practice switches the mode.
    [Fact]
    public void ScoreScreenReplaysOrOpensPracticeMode()
    {
        using (App app = OnScoreScreen())
        {
            string screen = app.Screen();
            Assert.Contains("ScorePanel/_LeftButtonText: 重玩", screen);
            Assert.Contains("ScorePanel/_RightButtonText: 练习", screen);
            Assert.Contains("ScorePanel/_ShareButton: 吐槽一下", screen);
            Assert.Contains("ScorePanel/_FinishText: 超越本关100%的练习生", screen);
            app.Do("click _LeftButton", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.PracticePanel));
            Assert.Equal("Playing", Pm(app));
            app.Do("wait 10", "click _RightButton", "wait 1");
            Assert.Equal(ModelType.Practice, PracticeManager.getInstance().ModelType);
            Assert.Contains("PlayToggle/_Model/_modelText: 演  奏", app.Screen());
        }
    }

    // J32 rules: the buttons follow the course type and the stars (Performance courses were CourseType.Plus).
    [Fact]
    public void ScoreButtonsFollowCourseTypeAndStars()
    {
        using (App app = OnScoreScreen())
        {
            ScorePanel panel = ScorePanel.GetInstance();
            panel.Show(0.9f, 0.9f, 0.9f, 0.9f, "PracticeMap", CourseType.PracticeIsland, LessonType.Practice);
            Assert.Contains("_RightButtonText: 完成", app.Screen());
            panel.Show(0.9f, 0.9f, 0.9f, 0.9f, "GuitarStudyMap", CourseType.Performance, LessonType.Practice);
            Assert.Contains("_RightButtonText: 前进", app.Screen());
            panel.Show(0.1f, 0, 0, 0.1f, "GuitarStudyMap", CourseType.Performance, LessonType.Game);
            string screen = app.Screen();
            Assert.Contains("_LeftButtonText: 退出", screen);
            Assert.Contains("_RightButtonText: 重玩", screen);
            Assert.DoesNotContain("_MessageBoard/inputField", screen);
        }
    }

    // J33: the rank button lists the song's best scores around the device's place; an unranked player says so.
    [Fact]
    public void RankButtonShowsTheSongLeaderboard()
    {
        using (App app = PlayingIslandLesson())
        {
            string practice = app.Mira.playgroundManager.GetLessonData().id;
            User other = app.Server.State.Login("visitor:another-device", null);
            other.BestScores[practice] = 0.8f;
            app.Do("wait 16", "click _RankButton", "wait 5");
            string screen = app.Screen();
            Assert.Contains("LeaderboardPanel/MessageBg/DescribeMessage: 《音阶热身》", screen);
            Assert.Contains("OwnRank/RankText: 未上榜", screen);
            Assert.Contains("Content/0/NickNameText: " + other.Nickname, screen);
            Assert.Contains("Content/0/ScoreText: 80.00", screen);
            app.Do("click LeaderboardPanel/ReturnBack", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.ScorePanel));
        }
    }

    // J34: the share card uploads the take and the card, the server makes the page, and the share is counted.
    [Fact]
    public void SharingTheScoreCardUploadsAndCountsTheShare()
    {
        using (App app = OnScoreScreen())
        {
            app.Do("click _ShareButton", "wait 3");
            Assert.Contains("SharePanel/beyondText: 带着TA的吉他，超过了100%的练习者", app.Screen());
            app.Do("click SharePanel/shareButton", "wait 5");
            JsonObjectAssert(app.Server.State.AudioShares.Single(), "practiceId", app.Mira.playgroundManager.GetLessonData().id);
            JsonObjectAssert(app.Server.State.Shares.Single(), "targetDestination", "practiceScore");
        }
    }

    // J36: a bullet comment typed on the score screen is posted as the loser's word for this song.
    [Fact]
    public void CommentIsPostedFromTheScoreScreen()
    {
        using (App app = OnScoreScreen())
        {
            Assert.Contains("_MessageBoard/inputPlaceholderText: 摔倒的地儿发条弹幕吧", app.Screen());
            app.Do("type _MessageBoard/inputField 这里好难", "click summitButton", "wait 2");
            var word = app.Server.State.LastWords.Last();
            JsonObjectAssert(word, "payload", "这里好难");
            JsonObjectAssert(word, "lastWordType", "fail");
            Assert.Contains("_MessageBoard/WordCountText: 4/10", app.Screen());
        }
    }

    // J29: practice mode loops the chosen section at the chosen speed and logs both.
    [Fact]
    public void PracticeModeLoopsTheSectionAtTheChosenSpeed()
    {
        using (App app = PlayingIslandLesson())
        {
            app.Do("click PracticePanel/PlayToggle", "click _Model", "wait 1");
            PracticeManager pm = PracticeManager.getInstance();
            Assert.Equal(ModelType.Practice, pm.ModelType);
            Assert.Contains("_VariableSpeed/_SpeedSlider/_bg/_bpmValue: 80", app.Screen());
            // The right loop handle slid to the middle of the song: the loop ends there. The speed slider's press and
            // release handlers are wired in the prefab.
            app.Do("slide _RightSlider 0.5", "click _VariableSpeed/OnPointerDown", "slide _SpeedSlider 0.5", "click _VariableSpeed/OnpointerUp");
            Assert.Equal(0.75f, pm.vriableSpeed);
            app.Do("wait 9");
            Assert.InRange(pm.GetReferenceTime(), 0f, pm.songLengthInSeconds / 2 + 0.5f);
            Assert.Contains(app.Server.State.Logs, l => (string)l["arg_action"] == "adjustSpeed-0.75");
            Assert.Contains(app.Server.State.Logs, l => (string)l["arg_action"] == "practiceMode");
        }
    }

    // J29: the chord song's practice mode shows the charts of the chords ahead of the time line.
    [Fact]
    public void PracticeModeShowsTheChordCharts()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Play", "wait 5", "click Content/Content_0", "wait 5", "click gridLayout/0(Clone)/itemButton", "wait 4");
            Assert.Contains("_SongName: 和弦弹唱", app.Screen());
            app.Do("click PracticePanel/PlayToggle", "click _Model", "wait 1");
            string screen = app.Screen();
            Assert.Contains("_ChordChart/_chart/_nameBg/_Name: Am", screen);
            Assert.Contains("_ChordChart/_chart[2]/_nameBg/_Name: C", screen);
        }
    }

    // J35: a new ukulele learner whose first plan day ends on its song passes the day by playing the song right; the
    // clock-in card opens over the score screen, and sharing it uploads the take and checks the day in.
    [Fact]
    public void PassingAPlanDayByItsSongOpensTheClockInShare()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, "0 60\n0.75 62\n1.5 64\n2.25 65\n3 67\n3.75 69\n4.5 71\n5.25 72\n");
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = App.ByPhone(u => { u.Passed.UnionWith(new[] { "u-video-1", "u-video-tips" }); u.Purchased.Add("u-practice-1"); }, "Ukulele"))
        {
            app.ToTodaysCourse();
            // The first song after the tips: the guide asks whether to tune first.
            app.Do("click lesson2/entryItem", "wait 5", "click _MainRect/_Button0", "wait 20");
            string screen = app.Screen();
            Assert.Contains("ScorePanel/_ShareButton: 今日打卡", screen);
            Assert.Contains("ClockInSharePanel/courseNameInCardText: 认识尤克里里", screen);
            app.Do("click ClockInSharePanel/shareButton", "wait 5");
            JsonObjectAssert(app.Server.State.AudioShares.Single(), "practiceId", "u-practice-1");
            Assert.Equal(new[] { 1 }, app.Me.CheckedInPlanDays);
        }
        File.Delete(mic);
    }

    // J30: pause stops the song, note names show on the frets, back leaves for the course.
    [Fact]
    public void PauseNoteNamesAndBack()
    {
        using (App app = PlayingIslandLesson())
        {
            app.Do("click PracticePanel/PlayToggle", "wait 1");
            float at = PracticeManager.getInstance().GetReferenceTime();
            app.Do("wait 2");
            Assert.Equal("Pause", Pm(app));
            Assert.Equal(at, PracticeManager.getInstance().GetReferenceTime());
            Assert.DoesNotContain("_fret/_noteName", app.Screen());
            app.Do("click _NoteName", "wait 1");
            Assert.Contains("_fret/_noteName: ", app.Screen());
            app.Do("click _BackBtn", "wait 3");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.PracticeCoursePanel));
            Assert.Contains(app.Server.State.Logs, l => (string)l["arg_action"] == "exit");
        }
    }

    // J30: the tuner opened from the lesson's controls returns to the lesson.
    [Fact]
    public void TunerFromTheLessonReturnsToIt()
    {
        using (App app = PlayingIslandLesson())
        {
            app.Do("click PlayToggle/_Tuner", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TunerPanel));
            app.Do("click OnBackButtonClick", "wait 3");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.PracticePanel));
            Assert.Contains("PracticePanel/_SongName (group)/_SongName: 音阶热身", app.Screen());
        }
    }

    // J31: the hand hint opens over the song and holds it while it is open.
    [Fact]
    public void HandHintPausesTheSong()
    {
        using (App app = PlayingIslandLesson())
        {
            app.Do("click _Perfrom_hand", "wait 1");
            Assert.NotNull(Object.FindObjectOfType<HandHintPanel>());
            Assert.Equal("Pause", Pm(app));
        }
    }

    // J31: a phone over 60 % volume is warned when the song starts; the warning's button plays the song.
    [Fact]
    public void LoudPhoneIsWarnedBeforeTheSongPlays()
    {
        using (new Env("MIRA_VOLUME_PERCENT", "80"))
        using (App app = PlayingIslandLesson())
        {
            app.Do("wait 3");
            string screen = app.Screen();
            Assert.Contains("_Message: 监测到当前音量超过60 %", screen);
            Assert.Contains("_PerformProccessSlider [slider 0]", screen);
            app.Do("click messagebox(Clone)/_MainRect/_Button1", "wait 1");
            Assert.DoesNotContain("监测到当前音量", app.Screen());
            Assert.Equal("Playing", Pm(app));
        }
    }

    // J31: in the study map's first courses the help button holds the song under the help panel until it closes.
    [Fact]
    public void HelpPanelHoldsTheSongUntilClosed()
    {
        using (App app = SongLessonTests.OpenPractice(null))
        {
            app.Do("wait 1", "click __helpBtn/Image", "wait 1");
            Assert.Contains("__helppanel(Clone)/closeBtn [button]", app.Screen());
            Assert.Equal("Pause", Pm(app));
            app.Do("click __helppanel(Clone)/closeBtn", "wait 1");
            Assert.Equal("Playing", Pm(app));
        }
    }

    static void JsonObjectAssert(System.Text.Json.Nodes.JsonObject o, string key, string value)
    {
        Assert.Equal(value, (string)o[key]);
    }
}
