/*
 * Builds the practice course screen: OnOpen loads the coin widget and calls manager.Init, which in
 * turn calls this panel's Init. Init looks up the lesson area, sets the title, widens grid spacing
 * on wide layouts and creates one PracticeLessonItem per lesson into manager.itemList. CalcBGGrid
 * draws a screen-sized grid texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class PracticeCoursePanel : Panel{
	[HideInInspector]
	public PracticeCourseManager manager;

	[SerializeField]
	private Button button_back;
	[SerializeField]
	private Text titleText;

	private PickCoinWidgetView pickCoinWidget;
	// 底图
	private RectTransform canvas;
	private RectTransform lessons;
	private RectTransform viewPort;
	private RectTransform content;

	public override void OnOpen()
	{
        pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", transform);
        manager = GetComponent<PracticeCourseManager>();
        manager.Init();
    }

    public override void OnClose()
	{

	}

    void LessonsInit() {
        // Objects are found by name, so renaming Canvas, Lessons, View Port or Content in the
        // hierarchy breaks these lookups.
        canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
        lessons = transform.Find("Lessons").GetComponent<RectTransform>();
        viewPort = transform.Find("Lessons/View Port").GetComponent<RectTransform>();
        content = transform.Find("Lessons/View Port/Content").GetComponent<RectTransform>();
    }

    public void Init() {
        LessonsInit();

        button_back.onClick.AddListener(app.canvasManager.SwitchToMapPanel);

		titleText.text = manager.courseData.chineseName;

        // layouts
        var layouts = TransformHelper.FindChild<Transform>(transform, "Layout");

		var lessonPreFab = MiraResLoader.LoadOneObject_Base("Prefabs/UI/Course/PracticeLessonItem") as GameObject;

        var itemCount = manager.courseData.GetLessonCount();
        var gridLayout = transform.Find("Lessons/View Port/Content").GetComponent<GridLayoutGroup>();
        var gridLayoutRtf = gridLayout.GetComponent<RectTransform>();

		// 平铺的宽度大于1920时，加大间隙
		float delta = gridLayoutRtf.rect.width - 1920f;
        // Example: a 2100-wide grid gives delta 180, so spacing.x grows by 90; widths of 1920 or
        // less keep the spacing.
        if(delta > 0){
            gridLayout.spacing = new Vector2(gridLayout.spacing.x + delta / 2f, gridLayout.spacing.y);
		}

        // Entries 0 to itemCount-1 are read below; item i gets lesson data i and, via as, lesson
        // state i.
        var itemGoList = gridLayout.transform.CopyChildren(0, itemCount);
        for ( int i = 0; i < itemCount; ++i){
            // 加载规定数量的物体
            var itemGo = itemGoList[i].gameObject;
            var item = itemGo.GetComponent<PracticeLessonItem>();
            var pData = manager.courseData.GetLessonData(i);
            var pState = manager.courseState.GetLessonState(i) as PracticeState;
            item.Init(manager, pData, pState);
            manager.itemList.Add(item);
        }
    }

    // 生成一张屏幕大小的网格背景texture
    private Texture CalcBGGrid(){
        var LightOpacity = new Color32(246, 243, 239, 255);
        int Width = Screen.width;
        int Height = Screen.height;
        int GridWidth = 15;
        int LineWidth = 2;
        Texture2D Ret = new Texture2D(Screen.width, Screen.height);

        // 背景填充
        for (int i = 0; i < Width; i++){
            for(int j = 0; j < Height; j++){
                Ret.SetPixel(i, j, Color.white);
            }
        }
        // 绘制竖线
        for (int i = 0; i < Height; i++) {
            for (int j = 0; j < Width; j += GridWidth + LineWidth)
            {
                for (int k = 0; k < LineWidth; k++) {
                    Ret.SetPixel(j + k, i, LightOpacity);
                }
            }
        }
        // 绘制横线
        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j += GridWidth + LineWidth)
            {
                for (int k = 0; k < LineWidth; k++)
                {
                    Ret.SetPixel(i, j + k, LightOpacity);
                }
            }
        }
        Ret.Apply();
        return Ret;
    }
}
