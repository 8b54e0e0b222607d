using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs J03 to J15: the version check, the first start, the hot update, the terms and each way of signing in and out.</summary>
public class SignInTests
{
    // J03: the version check shows what the server's version data says; maintenance and a forced update have no way past
    // it but the forced update's download, while an offered one can be passed.
    [Fact]
    public void VersionCheckStopsWhenOfflineAndWaitsForTheUpdateDialog()
    {
        using (App app = StartedWithVersion("isOffline", "offlineDescription", "服务器维护中"))
        {
            string screen = app.Screen();
            Assert.Contains("checkVersion/messageText: 服务器维护中", screen);
            Assert.Contains("checkVersion/offLineGo/Quit [button]", screen);
            Assert.DoesNotContain("_instruments/Guitar", screen);
            Assert.DoesNotContain("UpdateVersion", screen);
        }
        using (App app = StartedWithVersion("forcedUpdate", "forcedUpdateDescription", "请更新到新版本"))
        {
            Assert.Contains("checkVersion/messageText: 请更新到新版本", app.Screen());
            Assert.True(LoginPanel.GetInstance().mandatoryGo.activeSelf);
            Assert.DoesNotContain("_instruments/Guitar", app.Screen());
            Assert.DoesNotContain("NoUpdateVersion", app.Screen());
            // The update button: the package at downloadLink is fetched and handed to the installer.
            app.Do("click mandatoryGo/UpdateVersion", "wait 2");
            Assert.True(File.Exists(Path.Combine(app.Persistent, "miluApp.apk")));
            Assert.Contains("checkVersion/hintText: 开始安装...", app.Screen());
        }
        using (App app = StartedWithVersion("recommendedUpdate", "recommendedUpdateDescription", "有新版本"))
        {
            Assert.True(LoginPanel.GetInstance().optionalGo.activeSelf);
            Assert.DoesNotContain("Quit", app.Screen());
            // The offered update's "not now" button of the prefab goes on to the instrument choice.
            app.Do("click optionalGo/NoUpdateVersion", "wait 1");
            Assert.Contains("_instruments/Guitar [button]", app.Screen());
        }
    }

    // J04: the first start asks for the instrument, keeps it, and the next start does not ask again.
    [Fact]
    public void FirstStartKeepsThePickedInstrument()
    {
        string persistent;
        using (App app = App.Started())
        {
            persistent = app.Persistent;
            app.Do("click Ukulele");
            app.Until(() => app.Screen().Contains("loginBoard/button_visitorLogin [button]"));
            Assert.Equal(Instrument.Ukulele, GlobalData.CurrInstrument);
            Assert.Contains("loginBoard/button_visitorLogin [button]", app.Screen());
            Assert.True(Directory.Exists(Path.Combine(persistent, "ukulele")));
        }
        using (App again = new App(persistent))
        {
            again.Until(() => again.Screen().Contains("loginBoard/button_visitorLogin [button]"));
            Assert.Equal(Instrument.Ukulele, GlobalData.CurrInstrument);
            Assert.DoesNotContain("_instruments/Guitar", again.Screen());
            Assert.Contains("loginBoard/button_visitorLogin [button]", again.Screen());
        }
    }

    // J05: the chosen instrument's bundles come from the bundle server, with the bar filling up and the texts of each stage.
    [Fact]
    public void HotUpdateDownloadsTheBundlesWithItsProgress()
    {
        using (App app = App.Started())
        {
            app.Do("click Guitar");
            RectTransform bar = (RectTransform)LoginPanel.GetInstance().transform.Find("_content/_download/progress");
            Assert.Contains("_download/_text: 资源下载中...", app.Screen());
            List<float> widths = new List<float>();
            for (int i = 0; i < 400 && !app.Screen().Contains("下载完毕"); i++)
            {
                app.Do("wait 0.05");
                Thread.Sleep(5);
                widths.Add(bar.sizeDelta.x);
            }
            Assert.True(app.Screen().Contains("_download/_text: 下载完毕，祝你玩的开心!"), string.Join(",", widths));
            Assert.Equal(100f, widths.Last());
            Assert.Contains(widths, w => w > 0f && w < 100f);
            Assert.Equal(widths.OrderBy(w => w), widths);
            string files = File.ReadAllText(Path.Combine(app.Persistent, "__files.json"));
            Assert.Contains("/guitar/levelsplashes", files);
            Assert.True(File.Exists(Path.Combine(app.Persistent, "guitar", "levelsplashes")));
            Assert.False(Directory.Exists(Path.Combine(app.Persistent, "ukulele")));
        }
    }

