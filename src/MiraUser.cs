/*
 * Holds the signed-in user's profile, assets, stats, per-instrument levels and guide progress. The
 * SetData overloads copy server JSON objects into these fields, and most string fields are parsed
 * with int, bool or float Parse, which throw on malformed text. Setting AvatarTex or pickCoin also
 * constructs a refresh message. myLevel and SetData(Json_progress) index the level dictionary, so
 * SetData(Json_UserProfile) must run first or a KeyNotFoundException follows. The navigation list
 * records guide steps already shown, and CheckNavigation and IsAllNavigationDone query it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using NameDefine;
using System.Globalization;

public class MiraUser{

	private string nickName;
    private string encodedNickName;
    public string NickName
    {
        get
        {
            // The field keeps the full value as set, and ToLimitedString with 19 is applied on
            // every read.
            return ParseHelper.ToLimitedString(nickName, 19);
        }
        set
        {
            nickName = value;
        }
    }
    public string EncodeNickName
    {
        get
        {
            return ParseHelper.ToLimitedString(encodedNickName, 19);
        }
        set
        {
            encodedNickName = value;
        }
    }
	public string zenvaRelToken;
	//不能改，是玩家数据库链接id
	public string id;
	//不能改，埋点系统必要id
	public string logId;

	private Texture2D avatarTex;
	public List<string> navigationProgressList;
	/// <summary>
	/// The old single map guide's progress, 0 to 4: the highest of the steps "1" to "4" in the
	/// progress list.
	/// </summary>
	public int navigationProgress{
		get{
			int progress = 0;
			// Later steps overwrite earlier ones, so gaps don't matter. A list of {"3","flow1"}
			// gives 3, and a null list gives 0.
			for (int step = 1; step <= 4; step++) {
				if (navigationProgressList != null && navigationProgressList.Contains (step.ToString ()))
					progress = step;
			}
			return progress;
		}
	}

	public Texture2D AvatarTex{
		get{
			return avatarTex;
		}
		set{
			// A null texture is logged and ignored, so the previous texture stays and no refresh
			// message is built.
			if (value == null) {
				Debug.LogError ("avatarTex 为空");
				return;
			}
			avatarTex = value;
			new RefreshAvatarMessage (value);
		}
	}
	public string avatarURL;
	public int avatarFrameOrder;

	private string country;
	private string city;
	private string province;
	private string sex;
	private string language;
	private string wechatUnionId;
	private int nicknameUpdatedTimesToday;
	public int NicknameUpdatedTimesToday{
		get {
			// The clamp applies only on read and the setter stores the raw value. A stored 5 reads
			// as 3, and -1 reads as 0.
			if (nicknameUpdatedTimesToday > 3)
				return 3;
			if (nicknameUpdatedTimesToday < 0)
				return 0;
			return nicknameUpdatedTimesToday;
		}
		set {
			nicknameUpdatedTimesToday = value;
		}
	}
    private string created;
    private string paid;

    public int musicCellThisWeek;
	public int musicCellToNextLevel;

	public int practiceTimeThisWeek;
	public int practiceTimeThisWeekRank;

	public int practiceTimeLifetime;
	public int practiceTimeLifetimeRank;

	public float practiceTimeBetterThanPercentageThisWeek;
	public float practiceTimeBetterThanPercentageLifeTime;

	public float pitchAvg;
	public float rhythmAvg;
    public bool is20180501Survey;
    public bool isStudyPlanProductPurchased;

    public bool spoilerPurchaseSwitch;

    private int _pickCoin;
    public int pickCoin
	{
		get{
			// A negative stored value reads as 0, but the setter still passes the raw value to the
			// refresh message.
			if (_pickCoin < 0)
				return 0;
			return _pickCoin;
		}
		set{
			_pickCoin = value;
			new RefreshPickCoinMessage (value);
		}
	}

	public int musicCell;
	public int musicCellChange;
	public string maxMusicCell {
		get;
		private set;
	}
	private Dictionary<Instrument, Level> _levels = new Dictionary<Instrument, Level>();
	public Level myLevel{
		get{
			// Throws KeyNotFoundException until SetData(Json_UserProfile) has filled both
			// instruments.
			return _levels[GlobalData.CurrInstrument];
		}
	}
	public bool isReachedNewLevel;
	public Location location;
	public AllUnreadAnnouncements allUnreadAnnouncements;
	public Json_ListAllProducts allProducts;
	

	public WeeklyHistory weeklyHistory = new WeeklyHistory ();

	public void SetLocation(float latitude, float longitude)
	{
		// Only the first location is kept, and later calls are ignored.
		if (location == null) {
			location = new Location (latitude, longitude);
		}
	}

	public void SetData(Json_listAllUnreadAnnouncementsByUserId data)
	{
		allUnreadAnnouncements = new AllUnreadAnnouncements (data.announcements.Length);
		for (int i = 0; i < allUnreadAnnouncements.announcements.Length; i++) {
			allUnreadAnnouncements.announcements [i]._id = data.announcements [i]._id;
			allUnreadAnnouncements.announcements [i].payload = data.announcements [i].payload;
			allUnreadAnnouncements.announcements [i].title = data.announcements [i].title;
			allUnreadAnnouncements.announcements [i].mailType = data.announcements [i].mailType;
			allUnreadAnnouncements.announcements [i].rewardType = data.announcements [i].rewardType;
			// bool.Parse accepts only "true" or "false", case-insensitive and with surrounding
			// whitespace allowed, and throws on anything else.
			allUnreadAnnouncements.announcements [i].isRead = bool.Parse (data.announcements [i].isRead);
		}
	}

	public void SetData(Json_log_appRunningDuration data)
	{
		// A logId that Http_Field.IsNullOrEmpty rejects leaves the current one in place.
		if (!Http_Field.IsNullOrEmpty (data.logId)) {
			logId = data.logId;
		}
	}

	public void SetData(Json_listWeeklyHistoryByUserId data)
	{
		// Index 0 is Monday and index 6 is Sunday.
		weeklyHistory.dayOfWeek = int.Parse (data.dayOfWeek);
		weeklyHistory.dailyHistorys [0].isAttended = bool.Parse (data.weeklyHistory.monday.isAttended);
		weeklyHistory.dailyHistorys [1].isAttended = bool.Parse (data.weeklyHistory.tuesday.isAttended);
		weeklyHistory.dailyHistorys [2].isAttended = bool.Parse (data.weeklyHistory.wednesday.isAttended);
		weeklyHistory.dailyHistorys [3].isAttended = bool.Parse (data.weeklyHistory.thursday.isAttended);
		weeklyHistory.dailyHistorys [4].isAttended = bool.Parse (data.weeklyHistory.friday.isAttended);
		weeklyHistory.dailyHistorys [5].isAttended = bool.Parse (data.weeklyHistory.saturday.isAttended);
		weeklyHistory.dailyHistorys [6].isAttended = bool.Parse (data.weeklyHistory.sunday.isAttended);
		weeklyHistory.dailyHistorys [0].rewardAmount = int.Parse (data.weeklyHistory.monday.rewardAmount);
		weeklyHistory.dailyHistorys [1].rewardAmount = int.Parse (data.weeklyHistory.tuesday.rewardAmount);
		weeklyHistory.dailyHistorys [2].rewardAmount = int.Parse (data.weeklyHistory.wednesday.rewardAmount);
		weeklyHistory.dailyHistorys [3].rewardAmount = int.Parse (data.weeklyHistory.thursday.rewardAmount);
		weeklyHistory.dailyHistorys [4].rewardAmount = int.Parse (data.weeklyHistory.friday.rewardAmount);
		weeklyHistory.dailyHistorys [5].rewardAmount = int.Parse (data.weeklyHistory.saturday.rewardAmount);
		weeklyHistory.dailyHistorys [6].rewardAmount = int.Parse (data.weeklyHistory.sunday.rewardAmount);
	}

	public void SetData(Json_UserProfile data)
	{
		id = data._id;
		avatarURL = data.avatar;
		// A malformed number throws partway through, leaving fields assigned before it already
		// updated.
		avatarFrameOrder = int.Parse (data.avatarFrame);
		city = data.city;
		province = data.province;
		sex = data.sex;
		language = data.language;
		wechatUnionId = data.wechatUnionId;
		// Both nickname setters store the raw value, and the length limit applies only when the
		// properties are read.
		NickName = data.nickname;
		EncodeNickName = data.encodedNickname;
		NicknameUpdatedTimesToday = int.Parse (data.nicknameUpdatedTimesToday);
		created = data.created;
		paid = data.paid;

		// The list is replaced, discarding steps added earlier through
		// AddNavigationProgressToList.
		navigationProgressList = new List<string> ();
		for (int i = 0; i < data.navigationProgressArray.Length; i++) {
			navigationProgressList.Add (data.navigationProgressArray[i]);
		}
		
		// Goes through the pickCoin setter, so a refresh message is built here too.
		pickCoin = int.Parse(data.userAssetsInfo.pickCoin);

		musicCell = int.Parse(data.userAssetsInfo.musicCell);
        isStudyPlanProductPurchased = bool.Parse(data.isStudyPlanProductPurchased);
		Level guitarLevel = new Level ();
		guitarLevel.SetData (data.guitarLevel);
		// A second call for the same profile replaces both instrument levels, because the
		// indexer overwrites existing keys.
		_levels[Instrument.Guitar] = guitarLevel;

		Level ukuleleLevel = new Level ();
		ukuleleLevel.SetData (data.ukuleleLevel);
		_levels[Instrument.Ukulele] = ukuleleLevel;
        is20180501Survey = ParseHelper.ToBool(data.flags.is20180501Survey);
        spoilerPurchaseSwitch = bool.Parse(data.spoilerPurchaseSwitch);
	}

	public void SetData(Json_myPerformance data)
	{		
		musicCellThisWeek = int.Parse (data.profileExtra.musicCellThisWeek);
		musicCellToNextLevel = int.Parse (data.profileExtra.musicCellToNextLevel);

		practiceTimeThisWeek = int.Parse (data.profileExtra.practiceTimeThisWeek);
		practiceTimeThisWeekRank = int.Parse (data.profileExtra.practiceTimeThisWeekRank);
		// Parsed with InvariantCulture, so "12.5" reads the same on any device locale. pitchAvg
		// and rhythmAvg below use the current culture.
		practiceTimeBetterThanPercentageThisWeek = float.Parse(data.profileExtra.practiceTimeThisWeekRankBetterThanOtherUsersPercentage.betterThanPercentage, CultureInfo.InvariantCulture);

		practiceTimeLifetime = int.Parse (data.profileExtra.practiceTimeLifetime);
		practiceTimeLifetimeRank = int.Parse (data.profileExtra.practiceTimeLifetimeRank);
		practiceTimeBetterThanPercentageLifeTime = float.Parse(data.profileExtra.practiceTimeLifetimeRankBetterThanOtherUsersPercentage.betterThanPercentage, CultureInfo.InvariantCulture);

		// A null or empty value leaves the previous average unchanged.
		if (!string.IsNullOrEmpty (data.pitchAvg)) {
			pitchAvg = float.Parse (data.pitchAvg);
		}

		if (!string.IsNullOrEmpty (data.rhythmAvg)) {
			rhythmAvg = float.Parse (data.rhythmAvg);
		}
	}

	public void SetData(Json_progress data)
	{
		// Updates the current instrument's Level object in place.
		myLevel.SetData (data.newLevelInfo);
		isReachedNewLevel = bool.Parse(data.isReachedNewLevel);
		// musicCellChange accumulates across calls while musicCell gets the same delta. Starting
		// at 100, two calls with "15" give musicCell 130 and musicCellChange 30.
		musicCellChange += int.Parse(data.musicCellChange);
		musicCell += int.Parse(data.musicCellChange); 
	}

	public void SetData(Json_ListAllProducts data)
	{
		// Stores the reference, so later changes to data show through allProducts.
		allProducts = data;
	}

	public void SetNewAvatarFrame(int avatarFrameOrder){
		// The frame order only rises. Setting 3 and then 2 leaves 3.
		if (avatarFrameOrder > this.avatarFrameOrder) {
			this.avatarFrameOrder = avatarFrameOrder;
		}
	}
	public void AddNavigationProgressToList(string nav)
	{
		// Empty names, a missing list and duplicates are all skipped, so this path never adds a
		// repeat entry.
		if (string.IsNullOrEmpty (nav))
			return;
		if (navigationProgressList == null) {
			Debug.LogError ("没有实例化list");
			return;
		}
		if (navigationProgressList.Contains (nav)) {
			Debug.LogWarning ("重复导航，请检查");
			return;
		}
		navigationProgressList.Add (nav);
		return;
	}
	public bool CheckNavigation(string nav)
	{
		if (string.IsNullOrEmpty (nav))
			return false;
		if (navigationProgressList == null) {
			Debug.LogError ("没有实例化list");
			return false;
		}
		// True means the step has not been shown yet. Empty names and a missing list give false.
		return !navigationProgressList.Contains (nav);
	}
	public bool IsAllNavigationDone()
	{
		// True only when all eleven names are in the list. Because CheckNavigation returns false
		// for a null list, a null list also yields true.
		bool result = !CheckNavigation("flow1") && !CheckNavigation("playmap1") && !CheckNavigation("practicemap1") && !CheckNavigation("studymap1") && !CheckNavigation("tuner1") && !CheckNavigation("practice1")
		&& !CheckNavigation("practice2") && !CheckNavigation("practice3") && !CheckNavigation("practice4") && !CheckNavigation("practice5") && !CheckNavigation("practice6");
		return result;
	}
}

public class Location
{
	public float Latitude;
	public float Longitude;
	public Location(float latitude,float longitude)
	{
		Latitude = latitude;
		Longitude = longitude;
	}
}
public class WeeklyHistory
{
	public int dayOfWeek;

	/// <summary>
	/// Seven slots, filled Monday first by SetData(Json_listWeeklyHistoryByUserId).
	/// </summary>
	public DailyHistory[] dailyHistorys = new DailyHistory[7];
}
public class AllUnreadAnnouncements
{
	public Announcement[] announcements;
	public AllUnreadAnnouncements(int length)
	{
		// Only the array is sized here; its elements keep their default values.
		announcements = new Announcement[length];
	}
}

public class Level
{
	public string chineseName;
	public string description;
	public bool isNewLevel = false;

	public int LevelNum;

	public void SetData(Json_NewLevelInfo data)
	{
		description = data.description;
		// The level number comes from the JSON weight. isNewLevel is not touched by SetData.
		LevelNum = data.weight;
		chineseName = data.chineseName;
	}
}
