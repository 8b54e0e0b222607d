using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Daily quests, attendance, mail, the first-run guides and the 2018-05-01 campaigns (J53-J58).</summary>
public class EngagementTests
{
    /// <summary>
    /// Takes the first T under the main views, finds the named child below it and reports its own
    /// active flag, so a dot whose parent is hidden still reads true; a missing widget or child
    /// throws instead of reading false.
    /// </summary>
    private static bool Dot<T>(App app, string name) where T : Component
    {
        return app.Mira.canvasManager.mainViews.GetComponentInChildren<T>().transform.Find(name).gameObject.activeSelf;
    }

    // A practice-island lesson played to its score screen and its card shared finishes the share quest.
    [Fact]
    public void ClaimingAFinishedDailyQuestBringsItsCoinsToTheUser()
    {
        using (App app = App.ByPhone())
        {
            // Plays the first practice-island lesson to its score screen and shares its card, then
            // backs out panel by panel to the practice map and opens the quest list from the map's
            // menu widget.
            app.Do("click TopPanel/Practice", "wait 5", "click Content/Content_0", "wait 5", "click Lessons/View Port/Content/Content_0", "wait 20",
                "click _ShareButton", "wait 3", "click SharePanel/shareButton", "wait 5", "click SharePanel/backButton", "wait 2",
                "click ScorePanel/_BackButton", "wait 3", "click PracticePanel/_BackBtn", "wait 3", "click PracticeCoursePanel/button_back", "wait 3",
                "click menuwidget_map/DailyQuestButton", "wait 2");
            Assert.Contains("complete/UpTitleText: 分享快乐", app.Screen());

            // The share quest is the second card.
            QuestAssign share = app.Me.Quests.Single(q => (string)q.Quest["_id"] == "dq-share");
            // The quest is fetched before the click and read after it, so the Redeemed check
            // relies on the server changing that same assignment object.
            app.Do("click dailyquest(Clone)[2]/OnClickReceive", "wait 3");
            Assert.True(share.Redeemed);
            // The phone account starts with 30 coins, so 35 means the share quest paid 5 and the
            // app shows the server's new total on the map's coin widget.
            Assert.Equal(35, app.Me.PickCoin);
            Assert.Contains("PracticeMapPanel/pickcoinwidget: 35", app.Screen());
        }
    }

    [Fact]
    public void SwappingAQuestShowsTheSpareQuestInItsPlace()
    {
        using (App app = App.SignedIn())
        {
            // Refreshing the first quest card must put the spare quest's title on screen, drop the
            // old one's and make the spare the server's first assignment.
            app.Do("click button_dailyQuest", "wait 2", "click dailyquest(Clone)/OnClickRefresh", "wait 2");
            string screen = app.Screen();
            Assert.Contains("TitleText: 音乐细胞", screen);
            Assert.DoesNotContain("勤学苦练", screen);
            Assert.Equal("dq-cell", (string)app.Me.Quests[0].Quest["_id"]);
        }
    }

    [Fact]
    public void AQuestAtItsTargetLightsTheMenuDotUntilTheQuestsAreOpened()
    {
        using (App app = App.SignedIn())
        {
            Assert.False(Dot<MenuWidgetView_Top>(app, "dailyQuestRedDot"));
            // The quest is advanced on the server, not through the app, so the dot is read on the
            // map's widget that the Play button opens after the bump.
            app.Server.State.BumpQuests(app.Me, "initOneShareActivity", 1);
            app.Do("click TopPanel/Play", "wait 5");
            Assert.True(Dot<MenuWidgetView_Map>(app, "dailyQuestRedDot"));

            // Opening the quest list is enough to put the dot out; no quest is claimed.
            app.Do("click menuwidget_map/DailyQuestButton", "wait 2");
            Assert.False(Dot<MenuWidgetView_Map>(app, "dailyQuestRedDot"));
        }
    }

