using System;
using System.Linq;
using GameServerStandIn;
using JavaStandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Store, coupons, settings and background (J59-J67).
public class StoreSettingsTests
{
    /// <summary>
    /// Passes the given hierarchy path, such as "mainViews/SettingPanel", and the wanted component
    /// type through to UiDriver.FindActive.
    /// </summary>
    private static T Active<T>(string name) where T : Component
    {
        return UiDriver.FindActive<T>(name);
    }

    private static Order[] Orders(App app)
    {
        string me = app.Mira.userManager.me.id;
        return app.Server.State.Orders.Values.Where(o => o.UserId == me).OrderBy(o => o.Created).ToArray();
    }

    [Fact]
    public void GiftBagListsTheProductsAndAnAlipayOrderStaysUnpaid()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click giftbagwidget", "wait 3");
            string screen = app.Screen();
            // The promotion's tab opens first.
            Assert.Contains("_PromotionToggleBP/Text: 优惠活动", screen);
            Assert.Contains("_daoJiShi/shi: 23", screen);
            Assert.Contains("_GuitarToggleBP/Text: 吉他礼包", screen);
            // The payment-way chooser stays hidden until a buy is clicked.
            Assert.DoesNotContain("_ChoiceWay", screen);
            app.Do("click _CourseToggleBP");
            Assert.Contains("_CourseContentBP/price: 限时价: 98元", app.Screen());
            // The tabs are one group: the guitar tab's page takes the course page's place.
            app.Do("click _GuitarToggleBP");
            screen = app.Screen();
            Assert.Contains("_GuitarContentBP/price: 限时价: 198元", screen);
            Assert.DoesNotContain("_CourseContentBP", screen);

            // The test goes back to the course tab so that the order is for pack-course. Choosing
            // Alipay creates the order while the plugin answers unpaid, and the hint shows the
            // text AliPayStatusParser gives for the code 6001.
            app.Do("click _CourseToggleBP", "click _CourseContentBP/OnClickBuy", "click _ChoiceWay/OnClickZhiFuBao", "wait 0.5");

