/*
 * Builds the course screen: loads the coin widget, initialises PlayCourseManager, then creates one
 * PlayLessonItem per lesson, sorts and filters them and widens the grid on wide screens. Items
 * live in manager.itemList; sorting moves lesson data and state between fixed item objects, and
 * the two sort buttons set the direction and re-sort.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayCoursePanel : Panel{
	private PlayCourseManager manager;

	[SerializeField]
	private Button button_back;

	[SerializeField]
	private Text courseTitleText;

	private RectTransform gridLayoutRtf;
	private GridLayoutGroup gridLayout;
	[SerializeField]
	private RectTransform toggles;

	private PickCoinWidgetView pickCoinWidget;

	private Transform sortAsc, sortDesc;
	private Transform _states;
	private bool _filter = false;
	private bool _sortAsc = true; // true: 按从低到高排序 false：按照从高到低排序

	/// <summary>
	/// manager.Init must run before Init, which reads manager.courseData, courseState and itemList.
	/// </summary>
	public override void OnOpen(){
		pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", transform);
		manager = GetComponent<PlayCourseManager>();
		manager.Init();
		
		Init();
	}

	public override void OnClose(){
	}

	public void Init(){
		button_back.onClick.AddListener(app.canvasManager.SwitchToMapPanel);
		sortAsc = TransformHelper.FindChild<Transform>(transform, "_sortBtnAsc");
		sortDesc = TransformHelper.FindChild<Transform>(transform, "_sortBtnDesc");
		_states = TransformHelper.FindChild<Transform>(transform, "_states");
        sortAsc.GetComponent<Button>().onClick.AddListener(() => { _sortAsc = true; Sort();  });
		// Sort() below switches this to the entry matching _sortAsc.
		_states.ActiveOnly(_sortAsc ? "desc" : "asc");
        sortDesc.GetComponent<Button>().onClick.AddListener(() => { _sortAsc = false; Sort();  });
        gridLayout = GetComponentInChildren<GridLayoutGroup>();
        gridLayoutRtf = gridLayout.GetComponent<RectTransform>();
		courseTitleText.text = manager.courseData.chineseName;

        {
            // Entries 0 to count-1 of the returned list are read below, each paired with lesson
            // data i and lesson state i.
            var itemGoList = gridLayoutRtf.CopyChild("0", manager.courseData.GetLessonCount());
            var count = manager.courseData.GetLessonCount();
            for (var i = 0; i < count; i++){
                var itemGo = itemGoList[i].gameObject;
                var item = itemGo.GetComponent<PlayLessonItem>();
                var m_practice = manager.courseData.GetLessonData(i) as MiraPractice;
                var practice = manager.courseState.GetLessonState(i) as PracticeState;
                item.Init(manager, m_practice, practice);
                manager.itemList.Add(item);
            }
        }
		
		// Sort fills every item's view through UpdateView; Filter then hides or shows only
		// unpurchased items.
		Sort();
		Filter();

        // Only grids wider than 1800 are adjusted: half the excess goes to spacing, then equal
        // side padding centres three columns. Example: width 2000, cell 500, spacing 50 gives
        // spacing 150 and padding (2000-1500-300)/2 = 100; the cast happens before dividing by 2,
        // so that division is integer.
        float delta = gridLayoutRtf.rect.width -1800f;
        if(delta > 0){
            gridLayout.spacing = new Vector2(gridLayout.spacing.x + delta / 2f, gridLayout.spacing.y);
            var padding = gridLayout.padding;
            padding.left = (int)(gridLayoutRtf.rect.width - 3f * gridLayout.cellSize.x - 2f * gridLayout.spacing.x) / 2;
            padding.right = padding.left;
            gridLayout.padding = padding;
        }
        
    }

    /// <summary>
    /// Two bubble sorts run in the same direction, first by order, then by hardness; swaps happen
    /// only on strict inequality, so the second pass keeps the order sequence within equal
    /// hardness. Example ascending: (order 1, hardness 1), (2, 0), (3, 1) becomes (2, 0), (1, 1),
    /// (3, 1). Swaps exchange practiceData and practiceState, not the items, so positions and
    /// GameObjects stay put and UpdateView redraws them.
    /// </summary>
    public void Sort() {
		_states.ActiveOnly(_sortAsc ? "asc" : "desc");

        var objs = manager.itemList;

        //按序号排序
        for (int i = 0; i < objs.Count - 1; i++){
            for (int j = 0; j < objs.Count - 1 - i; j++)
            {
				var needSwap = _sortAsc ? objs[j].practiceData.order > objs[j + 1].practiceData.order :  objs[j].practiceData.order < objs[j + 1].practiceData.order;
                if (needSwap){
                    var tempData = objs[j].practiceData;
                    objs[j].practiceData = objs[j + 1].practiceData;
                    objs[j + 1].practiceData = tempData;

                    var tempState = objs[j].practiceState;
                    objs[j].practiceState = objs[j + 1].practiceState;
                    objs[j + 1].practiceState = tempState;
                }
            }
        }

        // 按难度排序
        for (int i = 0; i < objs.Count - 1; i++){
            for (int j = 0; j < objs.Count - 1 - i; j++){
				var needSwap = _sortAsc ? objs[j].practiceData.hardness > objs[j + 1].practiceData.hardness : objs[j].practiceData.hardness < objs[j + 1].practiceData.hardness;
                if (needSwap){
                    var tempData = objs[j].practiceData;
                    objs[j].practiceData = objs[j + 1].practiceData;
                    objs[j + 1].practiceData = tempData;

                    var tempState = objs[j].practiceState;
                    objs[j].practiceState = objs[j + 1].practiceState;
                    objs[j + 1].practiceState = tempState;
                }
            }
        }

        for (int i = 0; i < objs.Count; i++){
            objs[i].UpdateView();
        }
    }

    /// <summary>
    /// Items with purchased states are never touched; with _filter true unpurchased items are
    /// hidden, otherwise shown again, and the activeSelf checks skip items already in the wanted
    /// state.
    /// </summary>
    public void Filter() {
        var objs = manager.itemList;

        if(_filter){
            for (int i = 0; i < objs.Count; i++){
                var item = objs[i];
                if (!item.practiceState.isPurchased && item.gameObject.activeSelf){
                    item.gameObject.SetActive(false);
                }
            }
        }
        else{
            for (int i = 0; i < objs.Count; i++){
                var item = objs[i];
                if (!item.practiceState.isPurchased && !item.gameObject.activeSelf){
                    item.gameObject.SetActive(true);
                }
            }
        }
    }
}
