// Stand-in for the back end's database: one run's state in memory, seeded from the JSON files in Data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    public sealed class User
    {
        public string Id;
        public string Token;
        public string LoginKey;
        public string Nickname;
        public string Avatar = "";
        public byte[] AvatarBytes;
        public string Province = "";
        public string Sex = "";
        public string Created;
        public bool Paid;
        public int PickCoin;
        public Dictionary<string, int> MusicCell = new Dictionary<string, int> { ["Guitar"] = 0, ["Ukulele"] = 0 };
        public Dictionary<string, float> BestScores = new Dictionary<string, float>();
        public Dictionary<string, int> PracticeTimes = new Dictionary<string, int>();
        public HashSet<string> Passed = new HashSet<string>();
        public HashSet<string> EnabledCourses = new HashSet<string>();
        public HashSet<string> Purchased = new HashSet<string>();
        public int NicknameChanges;
        public DateTime NicknameChangeDay;
        public List<string> NavigationProgress = new List<string>();
        public Dictionary<string, string> Flags = new Dictionary<string, string>();
        public HashSet<DateTime> Attendance = new HashSet<DateTime>();
        public DateTime QuestDay;
        public List<QuestAssign> Quests = new List<QuestAssign>();
        public HashSet<string> ReadMails = new HashSet<string>();
        public HashSet<string> RedeemedMails = new HashSet<string>();
        public HashSet<string> RedeemedCoupons = new HashSet<string>();
        public HashSet<string> Campaigns = new HashSet<string>();
        public HashSet<int> CheckedInPlanDays = new HashSet<int>();
        public List<(DateTime At, int Seconds)> ActiveTime = new List<(DateTime, int)>();
        public List<JsonObject> Addresses = new List<JsonObject>();
        public int ReferralCount;
        public int CashWaiting;
        public int CashReviewing;
        public string AlipayAccount;
    }

    public sealed class QuestAssign
    {
        public string Id;
        public JsonObject Quest;
        public int Progress;
        public bool Redeemed;
        public bool Replaceable = true;
    }

    public sealed class Order
    {
        public string Id;
        public string UserId;
        public string ProductId;
        public string Channel;
        public string Status = "created";
        public DateTime Created;
    }

    // A lesson with its course and map, as found in the content file.
    public sealed class LessonRef
    {
        public string Instrument;
        public JsonObject Map;
        public JsonObject Course;
        public JsonObject Lesson;
        public int CourseOrder;
        public int Order;
    }

    public sealed class ServerState
    {
        public readonly JsonObject Content;
        public readonly JsonObject Seed;
        public readonly string FilesDir;
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, Order> Orders = new Dictionary<string, Order>();
        public readonly Dictionary<string, string> SentSmsCodes = new Dictionary<string, string>();
        public readonly List<JsonObject> Logs = new List<JsonObject>();
        public readonly List<JsonObject> Feedback = new List<JsonObject>();
        public readonly List<JsonObject> LastWords = new List<JsonObject>();
        public readonly List<JsonObject> Shares = new List<JsonObject>();
        public readonly List<JsonObject> AudioShares = new List<JsonObject>();
        private int _nextId;

        public ServerState(string dataDir)
        {
            Content = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "content.json"))).AsObject();
            Seed = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "seed.json"))).AsObject();
            FilesDir = Path.Combine(dataDir, "files");
            foreach (JsonNode w in Seed["lastWords"].AsArray())
            {
                LastWords.Add(w.DeepClone().AsObject());
            }
        }

        public string NewId(string prefix)
        {
            return prefix + "-" + (++_nextId).ToString("D4");
        }

        public User FindByToken(string token)
        {
            return Users.Values.FirstOrDefault(u => u.Token == token);
        }

        public User FindByLogin(string loginKey)
        {
            return Users.Values.FirstOrDefault(u => u.LoginKey == loginKey);
        }

        public User UserById(string id)
        {
            User u;
            if (id == null || !Users.TryGetValue(id, out u))
            {
                throw new Refused("unknown user");
            }
            return u;
        }

        public User Login(string loginKey, string nickname, string avatar = null, string province = null, string sex = null)
        {
            User u = FindByLogin(loginKey);
            if (u == null)
            {
                u = new User { Id = NewId("user"), LoginKey = loginKey, Created = DateTime.UtcNow.ToString("o"), PickCoin = (int)Seed["initialPickCoin"] };
                u.Nickname = string.IsNullOrEmpty(nickname) ? "米鹿" + u.Id.Substring(5) : nickname;
                u.Avatar = avatar ?? "";
                u.Province = province ?? "";
                u.Sex = sex ?? "";
                // A returning account of the seed data keeps the guides it went through, the lessons it passed and the courses
                // they opened, and the friends it referred with their cash.
                JsonNode returning = Seed["returningUsers"]?[loginKey];
                u.Passed.UnionWith(returning?["passed"]?.AsArray().Select(x => (string)x) ?? new string[0]);
                u.EnabledCourses.UnionWith(returning?["enabledCourses"]?.AsArray().Select(x => (string)x) ?? new string[0]);
                u.ReferralCount = (int?)returning?["referralCount"] ?? 0;
                u.CashWaiting = (int?)returning?["amountInWaiting"] ?? 0;
                foreach (JsonNode step in returning?["navigationProgress"]?.AsArray() ?? new JsonArray())
                {
                    u.NavigationProgress.Add((string)step);
                }
                Users[u.Id] = u;
            }
            u.Token = Guid.NewGuid().ToString("N");
            Console.WriteLine("[server] login " + loginKey + " -> " + u.Id);
            return u;
        }

        // Marks an order paid and credits its reward; only tests call this (billing stays unpaid).
        public void SetOrderPaid(string orderId)
        {
            lock (this)
            {
                Order o = Orders[orderId];
                if (o.Status == "succeeded")
                {
                    return;
                }
                o.Status = "succeeded";
                JsonObject p = FindProduct(o.ProductId);
                Users[o.UserId].PickCoin += p == null ? 0 : int.Parse((string)p["rewardAmount"]) + int.Parse((string)p["rewardExtraAmount"] ?? "0");
            }
        }

        public JsonObject FindProduct(string productId)
        {
            JsonObject products = Seed["products"].AsObject();
            IEnumerable<JsonNode> all = products["monthlySubscription"]["products"].AsArray()
                .Concat(products["package"]["products"].AsArray()).Concat(products["pickCoin"].AsArray());
            return all.FirstOrDefault(p => (string)p["productId"] == productId) as JsonObject;
        }

        public JsonObject Instrument(string name)
        {
            JsonNode n = Content["instruments"][string.IsNullOrEmpty(name) || name == "Null" ? "Guitar" : name];
            if (n == null)
            {
                throw new Refused("unknown instrument");
            }
            return n.AsObject();
        }

        public IEnumerable<LessonRef> AllLessons()
        {
            foreach (KeyValuePair<string, JsonNode> inst in Content["instruments"].AsObject())
            {
                foreach (JsonNode map in inst.Value["maps"].AsArray())
                {
                    JsonArray courses = map["courses"].AsArray();
                    for (int c = 0; c < courses.Count; c++)
                    {
                        JsonArray lessons = courses[c]["contents"].AsArray();
                        for (int l = 0; l < lessons.Count; l++)
                        {
                            yield return new LessonRef { Instrument = inst.Key, Map = map.AsObject(), Course = courses[c].AsObject(), Lesson = lessons[l].AsObject(), CourseOrder = c, Order = l };
                        }
                    }
                }
            }
        }

        public LessonRef FindLesson(string id)
        {
            LessonRef r = AllLessons().FirstOrDefault(x => (string)x.Lesson["_id"] == id);
            if (r == null)
            {
                throw new Refused("unknown content " + id);
            }
            return r;
        }

        public (JsonObject Map, JsonObject Course, int Order) FindCourse(string id)
        {
            LessonRef r = AllLessons().FirstOrDefault(x => (string)x.Course["_id"] == id);
            if (r == null)
            {
                throw new Refused("unknown course " + id);
            }
            return (r.Map, r.Course, r.CourseOrder);
        }

        public JsonObject FindMap(string id)
        {
            foreach (KeyValuePair<string, JsonNode> inst in Content["instruments"].AsObject())
            {
                foreach (JsonNode map in inst.Value["maps"].AsArray())
                {
                    if ((string)map["_id"] == id)
                    {
                        return map.AsObject();
                    }
                }
            }
            throw new Refused("unknown map " + id);
        }

        public static bool IsStudyMap(JsonObject map)
        {
            return ((string)map["name"]).Contains("StudyMap");
        }

        public bool CourseEnabled(User u, JsonObject map, JsonObject course, int order)
        {
            return !IsStudyMap(map) || order == 0 || u.EnabledCourses.Contains((string)course["_id"]);
        }

        public bool LessonEnabled(User u, JsonObject map, JsonObject course, int courseOrder, int order)
        {
            if (!IsStudyMap(map))
            {
                return true;
            }
            return CourseEnabled(u, map, course, courseOrder) && (order == 0 || u.Passed.Contains((string)course["contents"][order - 1]["_id"]));
        }

        public JsonObject Level(User u, string instrument)
        {
            JsonObject best = null;
            foreach (JsonNode l in Instrument(instrument)["levels"].AsArray())
            {
                if ((int)l["musicCell"] <= u.MusicCell[instrument])
                {
                    best = l.AsObject();
                }
            }
            return best;
        }

        // The study plan's days with each day's state for this user, as studyPlan/listOneByNameAndUserId reports them.
        public List<(List<string> Lessons, bool Finished)> PlanDays(User u, string instrument)
        {
            return Instrument(instrument)["studyPlan"]["days"].AsArray()
                .Select(d => d.AsArray().Select(x => (string)x).ToList())
                .Select(ids => (ids, ids.All(u.Passed.Contains))).ToList();
        }

        public void BumpQuests(User u, string category, int amount)
        {
            foreach (QuestAssign q in u.Quests)
            {
                if ((string)q.Quest["dailyQuestCategory"] == category)
                {
                    q.Progress += amount;
                }
            }
        }
    }
}
