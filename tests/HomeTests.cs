using System.IO;
using GameServerStandIn;
using Xunit;

/// <summary>Home, maps, courses and lessons (J16-J27, J52): from the top panel through the real panels.</summary>
public class HomeTests
{
    const string Guest = "visitor:standin-device-0001";

    /// <summary>Started, with the guest's account made on the server before the login so a test can set it up.</summary>
    static App GuestWith(System.Action<User> setUp, string instrument = "Guitar")
    {
        App app = App.Started();
        setUp(app.Server.State.Login(Guest, null));
        app.Do("click " + instrument, "wait 10");
        app.Until(() => app.Screen().Contains("loginBoard/button_visitorLogin [button]"));
        app.Do("click LoginPanel/toggle", "click button_visitorLogin", "wait 10");
        return app;
    }

    /// <summary>The sprite that a study map station or level button shows.</summary>
    static string Sprite(App app, string path)
    {
        return app.Mira.canvasManager.mainViews.Find("StudyMapPanel/_Map/" + path).GetComponent<UnityEngine.UI.Image>().sprite.name;
    }

    // J16, J21: the park buttons open the play and practice maps with the server's courses; the map menu returns home.
    [Fact]
    public void ParkButtonsOpenThePlayAndPracticeMaps()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Play", "wait 5");
            string play = app.Screen();
            Assert.Contains("PlayMapPanel/PlayMap/Scroll View/Viewport/Content/Content_0/Text: 和弦练习", play);
            Assert.Contains("Content_0(Clone)/priceUI/Text: X 50", play);