    [Fact]
    public void CheckingInForTodayAddsTodaysRewardOnceADay()
    {
        using (App app = App.ByPhone())
        {
            // DayOfWeek counts from Sunday as 0, and adding 6 mod 7 makes Monday 0 and Sunday 6,
            // so Wednesday (3) gives (3 + 6) % 7 = 2: reward index 2 and the row named Day3.
            int today = ((int)DateTime.Today.DayOfWeek + 6) % 7;
            int reward = (int)app.Server.State.Seed["attendanceRewards"][today];
            Assert.True(Dot<MenuWidgetView_Top>(app, "attendanceRedDot"));

            // Opening the attendance panel puts its dot out before any check-in.
            app.Do("click button_dailyAttendance", "wait 2");
            Assert.False(Dot<MenuWidgetView_Top>(app, "attendanceRedDot"));
            Assert.Contains("Day" + (today + 1) + "/StateText: 今天", app.Screen());

            app.Do("click AttendButton", "wait 2");
            string screen = app.Screen();
            Assert.Contains("Day" + (today + 1) + "/StateText: 已签到", screen);
            // The phone account's 30 starting coins plus today's reward; the same sum must hold on
            // the server.
            Assert.Contains("TopPanel/pickcoinwidget: " + (30 + reward), screen);
            Assert.DoesNotContain("AttendButton", screen);
            Assert.Contains(DateTime.Today, app.Me.Attendance);
            Assert.Equal(30 + reward, app.Me.PickCoin);
            Assert.Contains(app.Server.State.Logs, l => (string)l["path"] == "event/redeemAttendanceRewardEvent");

            // Closing and reopening the panel must still show today as checked in and offer no
            // second check-in.
            app.Do("click DailyAttendancePanel/OnClickClose", "wait 1", "click button_dailyAttendance", "wait 2");
            Assert.Contains("Day" + (today + 1) + "/StateText: 已签到", app.Screen());
            Assert.DoesNotContain("AttendButton", app.Screen());
        }
    }

    [Fact]
    public void ReadingTheMailReceivesItsCoinsAndPutsOutTheMailDot()
    {
        using (App app = App.ByPhone())
        {
            app.Do("wait 1");
            Assert.True(Dot<MenuWidgetView_Top>(app, "mailRedDot"));
            // Mail1 carries the 20-coin reward: 30 + 20 = 50.
            app.Do("click button_announcement", "wait 2", "click Mail1", "wait 1", "click ReceiveButton", "wait 2");
            Assert.Contains("Detail/RewardText: +20", app.Screen());
            Assert.Equal(50, app.Me.PickCoin);
            // The dot stays lit while Mail0 is unread and goes out only once both mails are read.
            Assert.True(Dot<MenuWidgetView_Top>(app, "mailRedDot"));

            app.Do("click Mail0", "wait 2");
            Assert.Contains("Detail/PayloadText: 欢迎来到米鹿音乐，祝你练琴愉快！", app.Screen());
            Assert.False(Dot<MenuWidgetView_Top>(app, "mailRedDot"));
            // Sorted before comparing, so the order in which the server keeps read mails does not
            // matter.
            Assert.Equal(new[] { "mail-gift", "mail-welcome" }, app.Me.ReadMails.OrderBy(m => m));
            Assert.Contains(app.Server.State.Logs, l => (string)l["path"] == "event/enterAnnouncementPage");
        }
    }

    [Fact]
    public void AMailWithoutARewardOffersNoReceiveButton()
    {
        using (App app = App.SignedIn())
        {
            // Mail0 carries no reward and shows no receive button, while Mail1 does, and the
            // screen must change to match each one.
            app.Do("click button_announcement", "wait 2", "click Mail0", "wait 1");
            Assert.DoesNotContain("ReceiveButton", app.Screen());
            app.Do("click Mail1", "wait 1");
            Assert.Contains("Detail/ReceiveButton [button]", app.Screen());
        }
    }

