/*
 * Base for an instrument's study map: it draws each course station as locked or unlocked and plays
 * the level and course unlock sequences. Awake indexes the children of "_Bgs", "_Zhuangshi",
 * "_Lines", "_Pivots" and "_LevelBtns" by their numeric names, so index i in every array means
 * course or level i. Init wires the level buttons and applies lock states from saved data.
 * Subclasses supply the map name, the level and station sprites, and the unlock sounds. The unlock
 * coroutines block the UI with a mask, move the map and tween colors, then wait until the study
 * map panel is back on top before running the callback.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public abstract class StudyCourseUnlockController : MiraElement
{
	/// <summary>
	/// AccordingToData follows the user's level and each course's saved state. The other two values
	/// force every button and station into one state.
	/// </summary>
	public enum UpdateCourseItemType
	{
		AccordingToData,
		AllEnable,
		AllLock
	}

	[HideInInspector]
	private StudyMapManager mapManager;

	[SerializeField]
	private float animDuration = 1f;

	protected UnityEngine.UI.Button[] lvBtns;

	private Transform[] bgTransArr;

	private Graphic[] lineImagesArr;

	private Transform[] zhuangshiTransArr;

	protected CourseItem[] courseItemsArr;

	private Color bgEnabledColor = Color.white;

	private Color lineEnabledColor = Color.white;

	private Color zhuangshiEnabledColor = Color.white;

	/// <summary>
	/// Locked backgrounds are greyed to 0.66, while locked lines and decorations become fully
	/// transparent. Enabled ones are all white.
	/// </summary>
	private Color bgLockedColor = new UnityEngine.Color(0.66f, 0.66f, 0.66f, 1f);

	private Color lineLockedColor = new UnityEngine.Color(1f, 1f, 1f, 0f);

	private Color zhuangshiLockedColor = new UnityEngine.Color(1f, 1f, 1f, 0f);

	protected ObjectLoader _objLoader;

	protected SpriteAtlas stationSprites;

	private AudioClip _unlockAudio;

	public StudyCourseUnlockController()
	{
	}

	private void Awake()
	{
		this._objLoader = base.GetComponent<ObjectLoader>();
		this.stationSprites = (this._objLoader.GetObject("stationsprites") as SpriteAtlas);
		Transform transform = base.transform.Find("_Bgs");
		this.bgTransArr = new Transform[transform.childCount];
		for (int i = 0; i < this.bgTransArr.Length; i++)
		{
			Transform child = transform.GetChild(i);
			// Child names must be the integers 0 to count minus one. A non-number makes int.Parse
			// throw, a value of count or more is out of range, and a duplicate leaves another slot
			// null.
			int num = int.Parse(child.name);
			this.bgTransArr[num] = child;
		}
		transform = base.transform.Find("_Zhuangshi");
		this.zhuangshiTransArr = new Transform[transform.childCount];
		for (int j = 0; j < this.zhuangshiTransArr.Length; j++)
		{
			Transform child2 = transform.GetChild(j);
			int num2 = int.Parse(child2.name);
			this.zhuangshiTransArr[num2] = child2;
		}
		transform = base.transform.Find("_Lines");
		this.lineImagesArr = new Graphic[transform.childCount];
		for (int k = 0; k < this.lineImagesArr.Length; k++)
		{
			Transform child3 = transform.GetChild(k);
			int num3 = int.Parse(child3.name);
			this.lineImagesArr[num3] = child3.GetComponent<Graphic>();
		}
		transform = base.transform.Find("_Pivots");
		this.courseItemsArr = new CourseItem[transform.childCount];
		for (int l = 0; l < this.courseItemsArr.Length; l++)
		{
			Transform child4 = transform.GetChild(l);
			int num4 = int.Parse(child4.name);
			this.courseItemsArr[num4] = child4.GetComponent<CourseItem>();
		}
		transform = base.transform.Find("_LevelBtns");
		this.lvBtns = new UnityEngine.UI.Button[transform.childCount];
		for (int m = 0; m < this.lvBtns.Length; m++)
		{
			Transform child5 = transform.GetChild(m);
			int num5 = int.Parse(child5.name);
			this.lvBtns[num5] = child5.GetComponent<UnityEngine.UI.Button>();
		}
	}

	public void Init(StudyMapManager manager)
	{
		this.mapManager = manager;
		for (int i = 0; i < this.lvBtns.Length; i++)
		{
			// Copied into a local so that each listener keeps its own index instead of sharing the
			// loop variable.
			int order = i;
			this.lvBtns[i].onClick.AddListener(delegate
			{
				this.OnLevelButtonClick(order);
			});
		}
		this.UpdateCourseItems(StudyCourseUnlockController.UpdateCourseItemType.AccordingToData, false);
	}

	/// <summary>
	/// Sets the background, line and decorations of course order to the locked or enabled colors.
	/// With isAnim set they fade over animDuration through DOTween; otherwise they change at once.
	/// The station item is then reinitialized and the subclass swaps its sprite.
	/// </summary>
	private void SetLockStatus(int order, bool isEnabled, bool isAnim = false)
	{
		Color color = (!isEnabled) ? this.bgLockedColor : this.bgEnabledColor;
		Color endValue = (!isEnabled) ? this.lineLockedColor : this.lineEnabledColor;
		Color color2 = (!isEnabled) ? this.zhuangshiLockedColor : this.zhuangshiEnabledColor;
		if (this.bgTransArr.Length <= order || this.lineImagesArr.Length <= order || this.zhuangshiTransArr.Length <= order || this.courseItemsArr.Length <= order)
		{
			Debug.LogError("课程order越界 order:" + order);
		}
		Graphic[] componentsInChildren = this.bgTransArr[order].GetComponentsInChildren<Graphic>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (isAnim)
			{
				componentsInChildren[i].DOColor(color, this.animDuration);
			}
			else
			{
				componentsInChildren[i].color = color;
			}
		}
		if (isAnim)
		{
			this.lineImagesArr[order].DOColor(endValue, this.animDuration);
		}
		else
		{
			this.lineImagesArr[order].color = endValue;
		}
		Graphic[] componentsInChildren2 = this.zhuangshiTransArr[order].GetComponentsInChildren<Graphic>();
		for (int j = 0; j < componentsInChildren2.Length; j++)
		{
			if (isAnim)
			{
				componentsInChildren2[j].DOColor(color2, this.animDuration);
			}
			else
			{
				componentsInChildren2[j].color = color2;
			}
		}
		this.courseItemsArr[order].Init(order);
		this.EnableStationBtn(order, isEnabled);
	}

	protected virtual void EnableStationBtn(int idx, bool enable)
	{
	}

	private void SetLevelButtonStatus(int curLevel, StudyCourseUnlockController.UpdateCourseItemType updateCourseItemState = StudyCourseUnlockController.UpdateCourseItemType.AccordingToData)
	{
		switch (updateCourseItemState)
		{
		case StudyCourseUnlockController.UpdateCourseItemType.AccordingToData:
		{
			for (int i = 0; i < this.lvBtns.Length; i++)
			{
				// Enables every level up to and including the current one: level 2 enables buttons
				// 0, 1 and 2.
				this.EnableLevelBtn(i, i <= curLevel);
			}
			break;
		}
		case StudyCourseUnlockController.UpdateCourseItemType.AllEnable:
		{
			for (int j = 0; j < this.lvBtns.Length; j++)
			{
				this.EnableLevelBtn(j, true);
			}
			break;
		}
		case StudyCourseUnlockController.UpdateCourseItemType.AllLock:
		{
			for (int k = 0; k < this.lvBtns.Length; k++)
			{
				this.EnableLevelBtn(k, false);
			}
			break;
		}
		}
	}

	protected virtual void EnableLevelBtn(int idx, bool enabled)
	{
	}

	public void UpdateCourseItems(StudyCourseUnlockController.UpdateCourseItemType updateCourseItemState = StudyCourseUnlockController.UpdateCourseItemType.AccordingToData, bool isAnim = false)
	{
		// Each course's state is looked up under the subclass's map name. With AccordingToData, a
		// station is enabled exactly when its saved state says so.
		int levelNum = app.userManager.me.myLevel.LevelNum;
		this.SetLevelButtonStatus(levelNum, updateCourseItemState);
		int courseCount = app.playgroundManager.GetCourseCount();
		for (int i = 0; i < courseCount; i++)
		{
			MiraCourse courseData = app.playgroundManager.GetCourseData(this.GetInstrumentMapName(), i);
			CourseState courseState = app.playgroundManager.GetCourseState(this.GetInstrumentMapName(), i);
			StudyCourseUnlockController.UpdateCourseItemType updateCourseItemType = updateCourseItemState;
			if (updateCourseItemType != StudyCourseUnlockController.UpdateCourseItemType.AccordingToData)
			{
				if (updateCourseItemType != StudyCourseUnlockController.UpdateCourseItemType.AllEnable)
				{
					if (updateCourseItemType == StudyCourseUnlockController.UpdateCourseItemType.AllLock)
					{
						this.SetLockStatus(i, false, false);
					}
				}
				else
				{
					this.SetLockStatus(i, true, false);
				}
			}
			else
			{
				this.SetLockStatus(i, courseState.isEnabled, false);
			}
		}
	}

	protected abstract string GetInstrumentMapName();

	/// <summary>
	/// Stops with a logged error when levelOrder has no button. Otherwise the animation runs as a
	/// coroutine.
	/// </summary>
	public void UnlockLevel(int levelOrder, int courseOrder, Action callback)
	{
		if (this.lvBtns.Length <= levelOrder)
		{
			Debug.LogError("等级Order越界");
			return;
		}
		base.StartCoroutine(this.UnlockLevelCoro(levelOrder, courseOrder, callback));
	}

	private IEnumerator UnlockLevelCoro(int levelOrder, int courseOrder, Action callback)
	{
		// The mask blocks input for the whole sequence, with one-second waits between the map
		// move, the line fade and the splash.
		app.canvasManager.SetUIMask(true);
		yield return new WaitForSeconds(1f);
		Vector2 targetPos = -this.lvBtns[levelOrder].GetComponent<RectTransform>().anchoredPosition;
		this.mapManager.mapMoveController.MoveToTargetPos(targetPos);
		yield return new WaitForSeconds(1f);
		this.lineImagesArr[courseOrder].DOColor(this.lineEnabledColor, this.animDuration);
		yield return new WaitForSeconds(1f);
		app.canvasManager.SetUIMask(false);
		app.canvasManager.PushPanel(MiraPanel.LevelSplash);
		// Waits for the splash to close and the study map panel to be on top again before clearing
		// the new-level flag and calling back.
		yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel));
		app.userManager.me.isReachedNewLevel = false;
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	public void UnlockCourse(int courseOrder, Action callback)
	{
		base.StartCoroutine(this.PlayUnlockEffectCoro(courseOrder, callback));
	}

	private IEnumerator PlayUnlockEffectCoro(int courseOrder, Action callback)
	{
		app.canvasManager.SetUIMask(true);
		yield return new WaitForSeconds(1f);
		this.mapManager.mapMoveController.MoveToTargetPos(courseOrder);
		yield return new WaitForSeconds(1f);
		this.SetLockStatus(courseOrder, true, true);
		// The particle is looked up under the parent's "_UnlockParticle" child and placed at the
		// course station with z set to -1.
		ParticleSystem particle = this.transform.parent.Find("_UnlockParticle").GetComponent<ParticleSystem>();
		Vector3 particlePosition = this.courseItemsArr[courseOrder].transform.position;
		particlePosition.z = -1f;
		particle.transform.position = particlePosition;
		particle.Play();
		this._unlockAudio = this.LoadUnlockAudio(courseOrder);
		app.audioManager.PlaySFX(this._unlockAudio);
		// Waiting animDuration lets the color fade started by SetLockStatus finish before input is
		// unblocked.
		yield return new WaitForSeconds(this.animDuration);
		app.canvasManager.SetUIMask(false);
		yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel));
		// The course is marked enabled in saved state only after the panel is on top again, and
		// the pending new-course list is then cleared.
		app.playgroundManager.EnableOneCourse(MapName.StudyMap, courseOrder);
		app.playgroundManager.newEnabledCourses = null;
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	protected abstract AudioClip LoadUnlockAudio(int courseOrder);

	private void OnLevelButtonClick(int order)
	{
		// Stores the clicked level under "levelNum" in PlayerPrefs before pushing the spoiler
		// panel.
		PlayerPrefs.SetInt("levelNum", order);
		app.canvasManager.PushPanel(MiraPanel.LevelSpoilerPanel);
	}
}