            app.Do("click menuwidget_map/CD", "wait 5", "click TopPanel/Practice", "wait 5");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.PracticeMapPanel));
            CourseItem[] items = app.Mira.canvasManager.mainViews.GetComponentsInChildren<CourseItem>();
            Assert.Equal(new[] { "音阶岛" }, System.Array.ConvertAll(items, i => i.courseData.chineseName));
        }
    }

    // J16: once the first-run guide is done, the first visit to the top panel offers the gift bag.
    [Fact]
    public void FirstVisitAfterTheGuideOffersTheGiftBag()
    {
        using (App app = GuestWith(u => u.NavigationProgress.Add("flow1")))
        {
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.GiftBagPanel));
        }
    }

    // J22: a paid album is bought with pick coins after the confirm box, and opens.
    [Fact]
    public void PaidAlbumIsBoughtWithPickCoinsAndOpens()
    {
        using (App app = GuestWith(u => u.PickCoin = 80))
        {
            app.Do("click TopPanel/Play", "wait 5", "click Content/Content_0(Clone)", "wait 3", "click _MainRect/_Button1", "wait 5");
            Assert.Equal(30, app.Me.PickCoin);
            Assert.Contains("g-course-play-1", app.Me.Purchased);
            Assert.Contains("PlayCoursePanel/courseTitleText: 流行金曲", app.Screen());
        }
    }

    // J22: too few coins is refused on the phone (its button leads to the coin store); the server keeps its coins.
    [Fact]
    public void AlbumWithTooFewCoinsIsRefused()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Play", "wait 5", "click Content/Content_0(Clone)", "wait 3");
            Assert.Contains("_MainRect/_Message: 拨片币不够啦..", app.Screen());
            Assert.Equal(30, app.Me.PickCoin);
            Assert.Empty(app.Me.Purchased);
        }
    }

    // J52, J23: the plan names today's lessons, and its button opens the course's lesson carousel.
    [Fact]
    public void StudyPlanGoesToTodaysCourse()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click MyPlanButton", "wait 3");
            string plan = app.Screen();
            Assert.Contains("StudyPlanPanel/lessonNamesText: 视频[握琴姿势], 歌[C大调音阶], 听音[认识琴弦]", plan);
            Assert.Contains("StudyPlanPanel/entryItem/text: 去上课吧", plan);
            Assert.Contains("studyplandayitem(Clone)/dayText: Day 01", plan);

            app.Do("click StudyPlanPanel/entryItem/button", "wait 5");
            string course = app.Screen();
            Assert.Contains("StudyCoursePanel/titleText: 认识吉他", course);
            Assert.Contains("StudyCoursePanel/lessonPointText: 1/3", course);
            Assert.Contains("lesson1/text_LessonName: C大调音阶", course);
            Assert.Contains("lesson1/entryItem/pickCoinRequirement: 10", course);
        }
    }

    // J52 after an account switch: signed out and in again as the seed's returning account, the plan is that account's.
    [Fact]
    public void AfterAnAccountSwitchThePlanIsTheNewAccounts()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click MyPlanButton", "wait 3", "click StudyPlanPanel/backButton", "wait 2", "click button_setting", "wait 2", "click SettingPanel/LogOut", "wait 5",
                "click LoginPanel/toggle", "type input_phoneNum 13900000000", "click button_getSMSCode", "wait 2", "type input_smsCode 1234", "click button_phoneLogin", "wait 15",
                "click GiftBagPanel/_CloseButton", "wait 1", "click MyPlanButton", "wait 3");
            Assert.Contains("StudyPlanPanel/lessonNamesText: 歌[稳定节拍], 听音[和弦训练]", app.Screen());
        }
    }

    // J27: the video plays through the Android player and progress/createOne marks it watched.
    [Fact]
    public void WatchingALessonVideoMarksItPassed()
    {
        using (App app = App.SignedIn())
        {
            app.ToTodaysCourse();
            app.Do("click lesson0/entryItem", "wait 5");
            Assert.Contains("g-video-1", app.Me.Passed);
            Assert.Equal(LessonType.Video, app.Mira.playgroundManager.GetLessonData().type);
        }
    }

    // J24: an enabled practice lesson is unlocked with its pick coins (first tap focuses the card, the second buys).
    [Fact]
    public void EnabledLessonIsUnlockedWithPickCoins()
    {
        using (App app = App.ByPhone(u => u.Passed.Add("g-video-1")))
        {
            app.ToTodaysCourse();
            app.Do("click lesson1/entryItem", "wait 2", "click lesson1/entryItem", "wait 3");
            Assert.Equal(20, app.Me.PickCoin);
            Assert.Contains("g-practice-1", app.Me.Purchased);
            Assert.Equal(20, app.Mira.userManager.me.pickCoin);
        }
    }

    // J24 rules: too few coins is refused; a locked lesson only hints; a guest may open only the first lesson.
    [Fact]
    public void LessonTapsThatDoNotUnlock()
    {
        using (App app = App.ByPhone(u => { u.Passed.Add("g-video-1"); u.PickCoin = 5; }))
        {
            app.ToTodaysCourse();
            app.Do("click lesson1/entryItem", "wait 2", "click lesson1/entryItem", "wait 2");
            Assert.Contains("_MainRect/_Message: 拨片币不够啦..", app.Screen());
            Assert.Equal(5, app.Me.PickCoin);
            Assert.Empty(app.Me.Purchased);
        }
        using (App app = App.SignedIn())
        {
            app.ToTodaysCourse();
            app.Do("click lesson1/entryItem", "wait 2", "click lesson1/entryItem", "wait 1");
            Assert.Contains("_Message: 游客登录不支持该操作，请以其它方式登录", app.Screen());
            Assert.Empty(app.Me.Purchased);
        }
    }

    // J25: a practice-island course lists its lessons.
    [Fact]
    public void PracticeIslandCourseListsItsLessons()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Practice", "wait 5", "click Content/Content_0", "wait 5");
            string screen = app.Screen();
            Assert.Contains("PracticeCoursePanel/titleText: 音阶岛", screen);
            Assert.Contains("Content_0/lessonNameText: 音阶热身", screen);
            Assert.Contains("Content_0(Clone)/lessonNameText: 音阶进阶", screen);
        }
    }

    // J26: the play course lists its songs by hardness, and the sort buttons turn the order round.
    [Fact]
    public void PlayCourseSortsSongsByHardness()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Play", "wait 5", "click Content/Content_0", "wait 5");
            Assert.Contains("gridLayout/0/lessonNameText: 和弦入门", app.Screen());
            app.Do("click _sortBtnDesc", "wait 1");
            string screen = app.Screen();
            Assert.Contains("gridLayout/0/lessonNameText: 和弦弹唱", screen);
            Assert.Contains("gridLayout/0(Clone)/lessonNameText: 和弦入门", screen);
        }
    }

    // J16, J17 on the ukulele: Study opens the map with the server's lock state on each station and level button; a
    // station opens its course, and the course's back button returns to the map.
    [Fact]
    public void StudyStationOpensItsCourseAndItsBackButtonReturnsToTheMap()
    {
        using (App app = GuestWith(u => { }, "Ukulele"))
        {
            app.Do("click TopPanel/Study", "wait 5");
            Assert.Contains("StudyMapPanel/_Map/_Pivots/2 [button]", app.Screen());
            Assert.Equal(new[] { "0-r", "1-w", "lv0-r", "lv1-w" }, new[] { Sprite(app, "_Pivots/0/0_0"), Sprite(app, "_Pivots/1/1_0"), Sprite(app, "_LevelBtns/0"), Sprite(app, "_LevelBtns/1") });

            app.Do("click _Pivots/0", "wait 5");
            Assert.Contains("StudyCoursePanel/titleText: 认识尤克里里", app.Screen());
            app.Do("click button_back", "wait 12");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel));
        }
    }

    // J18: a locked station opens the spoiler card with the course's preview (event/enterSpoilerPanel), whose eyes open
    // once it has pulled down; its close button returns to the map.
    [Fact]
    public void LockedStationOpensTheSpoiler()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Study", "wait 5", "click _Pivots/1", "wait 3");
            string spoiler = app.Screen();
            Assert.Contains("SpoilerPanel/bg/StationText: 第一首曲子", spoiler);
            Assert.Contains("SpoilerPanel/bg/TitleText: 第二课", spoiler);
            Assert.Contains("SpoilerPanel/bg/Content/Description: 弹一首完整的曲子", spoiler);
            Assert.Contains(app.Server.State.Logs, l => (string)l["path"] == "event/enterSpoilerPanel");
            Assert.Equal("eye0", app.Mira.canvasManager.mainViews.Find("SpoilerPanel/bg/EyesImage").GetComponent<UnityEngine.UI.Image>().sprite.name);

            app.Do("click SpoilerPanel/bg/CloseButton", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel));
        }
    }

    // J19: a level button opens the level board from level/list: a level ahead of the learner's shows its overview, a
    // reached one its pass card.
    [Fact]
    public void LevelButtonsOpenTheLevelBoard()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click TopPanel/Study", "wait 5", "click _LevelBtns/2", "wait 3");
            string ahead = app.Screen();
            Assert.Contains("LevelSpoilerPanel/bg/StationText: 渐入佳境", ahead);
            Assert.Contains("LevelSpoilerPanel/bg/TitleText: 节奏练习", ahead);
            Assert.Contains("LevelSpoilerPanel/bg/Description: 弹得不错\\n更进一步", ahead);

            app.Do("click LevelSpoilerPanel/CloseButton", "wait 1", "click _LevelBtns/0", "wait 3");
            string reached = app.Screen();
            Assert.Contains("LevelSpoilerPanel/passBg/StationText: 初出茅庐", reached);
            Assert.DoesNotContain("LevelSpoilerPanel/bg/", reached);
        }
    }

    // J20: the chord trainer, heard right, passes the last lesson of the third course (the others passed on the server)
    // and reaches level 1: back on the map the level splash shows the new course's lessons and the level, and once
    // tapped away the fourth station unlocks with its effect.
    [Fact]
    public void PassingACourseShowsTheLevelSplashAndUnlocksTheNextStation()
    {
        string mic = Path.GetTempFileName();
        File.WriteAllText(mic, GamesTests.C(2) + GamesTests.G(4) + GamesTests.Am(6));
        using (new Env("MIRA_MIC_FILE", mic))
        using (App app = GamesTests.OnTheChordTrainer("g-game-3", "g-game-4"))
        {
            app.Do("wait 12", "click ScorePanel/_BackButton", "wait 2", "click ChordTrainerPanel/_backBtn", "wait 3", "click button_back", "wait 12");
            string splash = app.Screen();
            Assert.Contains("LevelSplash/StationNameText: 和弦转换", splash);
            Assert.Contains("LevelSplash/ContentBoard/Description: 掌握基础\\n再接再厉", splash);
            Assert.Equal("3_courseboard1", Sprite(app, "_Pivots/3/Image"));

            app.Do("tap", "wait 5");
            Assert.False(app.Mira.canvasManager.CheckTopPanel(MiraPanel.LevelSplash));
            Assert.Equal("3_courseboard2", Sprite(app, "_Pivots/3/Image"));
            Assert.True(app.Mira.canvasManager.mainViews.Find("StudyMapPanel/_UnlockParticle").GetComponent<UnityEngine.ParticleSystem>().isPlaying);
            Assert.Contains("g-course-study-3", app.Me.EnabledCourses);
        }
        File.Delete(mic);
    }

    // J56: a new learner's first-run guide goes from the top panel through the study map to the course guide, asks
    // whether they own a guitar (event/reactToIfGuitarOwner) and keeps its progress, so the next start shows no guide.
    [Fact]
    public void FirstRunGuideGoesThroughTheMapAndIsKept()
    {
        using (App app = App.ByPhone())
        {
            app.Do("click guidanceTip/button_cd", "wait 1", "click guidanceTip/button_cd", "wait 1", "click guideitem(Clone)/guideClickButton", "wait 5");
            Assert.Contains("guidanceTip/tipText: 在这里，\\n你可以学习吉他\"技能\"和\"乐理\"", app.Screen());
            app.Do("click guidanceTip/button_cd", "wait 1", "click guideitem(Clone)/guideClickButton", "wait 5");
            Assert.Contains("guidanceTip/tipText: 先听听老师的讲解~", app.Screen());
            app.Do("click guideitem(Clone)/guideClickButton", "wait 10", "click guideitem(Clone)/guideClickButton", "wait 3", "click _MainRect/_Button1", "wait 5");
            Assert.Contains(app.Server.State.Logs, l => (string)l["path"] == "event/reactToIfGuitarOwner" && (string)l["arg_target"] == "true");
            Assert.Contains("flow1", app.Me.NavigationProgress);

            using (App next = new App(app.Persistent, app.Server))
            {
                next.Until(() => next.Mira != null && next.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
                Assert.DoesNotContain("guidanceTip/tipText", next.Screen());
            }
        }
    }
}