    // J06: no login goes out until the terms are accepted.
    [Fact]
    public void LoginWaitsForTheTerms()
    {
        using (App app = App.Started())
        {
            app.Do("click Guitar");
            app.Until(() => app.Screen().Contains("loginBoard/button_visitorLogin [button]"));
            app.Do("click button_visitorLogin", "wait 5");
            Assert.True(LoginPanel.GetInstance().userTermsHintGo.activeSelf);
            Assert.Empty(app.Server.State.Users);
            app.Do("click LoginPanel/OpenUserTerms");
            Assert.True(LoginPanel.GetInstance().userTermsGo.activeSelf);
            app.Do("click LoginPanel/CloseUserTerms");
            Assert.False(LoginPanel.GetInstance().userTermsGo.activeSelf);

            app.Do("click LoginPanel/toggle", "click button_visitorLogin");
            app.Until(() => app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
            Assert.Single(app.Server.State.Users);
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
        }
    }

    // J07: a login loads the profile, mail, attendance and maps, logs its start and end, and the next start signs in with the saved token.
    [Fact]
    public void SignInLoadsTheHomeAndTheNextStartUsesTheSavedToken()
    {
        using (App first = App.SignedIn())
        {
            User user = first.Server.State.Users.Values.Single();
            Assert.Contains("avatarwidget/Main/UserName: " + user.Nickname, first.Screen());
            Assert.Equal(user.Id, first.Mira.userManager.me.id);
            Assert.NotNull(first.Mira.playgroundManager.GetMapData(GlobalData.CurrInstrument + "StudyMap"));
            Assert.False(string.IsNullOrEmpty(EncryptTool.k));
            List<string> loginLogs = first.Server.State.Logs.Where(l => (string)l["path"] == "duration/userLoginLoadingDuration").Select(l => (string)l["logId"]).ToList();
            Assert.Equal(2, loginLogs.Count);
            Assert.Equal(loginLogs[0], loginLogs[1]);
            Assert.Equal(user.Token, PlayerPrefs.GetString("zenvaRelToken"));

            using (App second = new App(first.Persistent, first.Server))
            {
                second.Until(() => second.Screen().Contains("avatarwidget/Main/UserName"));
                Assert.True(second.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
                Assert.Contains("avatarwidget/Main/UserName: " + user.Nickname, second.Screen());
                Assert.Single(second.Server.State.Users);
            }
        }
    }

    // J07, J13: a saved token the server no longer knows fails the login; its "log in again" clears the token.
    [Fact]
    public void UnknownSavedTokenFailsAndLogsOut()
    {
        string persistent;
        using (App first = App.SignedIn())
        {
            persistent = first.Persistent;
        }
        using (App second = new App(persistent))
        {
            second.Until(() => second.Screen().Contains("登录失败"));
            string screen = second.Screen();
            Assert.Contains("_Message: 登录失败", screen);
            Assert.Contains("loginBoard/button_visitorLogin [button]", screen);
            second.Do("click _MainRect/_Button1", "wait 1");
            Assert.Equal("", PlayerPrefs.GetString("zenvaRelToken"));
            Assert.True(second.Mira.canvasManager.CheckTopPanel(MiraPanel.LoginPanel));
        }
    }

    // J08: a guest login makes one account per device and hides the pick coins.
    [Fact]
    public void GuestLoginOpensTheHomeWithoutPickCoins()
    {
        using (App app = App.SignedIn())
        {
            User user = app.Server.State.Users.Values.Single();
            Assert.Equal("visitor:" + SystemInfo.deviceUniqueIdentifier, user.LoginKey);
            Assert.Equal("visitor", PlayerPrefs.GetString("loginType"));
            string screen = app.Screen();
            Assert.Contains("avatarwidget/Main/UserName: " + user.Nickname, screen);
            Assert.DoesNotContain("pickcoinwidget", screen);
        }
    }

    // J09: on the Huawei channel the Huawei button replaces the guest one and signs in with the Huawei account.
    [Fact]
    public void HuaweiLoginOnTheHuaweiChannel()
    {
        using (new Env("MIRA_CHANNEL", "mira_huawei", "MIRA_HUAWEI_OPENID", "hw-7", "MIRA_HUAWEI_NICKNAME", "华为用户"))
        using (App app = OnTheLoginBoard())
        {
            Assert.DoesNotContain("button_visitorLogin", app.Screen());
            app.Do("click ThirdParty/button_HuaWei", "wait 10");
            Assert.Equal("huawei:hw-7", app.Server.State.Users.Values.Single().LoginKey);
            AssertHomeOf(app, "华为用户");
        }
    }

    // J10: WeChat sign-in through ShareSDK with the account the setting names.
    [Fact]
    public void WeChatLogin()
    {
        using (new Env("MIRA_WECHAT_UNIONID", "wx-7", "MIRA_NICKNAME", "微信用户"))
        using (App app = OnTheLoginBoard())
        {
            app.Do("click button_wechatLogin", "wait 10");
            Assert.Equal("wechat:wx-7", app.Server.State.Users.Values.Single().LoginKey);
            AssertHomeOf(app, "微信用户");
        }
    }

    // J11: QQ sign-in through ShareSDK with the account the setting names.
    [Fact]
    public void QQLogin()
    {
        using (new Env("MIRA_QQ_OPENID", "qq-7", "MIRA_NICKNAME", "QQ用户"))
        using (App app = OnTheLoginBoard())
        {
            app.Do("click button_qqLogin", "wait 10");
            Assert.Equal("qq:qq-7", app.Server.State.Users.Values.Single().LoginKey);
            AssertHomeOf(app, "QQ用户");
        }
    }

    // A sign-in service with no account answers a failure: the board stays and nothing reaches the server.
    [Fact]
    public void FailedThirdPartySignInStaysOnTheBoard()
    {
        using (new Env("MIRA_WECHAT_UNIONID", null, "MIRA_QQ_OPENID", null))
        using (App app = OnTheLoginBoard())
        {
            app.Do("click button_wechatLogin", "wait 5", "click button_qqLogin", "wait 5");
            Assert.Empty(app.Server.State.Users);
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.LoginPanel));
            Assert.Contains("loginBoard/button_wechatLogin [button]", app.Screen());
        }
    }

