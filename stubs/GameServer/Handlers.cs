// Stand-in for the back end's API: one handler per path the app's requests use, each computing its payload from the request and the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public static class Handlers
    {
        private const string NullStr = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        private static readonly string[] WeekDays = { "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "sunday" };
        private static readonly byte[] Png = GameServer.BlankPng();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static Dictionary<string, Func<Request, object>> Build(ServerState s)
        {
            Dictionary<string, Func<Request, object>> r = new Dictionary<string, Func<Request, object>>();

            // Start, version, key and loading images.
            r["versionServer/getVersionInfoV2"] = q => s.Seed["version"].DeepClone();
            r["staticFile/createOneLog"] = q => new JsonObject { ["lodId"] = Convert.ToHexString(Encoding.UTF8.GetBytes((string)s.Seed["encryptKey"])).ToLowerInvariant() };
            r["localResources/list"] = q => new JsonObject { ["localResources"] = new JsonArray(new JsonObject { ["filename"] = "loading1", ["link"] = q.Base + "/images/loading1.png", ["updated"] = "2018-05-01" }) };
            r["images/*"] = q => new Reply { Body = Png, ContentType = "image/png" };

            // Logins: each makes or finds the user and hands out a fresh token.
            r["user/login/visitor"] = q => Token(s.Login("visitor:" + q["visitorId"], null));
            r["user/login/wechat"] = q => Token(s.Login("wechat:" + q["openid"], null));
            r["user/login/androidWechat"] = q => Token(s.Login("wechat:" + q["wechatUnionId"], q["nickname"], q["avatar"], q["province"], q["sex"]));
            r["user/login/qq"] = q => Token(s.Login("qq:" + q["openid"], q["nickname"], q["avatar"], q["province"], q["sex"]));
            r["user/login/huawei"] = q => Token(s.Login("huawei:" + q["openid"], q["nickname"], q["avatar"], null, q["sex"]));
            r["user/createPhoneUser"] = q =>
            {
                JsonObject codes = s.Seed["smsCodes"].AsObject();
                string code = (string)(codes[q["phone"] ?? ""] ?? codes["*"]);
                s.SentSmsCodes[q["areaCode"] + q["phone"]] = code;
                Console.WriteLine("[server] SMS code for " + q["areaCode"] + " " + q["phone"] + ": " + code);
                return new JsonObject();
            };
            r["user/checkSMSCode"] = q =>
            {
                string sent;
                if (!s.SentSmsCodes.TryGetValue(q["areaCode"] + q["phone"], out sent) || sent != q["smsCode"])
                {
                    throw new Refused("wrong SMS code");
                }
                return Token(s.Login("phone:" + q["areaCode"] + q["phone"], null));
            };

            // The user.
            r["user/profile"] = q =>
            {
                User u = s.FindByToken(q["token"]);
                if (u == null)
                {
                    throw new Refused("unknown token", 401);
                }
                return Profile(s, u, q["instrumentName"]);
            };
            r["user/updateNicknameById"] = q =>
            {
                User u = s.UserById(q["userId"]);
                string name = (q["nickname"] ?? "").Trim();
                if (name.Length == 0 || name == NullStr)
                {
                    throw new Refused("empty nickname");
                }
                if (u.NicknameChangeDay != DateTime.Today)
                {
                    u.NicknameChangeDay = DateTime.Today;
                    u.NicknameChanges = 0;
                }
                if (u.NicknameChanges >= (int)s.Seed["nicknameChangesPerDay"])
                {
                    throw new Refused("nickname changed too often today");
                }
                u.NicknameChanges++;
                u.Nickname = name;
                return new JsonObject { ["nickname"] = name };
            };
            r["user/uploadAvatarById"] = q =>
            {
                User u = s.UserById(q["userId"]);
                u.AvatarBytes = q.Files.Values.First();
                u.Avatar = q.Base + "/avatars/" + u.Id + "?v=" + s.NewId("a");
                return new JsonObject { ["avatar"] = u.Avatar };
            };
            r["avatars/*"] = q =>
            {
                User u = s.UserById(q.Path.Substring("avatars/".Length));
                return new Reply { Body = u.AvatarBytes ?? Png, ContentType = "image/png" };
            };
            r["user/addFlagToUser"] = q =>
            {
                s.UserById(q["userId"]).Flags["is" + q["flagType"]] = q["payload"];
                return new JsonObject();
            };
            r["user/setUserNavigationProgressArray"] = q => AddNavigation(s.UserById(q["userId"]), q["navigationProgress"]);
            r["user/setUserNavigationProgress"] = q => AddNavigation(s.UserById(q["userId"]), q["navigationProgress"]);
            r["user/setUserPaidStatus"] = q =>
            {
                User u = s.UserById(q["userId"]);
                u.Paid = q["paid"] == "true";
                return new JsonObject { ["paid"] = u.Paid ? "true" : "false" };
            };
            r["user/myPerformance"] = q => Performance(s, s.UserById(q["userId"]), q["instrumentName"]);

            // Maps, courses, lessons, levels.
            r["map/list"] = q => new JsonObject { ["maps"] = new JsonArray(s.Instrument(q["instrumentName"])["maps"].AsArray().Select(m => (JsonNode)new JsonObject { ["_id"] = (string)m["_id"], ["name"] = (string)m["name"] }).ToArray()) };
            r["course/listByMapIdWithUnlock"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonObject map = s.FindMap(q["mapId"]);
                JsonArray courses = map["courses"].AsArray();
                JsonArray list = new JsonArray();
                for (int i = 0; i < courses.Count; i++)
                {
                    JsonObject c = courses[i].AsObject();
                    list.Add(new JsonObject
                    {
                        ["_id"] = (string)c["_id"], ["chineseName"] = (string)c["chineseName"], ["type"] = (string)c["type"], ["order"] = i.ToString(),
                        ["isEnabled"] = Str(s.CourseEnabled(u, map, c, i)), ["pickCoinRequirement"] = (int?)c["pickCoinRequirement"] ?? 0,
                        ["isPurchased"] = u.Purchased.Contains((string)c["_id"]), ["isPaid"] = (bool?)c["isPaid"] ?? false
                    });
                }
                return new JsonObject { ["_id"] = (string)map["_id"], ["name"] = (string)map["name"], ["chineseName"] = (string)map["chineseName"], ["courses"] = list };
            };
            r["course/listOneWithUnlock"] = q =>
            {
                User u = s.UserById(q["userId"]);
                (JsonObject map, JsonObject c, int order) = s.FindCourse(q["courseId"]);
                JsonArray lessons = c["contents"].AsArray();
                JsonArray list = new JsonArray();
                for (int i = 0; i < lessons.Count; i++)
                {
                    JsonObject l = lessons[i].AsObject();
                    string id = (string)l["_id"];
                    float best;
                    int times;
                    list.Add(new JsonObject
                    {
                        ["_id"] = id, ["name"] = (string)l["name"] ?? id, ["chineseName"] = (string)l["chineseName"], ["isEnabled"] = Str(s.LessonEnabled(u, map, c, order, i)),
                        ["contentType"] = (string)l["contentType"], ["order"] = i.ToString(), ["description"] = (string)l["description"],
                        ["highestScore"] = (u.BestScores.TryGetValue(id, out best) ? best : 0f).ToString("0.###", Inv), ["videoLength"] = (string)l["videoLength"] ?? "0",
                        ["isPurchased"] = Str(u.Purchased.Contains(id)), ["isPaid"] = Str((bool?)l["isPaid"] ?? false), ["hardness"] = (string)l["hardness"] ?? "1",
                        ["payload"] = (string)l["payload"] ?? "", ["practiceTimes"] = (u.PracticeTimes.TryGetValue(id, out times) ? times : 0).ToString(),
                        ["pickCoinRequirement"] = ((int?)l["pickCoinRequirement"] ?? 0).ToString()
                    });
                }
                return new JsonObject
                {
                    ["_id"] = (string)c["_id"], ["name"] = (string)c["_id"], ["chineseName"] = (string)c["chineseName"], ["type"] = (string)c["type"], ["contents"] = list,
                    ["spoilerTitle"] = (string)c["spoilerTitle"] ?? "", ["spoilerDescription"] = (string)c["spoilerDescription"] ?? ""
                };
            };
            r["course/listOneContentByContentInfo"] = q =>
            {
                JsonObject l = s.FindLesson(q["contentId"]).Lesson;
                JsonObject o = new JsonObject { ["_id"] = (string)l["_id"], ["name"] = (string)l["_id"], ["chineseName"] = (string)l["chineseName"] };
                if (l["mp3"] != null)
                {
                    o["mp3"] = new JsonObject { ["_id"] = (string)l["mp3"] };
                    o["tablature"] = new JsonObject { ["_id"] = (string)l["tablature"] };
                }
                return o;
            };
            r["course/purchaseOne"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonObject c = s.FindCourse(q["courseId"]).Course;
                return Purchase(s, u, (string)c["_id"], (int?)c["pickCoinRequirement"] ?? 0);
            };
            r["practice/purchaseOne"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonObject l = s.FindLesson(q["practiceId"]).Lesson;
                return Purchase(s, u, (string)l["_id"], (int?)l["pickCoinRequirement"] ?? 0);
            };
            r["game/listOneById"] = q =>
            {
                JsonObject l = s.FindLesson(q["gameId"]).Lesson;
                return new JsonObject { ["_id"] = (string)l["_id"], ["name"] = (string)l["chineseName"], ["payload"] = l["game"]?.DeepClone() ?? new JsonObject { ["timer"] = 60, ["chords"] = new JsonArray() } };
            };
            r["level/list"] = q =>
            {
                string inst = Inst(q["instrumentName"]);
                return new JsonObject { ["levels"] = new JsonArray(s.Instrument(inst)["levels"].AsArray().Select(l => (JsonNode)new JsonObject
                {
                    ["_id"] = (string)l["_id"], ["name"] = (string)l["name"], ["__v"] = "0", ["weight"] = ((int)l["weight"]).ToString(), ["description"] = (string)l["description"],
                    ["chineseName"] = (string)l["chineseName"], ["created"] = "2018-01-01T00:00:00.000Z",
                    ["courses"] = new JsonArray(l["courses"].AsArray().Select(id => { (JsonObject m, JsonObject c, int o) = s.FindCourse((string)id); return (JsonNode)new JsonObject { ["courseId"] = (string)c["_id"], ["name"] = (string)c["_id"], ["order"] = o.ToString(), ["_id"] = (string)c["_id"], ["chineseName"] = (string)c["chineseName"] }; }).ToArray())
                }).ToArray()) };
            };

            // Files.
            r["staticFile/downloadStaticFile"] = q => new Reply { Body = File.ReadAllBytes(StaticFile(s, q["staticFileId"])) };
            r["staticFile/downloadStaticFileE"] = q =>
            {
                byte[] bytes = File.ReadAllBytes(StaticFile(s, q["staticFileId"]));
                byte[] key = Encoding.UTF8.GetBytes((string)s.Seed["encryptKey"] + bytes.Length);
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] ^= key[i % key.Length];
                }
                return new Reply { Body = bytes };
            };
            r["staticFile/videoWithProtectedURL"] = q => new JsonObject { ["protectedUrl"] = q.Base + "/video/" + q["staticFileId"] + ".mp4?exp=" + q["expTime"] };
            r["video/*"] = q => new Reply { Body = File.ReadAllBytes(Path.Combine(s.FilesDir, "video.mp4")), ContentType = "video/mp4" };

            // Progress and practice.
            r["progress/createOne"] = q => Progress(s, q);
            r["practiceTimesLog/createOne"] = q => new JsonObject();
            r["activeTime/createOneActiveTime"] = q =>
            {
                User u = s.UserById(q["userId"]);
                int seconds;
                int.TryParse(q["duration"], out seconds);
                u.ActiveTime.Add((DateTime.Now, seconds));
                s.BumpQuests(u, "activeTimePerDay", seconds / 60);
                return new JsonObject();
            };
            r["practice/leaderboardOfOnePractice"] = q => Leaderboard(s, s.UserById(q["userId"]), q["practiceId"], Inst(q["instrumentName"]));
            r["lastWord/createOne"] = q =>
            {
                JsonObject w = new JsonObject
                {
                    ["userId"] = q["userId"], ["practiceId"] = q["practiceId"], ["practiceProgress"] = q["practiceProgress"], ["payload"] = q["payload"], ["lastWordType"] = q["lastWordType"],
                    ["sentimentNegative"] = "false", ["sensitivePolitics"] = "false", ["sensitivePornography"] = "false", ["deleted"] = "false", ["approved"] = "true"
                };
                s.LastWords.Add(w);
                return w.DeepClone();
            };
            r["lastWord/listByPracticeIdFake"] = q =>
            {
                int count = int.TryParse(q["count"], out count) ? count : 10;
                Func<string, JsonArray> pick = t => new JsonArray(s.LastWords.Where(w => (string)w["lastWordType"] == t && ((string)w["practiceId"] == null || (string)w["practiceId"] == q["practiceId"]))
                    .Reverse().Take(count).Select(w => (JsonNode)new JsonObject
                    {
                        ["userId"] = (string)w["userId"], ["userAvatar"] = s.Users.ContainsKey((string)w["userId"]) ? s.Users[(string)w["userId"]].Avatar : "",
                        ["practiceProgress"] = (string)w["practiceProgress"], ["lastWordType"] = t, ["payload"] = (string)w["payload"], ["avatarFrame"] = "0"
                    }).ToArray());
                return new JsonObject { ["successLastWord"] = pick("success"), ["failLastWord"] = pick("fail") };
            };

            // Study plan.
            r["studyPlan/listOneByNameAndUserId"] = q => StudyPlan(s, s.UserById(q["userId"]), q["name"]);
            r["studyPlan/createOneShareActivity"] = q =>
            {
                User u = s.UserById(q["userId"]);
                int day;
                if (int.TryParse(q["day"], out day))
                {
                    u.CheckedInPlanDays.Add(day);
                }
                s.BumpQuests(u, "initOneShareActivity", 1);
                return new JsonObject { ["logId"] = s.NewId("share") };
            };

            // Attendance.
            r["attendance/listWeeklyHistoryByUserId"] = q =>
            {
                User u = s.UserById(q["userId"]);
                DateTime monday = DateTime.Today.AddDays(-DayIndex(DateTime.Today));
                JsonObject week = new JsonObject();
                for (int i = 0; i < 7; i++)
                {
                    week[WeekDays[i]] = new JsonObject { ["isAttended"] = Str(u.Attendance.Contains(monday.AddDays(i))), ["rewardAmount"] = ((int)s.Seed["attendanceRewards"][i]).ToString() };
                }
                return new JsonObject { ["weeklyHistory"] = week, ["dayOfWeek"] = (DayIndex(DateTime.Today) + 1).ToString() };
            };
            r["attendance/createOne"] = q =>
            {
                User u = s.UserById(q["userId"]);
                long ts;
                DateTime day = long.TryParse(q["targetTimestamp"], out ts) ? (ts > 100000000000 ? DateTimeOffset.FromUnixTimeMilliseconds(ts) : DateTimeOffset.FromUnixTimeSeconds(ts)).LocalDateTime.Date : DateTime.Today;
                if (day != DateTime.Today || !u.Attendance.Add(day))
                {
                    throw new Refused("already attended");
                }
                int reward = (int)s.Seed["attendanceRewards"][DayIndex(day)];
                u.PickCoin += reward;
                return new JsonObject { ["reward"] = reward.ToString() };
            };

            // Daily quests.
            r["dailyQuest/listCurrentDailyQuestsByUserId"] = q =>
            {
                User u = s.UserById(q["userId"]);
                if (u.QuestDay != DateTime.Today && q["shouldAssignNewDailyQuest"] != "false")
                {
                    u.QuestDay = DateTime.Today;
                    u.Quests = s.Seed["dailyQuests"].AsArray().Take(3).Select(d => new QuestAssign { Id = s.NewId("dq"), Quest = d.AsObject() }).ToList();
                }
                return Quests(u);
            };
            r["dailyQuest/replaceOneDailyQuest"] = q =>
            {
                User u = s.UserById(q["userId"]);
                QuestAssign a = u.Quests.FirstOrDefault(x => x.Id == q["dailyQuestAssignId"]);
                JsonObject spare = s.Seed["dailyQuests"].AsArray().Select(d => d.AsObject()).FirstOrDefault(d => u.Quests.All(x => x.Quest != d));
                if (a == null || !a.Replaceable || a.Redeemed || spare == null)
                {
                    throw new Refused("quest cannot be replaced");
                }
                u.Quests[u.Quests.IndexOf(a)] = new QuestAssign { Id = s.NewId("dq"), Quest = spare, Replaceable = false };
                return Quests(u);
            };
            r["dailyQuest/redeemOneDailyQuestAssign"] = q =>
            {
                User u = s.UserById(q["userId"]);
                QuestAssign a = u.Quests.FirstOrDefault(x => x.Id == q["dailyQuestAssignId"]);
                if (a == null || a.Redeemed || a.Progress < (int)a.Quest["targetProgress"])
                {
                    throw new Refused("quest not redeemable");
                }
                a.Redeemed = true;
                u.PickCoin += int.Parse((string)a.Quest["rewardAmount"]);
                return new JsonObject { ["userAssetsInfo"] = Assets(u, "Guitar") };
            };

            // Mail.
            r["mail/listAllUnreadAnnouncementsByUserId"] = q =>
            {
                User u = s.UserById(q["userId"]);
                return new JsonObject { ["announcements"] = new JsonArray(s.Seed["mails"].AsArray().Where(m => !u.ReadMails.Contains((string)m["_id"])).Select(m => (JsonNode)new JsonObject
                {
                    ["_id"] = (string)m["_id"], ["payload"] = (string)m["payload"], ["title"] = (string)m["title"], ["isRead"] = "false", ["mailType"] = (string)m["mailType"], ["rewardType"] = (string)m["rewardType"]
                }).ToArray()) };
            };
            r["mail/readOneMail"] = q =>
            {
                s.UserById(q["userId"]).ReadMails.Add(Mail(s, q["mailId"]).Item1);
                return new JsonObject { ["mailId"] = q["mailId"] };
            };
            r["mail/redeemOneMail"] = q =>
            {
                User u = s.UserById(q["userId"]);
                (string id, int amount) = Mail(s, q["mailId"]);
                if (amount <= 0 || !u.RedeemedMails.Add(id))
                {
                    throw new Refused("nothing to redeem");
                }
                u.ReadMails.Add(id);
                u.PickCoin += amount;
                return new JsonObject { ["userAssetsInfo"] = Assets(u, "Guitar"), ["amount"] = amount.ToString(), ["transactionType"] = "mailReward" };
            };

            // Coins, coupons, products and orders.
            r["coupon/redeem"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonObject old = Assets(u, "Guitar");
                string code = (q["code"] ?? "").Trim();
                JsonNode worth = code.Length == 0 ? null : s.Seed["coupons"][code];
                if (worth == null || !u.RedeemedCoupons.Add(code))
                {
                    return new JsonObject { ["errMsg"] = "invalid or used code", ["oldUserAssetsInfo"] = old, ["userAssetsInfo"] = old.DeepClone() };
                }
                u.PickCoin += (int)worth;
                return new JsonObject { ["errMsg"] = "", ["oldUserAssetsInfo"] = old, ["userAssetsInfo"] = Assets(u, "Guitar") };
            };
            r["product/listAllProducts"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonObject p = s.Seed["products"].DeepClone().AsObject();
                p.Remove("pickCoin");
                foreach (JsonNode prod in p["package"]["products"].AsArray())
                {
                    Order o = s.Orders.Values.FirstOrDefault(x => x.UserId == u.Id && x.ProductId == (string)prod["productId"] && x.Status == "succeeded");
                    prod["isPurchased"] = Str(o != null);
                    prod["orderInfo"] = new JsonObject { ["_id"] = o == null ? "" : o.Id, ["created"] = o == null ? "" : o.Created.ToString("o") };
                }
                p["currentSubscription"] = new JsonObject { ["_id"] = "", ["userId"] = u.Id, ["productId"] = "", ["productName"] = "", ["expired"] = "", ["created"] = "", ["daysFromExpired"] = "0" };
                p["addresses"] = new JsonArray(u.Addresses.Select(a => a.DeepClone()).ToArray());
                foreach (JsonNode promo in p["normalPromotion"]["payload"].AsArray())
                {
                    promo["currentDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    promo["imageBeforePurchase"] = q.Base + "/images/" + (string)promo["imageBeforePurchase"];
                    promo["imageAfterPurchase"] = q.Base + "/images/" + (string)promo["imageAfterPurchase"];
                }
                return p;
            };
            r["order/alipay/buildOrderInfo"] = q =>
            {
                Order o = NewOrder(s, q, "alipay");
                return new JsonObject { ["orderInfo"] = "app_id=standin&out_trade_no=" + o.Id + "&total_amount=" + Price(s, o), ["orderId"] = o.Id };
            };
            r["order/wechat/buildOrderInfo"] = q =>
            {
                Order o = NewOrder(s, q, "wechat");
                return new JsonObject
                {
                    ["orderInfo"] = new JsonObject { ["appid"] = "standin", ["partnerid"] = "standin", ["prepayid"] = "prepay-" + o.Id, ["package"] = "Sign=WXPay", ["noncestr"] = o.Id, ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ["sign"] = "unsigned" },
                    ["orderId"] = o.Id
                };
            };
            foreach (string platform in new[] { "Huawei", "Meizu", "Oppo", "Vivo" })
            {
                r["order/" + platform.ToLowerInvariant() + "/buildOrderInfo"] = q =>
                {
                    Order o = NewOrder(s, q, platform);
                    JsonObject p = s.FindProduct(o.ProductId);
                    return new JsonObject
                    {
                        ["orderId"] = o.Id,
                        ["newOrder"] = new JsonObject { ["productId"] = o.ProductId, ["price"] = Price(s, o), ["productName"] = p == null ? o.ProductId : (string)p["name"], ["productDescribe"] = p == null ? "" : (string)p["description"] ?? (string)p["name"], ["platform"] = platform, ["shortProductId"] = o.ProductId }
                    };
                };
            }
            r["order/checkOrderStatus"] = q =>
            {
                User u = s.UserById(q["userId"]);
                Order o;
                return new JsonObject { ["order"] = new JsonObject { ["orderStatus"] = s.Orders.TryGetValue(q["orderId"] ?? "", out o) ? o.Status : "created" }, ["userAssetsInfo"] = Assets(u, "Guitar") };
            };
            r["transaction/addTransactionFromIAPPurchase"] = q => new JsonObject { ["pickCoin"] = s.UserById(q["userId"]).PickCoin.ToString() };
            r["transaction/addTransactionByCampaign"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonNode reward = s.Seed["campaigns"][q["campaignName"] ?? ""];
                if (reward != null && u.Campaigns.Add(q["campaignName"]))
                {
                    u.PickCoin += (int)reward;
                }
                return new JsonObject();
            };
            r["address/createOne"] = q =>
            {
                User u = s.UserById(q["userId"]);
                JsonObject a = new JsonObject { ["name"] = q["name"], ["wechatId"] = q["wechatId"], ["address"] = q["address"], ["phone"] = q["phone"] };
                u.Addresses.Add(a);
                return a.DeepClone();
            };

            // Sharing and referral.
            r["shareActivity/createOneShareActivity"] = q =>
            {
                User u = s.UserById(q["userId"]);
                s.Shares.Add(new JsonObject { ["userId"] = u.Id, ["targetId"] = q["targetId"], ["targetDestination"] = q["targetDestination"] });
                s.BumpQuests(u, "initOneShareActivity", 1);
                return new JsonObject();
            };
            r["sharingBackgroundImage/listOneRandom"] = q =>
            {
                JsonObject p = s.Seed["sharingImage"].DeepClone().AsObject();
                p["imageType"] = q["imageType"] ?? "Plain";
                return new JsonObject { ["link"] = q.Base + "/images/share.png", ["customizedPayload"] = p };
            };
            r["audioShare/createOneFromLink"] = q =>
            {
                string id = s.NewId("audioShare");
                JsonObject a = new JsonObject { ["_id"] = id, ["userId"] = q["userId"], ["audioLink"] = q["audioLink"], ["imageLink"] = q["imageLink"], ["courseId"] = q["courseId"], ["practiceId"] = q["practiceId"], ["link"] = q.Base + "/shares/" + id };
                s.AudioShares.Add(a);
                return a.DeepClone();
            };
            r["shares/*"] = q => new Reply { Body = Encoding.UTF8.GetBytes("<html><body>shared</body></html>"), ContentType = "text/html" };
            r["referral/isEligible"] = q => new JsonObject { ["eligible"] = s.UserById(q["userId"]).ReferralCount > 0 };
            r["referralCashoutRequest/listLatestOneStatus"] = q => Referral(s, s.UserById(q["userId"]), q.Base);
            r["referralCashoutRequest/createOne"] = q =>
            {
                User u = s.UserById(q["userId"]);
                if (string.IsNullOrEmpty(q["alipayAccount"]) || u.CashWaiting <= 0)
                {
                    throw new Refused("nothing to cash out");
                }
                u.AlipayAccount = q["alipayAccount"];
                u.CashReviewing += u.CashWaiting;
                u.CashWaiting = 0;
                return Referral(s, u, q.Base);
            };

            // Logs (duration/* and event/* go to "*log") and feedback.
            r["*log"] = q =>
            {
                string logId = q["logId"];
                if (logId == null || logId == NullStr)
                {
                    logId = s.NewId("log");
                }
                JsonObject entry = new JsonObject { ["path"] = q.Path, ["logId"] = logId };
                foreach (KeyValuePair<string, string> kv in q.Args)
                {
                    entry["arg_" + kv.Key] = kv.Value;
                }
                s.Logs.Add(entry);
                return new JsonObject { ["logId"] = logId };
            };
            r["feedback/createOne"] = q =>
            {
                JsonObject f = new JsonObject { ["userId"] = q["userId"], ["issues"] = q["issues"], ["description"] = q["description"], ["contact"] = q["contact"] };
                s.Feedback.Add(f);
                return f.DeepClone();
            };
            return r;
        }

        private static string Str(bool b)
        {
            return b ? "true" : "false";
        }

        private static string Inst(string name)
        {
            return string.IsNullOrEmpty(name) || name == "Null" || name == NullStr ? "Guitar" : name;
        }

        private static int DayIndex(DateTime d)
        {
            return ((int)d.DayOfWeek + 6) % 7;
        }

        private static JsonObject Token(User u)
        {
            return new JsonObject { ["token"] = u.Token };
        }

        private static JsonObject Assets(User u, string instrument)
        {
            return new JsonObject { ["musicCell"] = u.MusicCell[Inst(instrument)].ToString(), ["pickCoin"] = u.PickCoin.ToString() };
        }

        private static JsonObject LevelInfo(ServerState s, JsonObject level)
        {
            return new JsonObject
            {
                ["_id"] = (string)level["_id"], ["name"] = (string)level["name"], ["description"] = (string)level["description"], ["weight"] = (int)level["weight"], ["chineseName"] = (string)level["chineseName"],
                ["courses"] = new JsonArray(level["courses"].AsArray().Select(id => (JsonNode)CourseBrief(s, (string)id)).ToArray())
            };
        }

        private static JsonObject CourseBrief(ServerState s, string courseId)
        {
            (JsonObject map, JsonObject c, int order) = s.FindCourse(courseId);
            return new JsonObject { ["type"] = (string)c["type"], ["order"] = order.ToString(), ["description"] = (string)c["chineseName"] };
        }

        private static JsonObject Profile(ServerState s, User u, string instrument)
        {
            return new JsonObject
            {
                ["_id"] = u.Id, ["avatar"] = u.Avatar, ["country"] = "中国", ["city"] = "", ["province"] = u.Province, ["sex"] = u.Sex, ["language"] = "zh_CN", ["wechatUnionId"] = "",
                ["nickname"] = u.Nickname, ["encodedNickname"] = u.Nickname,
                ["nicknameUpdatedTimesToday"] = (u.NicknameChangeDay == DateTime.Today ? u.NicknameChanges : 0).ToString(),
                ["created"] = u.Created, ["paid"] = Str(u.Paid), ["navigationProgressArray"] = new JsonArray(u.NavigationProgress.Select(n => (JsonNode)n).ToArray()),
                ["didPurchasePaidProduct"] = Str(s.Orders.Values.Any(o => o.UserId == u.Id && o.Status == "succeeded")),
                ["flags"] = new JsonObject { ["is20180501Survey"] = u.Flags.TryGetValue("is20180501Survey", out string survey) ? survey : "false" },
                ["userAssetsInfo"] = Assets(u, instrument), ["maxMusisCell"] = u.MusicCell.Values.Max().ToString(),
                ["guitarLevel"] = LevelInfo(s, s.Level(u, "Guitar")), ["ukuleleLevel"] = LevelInfo(s, s.Level(u, "Ukulele")),
                ["avatarFrame"] = "0", ["isStudyPlanProductPurchased"] = "false", ["spoilerPurchaseSwitch"] = "false"
            };
        }

        private static JsonObject AddNavigation(User u, string nav)
        {
            if (!string.IsNullOrEmpty(nav) && !u.NavigationProgress.Contains(nav))
            {
                u.NavigationProgress.Add(nav);
            }
            return new JsonObject();
        }

        private static JsonObject Purchase(ServerState s, User u, string id, int price)
        {
            if (!u.Purchased.Contains(id))
            {
                if (u.PickCoin < price)
                {
                    throw new Refused("not enough pick coins");
                }
                u.PickCoin -= price;
                u.Purchased.Add(id);
            }
            return new JsonObject { ["userAssetsInfo"] = Assets(u, "Guitar") };
        }

        private static string StaticFile(ServerState s, string id)
        {
            JsonNode name = id == null ? null : s.Content["staticFiles"][id];
            if (name == null)
            {
                throw new Refused("unknown static file", 404);
            }
            return Path.Combine(s.FilesDir, (string)name);
        }

        private static JsonObject Progress(ServerState s, Request q)
        {
            User u = s.UserById(q["userId"]);
            LessonRef l = s.FindLesson(q["targetId"]);
            string inst = l.Instrument;
            string id = (string)l.Lesson["_id"];
            string type = q["targetType"] ?? (string)l.Lesson["contentType"];
            float score = float.Parse(q["score"] ?? "0", Inv);
            float old;
            u.BestScores.TryGetValue(id, out old);
            bool isVideo = type == "video";
            bool passed = isVideo || score >= 0.6f;
            bool firstPass = type == "practice" && old < 0.6f && score >= 0.6f;
            int cells;
            int change = isVideo || !int.TryParse(q["musicCell"], out cells) ? 0 : Math.Max(0, cells - (int)Math.Floor(old * 100));
            if (score > old)
            {
                u.BestScores[id] = score;
            }
            if (type == "practice")
            {
                u.PracticeTimes[id] = (u.PracticeTimes.TryGetValue(id, out int times) ? times : 0) + 1;
                if (passed)
                {
                    s.BumpQuests(u, "finishPracticesWithRequirement", 1);
                }
            }
            JsonObject levelBefore = s.Level(u, inst);
            u.MusicCell[inst] += change;
            s.BumpQuests(u, "musicCellIncrementPerDay", change);
            JsonObject levelAfter = s.Level(u, inst);

            List<(List<string> Lessons, bool Finished)> daysBefore = s.PlanDays(u, inst);
            JsonArray enabled = new JsonArray();
            if (passed)
            {
                u.Passed.Add(id);
                JsonArray courses = l.Map["courses"].AsArray();
                bool courseDone = l.Course["contents"].AsArray().All(x => u.Passed.Contains((string)x["_id"]));
                if (ServerState.IsStudyMap(l.Map) && courseDone && l.CourseOrder + 1 < courses.Count && u.EnabledCourses.Add((string)courses[l.CourseOrder + 1]["_id"]))
                {
                    enabled.Add(CourseBrief(s, (string)courses[l.CourseOrder + 1]["_id"]));
                }
            }
            int current = daysBefore.FindIndex(d => !d.Finished);
            bool dayPassed = !string.IsNullOrEmpty(q["studyPlanName"]) && current >= 0 && daysBefore[current].Lessons.Contains(id) && daysBefore[current].Lessons.All(u.Passed.Contains);

            List<float> others = s.Users.Values.Where(x => x != u && x.BestScores.ContainsKey(id)).Select(x => x.BestScores[id]).ToList();
            float better = others.Count == 0 ? 1f : others.Count(x => x < score) / (float)others.Count;
            return new JsonObject
            {
                ["targetType"] = type, ["isFirstTimePassingThisPractice"] = Str(firstPass), ["practiceScoreBetterThanOtherUsersPercentage"] = better.ToString("0.##", Inv),
                ["musicCellChange"] = change.ToString(), ["newLevelInfo"] = LevelInfo(s, levelAfter), ["isReachedNewLevel"] = Str(levelAfter != levelBefore),
                ["enabledCourses"] = enabled, ["isJustPassedOneStudyPlanDay"] = Str(dayPassed)
            };
        }

        private static JsonObject StudyPlan(ServerState s, User u, string name)
        {
            string inst = s.Content["instruments"].AsObject().Select(kv => kv.Key).FirstOrDefault(k => (string)s.Instrument(k)["studyPlan"]["name"] == name);
            if (inst == null)
            {
                throw new Refused("unknown study plan");
            }
            List<(List<string> Lessons, bool Finished)> days = s.PlanDays(u, inst);
            int current = days.FindIndex(d => !d.Finished);
            // Days are numbered from 1; the target is the day the calendar has reached since the user started.
            int target = Math.Min(days.Count - 1, (int)(DateTime.UtcNow - DateTime.Parse(u.Created, Inv, DateTimeStyles.RoundtripKind)).TotalDays);
            JsonArray list = new JsonArray();
            for (int i = 0; i < days.Count; i++)
            {
                JsonArray contents = new JsonArray();
                foreach (string id in days[i].Lessons)
                {
                    LessonRef l = s.FindLesson(id);
                    contents.Add(new JsonObject
                    {
                        ["contentId"] = id, ["chineseName"] = (string)l.Lesson["chineseName"], ["status"] = u.Passed.Contains(id) ? "passed" : "pending", ["contentType"] = (string)l.Lesson["contentType"],
                        ["contentOrderInCourse"] = l.Order.ToString(), ["courseOrderInMap"] = l.CourseOrder.ToString(), ["isPassed"] = Str(u.Passed.Contains(id))
                    });
                }
                list.Add(new JsonObject
                {
                    ["contents"] = contents, ["day"] = (i + 1).ToString(), ["isPending"] = Str(current >= 0 && i > current), ["isTarget"] = Str(i == target),
                    ["isFinished"] = Str(days[i].Finished), ["isCurrent"] = Str(i == current), ["isCheckIn"] = Str(u.CheckedInPlanDays.Contains(i + 1))
                });
            }
            return new JsonObject { ["contents"] = list };
        }

        private static JsonObject Quests(User u)
        {
            return new JsonObject { ["currentDailyQuests"] = new JsonArray(u.Quests.Select(a => (JsonNode)new JsonObject
            {
                ["_id"] = a.Id, ["replaceability"] = Str(a.Replaceable && !a.Redeemed), ["completed"] = Str(a.Redeemed),
                ["currentProgress"] = Math.Min(a.Progress, (int)a.Quest["targetProgress"]).ToString(), ["targetProgress"] = ((int)a.Quest["targetProgress"]).ToString(),
                ["dailyQuest"] = new JsonObject { ["title"] = (string)a.Quest["title"], ["description"] = (string)a.Quest["description"], ["rewardAmount"] = (string)a.Quest["rewardAmount"], ["dailyQuestCategory"] = (string)a.Quest["dailyQuestCategory"] }
            }).ToArray()) };
        }

        private static (string, int) Mail(ServerState s, string id)
        {
            JsonNode m = s.Seed["mails"].AsArray().FirstOrDefault(x => (string)x["_id"] == id);
            if (m == null)
            {
                throw new Refused("unknown mail");
            }
            return (id, (int)m["amount"]);
        }

        private static Order NewOrder(ServerState s, Request q, string channel)
        {
            s.UserById(q["userId"]);
            Order o = new Order { Id = s.NewId("order"), UserId = q["userId"], ProductId = q["productId"], Channel = channel, Created = DateTime.UtcNow };
            s.Orders[o.Id] = o;
            Console.WriteLine("[server] order " + o.Id + " for " + o.ProductId + " via " + channel + " (stays unpaid)");
            return o;
        }

        private static string Price(ServerState s, Order o)
        {
            JsonObject p = s.FindProduct(o.ProductId);
            return p == null ? "0" : (string)p["price"];
        }

        private static JsonObject Performance(ServerState s, User u, string instrument)
        {
            DateTime monday = DateTime.Today.AddDays(-DayIndex(DateTime.Today));
            Func<User, int> week = x => x.ActiveTime.Where(t => t.At >= monday).Sum(t => t.Seconds) / 60;
            Func<User, int> life = x => x.ActiveTime.Sum(t => t.Seconds) / 60;
            List<float> mine = u.BestScores.Values.ToList();
            JsonObject extra = new JsonObject
            {
                ["musicCellThisWeek"] = u.MusicCell[Inst(instrument)].ToString(),
                ["musicCellToNextLevel"] = NextLevelGap(s, u, Inst(instrument)).ToString(),
                ["practiceTimeThisWeek"] = week(u).ToString(), ["practiceTimeThisWeekRank"] = Rank(s, u, week).ToString(),
                ["practiceTimeLifetime"] = life(u).ToString(), ["practiceTimeLifetimeRank"] = Rank(s, u, life).ToString(),
                ["practiceTimeThisWeekRankBetterThanOtherUsersPercentage"] = Better(s, u, week), ["practiceTimeLifetimeRankBetterThanOtherUsersPercentage"] = Better(s, u, life)
            };
            return new JsonObject { ["profileExtra"] = extra, ["pitchAvg"] = mine.Count == 0 ? "" : mine.Average().ToString("0.##", Inv), ["rhythmAvg"] = mine.Count == 0 ? "" : mine.Average().ToString("0.##", Inv) };
        }

        private static int NextLevelGap(ServerState s, User u, string inst)
        {
            JsonNode next = s.Instrument(inst)["levels"].AsArray().FirstOrDefault(l => (int)l["musicCell"] > u.MusicCell[inst]);
            return next == null ? 0 : (int)next["musicCell"] - u.MusicCell[inst];
        }

        private static int Rank(ServerState s, User u, Func<User, int> value)
        {
            return 1 + s.Users.Values.Count(x => value(x) > value(u));
        }

        private static JsonObject Better(ServerState s, User u, Func<User, int> value)
        {
            int worse = s.Users.Values.Count(x => x != u && value(x) < value(u));
            int better = s.Users.Values.Count(x => value(x) > value(u));
            int total = s.Users.Count;
            return new JsonObject { ["worseThanMeCount"] = worse.ToString(), ["betterThanMeCount"] = better.ToString(), ["totalCount"] = total.ToString(), ["betterThanPercentage"] = (total <= 1 ? 1f : worse / (float)(total - 1)).ToString("0.##", Inv) };
        }

        private static JsonObject Leaderboard(ServerState s, User me, string practiceId, string instrument)
        {
            List<User> ranked = s.Users.Values.Where(x => x.BestScores.ContainsKey(practiceId)).OrderByDescending(x => x.BestScores[practiceId]).ToList();
            JsonArray list = new JsonArray();
            for (int i = 0; i < ranked.Count && i < 50; i++)
            {
                User x = ranked[i];
                list.Add(new JsonObject
                {
                    ["score"] = x.BestScores[practiceId].ToString("0.###", Inv), ["nickname"] = x.Nickname, ["rank"] = (i + 1).ToString(), ["avatar"] = x.Avatar,
                    ["levelInfo"] = LevelInfo(s, s.Level(x, instrument)), ["avatarFrame"] = "0"
                });
            }
            return new JsonObject
            {
                ["locationInfo"] = s.Seed["location"].DeepClone(), ["currentUserRankingInfo"] = new JsonObject { ["rank"] = (ranked.IndexOf(me) + 1).ToString() }, ["leaderboardInfo"] = list
            };
        }

        private static JsonObject Referral(ServerState s, User u, string baseUrl)
        {
            JsonObject share = s.Seed["wechatShare"].DeepClone().AsObject();
            share["pageUrl"] = baseUrl + "/shares/referral-" + u.Id;
            return new JsonObject
            {
                ["status"] = u.CashReviewing > 0 ? "reviewing" : "none", ["referralCount"] = u.ReferralCount, ["amountInWaiting"] = u.CashWaiting, ["amountInReviewing"] = u.CashReviewing,
                ["alipayAccount"] = u.AlipayAccount != null, ["referralRules"] = s.Seed["referralRules"].DeepClone(), ["wechatShare"] = share
            };
        }
    }
}