    [Fact]
    public void TheFirstRunGuideStepsOnEachTapOfTheRecord()
    {
        using (App app = App.ByPhone())
        {
            Assert.Contains("guidanceTip/tipText: 欢迎来到星河世界!", app.Screen());
            // Each tap on the record button moves the guide tip one step.
            app.Do("click guidanceTip/button_cd", "wait 1");
            Assert.Contains("guidanceTip/tipText: 这里有<学习>", app.Screen());
            app.Do("click guidanceTip/button_cd", "wait 1");
            Assert.Contains("guidanceTip/tipText: 走吧, 去逛逛<学习>乐园!", app.Screen());
        }
    }

    [Fact]
    public void NavigationProgressIsKeptOnTheServerForSignedInUsersOnly()
    {
        using (App app = App.ByPhone())
        {
            // Both blocks run the same call, once on a phone account and once on a guest. Only the
            // phone account's progress reaches the server, and CheckNavigation gives false for the
            // phone account and true for the guest.
            app.Mira.userManager.SetUserNavigationProgress("tuner1");
            app.Do("wait 2");
            Assert.Contains("tuner1", app.Me.NavigationProgress);
            Assert.False(app.Mira.userManager.me.CheckNavigation("tuner1"));
        }
        using (App app = App.SignedIn())
        {
            app.Mira.userManager.SetUserNavigationProgress("tuner1");
            app.Do("wait 2");
            Assert.Empty(app.Me.NavigationProgress);
            Assert.True(app.Mira.userManager.me.CheckNavigation("tuner1"));
        }
    }

    // The first course's video watched, its practice bought (10 coins) and played to the score screen: the share card opens itself.
    [Fact]
    public void TheSharePromotionPaysTenCoinsOnceAtItsLesson()
    {
        using (App app = App.ByPhone())
        {
            app.ToTodaysCourse();
            // Watches lesson0's video and taps lesson1 twice, the first tap focusing its card and
            // the second buying it. It then closes the video panel and starts the practice, whose
            // score screen opens the share card.
            app.Do("click lesson0/entryItem", "wait 5",
                "click lesson1/entryItem", "wait 2", "click lesson1/entryItem", "wait 5", "click NewMoviePanel(Clone)/_CloseButton", "wait 2",
                "click _MainRect/_Button0", "wait 16");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.SharePanel));

            // Shares the self-opened card, then shares again from the score screen's share button,
            // so the server records two shares.
            app.Do("click SharePanel/shareButton", "wait 5", "click SharePanel/backButton", "wait 2", "click _ShareButton", "wait 3", "click SharePanel/shareButton", "wait 5");
            Assert.Equal(2, app.Server.State.Shares.Count);
            // 30 starting coins minus 10 for the practice plus 10 from the promotion gives 30; the
            // second share adds nothing.
            Assert.Equal(30, app.Mira.userManager.me.pickCoin);
            Assert.Equal(30, app.Me.PickCoin);
        }
    }

    [Fact]
    public void TheSurveyReplacesItsLessonOnceAndIsFlaggedOnTheServer()
    {
        // Marks the first five lessons passed and the first study course enabled, so today's
        // course carries the lesson that the survey replaces.
        using (App app = App.ByPhone(u => { u.Passed.UnionWith(new[] { "g-video-1", "g-practice-1", "g-game-1", "g-practice-2", "g-game-2" }); u.EnabledCourses.Add("g-course-study-1"); }))
        {
            app.ToTodaysCourse();
            app.Do("click lesson2/entryItem", "wait 2");
            Assert.Contains("/OnCancelQuesButton [button]", app.Screen());
            // The server flag is set as soon as the survey is shown, before the learner answers.
            Assert.Equal("true", app.Me.Flags["is20180501Survey"]);

            app.Do("click OnCancelQuesButton", "wait 2");
            // Cancelling logs the questionnaire answer as false, after which the campaign manager
            // no longer offers the survey.
            Assert.Contains(app.Server.State.Logs, l => (string)l["path"] == "event/reactToQuestionnaire" && (string)l["arg_target"] == "false");
            Assert.False(app.Mira.campaignManager.IsMeet_20180501Survey());
        }
    }
}
