/*
 * Runs a chord-practice round. Chords listed in the canvas parameter payload are shown one at a
 * time, each drawn from a template file in an asset bundle, and the player has to play them on the
 * instrument. A native chord detector, started after a permission grant, calls the static
 * UpdateChord; that call is moved to the main thread, turned into per-string progress by the
 * shared calculator and handed to the front Content view through the static panel instance. Two
 * Content views take turns: when one finishes, FinishOne slides the next one in, swaps them and
 * sends the new target pitches to the detector. Each chord adds points to a running total, and
 * after the last chord the clamped average goes to the server and to the score panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJson;
using System;
using AOT;
using System.Collections.Generic;
using System.Threading;
using System.Collections;

public class ChordTrainerPanel : GamePanel
{
    public const string BundlePath = "guitar/chordtrainer/example";

    private int _currIdx;
    /// <summary>
    /// Stores the index and redraws the counter one-based, so index 2 of 5 chords shows "3/5". It
    /// lights the fg marker of every progress item up to and including the index. Items are found
    /// by the names "0".."n-1" given in Start, so this needs Start to have built them.
    /// </summary>
    private void setCurrIdx(int newIdx) {
        _currIdx = newIdx;

        transform.Find("_progress/_indexTxt").GetComponent<Text>().text = string.Format("{0}/{1}", _currIdx + 1, chordsFromServer.Count);
        for(int i = 0; i < chordsFromServer.Count; ++i) {
            var tf = transform.Find(string.Format("_progress/{0}/fg", i));
            tf.gameObject.SetActive(i <= _currIdx);
        }
    }
    private int getCurrIdx() {
        return _currIdx;
    }

	/// <summary>
	/// Holds the result textures that finishWithEmotion loads by name; bundle holds the chord
	/// templates, demo images and audio clips.
	/// </summary>
	AssetBundle emotionBundle;
	AssetBundle bundle;

    JsonArray ChordsData;
    JsonArray BaseMidi;

	/// <summary>
	/// True during the 1.5 s after a round starts; refreshProgress drops detector results until
	/// startTimer clears it.
	/// </summary>
	bool _waitOnEnter;
	const string coStartTimer = "startTimer";

	Color fillColor = new Color32((byte)243, (byte)198, (byte)65, 255);
	Color emptyColor = new Color32((byte)191, (byte)62, (byte)30, 255);


    public override void RefreshView()
    {

    }

    /// <summary>
    /// Restarts at chord 0 with a zero score and sends the first chord's pitches to the detector
    /// again.
    /// </summary>
    public override void Again()
    {
        InitFirstChord();
        MobileBridgUtils.SetChordPithes(_twoContents[0].getMidi());
    }

	/// <summary>
	/// Sets the static instance used by the native callback and by Content, then parses the
	/// template JSON. Content searches Chords by name and converts frets with BaseMidi, so this
	/// must run before any Content.Init.
	/// </summary>
	public override void OnOpen() {
        tranierPanelInstance = this;

		emotionBundle = ResLoader.LoadBundle("base/chordtrainerpanel/emotions");
		// The example bundle is chosen by the current instrument, while the emotions bundle is
		// shared.
		bundle = ResLoader.LoadBundle(string.Format("{0}/chordtrainerpanel/example", GlobalData.CurrInstrument));
        TextAsset jsonAsset = bundle.LoadAsset("ChordsTemp") as TextAsset;
		JsonNode root = JsonNode.Parse(jsonAsset.text);
		ChordsData = root["Chords"] as JsonArray;
        BaseMidi = root["BaseMidi"] as JsonArray;
	}

	/// <summary>
	/// Single receiver for detector results; each OnOpen replaces it.
	/// </summary>
	static ChordTrainerPanel tranierPanelInstance;
    JsonArray chordsFromServer;
    /// <summary>
    /// Index 0 is the visible view at x 0 and index 1 waits at x intervalX; FinishOne swaps them
    /// after each slide.
    /// </summary>
    Content[] _twoContents = new Content[2];
	float intervalX;
	int _allScore;

	public override void Start() {
        // Slide distance is 1920, or the screen width when that is larger.
        intervalX = Mathf.Max(1920, Screen.width);

		transform.Find("_backBtn").GetComponent<Button>().onClick.AddListener(backBtn_Click);

		JsonNode root = app.canvasManager.getParam();
		// Adding Content to the active object runs its Awake at once, so the view reads the
		// payload and builds its Timer here. Instantiate then copies the object, and the clone
		// runs its own Awake, so it gets a working Content and Timer too.
		var firstContent = transform.Find("_content").gameObject.AddComponent<Content>();
        _twoContents[0] = firstContent;
        var obj = Instantiate(firstContent.gameObject);
        var rt = obj.GetComponent<RectTransform>();
        rt.SetParent(transform);
        rt.SetSiblingIndex(firstContent.GetComponent<RectTransform>().GetSiblingIndex());
        rt.localPosition = firstContent.transform.localPosition + new Vector3(intervalX, 0, 0);
        rt.localScale = Vector3.one;
        _twoContents[1] = obj.GetComponent<Content>();

        // Item "0" comes with the prefab and serves as template; one copy per further chord is
        // added, named by its index so setCurrIdx can find it.
        var itemFg = transform.Find("_progress/0");
        var payload = root["payload"]["payload"] as JsonObject;
        chordsFromServer = payload["chords"] as JsonArray;
        for(int i = 1; i < chordsFromServer.Count; ++i) {
            var progress = Instantiate(itemFg.gameObject, itemFg.parent).GetComponent<Transform>();
            progress.SetSiblingIndex(i);
            progress.name = i.ToString();
            progress.Find("fg").gameObject.SetActive(false);
        }
        // Forces a layout pass so preferredWidth counts the new items; the background is then 195
        // units wider than the row, e.g. a 300-unit row gives 495.
        var hoGroup = itemFg.parent.GetComponent<HorizontalLayoutGroup>();
        hoGroup.CalculateLayoutInputHorizontal();
        float width = hoGroup.preferredWidth;
        rt = transform.Find("_progressBk").GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(195 + width, rt.sizeDelta.y);

		base.Start();

        // Keeps the screen awake during training; OnClose restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        InitFirstChord();

        // The answer comes back by name to onPermission on this GameObject, and the detector is
        // only started there.
        PermissionUtils.AskPermission(gameObject.name, "onPermission", 2);
    }

    /// <summary>
    /// On success, sets up main-thread dispatch first because UpdateChord depends on it, then
    /// starts detection with UpdateChord as callback and the front chord's pitches. Any other
    /// answer leaves the panel.
    /// </summary>
    void onPermission(string permission) {
        if (permission == PermissionUtils.SUCCESS) {
            UnityThread.initUnityThread();

            MobileBridgUtils.InitChord(256, UpdateChord, (int)GlobalData.CurrInstrument);

            MobileBridgUtils.SetChordPithes(_twoContents[0].getMidi());
        } else {
            backBtn_Click();
        }
    }

    /// <summary>
    /// Resets round state and shows chord 0 in the front view. The coroutine is stopped before it
    /// is restarted so repeated calls from Again never leave two running; the name-based stop works
    /// because it is also started by name.
    /// </summary>
    void InitFirstChord() {
		_waitOnEnter = true;
		_refreshEnabled = true;
        _allScore = 0;

        setCurrIdx(0);
        _twoContents[0].Init(getCurrIdx());

		StopCoroutine(coStartTimer);
		StartCoroutine(coStartTimer);
    }

	/// <summary>
	/// After a 1.5 s grace period, unblocks detector input and starts the front view's countdown.
	/// </summary>
	IEnumerator startTimer() {
		yield return new WaitForSeconds(1.5f);
		_waitOnEnter = false;
		_twoContents[0].StartTimer();
	}

    public void AddScore(int score) {
        _allScore += score;
    }

	void backBtn_Click() {
		app.canvasManager.SwitchToCoursePanel();
	}
	/// <summary>
	/// Instantiates the panel prefab found under the class name and adds the panel component if the
	/// prefab lacks it.
	/// </summary>
	public static GameObject GetClone()
	{
		GameObject g_pre = MiraResLoader.LoadOneObject_Base("Prefabs/UI/Panels/" + typeof(ChordTrainerPanel).Name) as GameObject;
		GameObject g = GameObject.Instantiate(g_pre);
		if (g.GetComponent<ChordTrainerPanel>() == null)
		{
			g.AddComponent<ChordTrainerPanel>();
		}
		return g;
	}

	/// <summary>
	/// Cleared while a slide or the score screen is pending, so input cannot reach a view being
	/// replaced. It is separate from Content's own field of the same name.
	/// </summary>
	bool _refreshEnabled = true;
    void refreshProgress(int[] input) {
		if (_waitOnEnter) return;

		if (!_refreshEnabled) {
			return;
		}

        _twoContents[0].refreshProgress(input);
	}
    /// <summary>
    /// Runs one second after a view shows its result. On the last index it ends the round and
    /// leaves input off; otherwise it loads the next chord into the waiting view and slides both
    /// left by intervalX over 0.3 s.
    /// </summary>
    void FinishOne() {
		_refreshEnabled = false;
        if (getCurrIdx() >= chordsFromServer.Count - 1) {
            CalcScore();
        } else {
            setCurrIdx(getCurrIdx() + 1);
            _twoContents[1].Init(getCurrIdx());
            _twoContents[0].GetComponent<RectTransform>().DOLocalMoveX(-intervalX, 0.3f);
            // When the slide ends, the references swap so index 0 is the visible view again and
            // both positions are set exactly. Only after the countdown starts and the detector
            // gets the new target does input come back on.
            _twoContents[1].GetComponent<RectTransform>().DOLocalMoveX(0, 0.3f).OnComplete(delegate () {
                var tmp = _twoContents[0];
                _twoContents[0] = _twoContents[1];
                _twoContents[1] = tmp;

                _twoContents[0].transform.localPosition = Vector3.zero;
                _twoContents[1].transform.localPosition = new Vector3(intervalX, 0, 0);

				_twoContents[0].StartTimer();
				MobileBridgUtils.SetChordPithes(_twoContents[0].getMidi());

				_refreshEnabled = true;
			});
        }
    }
    void CalcScore() {
        app.canvasManager.PushPanel(MiraPanel.ScorePanel);

        // Integer division of the summed points: three chords scoring 100, 80 and -80 give 100 / 3
        // = 33. Skip penalties can push the total below zero, and the clamp turns that into 0.
        var avgScore = _allScore / chordsFromServer.Count;
        avgScore = Mathf.Clamp(avgScore, 0, 100);
        app.playgroundManager.SendGameScoreToServer(avgScore);
        var map = app.playgroundManager.GetMapData();
        var type = app.playgroundManager.GetCourseData().type;
        var type2 = app.playgroundManager.GetLessonData().type;
        var state = app.playgroundManager.GetLessonState() as GameState;
        var oldResult = state.highestScore;
        var sp = ScorePanel.GetInstance();
        // The score panel takes a 0..1 fraction, so 33 becomes 0.33, shown next to the previous
        // best.
        sp.Show(avgScore / 100f, 0f, 0f, oldResult, map.mapName, type, type2);
    }
    /// <summary>
    /// Signature the native detector calls: six string pitches and the noteNume count passed on to
    /// ProcessChord.
    /// </summary>
    public delegate int OnChordUpdateDelegate(int pitch0, int pitch1, int pitch2, int pitch3, int pitch4, int pitch5, int noteNume);
    /// <summary>
    /// Marks the static method for AOT platforms so native code can call it. Because it may run off
    /// the main thread, all Unity work is queued for the main thread's Update, and the native side
    /// always gets 0 back.
    /// </summary>
    [MonoPInvokeCallback(typeof(OnChordUpdateDelegate))]
    public static int UpdateChord(int pitch0, int pitch1, int pitch2, int pitch3, int pitch4, int pitch5, int noteNume)
    {
        UnityThread.executeInUpdate(delegate ()
        {
            var srcPitches = new int[6];
            srcPitches[0] = pitch0;
            srcPitches[1] = pitch1;
            srcPitches[2] = pitch2;
            srcPitches[3] = pitch3;
            srcPitches[4] = pitch4;
            srcPitches[5] = pitch5;

			Logger.Log("chord", string.Format("Result:{0} {1} {2} {3} {4} {5}", pitch0, pitch1, pitch2, pitch3, pitch4, pitch5));
			var cacuResult = MobileBridgUtils.GetCaculator().ProcessChord(srcPitches, noteNume);

			// The calculator returns one progress value per string, which Content reads against
			// 12.
			tranierPanelInstance.refreshProgress(cacuResult);
		});

		return 0;
    }

    public override void OnClose() {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

    /// <summary>
    /// Stops detection and unloads both bundles loaded in OnOpen.
    /// </summary>
    void OnDestroy() {
        MobileBridgUtils.EndChord();

		ResLoader.UnloadBundle(emotionBundle);
		ResLoader.UnloadBundle(bundle);
	}

	/// <summary>
	/// One chord card: diagram, demo image and audio, countdown, play and skip buttons, and
	/// per-string fill bars showing detection progress. Each of the two instances keeps its own
	/// index, skip count and input flag.
	/// </summary>
	class Content : MiraElement {
		Text _tipsTxt;
        JsonArray chordsFromServer;

        const int STR_COUNT = 6;
		Image[] _fills;
		int currIdx;

		int[] currChordMidi;
        public int[] getMidi() {
            return currChordMidi;
        }

        const int EMPTY = -1;
		/// <summary>
		/// Runs when the component is added or its object is cloned. Besides caching children, it
		/// reads the chord list and countdown length from the payload and sets up a Timer whose
		/// colour fade covers the last 0.5 s.
		/// </summary>
		void Awake() {
			animator = GetComponent<Animator>();
			emotionImg = transform.Find("_emotions").GetComponent<RawImage>();
			emotionImg.gameObject.SetActive(false);

			transform.Find("_playBtn").GetComponent<Button>().onClick.AddListener(playBtn_Click);
			transform.Find("_skipBtn").GetComponent<Button>().onClick.AddListener(skipBtn_Click);
			_tipsTxt = transform.Find("_tips").GetComponent<Text>();
			_tipsTxt.text = null;
			_fills = new Image[STR_COUNT];
			var fillT = transform.Find("_fills");
			for (int i = 0; i < STR_COUNT; i++) {
				_fills[i] = fillT.Find(i.ToString()).GetComponent<Image>();
			}

			AudioSource audioSource = GetComponent<AudioSource>();
			if (audioSource == null) {
				audioSource = gameObject.AddComponent<AudioSource>();
			}

            var root = app.canvasManager.getParam();
            var payload = root["payload"]["payload"] as JsonObject;
            chordsFromServer = payload["chords"] as JsonArray;

            TIME_LIMIT = (float)payload["timer"];
			timer = transform.Find("_timer").gameObject.AddComponent<Timer>();
			timer.Init(TIME_LIMIT, .5f);
			
			_chordNameTxt = transform.Find("_chordName/_chordNameTxt").GetComponent<Text>();
			_initChordNameTxtColor = _chordNameTxt.color;

			_chordNameBg = transform.Find("_chordName/_bg").GetComponent<Image>();
			_initChordNameBgColor = _chordNameBg.color;
		}

		Text _chordNameTxt;
		Image _chordNameBg;
		Color _initChordNameTxtColor;
		Color _initChordNameBgColor;
		Animator animator;
		RawImage emotionImg;

		int _skipCount;
		/// <summary>
		/// True during the 2.6 s demo playback; refreshProgress ignores detector input while it is
		/// set.
		/// </summary>
		bool _playingSound;
		const string coStopSound = "stopSound";

        /// <summary>
        /// Resets the card for chord idx, then builds it through SetCurrChord. The countdown is not
        /// started here: startTimer or FinishOne call StartTimer later.
        /// </summary>
        public void Init(int idx) {
            _skipCount = 0;
            animator.enabled = false;
            currIdx = idx;
            _chordNameTxt.color = _initChordNameTxtColor;
			timer.ResetTimer();
            _chordNameBg.color = _initChordNameBgColor;
            emotionImg.gameObject.SetActive(false);

			SetColorForSomeImgs(false);

			SetCurrChord();
        }

		/// <summary>
		/// True paints the rails and name background in fillColor as a highlight; false restores
		/// the background colour captured in Awake.
		/// </summary>
		void SetColorForSomeImgs(bool usePassedColor) {
			var color = usePassedColor ? fillColor : _initChordNameBgColor;
			transform.Find("_bk/_rail1").GetComponent<Image>().color = color;
			transform.Find("_bk/_rail2").GetComponent<Image>().color = color;
			_chordNameBg.color = color;
		}
        /// <summary>
        /// Stopping stopSound first makes a second press restart the full 2.6 s window instead of
        /// ending early. All fill bars show full while the demo plays.
        /// </summary>
        void playBtn_Click() {
			Logger.Log("debug", "playBtn");
			_playingSound = true;
			SetColorForSomeImgs(true);
			StopCoroutine(coStopSound);

			var audioSource = GetComponent<AudioSource>();
			if (audioSource.clip != null) {
				audioSource.Play();
			}
            for (int i = 0; i < _fills.Length; ++i) {
                _fills[i].fillAmount = 1;
            }
            animator.enabled = true;

			animator.Play("playSound", 0, 0);
            emotionImg.gameObject.SetActive(false);

            StartCoroutine(coStopSound);
        }
        IEnumerator stopSound() {
            yield return new WaitForSeconds(2.6f);

			SetColorForSomeImgs(false);
            GetComponent<AudioSource>().Stop();
			_playingSound = false;

			animator.enabled = false;
        }
        void backBtn_Click() {
            app.canvasManager.SwitchToCoursePanel();
        }
        /// <summary>
        /// Penalties depend on the skip count against the chord total. With 3 chords, a first skip
        /// gives 1 &gt; 0.9 and costs 10; with 10 chords, 1 &gt; 3 fails and 1 &lt;= 2 costs 80.
        /// </summary>
        void skipBtn_Click() {
			_refreshEnabled = false;
			++_skipCount;
			if (_skipCount > chordsFromServer.Count * 0.3f) {
				ChordTrainerPanel.tranierPanelInstance.AddScore(-10);
			} else if (_skipCount <= 2) {
				ChordTrainerPanel.tranierPanelInstance.AddScore(-80);
			} else {
				ChordTrainerPanel.tranierPanelInstance.AddScore(-40);
			}
            transform.Find("_skipBtn").gameObject.SetActive(false);
            finishWithEmotion("miss");

        }
        public static GameObject GetClone()
        {
            GameObject g_pre = MiraResLoader.LoadOneObject_Base("Prefabs/UI/Panels/" + typeof(ChordTrainerPanel).Name) as GameObject;
            GameObject g = GameObject.Instantiate(g_pre);
            if (g.GetComponent<ChordTrainerPanel>() == null)
            {
                g.AddComponent<ChordTrainerPanel>();
            }
            return g;
        }

		Color fillColor = new Color32((byte)243, (byte)198, (byte)65, 255);
		Color emptyColor = new Color32((byte)191, (byte)62, (byte)30, 255);
		/// <summary>
		/// Looks up the template named by the server chord at currIdx. getChordTemp returns null
		/// when no name matches, so every server chord needs a template. Each fret becomes a MIDI
		/// value with BaseMidi, and the array serves both as the detector target and as the EMPTY
		/// marker for unplayed strings.
		/// </summary>
		void SetCurrChord() {
			var tips = (string)chordsFromServer[currIdx]["tips"];
			var chordName = (string)chordsFromServer[currIdx]["chord"];
            _tipsTxt.text = tips;

            var chord = getChordTemp(chordName);

			var frets = chord["frets"] as JsonArray;
			var fingers = chord["fingers"] as JsonArray;

			List<int> pithes = new List<int>(STR_COUNT);
			for (int i =0; i <frets.Count; i++) {
				pithes.Add(MiraTools.StringToMidi(ChordTrainerPanel.tranierPanelInstance.BaseMidi, i, (int)frets[i]));
			}
            currChordMidi = pithes.ToArray();

			var barre = chord["barre"];
			var hasBarre = barre != null;
			var barreBar = transform.Find("_fills/_barreBar").GetComponent<RectTransform>();
			barreBar.gameObject.SetActive(hasBarre);
			//pos_camera.x :
			//  fret1_camera:  -204
			//  fret2_camera:  -103
			//  fret3_camera:  0
			//  fret4_camera:  103
			//  fret5_camera:  204
			var frets_camera = new[] { -204, -103, 0, 103, 204 };

			if (hasBarre) {
				var rail = barreBar.Find("color").GetComponent<Image>();
				rail.color = MiraTools.LeftHandColors[1];
				int fretCount = (int)barre["fret"];
				int str = (int)barre["endString"];

				//set bar pos
				barreBar.localPosition = new Vector3(frets_camera[fretCount - 1], barreBar.localPosition.y, 0f);

				float height = 0f;
				// Bar height shrinks toward the end string: endString 1 gives (6 - 1) * 70 = 350
				// on guitar and (4 - 1) * 105 = 315 on ukulele.
				if (GlobalData.CurrInstrument == Instrument.Guitar) {
					height = (6 - str) * 70;
				} else if(GlobalData.CurrInstrument == Instrument.Ukulele) {
					height = (4 - str) * 105;
				} else {
					Logger.Error("debug", "need new formula");
				}
					
				//set bar size
				barreBar.sizeDelta = new Vector2(barreBar.sizeDelta.x, height);

				//set color size
				var colorRt = rail.GetComponent<RectTransform>();
				// The coloured inner bar is 13 units shorter than its frame.
				colorRt.sizeDelta = new Vector2(colorRt.sizeDelta.x, barreBar.sizeDelta.y-13);

			}

			// EMPTY strings are drawn full in emptyColor with an x; played strings start at fill 0
			// and grow in refreshProgress.
			for (int i = 0; i < currChordMidi.Length; ++i) {
				var finger = (int)fingers[i];
                var isEmpty = currChordMidi[i] == EMPTY;
                _fills[i].color = isEmpty ? emptyColor : fillColor;
                _fills[i].fillAmount = isEmpty ? 1 : 0;

				var strTform = _fills[i].transform;
				strTform.Find("x").gameObject.SetActive(isEmpty);
				var tform = strTform.Find("fret");
				// A fret marker shows for fretted strings unless finger 1 rests on a barre, whose
				// bar already covers that fret.
				var flag = ((int)frets[i]) >= 1 && !(hasBarre && finger == 1);
                tform.gameObject.SetActive(flag);
				
				if (flag) {
					Logger.Log("chord", "setFret:" + (string)frets[i]);
					tform.localPosition = new Vector3(frets_camera[(int)frets[i] - 1], 0, 0);
					tform.Find("fg").GetComponent<Image>().color = MiraTools.LeftHandColors[finger];
				}
			}
            _chordNameTxt.text = chordName;

            // Demo image and audio are found under "img_" and "audio_" plus the chord name.
            transform.Find("_demo").GetComponent<RawImage>().texture = tranierPanelInstance.bundle.LoadAsset("img_" + chordName) as Texture;
            var _audio = GetComponent<AudioSource>();
            _audio.clip = tranierPanelInstance.bundle.LoadAsset("audio_" + chordName) as AudioClip;

            // The countdown restarts from zero with a full bar; the skip button comes back only
            // when time runs out.
            _elapsedTime = 0;
            timer.gameObject.SetActive(true);
            timer.setElapsedTime(0);

            transform.Find("_skipBtn").gameObject.SetActive(false);
            emotionImg.gameObject.SetActive(false);

			_refreshEnabled = true;
		}
        /// <summary>
        /// Width of the window before the limit that still counts as veryGood.
        /// </summary>
        const float VERY_GOOD_BEFORE_END = .5f;

        public void StartTimer() {
            if (!timer.gameObject.activeSelf) {
                timer.gameObject.SetActive(true);
            }
            StopCoroutine(kCoUpdateTimer);
            StartCoroutine(kCoUpdateTimer);
        }
        const string kCoUpdateTimer = "updateTimer";
        float _elapsedTime;
        /// <summary>
        /// Advances elapsed time in fixed 0.03 s steps rather than real frame time, so a TIME_LIMIT
        /// of 3 takes about 100 steps. Past the limit the pointer starts spinning and the skip
        /// button appears. Elapsed time then stays above the limit, so a later success scores as
        /// good.
        /// </summary>
        IEnumerator updateTimer() {
            Transform _clockT = transform.Find("_timer/_clock").GetComponent<Transform>();
            float delta = 0.03f;
            var wfs = new WaitForSeconds(delta);
            while(_elapsedTime <= TIME_LIMIT) {
                _elapsedTime += delta;
                timer.setElapsedTime(_elapsedTime);
                yield return wfs;
            }
            timer.BeginTick();

            transform.Find("_skipBtn").gameObject.SetActive(true);

        }
        float TIME_LIMIT = 3;

        private Timer timer;
        bool _refreshEnabled;
        /// <summary>
        /// Each value is read against 12: input 6 fills half a bar, and the chord is done once
        /// every played string reports 12 or more. EMPTY strings and values past the chord's string
        /// count are skipped.
        /// </summary>
        public void refreshProgress(int[] input) {
			if(!_refreshEnabled || _playingSound) {
				return;
			}

			float[] percentages = new float[input.Length];
            bool allDone = true;
            for (int i = 0; i < percentages.Length; ++i) {
				if (i >= currChordMidi.Length) {
					continue;
				}
                if (currChordMidi [i] != EMPTY) {
                    percentages [i] = input [i] / 12f;
                    _fills [i].fillAmount = percentages [i];
                    if (input [i] < 12) {
                        allDone = false;
                    }
                }
            }
			// Freezing the countdown fixes the grade. With TIME_LIMIT 3, finishing at 2.0 s is
			// perfect (100), at 2.7 s veryGood (80), and after 3 s good (60).
			if (allDone) {
                StopCoroutine(kCoUpdateTimer);
				_refreshEnabled = false;
				string emotion = null;
                if (_elapsedTime > TIME_LIMIT) {
                    emotion = "good";
                    ChordTrainerPanel.tranierPanelInstance.AddScore(60);
                } else if (_elapsedTime > TIME_LIMIT - VERY_GOOD_BEFORE_END) {
                    emotion = "veryGood";
                    ChordTrainerPanel.tranierPanelInstance.AddScore(80);
                } else {
                    emotion = "perfect";
                    ChordTrainerPanel.tranierPanelInstance.AddScore(100);
                }

				transform.Find("_skipBtn").gameObject.SetActive(false);
                SetColorForSomeImgs(true);
				finishWithEmotion(emotion);
			}
        }
		/// <summary>
		/// Shows the result texture from the emotion bundle, plays the miss or pass animation and
		/// hides the countdown, then moves on after one second.
		/// </summary>
		void finishWithEmotion(string spriteName) {
			emotionImg.gameObject.SetActive(true);

            animator.enabled = true;
            timer.gameObject.SetActive(false);

			//set emotionImg & play animation
			var emotion = transform.Find("_emotions").GetComponent<RawImage>();
			emotion.gameObject.SetActive(true);
			var texture = tranierPanelInstance.emotionBundle.LoadAsset(spriteName) as Texture;
            emotion.texture = texture;
            emotion.SetNativeSize();
			Animator anim = GetComponent<Animator>();
            anim.enabled = true;
			if (spriteName == "miss") {
				anim.Play("miss", 0, 0);
			} else {
				anim.Play("pass", 0, 0);
			}
			StartCoroutine("toNextChord");
		}
		IEnumerator toNextChord() {
			yield return new WaitForSeconds(1f);
			ChordTrainerPanel.tranierPanelInstance.FinishOne();
		}

        /// <summary>
        /// Linear search returning the first template whose name matches.
        /// </summary>
        JsonNode getChordTemp(string chordId) {
            for (int i = 0; i < ChordTrainerPanel.tranierPanelInstance.ChordsData.Count; i++) {
                if (ChordTrainerPanel.tranierPanelInstance.ChordsData[i]["name"] == chordId) {
                    return ChordTrainerPanel.tranierPanelInstance.ChordsData[i];
                }
            }
            return null;
        }
	}
	/// <summary>
	/// Draws the countdown: a bar that shrinks as time passes, a clock that follows its end and
	/// fades to white near the limit, and a pointer that spins once time is up.
	/// </summary>
	class Timer : MonoBehaviour {
		Image _clock;
		Transform _clockT;
		Image _ptr;
		Transform _ptrT;
		Image _filled;
		RectTransform _filledRt;
		float width;
		Color _clockInitColor;

		void Awake() {
			_filled = transform.Find("_fill").GetComponent<Image>();
			_filledRt = _filled.GetComponent<RectTransform>();
			_clockT = transform.Find("_clock");
			_clock = _clockT.GetComponent<Image>();
			_ptrT = _clockT.Find("_ptr");
			_ptr = _ptrT.GetComponent<Image>();

			_clockInitColor = _clock.color;
			// Starting width is taken as the full-time bar width.
			width = _filled.GetComponent<RectTransform>().sizeDelta.x;
		}
		float _allTime;
        float _animTimeToEnd;
        float _animTiming;
        /// <summary>
        /// Fade start time is the total minus the fade length, e.g. 3 and 0.5 give 2.5.
        /// </summary>
        public void Init(float allTime, float animTimeToEnd) {
			_allTime = allTime;
            _animTimeToEnd = animTimeToEnd;
            _animTiming = _allTime - animTimeToEnd;
		}
        public void ResetTimer() {
            _ptrT.localEulerAngles = Vector3.zero;
            StopCoroutine(coTickPtr);
        }
        public void setElapsedTime(float timeElapsed) {
            // Remaining fraction: 1.5 s of 3 leaves 0.5, so the bar is half width.
            float percentage = 1 - timeElapsed / _allTime;

            _filledRt.sizeDelta = new Vector2(percentage * width, _filledRt.sizeDelta.y);
            _clockT.localPosition = _filled.transform.localPosition - new Vector3(width * percentage + 30, 0, 0);

            // Color.Lerp clamps its factor to 0..1, so the clock keeps its start colour until
            // _animTiming and is fully white at _allTime; with 3 and 0.5, 2.75 s gives 0.5, half
            // way.
            var colorPercent = (timeElapsed - _animTiming) / _animTimeToEnd;
            var tempColor = Color.Lerp(_clockInitColor, Color.white, colorPercent);
            _clock.color = tempColor;
            _ptr.color = tempColor;
        }
        const string coTickPtr = "tickPtr";
        public void BeginTick() {
            StartCoroutine(coTickPtr);
        }
        /// <summary>
        /// Turns the pointer by -5 degrees around z every 0.03 s with no end. It stops through
        /// ResetTimer or when finishWithEmotion deactivates the timer object.
        /// </summary>
        IEnumerator tickPtr() {
            var wfs = new WaitForSeconds(.03f);
            while(true) {
                _ptrT.localEulerAngles += new Vector3(0, 0, -5);
                yield return wfs;
            }
        }
    }
}
