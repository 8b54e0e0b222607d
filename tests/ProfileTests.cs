using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    /// <summary>
    /// Returns an App already on the profile panel; the optional hook gets the signed-in app before
    /// the avatar is clicked.
    /// </summary>
    private static App OnProfile(Action<App> beforeOpening = null)
    {
        App app = App.SignedIn();
        try
        {
            // The hook runs before the click so that anything it seeds on the server is what the
            // panel loads when it opens.
            beforeOpening?.Invoke(app);
            app.Do("click avatarwidget/Main", "wait 5");
            return app;
        }
        catch
        {
            // If opening fails, the caller never receives the App and its using block never runs,
            // so it is disposed here before the exception is rethrown.
            app.Dispose();
            throw;
        }
    }

    [Fact]
    public void ProfileShowsThePerformanceTheServerHolds()
    {
        using (App app = OnProfile(a =>
        {
            User me = a.Me;
            // 135 * 60 seconds is 8100, shown below as 2 h 15 min; the best score of 0.75 is shown
            // as pitch 75.
            me.ActiveTime.Add((DateTime.Now, 135 * 60));
            me.BestScores["some-practice"] = 0.75f;
            // One other account has 200 minutes and one has none, so this user ranks second of
            // three, which the panel shows as beyond 50%.
            a.Server.State.Login("visitor:more", null).ActiveTime.Add((DateTime.Now, 200 * 60));
            a.Server.State.Login("visitor:less", null);
        }))
        {
            string screen = app.Screen();
            Assert.Contains("ProfilePanel/_TimeText: <size=74>2</size>h<size=74>15</size>min", screen);
            Assert.Contains("ProfilePanel/_PitchText: 75", screen);
            Assert.Contains("ProfilePanel/_RankText: 第  <size=74>2</size>  名", screen);
            Assert.Contains("ProfilePanel/_BeyondText: 超越了50%的音雄", screen);
        }
    }

    [Fact]
    public void NewNicknameSticksOnTheServerAndShowsOnTheNextStart()
    {
        using (App app = OnProfile())
        {
            app.Do("click _ChangeNameButton", "type _ChangeNameInput 小明", "wait 3");
            Assert.Contains("ProfilePanel/_UserNameText: 小明", app.Screen());
            Assert.Equal("小明", app.Me.Nickname);

            // A second App on the same persistent folder and server acts as the next start of the
            // app, so the name must come back from the server or the saved data.
            using (App next = new App(app.Persistent, app.Server))
            {
                next.Do("wait 10");
                Assert.Contains("avatarwidget/Main/UserName: 小明", next.Screen());
            }
        }
    }

    [Fact]
    public void NicknameRefusesAnEmptyNameAndAFourthChangeInADay()
    {
        using (App app = OnProfile())
        {
            // Typing nothing leaves the input open, and the assertion below checks that no change
            // was counted.
            app.Do("click _ChangeNameButton", "type _ChangeNameInput", "wait 3");
            Assert.Contains("ProfilePanel/_ChangeNameInput [input]", app.Screen());
            Assert.Equal(0, app.Me.NicknameChanges);

            // Three names go through, with the change button reopening the input before each one;
            // after the third, no changes remain for the day.
            app.Do("type _ChangeNameInput 一", "wait 3", "click _ChangeNameButton", "type _ChangeNameInput 二", "wait 3",
                "click _ChangeNameButton", "type _ChangeNameInput 三", "wait 3", "click _ChangeNameButton");
            Assert.Contains("今日剩余改名0次", app.Screen());
            // A fourth name is refused with the daily limit message, and both the panel and the
            // server keep 三.
            app.Do("type _ChangeNameInput 四", "wait 3");
            string screen = app.Screen();
            Assert.Contains("messagebox(Clone)/_MainRect/_Message: 已达到今日改名上限", screen);
            Assert.Contains("ProfilePanel/_UserNameText: 三", screen);
            Assert.Equal("三", app.Me.Nickname);
        }
    }

    [Fact]
    public void AlbumPhotoIsUploadedAsTheNewAvatar()
    {
        // A unique file name keeps runs apart; the environment variable points the album choice at
        // this 2x2 PNG, and the test expects its exact bytes on the server.
        string photo = Path.Combine(Path.GetTempPath(), "profile-photo-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(photo, new Texture2D(2, 2).EncodeToPNG());
        Environment.SetEnvironmentVariable("MIRA_PHOTO_FILE", photo);
        try
        {
            using (App app = OnProfile())
            {
                app.Do("click _AvatarWidget/Avatar", "wait 1", "click SelectBoard/Album", "wait 3");
                Assert.Equal(File.ReadAllBytes(photo), app.Me.AvatarBytes);
                Assert.NotNull(app.Mira.userManager.me.AvatarTex);
            }
        }
        finally
        {
            // Cleared and deleted in finally so a failed assertion doesn't leave the variable set
            // or the file behind for other tests.
            Environment.SetEnvironmentVariable("MIRA_PHOTO_FILE", null);
            File.Delete(photo);
        }
    }

    [Fact]
    public void SharingTheWeeksPracticeTimeIsRecordedOnTheServer()
    {
        // 75 * 60 seconds today becomes 1 h 15 min on the weekly card.
        using (App app = OnProfile(a => a.Me.ActiveTime.Add((DateTime.Now, 75 * 60))))
        {
            app.Do("click _RankWeekly", "wait 2");
            string card = app.Screen();
            Assert.Contains("ProfileSharePanel/practiceTypeText: 本周练习", card);
            Assert.Contains("ProfileSharePanel/practiceTimeText: <size=84>1</size>h<size=84>15</size>min", card);

            app.Do("click shareButton", "wait 3");
            Assert.True(File.Exists(Path.Combine(app.Persistent, "ScreenShot.png")));
            Assert.Equal("practiceTimeThisWeekFromProfile", (string)app.Server.State.Shares.Single()["targetDestination"]);
        }
    }

    [Fact]
    public void TheTotalCardShowsLifetimeTimeAndSharesAsTotal()
    {
        // The entry is dated eight days back, and the total card still counts its 90 minutes as 1
        // h 30 min.
        using (App app = OnProfile(a => a.Me.ActiveTime.Add((DateTime.Now.AddDays(-8), 90 * 60))))
        {
            app.Do("click _RankTotal", "wait 2");
            string card = app.Screen();
            Assert.Contains("ProfileSharePanel/practiceTypeText: 累计练习", card);
            Assert.Contains("ProfileSharePanel/practiceTimeText: <size=84>1</size>h<size=84>30</size>min", card);

            app.Do("click shareButton", "wait 3", "click backButton", "wait 1");
            Assert.Equal("practiceTimeTotalFromProfile", (string)app.Server.State.Shares.Single()["targetDestination"]);
            // Back from the share card returns to the profile panel, not the home screen.
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.ProfilePanel));
        }
    }

    [Fact]
    public void SwitchingToUkuleleDownloadsItsBundlesAndBackLoadsItsMaps()
    {
        using (App app = OnProfile())
        {
            // A directory at the bundle's file path makes writing that bundle fail.
            string image = Path.Combine(app.Persistent, "ukulele", "shareimage10");
            Assert.False(File.Exists(image));
            // A bundle that can't be written ends the download with an error; the next tap fetches it.
            Directory.CreateDirectory(image);
            // Standard error is captured to read the download error and restored in finally, so
            // later tests keep writing to the real stream.
            TextWriter stderr = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                app.Do("click ukuleleBtn", "wait 10");
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("[hotupdate] down load error:", log.ToString());
            // After the failed download the instrument stays on guitar.
            Assert.Equal(Instrument.Guitar, GlobalData.CurrInstrument);
            // With the blocking directory removed, the same tap downloads the bundle and switches
            // to ukulele.
            Directory.Delete(image);
            app.Do("click ukuleleBtn", "wait 10");
            Assert.True(File.Exists(image));
            Assert.Equal(Instrument.Ukulele, GlobalData.CurrInstrument);
            Assert.Contains("_instruments/guitarBtn [button]", app.Screen());

            // A map list the server fails to give shows the error, and back can be tried again.
            System.Text.Json.Nodes.JsonObject ukulele = app.Server.State.Content["instruments"]["Ukulele"].AsObject();
            System.Text.Json.Nodes.JsonNode maps = ukulele["maps"];
            ukulele.Remove("maps");
            app.Do("click _BackButton", "wait 5");
            Assert.Contains("messagebox(Clone)/_MainRect/_Message: 未知错误，请重试", app.Screen());
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.ProfilePanel));
            ukulele["maps"] = maps;
            // After dismissing the message and restoring the maps, back loads the ukulele study
            // map and leaves for the home screen.
            app.Do("click messagebox(Clone)/_MainRect/_Button1", "click _BackButton", "wait 5");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
            Assert.Equal("u-map-study", app.Mira.playgroundManager.GetMapData("UkuleleStudyMap").id);
        }
    }

    [Fact]
    public void BackWithTheSameInstrumentReturnsToTheLastPanel()
    {
        using (App app = OnProfile())
        {
            // With the instrument unchanged, back returns to the home screen the profile was
            // opened from.
            app.Do("click _BackButton", "wait 2");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
            Assert.Equal(Instrument.Guitar, GlobalData.CurrInstrument);
        }
    }

    [Fact]
    public void MusicCellButtonOpensTheIntroAndItsCloseButtonRemovesIt()
    {
        using (App app = OnProfile())
        {
            app.Do("click _MusicCellButton", "wait 1");
            Assert.Contains("ProfilePanel/musiccellintropanel(Clone)/_CloseButton [button]", app.Screen());
            app.Do("click musiccellintropanel(Clone)/_CloseButton", "wait 1");
            Assert.DoesNotContain("musiccellintropanel", app.Screen());
        }
    }

    [Fact]
    public void ReferralButtonShowsOnlyForAnEligibleUser()
    {
        using (App app = OnProfile())
        {
            // A fresh user has no referrals, so the button is absent; one referral is enough below
            // to show it.
            Assert.DoesNotContain("ProfilePanel/_refundBtn", app.Screen());
        }
        using (App app = OnProfile(a => a.Me.ReferralCount = 1))
        {
            Assert.Contains("ProfilePanel/_refundBtn [button]", app.Screen());
        }
    }

    // J51: the panel shows the referred friends and the cash; an empty account sends nothing, a filled one asks to cash out;
    // with nothing left, withdraw gives way to the invite button for two seconds.
    [Fact]
    public void ReferralPanelCashesOutToTheTypedAccount()
    {
        // The tuple sets two referred friends (shown as 02) and 30 yuan waiting in a single
        // assignment.
        using (App app = OnProfile(a => (a.Me.ReferralCount, a.Me.CashWaiting) = (2, 30)))
        {
            app.Do("click _refundBtn", "wait 3");
            Assert.Contains("refundpanel(Clone)/_cashTxt: 帐户余额:30元", app.Screen());
            Assert.Contains("_status/_share/_numberTxt: 02", app.Screen());
            Assert.DoesNotContain("_withdrawNowBtn", app.Screen());

            // With no account typed, withdrawing sends nothing and the 30 yuan stays waiting.
            app.Do("click _withdrawBtn", "wait 1", "click _withdrawNowBtn", "wait 2");
            Assert.Equal(30, app.Me.CashWaiting);
            // With an account typed, the whole 30 moves from waiting to reviewing and the account
            // is stored.
            app.Do("type _aliAccount pay@example.com", "click _withdrawNowBtn", "wait 3");
            Assert.Equal((0, 30, "pay@example.com"), (app.Me.CashWaiting, app.Me.CashReviewing, app.Me.AlipayAccount));
            Assert.Contains("_reviewing/_refundingTxt: 正在提现:30元", app.Screen());

            app.Do("click _withdrawBtn", "wait 1");
            Assert.DoesNotContain("_withdrawBtn", app.Screen());
            // After the two seconds pass, the withdraw button is back.
            app.Do("wait 2");
            Assert.Contains("_status/_withdraw/_withdrawBtn [button]", app.Screen());
        }
    }
}
