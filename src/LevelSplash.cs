/*
 * Shows a level-unlock splash panel. On open it takes a preloaded texture, plays an unlock sound,
 * and fills in the station list and the description. It then chains three DOTween steps: the
 * unlock badge fades out, the station names and description fade in, and finally the prompt text
 * fades in. Only after the last tween finishes does a left press, with this panel on top, close
 * it. Closing restores the canvas scaler's match value, which was saved on open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelSplash : Panel {

	private RawImage image;
	private Text stationNames;
	private Text description;
	private CanvasGroup openLevelCg;
	private RectTransform rect;
	private Text clickText;
	private AudioClip unlockClip;

	/// <summary>
	/// Delays and durations, in seconds, for the three chained animation steps.
	/// </summary>
	private float openLevelImageShowDelay = 1.0f;
	private float openLevelImageShowDuration = 1.0f;
	private float descriptionShowDelay = 0.0f;
	private float descriptionShowDuration = 1.0f;
	private float clickTextShowDelay = 1.0f;
	private float clickTextShowDuration = 1.0f;

	private RectTransform InfoBkRt;

	private CanvasScaler canvasScaler;

	/// <summary>
	/// The matchWidthOrHeight captured in OnOpen, so that OnClose and OnClick can put it back.
	/// </summary>
	private float normalmatchWidthOrHeight;

	/// <summary>
	/// Becomes true only when the click-text tween completes; until then Update ignores presses.
	/// </summary>
	private bool enableExit = false;

	/// <summary>
	/// Finds child widgets by path. If a child is renamed, Find returns null and the GetComponent
	/// call throws.
	/// </summary>
	private void Awake()
	{
		image = transform.Find("LevelImage").GetComponent<RawImage>();
		rect = image.rectTransform;

		stationNames = transform.Find("StationNameText").GetComponent<Text>();
		description = transform.Find("ContentBoard/Description").GetComponent<Text>();
		openLevelCg = transform.Find("ContentBoard/OpenLevel").GetComponent<CanvasGroup>();
		clickText = transform.Find("ClickText").GetComponent<Text>();
		// The unlock sound comes from an ObjectLoader on this object. The as-cast gives null if
		// the asset is not an AudioClip.
		unlockClip = GetComponent<ObjectLoader>().GetObject("UnlockLevel") as AudioClip;

		InfoBkRt = transform.Find ("InfoBk(ukulele)").GetComponent<RectTransform> ();

	}

	public override void OnOpen ()
	{
		// The scaler is looked up by tag on every open, and its current match value is saved
		// before Init runs.
		canvasScaler = GameObject.FindGameObjectWithTag ("Canvas").GetComponent<CanvasScaler> ();
		normalmatchWidthOrHeight = canvasScaler.matchWidthOrHeight;
		Init ();
	}

	public override void OnClose ()
	{
		canvasScaler.matchWidthOrHeight = normalmatchWidthOrHeight;
	}

	public void Init()
	{
		// The splash texture is consumed once: clearing the manager's reference and loaded flag
		// means a later open with no new load keeps the previous texture.
		if ( ResourceManager.Instance.levelSplashTex != null )
		{
			image.texture = ResourceManager.Instance.levelSplashTex;
			ResourceManager.Instance.levelSplashTex = null;
			ResourceManager.Instance.isLevelImageLoaded = false;
		}

		// Every text element starts hidden, and the tween chain reveals them in order.
		stationNames.gameObject.SetActive(false);
		openLevelCg.gameObject.SetActive(false);
		description.gameObject.SetActive (false);
		clickText.gameObject.SetActive (false);

		app.audioManager.PlaySFX (unlockClip);

		// Builds a comma-separated list of at most the first three lesson names, adding "..." when
		// there are more. For example, five lessons give "A,B,C...". Index 0 requires at least one
		// lesson.
		MiraCourse course = app.playgroundManager.GetCourseData ();
		string stations = course.GetLessonData(0).chineseName;
		int length = Mathf.Min (3, course.Lessons.Count);
		for (int i = 1; i < length; i++)
		{
			stations = stations + "," + course.GetLessonData (i).chineseName;
		}
		if (course.Lessons.Count > 3)
		{
			stations += "...";
		}
		stationNames.text = stations;
		// Forces a layout pass so that preferredHeight reflects the new text, then sizes the
		// background to that height plus 20 units.
		stationNames.CalculateLayoutInputVertical ();
		InfoBkRt.sizeDelta = new Vector2 (InfoBkRt.sizeDelta.x, stationNames.preferredHeight + 20f);

		// A '^' in the level description marks a line break.
		description.text = app.userManager.me.myLevel.description.Replace ("^","\n");

		StartOpenImageAnim ();
	}

	/// <summary>
	/// Shows the badge fully opaque and fades it to zero after the delay. On completion it hides
	/// the badge and starts the description step.
	/// </summary>
	public void StartOpenImageAnim()
	{
		openLevelCg.gameObject.SetActive (true);
		openLevelCg.alpha = 1.0f;
        DG.Tweening.Tweener tweener = openLevelCg.DOFade(0.0f, openLevelImageShowDuration).SetDelay(openLevelImageShowDelay);
		tweener.OnComplete (delegate {
			openLevelCg.gameObject.SetActive(false);
			StartShowDescriptionAnim();
		});
	}

	public void StartShowDescriptionAnim()
	{
		// The station names fade from transparent to opaque in the same gold colour. For the
		// ukulele, the background graphic also fades to white.
		stationNames.color = new Color( 243 / 255f, 198 / 255f, 65 / 255f , 0f );
		stationNames.gameObject.SetActive (true);
		stationNames.DOColor ( new Color( 243 / 255f, 198 / 255f, 65 / 255f , 1f) , descriptionShowDuration );
		if ( GlobalData.CurrInstrument  == Instrument.Ukulele )
		{
			InfoBkRt.GetComponent<Graphic> ().DOColor (Color.white, descriptionShowDuration);
		}

		description.gameObject.SetActive (true);
		description.color = new Color (1f, 1f, 1f, 0f);
		// The prompt step starts only after the description has finished fading in.
		DG.Tweening.Tweener tweener = description.DOColor (Color.white, descriptionShowDuration).SetDelay(descriptionShowDelay);
		tweener.OnComplete (delegate{
			StartClickTextAnim();
		});
	}

	public void StartClickTextAnim()
	{
		// The prompt keeps its configured RGB and animates only alpha from 0 to 1. Its tween delay
		// is clickTextShowDuration.
		clickText.color = new Color (clickText.color.r, clickText.color.g, clickText.color.b, 0);
		clickText.gameObject.SetActive (true);
        DG.Tweening.Tweener tweener = clickText.DOColor(new Color(clickText.color.r, clickText.color.g, clickText.color.b, 1), clickTextShowDuration).SetDelay(clickTextShowDuration);
		tweener.OnComplete (delegate{
			enableExit = true;
		});
	}

	/// <summary>
	/// Restores the scaler value before PopMe; OnClose performs the same restore.
	/// </summary>
	public void OnClick()
	{
		canvasScaler.matchWidthOrHeight = normalmatchWidthOrHeight;

		PopMe ();
	}

	void Update()
	{
		// Requires a finished animation chain and this panel on top, so a press meant for a panel
		// above does not close it.
		if ( enableExit == true && Input.GetMouseButtonDown( 0 ) && app.canvasManager.CheckTopPanel( panelTag ) )
		{
			OnClick ();
		}
	}
}