    // J12: a phone number of the wrong length and a wrong code are refused; the code sent by the server signs in.
    [Fact]
    public void PhoneLoginWithTheSmsCode()
    {
        using (App app = OnTheLoginBoard())
        {
            app.Do("click button_getSMSCode", "wait 1", "type input_phoneNum 1380000", "click button_getSMSCode", "wait 1");
            Assert.Empty(app.Server.State.SentSmsCodes);
            Assert.Contains("button_getSMSCode [button]", app.Screen());

            app.Do("type input_phoneNum 13800000000", "click button_getSMSCode", "wait 2");
            Assert.Equal("2468", app.Server.State.SentSmsCodes["+8613800000000"]);
            Assert.Contains("Text_smsCodeMask: 58秒后重新获取", app.Screen());
            Assert.DoesNotContain("button_getSMSCode [button]", app.Screen());

            app.Do("type input_smsCode 1111", "click button_phoneLogin", "wait 5");
            Assert.Empty(app.Server.State.Users);
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.LoginPanel));

            app.Do("type input_smsCode 2468", "click button_phoneLogin", "wait 10");
            Assert.Equal("phone:+8613800000000", app.Server.State.Users.Values.Single().LoginKey);
            Assert.Equal("phone", PlayerPrefs.GetString("loginType"));
            AssertHomeOf(app, app.Server.State.Users.Values.Single().Nickname);
        }
    }

    // The resend countdown gives the button back after 60 seconds.
    [Fact]
    public void SmsResendCountdownGivesTheButtonBack()
    {
        using (App app = OnTheLoginBoard())
        {
            app.Do("type input_phoneNum 13800000000", "click button_getSMSCode", "wait 30");
            Assert.Contains("秒后重新获取", app.Screen());
            Assert.DoesNotContain("button_getSMSCode [button]", app.Screen());
            app.Do("wait 31");
            Assert.Contains("button_getSMSCode [button]", app.Screen());
            Assert.DoesNotContain("Text_smsCodeMask", app.Screen());
        }
    }

    // J13: logging out in the settings clears the saved token, so the next start shows the login board.
    [Fact]
    public void LogOutClearsTheSavedToken()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click button_setting", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.SettingPanel));
            app.Do("click SettingPanel/LogOut");
            app.Until(() => app.Screen().Contains("loginBoard/button_visitorLogin [button]"));
            Assert.Equal("", PlayerPrefs.GetString("zenvaRelToken"));
            Assert.Null(app.Mira.userManager.me);

            using (App again = new App(app.Persistent, app.Server))
            {
                again.Until(() => again.Screen().Contains("loginBoard/button_visitorLogin [button]"));
                Assert.True(again.Mira.canvasManager.CheckTopPanel(MiraPanel.LoginPanel));
            }
        }
    }

    // J14: the back key asks before quitting; cancel keeps the app, confirm quits.
    [Fact]
    public void BackKeyAsksBeforeQuitting()
    {
        using (App app = App.SignedIn())
        {
            app.Do("key Escape", "wait 1");
            Assert.Contains("_Message: 确定退出迷鹿音乐吗", app.Screen());
            app.Do("key Escape", "click _MainRect/_Button0", "wait 1");
            Assert.DoesNotContain("确定退出迷鹿音乐吗", app.Screen());
            Assert.False(EngineLoop.QuitRequested);

            app.Do("key Escape", "wait 1", "click _MainRect/_Button1");
            Assert.True(EngineLoop.QuitRequested);
        }
    }

    // J15: a start from a notification goes where its type says, the play map or one of its albums, once the home screen is
    // up and the first guide is done (a returning phone account of the server's seed has done it); an unknown type stays
    // home, under the gift bag offered to that account.
    [Fact]
    public void NotificationOpensItsTarget()
    {
        foreach ((string type, MiraPanel top, string album) in new[] { ("locateToPlayMapPanel", MiraPanel.PlayMapPanel, null),
            ("locateToPinWeiGuDian", MiraPanel.PlayCoursePanel, "流行金曲"), ("locateToWanZhuanYaoGun", MiraPanel.PlayCoursePanel, "玩转摇滚"),
            ("locateToQinXingMinYao", MiraPanel.PlayCoursePanel, "清新民谣"), ("locateToYingShiGeQu", MiraPanel.PlayCoursePanel, "影视歌曲"),
            ("locateToNowhere", MiraPanel.GiftBagPanel, null) })
        {
            using (new Env("MIRA_NOTIFICATION_TYPE", type))
            using (App app = OnTheLoginBoard())
            {
                app.Do("type input_phoneNum 13900000000", "click button_getSMSCode", "wait 2", "type input_smsCode 1234", "click button_phoneLogin", "wait 15");
                app.Until(() => app.Mira.canvasManager.CheckTopPanel(top));
                if (album != null)
                {
                    Assert.Contains("PlayCoursePanel/courseTitleText: " + album, app.Screen());
                }
            }
        }
    }

    private static App StartedWithVersion(string flag, string descriptionField, string description)
    {
        App app = new App();
        app.Server.State.Seed["version"][flag] = true;
        app.Server.State.Seed["version"][descriptionField] = description;
        // A file the server stand-in serves stands for the package.
        app.Server.State.Seed["version"]["downloadLink"] = "http://127.0.0.1:" + app.Server.Port + "/bundles/android/__files.json";
        app.Do("wait 10");
        return app;
    }

    // A first start on the guitar with the terms accepted, on the login board.
    private static App OnTheLoginBoard()
    {
        App app = App.Started();
        app.Do("click Guitar");
        app.Until(() => app.Screen().Contains("loginBoard/button_visitorLogin [button]") || app.Screen().Contains("button_HuaWei [button]"));
        app.Do("click LoginPanel/toggle");
        return app;
    }

    private static void AssertHomeOf(App app, string nickname)
    {
        Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
        string screen = app.Screen();
        Assert.Contains("avatarwidget/Main/UserName: " + nickname, screen);
        Assert.Contains("TopPanel/pickcoinwidget: " + app.Server.State.Seed["initialPickCoin"], screen);
    }
}