            Order order = Assert.Single(Orders(app));
            Assert.Equal(("pack-course", "alipay", "created"), (order.ProductId, order.Channel, order.Status));
            Assert.Contains("HintImage/Payed/Payed_0: " + AliPayStatusParser.getInfo("6001"), app.Screen());
            // An unpaid order grants nothing, so the balance stays at the starting 30.
            Assert.Equal(30, app.Mira.userManager.me.pickCoin);
        }
    }

    [Fact]
    public void GiftBagBuildsOrdersOnEachChannelsRouteAndStaysOpenWhilePaying()
    {
        // On these channels, buying creates the order on the channel's own route without any
        // _ChoiceWay click, and the order's channel is the platform name paired here. On vivo,
        // below, the WeChat choice is clicked.
        foreach ((string channel, string platform) in new[] { ("mira_huawei", "Huawei"), ("mira_oppo", "Oppo"), ("mira_meizu", "Meizu") })
        {
            using (new Env("MIRA_CHANNEL", channel))
            using (App phone = App.ByPhone())
            {
                phone.Do("click giftbagwidget", "wait 3", "click _CourseToggleBP", "click _CourseContentBP/OnClickBuy", "wait 0.5");
                Assert.Equal(platform, Assert.Single(Orders(phone)).Channel);
            }
        }
        using (new Env("MIRA_CHANNEL", "mira_vivo"))
        using (App app = App.SignedIn())
        {
            app.Do("click giftbagwidget", "wait 3", "click _CourseToggleBP", "click _CourseContentBP/OnClickBuy", "click _ChoiceWay/OnClickWeiXin", "wait 0.5");
            Assert.Equal("Vivo", Orders(app).Last().Channel);

            app.Do("click _GuitarToggleBP", "wait 0.5");
            // Switching tabs logs a switchPurchaseItemTab event whose target is the product of the
            // new tab.
            Assert.Contains(app.Server.State.Logs, l => (string)l["path"] == "event/switchPurchaseItemTab" && (string)l["arg_target"] == "pack-guitar");
            // Closing the gift bag while a purchase is still open brings up a message box that
            // reads 购买未结束.
            Assert.Contains("购买未结束", app.Do("click _GuitarContentBP/OnClickBuy", "click _CloseButton", "wait 1", "show"));
            // That box's _Button1 dismisses it and leaves nothing on screen. The WeChat choice can
            // then still be clicked, so the gift bag stayed open.
            Assert.Empty(app.Do("click messagebox(Clone)/_MainRect/_Button1", "wait 1"));
            app.Do("click _ChoiceWay/OnClickWeiXin", "wait 0.5");
            Assert.Equal(("pack-guitar", "wechat"), (Orders(app).Last().ProductId, Orders(app).Last().Channel));

            // None of the orders was paid, so all of them stay "created" and the coins stay at 30.
            Assert.All(Orders(app), o => Assert.Equal("created", o.Status));
            Assert.Equal(30, app.Mira.userManager.me.pickCoin);
            // With no purchase pending, closing the gift bag returns to TopPanel.
            app.Do("click _CloseButton", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
        }
    }

    [Fact]
    public void PaidGuitarBagOpensTheAddressFormWhichRefusesEmptyFieldsThenFreezes()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click giftbagwidget", "wait 3", "click _GuitarToggleBP", "wait 0.5", "click _GuitarContentBP/detailsBtn", "wait 1");
            Assert.Contains("detailpanel(Clone)/content3Title: 为什么是卡马D1C", app.Screen());
            app.Do("click detailpanel(Clone)/_backBtn", "wait 1");
            Assert.DoesNotContain("_AddressContentAP", app.Screen());
            // The switch is reset in the finally block so that a failing step cannot leave later
            // tests with payments that succeed.
            JavaClass.TestPaymentSucceeds = true;
            try
            {
                app.Do("click _GuitarContentBP/OnClickBuy", "click _ChoiceWay/OnClickZhiFuBao", "wait 0.5");
            }
            finally
            {
                JavaClass.TestPaymentSucceeds = false;
            }
            // Only after the server marks the order paid does the client, 4 seconds later, hold
            // 1030 coins (30 + 1000) and own the study plan product.
            app.Server.State.SetOrderPaid(Orders(app).Single().Id);
            app.Do("wait 4");
            Assert.Equal(1030, app.Mira.userManager.me.pickCoin);
            Assert.True(app.Mira.userManager.me.isStudyPlanProductPurchased);

            // Submitting the empty address form sends no address to the server.
            app.Do("click _SummitButton", "wait 1");
            Assert.Empty(app.Server.State.Users[app.Mira.userManager.me.id].Addresses);
            app.Do("type _NameInput 张三", "type _DetailAddressInput 北京市海淀区1号", "type _PhoneInput 13800000000", "click _SummitButton", "wait 1");
            Assert.Equal("北京市海淀区1号", (string)app.Server.State.Users[app.Mira.userManager.me.id].Addresses.Single()["address"]);
            // After a filled form is sent, the submit button reads 已   提   交.
            Assert.Contains("_SummitButton/_Text: 已   提   交", app.Screen());
        }
    }

    [Fact]
    public void MonthlyCardShowsTheCardsAndItsOrderStaysUnpaidEvenWhenThePluginSaysPaid()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click avatarwidget/Main", "wait 3", "click _PickCoinButton", "wait 3");
            Assert.Contains("BoJin/price: 30元", app.Screen());
            app.Do("click BoJin/OnClickBuyButton", "click KryptonGoldPanel/OnClickZhiFuBao", "wait 0.5");
            // The Alipay order for moon-gold is created but stays unpaid, as in the gift bag.
            Assert.Equal(("moon-gold", "alipay", "created"), (Orders(app).Last().ProductId, Orders(app).Last().Channel, Orders(app).Last().Status));
            Assert.Contains(AliPayStatusParser.getInfo("6001"), app.Screen());

            JavaClass.TestPaymentSucceeds = true;
            try
            {
                app.Do("wait 1", "click BoJin/OnClickBuyButton", "click KryptonGoldPanel/OnClickWeiXin", "wait 0.5");
            }
            finally
            {
                JavaClass.TestPaymentSucceeds = false;
            }
            // Even though the plugin reports success, without SetOrderPaid the hint shows 未付款,
            // every order stays "created" and the balance stays at 30.
            Assert.Contains("HintImage/Payed/Payed_0: 未付款", app.Screen());
            Assert.All(Orders(app), o => Assert.Equal("created", o.Status));
            Assert.Equal(30, app.Mira.userManager.me.pickCoin);
        }
    }

    [Fact]
    public void CouponAddsItsCoinsOnceAndAnEmptyOrUnknownCodeIsRefused()
    {
        using (App app = App.SignedIn())
        {
            // Redeeming MILU100 adds 100 coins, taking the balance from 30 to 130.
            app.Do("click button_setting", "wait 2", "click Exchange", "type inputText MILU100", "click StartExchange", "wait 1");
            Assert.Contains("successResultText: 获得100个拨片币", app.Screen());
            Assert.Equal(130, app.Mira.userManager.me.pickCoin);

            // A code that was already used, an empty code and an unknown code each show the
            // failure text, and the server's balance stays at 130.
            foreach (string code in new[] { "MILU100", "", "NOPE" })
            {
                app.Do("type inputText " + code, "click StartExchange", "wait 1");
                Assert.Contains("faildResultText: 兑换码输入有误或已失效", app.Screen());
            }
            Assert.Equal(130, app.Server.State.Users[app.Mira.userManager.me.id].PickCoin);
        }
    }

    [Fact]
    public void SettingsShowVersionAndAccountTypeAboutOpensAndReturnGoesBack()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click button_setting", "wait 2");
            string screen = app.Screen();
            Assert.Contains("SettingPanel/versionText: " + Application.version, screen);
            // A guest account's type shows as 游客登录.
            Assert.Contains("SettingPanel/accountDescribe: 游客登录", screen);
            app.Do("click About");
            Assert.True(Active<SettingPanel>("mainViews/SettingPanel").aboutGo.activeInHierarchy);
            app.Do("click Evaluate", "click OnClickReturnBtn", "wait 1");
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.TopPanel));
        }
    }

    // J65: the commit button takes no touch until a problem is ticked, so blank feedback is held back.
    [Fact]
    public void FeedbackWaitsForATickedProblemThenSendsItAndShowsTheThanks()
    {
        using (App app = App.SignedIn())
        {
            app.Do("click button_setting", "wait 2");
            SettingPanel panel = Active<SettingPanel>("mainViews/SettingPanel");
            // The commit is clicked twice: once with nothing ticked, and once after playProblem is
            // ticked and unticked again. Neither click sends anything.
            app.Do("click ProblemEvaluate", "click CommitButton", "click playProblem", "click playProblem", "click CommitButton", "wait 1");
            Assert.Empty(app.Server.State.Feedback);

            // Two problems are ticked, and the describe and contact texts are entered. The server
            // receives them as one comma-joined issues string together with the two texts.
            app.Do("click playProblem", "click otherProblem", "type describeText 调音没反应", "click OnDescribeEndEdit",
                "type contactText 13800000000", "click OnContactEndEdit", "click CommitButton", "wait 1");
            var sent = app.Server.State.Feedback.Single();
            Assert.Equal(("弹奏识别不准,其他", "调音没反应", "13800000000"), ((string)sent["issues"], (string)sent["description"], (string)sent["contact"]));
            // After a send, the thanks view shows and the ticks are cleared. A further commit
            // therefore sends nothing, and the server still holds one feedback entry.
            Assert.True(panel.CommitSucceedBack.activeInHierarchy);
            Assert.False(panel.playProblem.isOn);
            app.Do("click CommitButton", "wait 1");
            Assert.Single(app.Server.State.Feedback);
        }
    }

    // J64: each switch mutes its sound and is kept in PlayerPrefs, so the next start stays muted.
    [Fact]
    public void SoundSwitchesMuteAndAreKeptForTheNextStart()
    {
        using (App app = App.SignedIn())
        {
            // The click mutes only the music. The second App shares the persistent folder and the
            // server, so it reads back the kept state from the first.
            app.Do("click button_setting", "wait 2", "click musicToggle");
            Assert.Equal((true, false), (app.Mira.audioManager.MusicMute, app.Mira.audioManager.SFXMute));
            using (App second = new App(app.Persistent, app.Server))
            {
                second.Until(() => second.Screen().Contains("avatarwidget/Main/UserName"));
                second.Do("wait 5", "click button_setting", "wait 2");
                Assert.Contains("musicToggle [toggle off]", second.Screen());
                Assert.Contains("sfxToggle [toggle on]", second.Screen());
            }
        }
    }

    [Fact]
    public void RunningTimeIsLoggedEveryTwoMinutes()
    {
        using (App app = App.SignedIn())
        {
            // Counts the appRunningDuration logs tagged with the signed-in user's logId.
            Func<int> logged = () => app.Server.State.Logs.Count(l => (string)l["path"] == "duration/appRunningDuration" && (string)l["arg_logId"] == app.Mira.userManager.me.logId);
            int before = logged();
            // 121 seconds spans one two-minute period, so exactly one more log is expected.
            app.Do("wait 121");
            Assert.Equal(before + 1, logged());
        }
    }

    [Fact]
    public void WithTheServerDownTheRequestIsRetriedThenTheNetworkErrorBoxShows()
    {
        using (App app = App.SignedIn())
        {
            // With the server stopped, no error box shows after 6 seconds while the request is
            // retried. The box only shows afterwards, which Until waits for.
            app.Server.Stop();
            app.Do("click giftbagwidget", "wait 6");
            Assert.DoesNotContain("网络错误，请检查", app.Screen());
            app.Until(() => app.Screen().Contains("网络错误，请检查"));
        }
    }
}
