using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>
/// J38-J41: the four mini games, each opened from its lesson in the study plan and answered by dragging its cards (the
/// rounds and answers are the facts of the games' placeholder bundles); J58: the survey that takes the place of the
/// plan's second day's last lesson. The server holds the lessons before each one as passed.
/// </summary>
public class MiniGameTests
{
    private static readonly string[] DayOne = { "g-video-1", "g-practice-1", "g-game-1" };
    private static readonly string[] DayTwo = { "g-practice-2", "g-game-2", "g-video-2" };
    private static readonly string[] DayThree = { "g-practice-3", "g-game-21" };

    // A learner by phone with these lessons passed and the courses they finish enabled, on today's course, with the
    // lesson at order opened.
    private static App AtLesson(int order, params string[] passed)
    {
        App app = App.ByPhone(u =>
        {
            u.Passed.UnionWith(passed);
            if (u.Passed.Contains("g-game-1"))
            {
                u.EnabledCourses.Add("g-course-study-1");
            }
            if (u.Passed.Contains("g-video-2"))
            {
                u.EnabledCourses.Add("g-course-study-2");
            }
        });
        app.ToTodaysCourse();
        Open(app, order);
        return app;
    }

    // The lesson card at order tapped into focus and tapped again to unlock and open it.
    private static void Open(App app, int order)
    {
        app.Do("click lesson" + order + "/entryItem", "wait 2", "click lesson" + order + "/entryItem", "wait 5");
    }

    // Two rounds right of three: 66 on the score screen, kept as the lesson's best score on the server.
    private static void ScoredTwoOfThree(App app, string lesson)
    {
        app.Do("wait 8");
        Assert.Contains("ScorePanel/_Score/Value: 66", app.Screen());
        Assert.Equal(0.67, app.Me.BestScores[lesson], 2);
    }

    // A choice card dragged into the gap and submitted.
    private static void Submit(App app, string choice, string gap)
    {
        app.Do("drag " + choice + " " + gap, "wait 1", "click SubmitButton", "wait 2");
    }

