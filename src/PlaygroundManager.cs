/*
 * Holds the learning content tree (maps, then courses, then lessons) and a parallel tree of the
 * user's state, both keyed by map name. The current map name and course index act as a cursor.
 * LoadAllMap rebuilds both dictionaries from a per-instrument map list, fetched once and then
 * cached. LoadMap, LoadCourse and LoadLesson each move the cursor, request their level's details,
 * fill in data and state, and then either run the caller's callback or ask CanvasManager to switch
 * panels. The current lesson is the course state's latestLessonIdx, so every no-argument getter
 * needs the map name, course index and that index to be set. Finishing a lesson marks its state
 * and posts progress; the reply then updates the lesson state, the level splash and the newly
 * enabled courses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using SimpleJson;
using System.Globalization;

public class PlaygroundManager :MiraElement{

  
  
	/// <summary>
	/// The current map's key into maps and mapStates. Every no-argument getter reads it.
	/// </summary>
	private string mapName = "Null";
    /// <summary>
    /// The current course's index within the current map. LoadCourse, SetCurrentLesson and
    /// EnableOneCourse move it.
    /// </summary>
    private int courseIdx;
    private Dictionary<string, MiraMap> maps;
    private Dictionary<string, MapState> mapStates;
    /// <summary>
    /// The last non-empty list of courses unlocked by a progress reply. ResetData clears it.
    /// </summary>
    public Json_courses[] newEnabledCourses;
    public bool isNewPracticeEnabled;
    /// <summary>
    /// True when the lesson just finished was the newest practice challenge: the old single map
    /// then plays its unlock effect without waiting for another panel to cover it first. Nothing in
    /// this version sets it.
    /// </summary>
    public bool isLastestPracticeChallenge;
    /// <summary>
    /// Level data is kept per instrument, so each instrument keeps its own levels.
    /// </summary>
    private Dictionary<Instrument, Json_Levels> _levelDatas = new Dictionary<Instrument, Json_Levels>() ;
    
    /// <summary>
    /// The raw map-list JSON per instrument, so LoadAllMap asks the server once per instrument.
    /// </summary>
    private Dictionary<Instrument, SimpleJson.JsonNode> _instrument2Map = new Dictionary<Instrument, SimpleJson.JsonNode>();
    
    /// <summary>
    /// Each callback is stored between a request and its reply. A second LoadMap before the first
    /// reply replaces both this callback and mapName, and the reply then applies to the newer map.
    /// </summary>
    private Action loadMapCallback;
    private Action loadCourseCallBack;
    /// <summary>
    /// Raised with each non-video progress reply, after the lesson state has taken its data.
    /// </summary>
    public Action<Json_progress> SendProgressEvent;

    public int getCourseIdx() {
        return courseIdx;
    }
    public void resetCourseIdx(){
    	courseIdx = 0;
    }
    public void SetMapData(string mapName, Json_listByMapIdWithUnlock data)
    {
        MiraMap map = maps[mapName];
        if (map != null)
        {
            map.SetData(data);
        }
    }

    public MiraMap GetMapData(string mapName)
    {
        if (!maps.ContainsKey(mapName))
        {
            Debug.LogError("null map:" + mapName);
        }
        return maps[mapName];
    }

    public MiraMap GetMapData()
    {
        return maps[mapName];
    }

    public void SetMapState(string mapName, Json_listByMapIdWithUnlock data)
    {
        MapState mapState = mapStates[mapName];
        if (mapState != null)
        {
            mapState.SetState(data);
        }
    }

    public MapState GetMapState(string mapName)
    {
        return mapStates[mapName];
    }

    public MapState GetMapState()
    {
        return mapStates[mapName];
    }

    public MiraCourse GetCourseData(string mapName, int courseIdx)
    {
        MiraMap map = GetMapData(mapName);
        if (map == null)
            return null;
        return map.GetCourseData(courseIdx);
    }

    public MiraCourse GetCourseData()
    {
        return GetCourseData(mapName, courseIdx);
    }

    public CourseState GetCourseState(string mapName, int courseIdx)
    {
        MapState mapState = GetMapState(mapName);
        if (mapState == null)
            return null;
        return mapState.GetCourseState(courseIdx);
    }

    public CourseState GetCourseState()
    {
        return GetCourseState(mapName, courseIdx);
    }

    /// <summary>
    /// Returns -1 when the current map's entry is null.
    /// </summary>
    public int GetCourseCount()
    {
        if (maps[mapName] == null)
            return -1;
        return maps[mapName].GetCourseCount();
    }
		
    public MiraLesson GetLessonData(string mapName, int courseIdx, int lessonIdx)
    {
        MiraCourse course = GetCourseData(mapName, courseIdx);
        if (course == null)
            return null;
        return course.GetLessonData(lessonIdx);
    }

    public MiraLesson GetLessonData()
    {
        // The lesson index is not a separate field; it is the current course state's
        // latestLessonIdx.
        return GetLessonData(mapName, courseIdx, GetCourseState().latestLessonIdx);
    }

    public LessonState GetLessonState(string mapName, int courseIdx, int lessonIdx)
    {
        CourseState courseState = GetCourseState(mapName, courseIdx);
        if (courseState == null)
            return null;
        return courseState.GetLessonState(lessonIdx);
    }

    public LessonState GetLessonState()
    {
        return GetLessonState(mapName, courseIdx, GetCourseState().latestLessonIdx);
    }

    public void SetLevels(Json_Levels data)
    {
        _levelDatas[GlobalData.CurrInstrument] = data;
    }

    public Json_Levels GetLevels()
    {
        // Null when no levels have been stored for the current instrument.
        return _levelDatas.ContainsKey(GlobalData.CurrInstrument) ? _levelDatas[GlobalData.CurrInstrument] : null ;
    }

    /// <summary>
    /// Compares the map name and the course and lesson order fields, not their indexes.
    /// </summary>
    public bool IsMatch(string mapName, int courseOrder, int lessonOrder)
    {
        return GetMapData().mapName == mapName && GetCourseData().order == courseOrder && GetLessonData().order == lessonOrder;
    }

    public void LoadAllMap(Action callback = null)
    {
        // On a cache hit the stored JSON is parsed again, which replaces maps and mapStates, and
        // the callback runs at once.
        if (_instrument2Map.ContainsKey(GlobalData.CurrInstrument)) {
            ParseMapFromJson(_instrument2Map[GlobalData.CurrInstrument]);
            if (callback != null)
                callback();
        }
        else {
            // The instrument is captured before the request, so the reply is cached under the
            // instrument that was asked for even if the current one changes meanwhile.
            Instrument requestInstrument = GlobalData.CurrInstrument;
            new HttpRequest()
                    .setUrl("gameServer", "/map/list")
                  .setMethod("GET")
                  .set("instrumentName", requestInstrument.ToString())
                  .setOnResponse(jo=>{
                          _instrument2Map[requestInstrument] = jo;
                           ParseMapFromJson(jo);
                           if (callback != null)
                                        callback();

                        })
                 .setOnError(e=>{
                          // An HTTP error shows the error box; the callback does not run.
                          ServerInterface.Instance.notifyHttpError(e);
                       })
                  .send();
        }
       
        
    }

    private void ParseMapFromJson(SimpleJson.JsonNode jo){
            // Both dictionaries are recreated on each parse, so any map details and states loaded
            // earlier are dropped.
            maps = new Dictionary<string, MiraMap>();
            mapStates = new Dictionary<string, MapState>();
            SimpleJson.JsonArray maps_json = jo["payload"]["maps"] as SimpleJson.JsonArray;
            for (int i = 0; i < maps_json.Count; i++)
            {
                // Each entry gets only its id. A repeated map name overwrites the earlier entry.
                string mapName = (string)maps_json[i]["name"];
                string mapId = (string)maps_json[i]["_id"];
                maps[mapName] = new MiraMap
                {
                    id = mapId
                };
                mapStates[mapName] = new MapState();
            }

    }

    public void LoadMap(string mapName, Action callback = null)
    {
        app.audioManager.PlaySFXOnClickMapItem();
        loadMapCallback = callback;
        this.mapName = mapName;
        // An already loaded map switches straight to its panel; the stored callback does not run
        // on this path.
        if (GetMapData().isLoaded)
        {
            app.canvasManager.SwitchToMapPanel();
            return;
        }
        Http_listByMapIdWithUnlock http = new Http_listByMapIdWithUnlock();
        http.mapId = GetMapData().id;
        http.userId = app.userManager.me.id;
        http.SetRecieveHandle(OnLoadMap);
        app.server.TransferData<Http_listByMapIdWithUnlock, Json_listByMapIdWithUnlock>(http);
    }

    /// <summary>
    /// Fills data and state for whatever mapName holds when the reply arrives.
    /// </summary>
    private void OnLoadMap(Json_listByMapIdWithUnlock data)
    {
        SetMapData(mapName, data);
        SetMapState(mapName, data);
        if (loadMapCallback != null)
        {
            loadMapCallback();
        }
        else
        {
            // 需要确保app.playgroundManager.GetMapData()为mapName对应的地图
            app.canvasManager.SwitchToMapPanel();
        }
    }

    public void LoadCourse(Action callback = null)
    {
        LoadCourse(courseIdx, callback);
    }

    /// <summary>
    /// courseIdx is set before GetCourseState and GetCourseData are called, so they resolve the new
    /// course.
    /// </summary>
    public void LoadCourse(int courseIdx, Action callback = null)
    {
        app.audioManager.PlaySFXOnClickCourseItem();
        loadCourseCallBack = callback;
        this.courseIdx = courseIdx;
        CourseState courseState = GetCourseState();
        MiraCourse course = GetCourseData();
        Http_listOneWithUnlock http = new Http_listOneWithUnlock();
        http.courseId = course.id;
        http.userId = app.userManager.me.id;
        http.SetRecieveHandle(OnLoadCourseDetail);
        app.server.TransferData<Http_listOneWithUnlock, Json_listOneWithUnlock>(http);
    }

    private void OnLoadCourseDetail(Json_listOneWithUnlock data)
    {
        MiraCourse course = GetCourseData();
        CourseState courseState = GetCourseState();
        course.SetData(data);
        courseState.SetState(data);

        if (loadCourseCallBack != null)
        {
            loadCourseCallBack();
        }
        else
        {
            // Practice-island and play-island courses open even when not enabled. Any other
            // disabled course pushes the spoiler panel on top instead of switching.
            if (courseState.isEnabled || course.type == CourseType.PracticeIsland || course.type == CourseType.PlayIsland)
            {
                app.canvasManager.SwitchToCoursePanel();
            }
            else{
                app.canvasManager.PushPanel(MiraPanel.SpoilerPanel);
            }
        }
    }

    public void LoadLesson()
    {
        app.audioManager.PlaySFXOnClickLessonItem();
              // The campaign survey check comes first; when it applies, no lesson is loaded.
              if(app.campaignManager.IsMeet_20180501Survey()){
              app.campaignManager.Check_20180501Survey();
              return;
              }

        MiraLesson lesson = GetLessonData();
        LessonState lessonState = GetLessonState();
        switch (lesson.type)
        {
            case LessonType.Video:
                Http_videoWithProtectedURL http = new Http_videoWithProtectedURL();
                http.staticFileId = lesson.id;
                http.expTime = "30";//访问有效时间，单位秒
                http.SetRecieveHandle(OnLoadVideo);
                app.server.TransferData<Http_videoWithProtectedURL, Json_videoWithProtectedURL>(http);
                
                break;
            case LessonType.Practice:
            	UmengSender.Send_PracticeInfo("第"+courseIdx+"课："
            	+GetCourseData().chineseName+"——第"+GetCourseState().latestLessonIdx+"个Content "
            	+ lesson.chineseName);
                // When isDetail is set, the practice panel opens at once. Otherwise the details
                // are fetched first, and OnLoadPractice opens the panel.
                if (lesson.isDetail)
                {
                    app.canvasManager.SwitchPanel(MiraPanel.PracticePanel);
                }
                else
                {
                    Http_listOneLessonByLessonInfo<Json_PracticeLessonDetails> p_http = new Http_listOneLessonByLessonInfo<Json_PracticeLessonDetails>();
                    p_http.contentId = lesson.id;
                    p_http.contentType = "practice";
                    p_http.SetRecieveHandle(OnLoadPractice);
                    app.server.TransferData<Http_listOneLessonByLessonInfo<Json_PracticeLessonDetails>, Json_PracticeLessonDetails>(p_http);
                }
                break;
            case LessonType.Game:
                loadDataAndEnterGame(GetLessonData());
                break;
            default:
                Debug.LogError("Error:LessonType");
                break;
        }
    }

    void loadDataAndEnterGame(MiraLesson data) {
        // The payload is trimmed and mapped to a panel. Unknown payloads fall back to
        // StudyMapPanel.
        MiraPanel panel = GetGamePanel(data.payload.Trim());
        if (panel == MiraPanel.ChordTrainerPanel) {
            // The chord trainer needs its game data. It is fetched and handed over through
            // CanvasManager.setParam before the switch, so the panel can read it with getParam.
            new HttpRequest()
            .setUrl("gameServer", "/game/listOneById")
            .setMethod("GET")
                  .set("gameId", data.id)
                  .setOnResponse(jo=>{
                        Logger.Log("chord", "JO:"+jo);
                        app.canvasManager.setParam(jo);
                        app.canvasManager.SwitchPanel(panel);
                  })
                  .send();
        }else {
             app.canvasManager.SwitchPanel(panel);
        }       
    }

    private MiraPanel GetGamePanel(string payload)
    {
        switch (payload)
        {
            case "type1":
                return MiraPanel.FirstMiniGamePanel;
            case "type2":
                return MiraPanel.SecondMiniGamePanel;
            case "type3":
                return MiraPanel.ThirdMiniGamePanel;
            case "type4":
                return MiraPanel.FourthMiniGamePanel;
            case "chordTrainer":
                return MiraPanel.ChordTrainerPanel;
            default:
                return MiraPanel.StudyMapPanel;

        }
    }
		
    private void OnLoadVideo(Json_videoWithProtectedURL data)
    {
        // The coroutine is started by name, so the string must match the method name.
        StartCoroutine("PlayVideoAsync", data.protectedUrl);
    }

    /// <summary>
    /// Hands the URL to the native player, shows the splash for one frame, then finishes the
    /// lesson.
    /// </summary>
    private IEnumerator PlayVideoAsync(string url)
    {
        MobileBridgUtils.PlayVideo(url);
        app.canvasManager.SetLoadingSplash(true, "PlayVideoLoading");
        yield return null;
        app.canvasManager.SetLoadingSplash(false, "PlayVideoLoading");
        FinishCurrentLesson();
    }

    private void OnLoadPractice(Json_PracticeLessonDetails data)
    {
        MiraLesson lesson = GetLessonData();
        // Practice lessons are held as MiraPractice, which takes the fetched details.
        MiraPractice p = lesson as MiraPractice;
        p.SetData(data);
        app.canvasManager.SwitchPanel(MiraPanel.PracticePanel);
    }
		
    public void SendGameScoreToServer(int score)
    {
        GameState gameState = GetLessonState() as GameState;
        // Scores arrive out of 100. A score of 75 becomes 0.75, and FinishCurrentLesson compares
        // this against 0.6, so 60 or more passes.
        float norScore = score / 100f;
        gameState.score = norScore;
        FinishCurrentLesson();
    }

    public void FinishCurrentLesson()
    {
        // The state is finished and progress is posted before the type-specific branch, for every
        // lesson type.
        LessonState tmplessonState = GetLessonState();
        tmplessonState.Finish();
        LessonType type_tmp = GetLessonData().type;
        SendProgress(type_tmp);
        switch (type_tmp)
        {
            case LessonType.Video:
            	// EnableNextLesson is evaluated before the order check, so it also runs for a
            	// course with order 0. Only the scroll and plan reload are skipped there.
            	if(GetCourseState().EnableNextLesson() && GetCourseData().order!=0){ //这个逻辑是为了在课上自动向右滑
            		app.userManager.LoadPlan();
            		StudyCourseManager.GetInstance().scrollController.RollRight();
            	}
            	break;
            case LessonType.Practice:            	
				// The score is checked first, so EnableNextLesson runs only for passing lessons on
				// a study map. A score of 0.59 unlocks nothing.
				if((tmplessonState as PracticeState).score>=0.6f  && MapName.IsStudyMap(GetMapData().mapName) && GetCourseState().EnableNextLesson()){
					tmplessonState.isGoToNextLesson = true;
				}
                break;
            case LessonType.Game:
				if((tmplessonState as GameState).score>=0.6f && MapName.IsStudyMap(GetMapData().mapName) && GetCourseState().EnableNextLesson()){
					tmplessonState.isGoToNextLesson = true;
				}
                break;
            default:
                Debug.LogError("LessonType Error!");
                break;
        }
    }
    
    /// <summary>
    /// The course is always enabled in MapName.StudyMap. The mapName argument only decides whether
    /// courseIdx moves to that course.
    /// </summary>
    public void EnableOneCourse(string mapName ,int order)
    {
        if (this.mapName == mapName)
        {
            courseIdx = order;
        }
        GetCourseState(MapName.StudyMap, order).isEnabled = true;
    }
    
    /// <summary>
    /// Moves the cursor directly, without a request. The map's state must already hold that course.
    /// </summary>
    public void SetCurrentLesson(string mapName,int courseOrder ,int lessonOrder)
    {
        this.mapName = mapName;
        this.courseIdx = courseOrder;
        GetCourseState().latestLessonIdx = lessonOrder;
    }


    public void SendProgress(LessonType type)
    {
        Http_createOne_progress http = new Http_createOne_progress();
        http.userId = app.userManager.me.id;
        http.targetId = GetLessonData().id;
        http.SetRecieveHandle(OnSendProgress);
        http.instrumentName = GlobalData.CurrInstrument.ToString();
        // The study plan name is sent only for study maps; other maps send an empty string.
        http.studyPlanName = MapName.IsStudyMap(GetMapData().mapName) ? GlobalData.StudyPlanName : String.Empty;
        http.courseId = GetCourseData().id;
        switch (type)
        {
            case LessonType.Video:
                http.targetType = "video";
                // Video sends fixed values: full progress and score, and -1 for pitch and rhythm.
                http.pitch = "-1";
                http.rhythm = "-1";
                http.progress = "1";
                http.score = "1";
                http.musicCell = "0";
                http.isFromChallenge = "false";
                break;
            case LessonType.Practice:
                // Practice scores are formatted with the invariant culture, so the decimal mark is
                // always a point whatever the device locale. A score of 0.756 sends "0.756" and a
                // musicCell of 75.
                PracticeState practiceState = GetLessonState() as PracticeState;
                http.targetType = "practice";
                http.pitch = practiceState.pitchScore.ToString(CultureInfo.InvariantCulture);
                http.rhythm = practiceState.rhythmScore.ToString(CultureInfo.InvariantCulture);
                http.progress = practiceState.progress.ToString(CultureInfo.InvariantCulture);
                http.score = practiceState.score.ToString(CultureInfo.InvariantCulture);
                //乘以100并向下取整，服务器端会进行除以100的操作
                http.musicCell = Mathf.FloorToInt(practiceState.score * 100f).ToString();
                http.isFromChallenge = "false";
                break;
            case LessonType.Game:
                GameState gameState = GetLessonState() as GameState;
                // Game lessons send only a score, with the same invariant formatting and musicCell
                // rounding as practice.
                http.targetType = "game";
                http.pitch = "-1";
                http.rhythm = "-1";
                http.progress = "1";
                http.score = gameState.score.ToString (CultureInfo.InvariantCulture);
                //乘以100并向下取整，服务器端会进行除以100的操作
				http.musicCell = Mathf.FloorToInt(gameState.score * 100f).ToString();
				http.isFromChallenge = "false";
                break;
            default:
                Debug.LogError("LessonTypeError!");
                break;
        }
        app.server.TransferData<Http_createOne_progress, Json_progress>(http);
    }

    private void OnSendProgress(Json_progress data)
    {
        // A video reply only logs success; it does not update state or raise the event.
        if (!string.IsNullOrEmpty(data.targetType) && data.targetType.ToLower().Equals("video"))
        {
            Debug.Log("Create Progress Success");
            return;
        }
        GetLessonState().SetData(data);
		
        if (SendProgressEvent != null)
        {
            SendProgressEvent(data);
        }
        // When the user has reached a new level, that level's splash texture is loaded for
        // display.
        if (app.userManager.me.isReachedNewLevel)
        {
            int newLevelOrder = app.userManager.me.myLevel.LevelNum;
            Debug.Log("new level order:" + newLevelOrder);
            app.resourceManager.LoadLevelSplash(newLevelOrder);
        }
        // A null or empty list keeps the previous newEnabledCourses.
        if (data.enabledCourses != null && data.enabledCourses.Length > 0)
        {
            newEnabledCourses = data.enabledCourses;
        }
    }
    public void PurchasePractice()
    {
        Http_purchaseOnePractice http = new Http_purchaseOnePractice();
        http.userId = app.userManager.me.id;
        http.practiceId = GetLessonData().id;
        http.SetRecieveHandle(OnPurchasePractice);
        app.server.TransferData<Http_purchaseOnePractice, Json_purchaseOnePractice>(http);
    }
    public void OnPurchasePractice(Json_purchaseOnePractice data)
    {
        // The coin balance arrives as a string and is parsed as an int.
        app.userManager.me.pickCoin = int.Parse(data.userAssetsInfo.pickCoin);
        // A video lesson logs an error and returns before any purchase message is created.
        switch (GetLessonData().type)
        {
            case LessonType.Video:
                Debug.LogError("视频不可购买");
                return;
            case LessonType.Practice:
                (GetLessonState() as PracticeState).isPurchased = true;
                break;
            case LessonType.Game:
                (GetLessonState() as GameState).isPurchased = true;
                break;
            default:
                Debug.LogError("LessonType Error!");
                return;
        }
        new PurchaseLessonMessage(GetLessonData());
    }

    /// <summary>
    /// Resets the course index, resets each map and clears the unlocked list. It leaves mapName,
    /// the per-instrument caches and mapStates untouched.
    /// </summary>
    public void ResetData()
    {
        courseIdx = 0;
        if (maps != null)
        {
            foreach (KeyValuePair<string, MiraMap> pair in maps)
            {
                pair.Value.Reset();
            }
        }
        newEnabledCourses = null;
    }

}