    // J38: a chord plays and the card is dragged left for major or right for minor; three right of four is 75, which
    // the server keeps as the best score and which passes the lesson, the plan's first day and the first course.
    [Fact]
    public void FirstGameScoresEachRightDragAndItsPassOpensTheNextCourse()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // On a phone set to German, which writes decimals with a comma, the best score still reaches the server.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (App app = AtLesson(2, "g-video-1", "g-practice-1"))
            {
                Assert.Contains("FirstMiniGamePanel/SliderText: 1/4", app.Screen());
                // The rounds are C, Am, G and Em.
                app.Do("drag AudioImage BigChordsImage", "wait 2", "drag AudioImage BigChordsImage", "wait 2");
                string screen = app.Screen();
                Assert.Contains("FirstMiniGamePanel/ScoreText: 得分：25", screen);
                Assert.Contains("FirstMiniGamePanel/SliderText: 3/4", screen);

                app.Do("drag AudioImage BigChordsImage", "wait 2", "drag AudioImage SmallChordsImage", "wait 10");
                screen = app.Screen();
                Assert.Contains("ScorePanel/_Score/Value: 75", screen);
                Assert.Contains("ScorePanel/_RightButtonText: 前进", screen);
                Assert.Equal(0.75, app.Me.BestScores["g-game-1"], 2);

                // The day's last lesson passed: the plan's day is done and the next course, with the next lesson, is
                // open.
                Assert.Contains("ClockInSharePanel/courseNameText: [认识吉他]", screen);
                Assert.Contains("g-course-study-1", app.Me.EnabledCourses);

                // 重玩 starts the game again at its first round, which takes an answer again.
                app.Do("click ClockInSharePanel/backButton", "wait 2", "click _LeftButton", "wait 3");
                screen = app.Screen();
                Assert.Contains("FirstMiniGamePanel/ScoreText: 得分：0", screen);
                Assert.Contains("FirstMiniGamePanel/SliderText: 1/4", screen);

                app.Do("drag AudioImage BigChordsImage", "wait 2");
                screen = app.Screen();
                Assert.Contains("FirstMiniGamePanel/ScoreText: 得分：25", screen);
                Assert.Contains("FirstMiniGamePanel/SliderText: 2/4", screen);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    // J39: a choice dragged into the gap between two chords shows there and brings the submit button; each right submit
    // adds a third of 100. Two right of three pass with 66, and the next lesson opens: the survey in its place.
    [Fact]
    public void SecondGameScoresTheSubmittedChoiceAndItsPassOpensTheNextLesson()
    {
        using (App app = AtLesson(1, DayOne.Append("g-practice-2").ToArray()))
        {
            app.Do("drag ChoiceAudioImage_1 AudioImage_2", "wait 1");
            string screen = app.Screen();
            Assert.Contains("ChordsAudioImageBG/AudioImage_2: 选项1", screen);
            Assert.Contains("SecondMiniGamePanel/SubmitButton [button]", screen);

            // Am fits between C and G, Bb not between G and C, F between Am and G.
            app.Do("click SubmitButton", "wait 2");
            Assert.Contains("SecondMiniGamePanel/ScoreText: 得分：33.33", app.Screen());
            Submit(app, "ChoiceAudioImage_1", "AudioImage_2");
            Assert.Contains("SecondMiniGamePanel/SliderText: 3/3", app.Screen());
            Submit(app, "ChoiceAudioImage_1", "AudioImage_2");
            ScoredTwoOfThree(app, "g-game-2");
            app.Do("click _RightButton", "wait 3");
            Open(app, 2);
            Assert.Contains("questionnaire(Clone)/OnStartQuesButton [button]", app.Screen());
        }
    }

    // J40: the fourth chord is missing; a wrong choice adds nothing, two right of three pass with 66 and open the
    // course's next lesson, the fourth game.
    [Fact]
    public void ThirdGameScoresTheFourthChordAndItsPassOpensTheNextLesson()
    {
        using (App app = AtLesson(2, DayOne.Concat(DayTwo).Concat(DayThree).ToArray()))
        {
            Assert.Contains("ChordsAudioImageBG/AudioImage_3: Am", app.Screen());
            // F ends C G Am, C ends G D Em, G ends Am F C.
            app.Do("drag ChoiceAudioImage_2 AudioImage_4", "wait 1");
            Assert.Contains("ChordsAudioImageBG/AudioImage_4: 选项2", app.Screen());
            app.Do("click SubmitButton", "wait 2");
            Assert.Contains("ThirdMiniGamePanel/ScoreText: 得分：0", app.Screen());
            Submit(app, "ChoiceAudioImage_2", "AudioImage_4");
            Submit(app, "ChoiceAudioImage_1", "AudioImage_4");
            ScoredTwoOfThree(app, "g-game-3");
            app.Do("click _RightButton", "wait 3");
            Open(app, 3);
            Assert.Contains("FourthMiniGamePanel/SliderText: 1/3", app.Screen());
        }
    }

    // J41: two gaps are filled in order, and the submit button comes only once both are; the choice in the first gap
    // decides the round. Two right of three pass with 66, finishing the plan's last day.
    [Fact]
    public void FourthGameJudgesTheOrderOfBothGaps()
    {
        using (App app = AtLesson(3, DayOne.Concat(DayTwo).Concat(DayThree).Append("g-game-3").ToArray()))
        {
            // C F G C, G C D G, Am Dm E Am.
            app.Do("drag ChoiceAudioImage_2 AudioImage_2", "wait 1");
            string screen = app.Screen();
            Assert.Contains("ChordsAudioImageBG/AudioImage_2: 选项2", screen);
            Assert.DoesNotContain("SubmitButton", screen);
            // A filled gap dragged back onto its choice card empties, and the card comes back to be chosen again.
            app.Do("drag AudioImage_2 ChoiceAudioImage_2", "wait 1");
            screen = app.Screen();
            Assert.DoesNotContain("ChordsAudioImageBG/AudioImage_2: 选项2", screen);
            Assert.Contains("Choices/ChoiceAudioImage_2: 选项2", screen);
            app.Do("drag ChoiceAudioImage_2 AudioImage_2", "wait 1");
            app.Do("drag ChoiceAudioImage_1 AudioImage_3", "wait 1", "click SubmitButton", "wait 2");
            Assert.Contains("FourthMiniGamePanel/ScoreText: 得分：33.33", app.Screen());

            app.Do("drag ChoiceAudioImage_1 AudioImage_2", "wait 1");
            Submit(app, "ChoiceAudioImage_2", "AudioImage_3");
            app.Do("drag ChoiceAudioImage_2 AudioImage_2", "wait 1");
            Submit(app, "ChoiceAudioImage_1", "AudioImage_3");
            ScoredTwoOfThree(app, "g-game-4");
            Assert.Contains("ClockInSharePanel/courseNameText: [节奏练习]", app.Screen());
        }
    }

    // J58: the second day's last lesson opens the survey instead; its seven answers pay 20 pick coins once through the
    // campaign, the flag stays on the server, and the lesson itself plays then and on the next visit.
    [Fact]
    public void TheSurveyPaysTwentyCoinsOnceForSevenAnswersThenItsLessonPlays()
    {
        using (App app = AtLesson(2, DayOne.Concat(DayTwo.Take(2)).ToArray()))
        {
            app.Do("click OnStartQuesButton", "wait 1");
            string screen = app.Screen();
            Assert.Contains("questionnaire(Clone)/progressText: 1/7", screen);
            Assert.Contains("Answers/Answer_3/Text: 有 基 础", screen);
            for (int i = 0; i < 6; i++)
            {
                app.Do("click Answer_2", "wait 1");
            }
            Assert.Contains("questionnaire(Clone)/content: 7.你目前是", app.Screen());
            app.Do("click Answer_3", "wait 2");
            Assert.Contains("20180501Survey", app.Me.Campaigns);
            Assert.Equal(50, app.Me.PickCoin);

            app.Do("click OnFinishQuesButton", "wait 3", "click lesson2/entryItem", "wait 3");
            Assert.DoesNotContain("questionnaire", app.Screen());
            Assert.Contains("g-video-2", app.Me.Passed);
            Assert.Equal("true", app.Me.Flags["is20180501Survey"]);
            Assert.Equal(50, app.Me.PickCoin);
            Assert.Equal(50, app.Mira.userManager.me.pickCoin);
        }
    }
}
