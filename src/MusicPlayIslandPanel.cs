/*
 * Builds the lesson list for one music-style island. OnOpen reads the current course and its
 * progress state from the playground manager and picks the island title sprite. It then sizes the
 * grid cells so each lesson item fills a whole row, and creates one PlayIslandLessonItem per
 * lesson into itemList. Sort and Filter both work on that shared list: Sort moves the
 * practice/state data between the existing items rather than moving GameObjects, and Filter shows
 * or hides the unpurchased items. OnOpen calls Sort(true) and then Filter(false), so the list
 * starts in ascending order with every item shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicPlayIslandPanel : Panel
{
    private MiraCourse courseData;  // 该曲风课程的数据，包括第几课，该课需要完成几次
    private CourseState courseState;
    public Image islandNameImage;
    /// <summary>
    /// Indexed by the switch in OnOpen, so it needs at least five entries, one for each recognised
    /// style name, in the order of the cases.
    /// </summary>
    public Sprite[] islandNameSprites;
    public Toggle sortToggle;
    public Toggle filterToggle;
    public Image filterMaskImage;   // 遮罩层图片，点击筛选按钮时会变化
    public Sprite AscendingOrderSprite; // 升序时的图片
    public Sprite DescendingOrderSprite;// 降序时的图片
    public Sprite filterOnSprite;   // 筛选按钮按下状态的图片
    public Sprite filterOffSprite;  // 筛选按钮保持原状的图片
    public Sprite filterMaskOnSprite;
    public Sprite filterMaskOffSprite;
    public RectTransform lessonContainer;   // 存放课程item
    public GridLayoutGroup gridLayout;  // 设置item的大小
    public RectTransform toggles;   // 用来计算item的宽度
    public RectTransform titleRect;
    public RectTransform backButtonRect;
    public RectTransform pickCoinButtonRect;
    /// <summary>
    /// Filled by OnOpen in lesson-index order before any sorting; Sort and Filter only act on the
    /// items held here.
    /// </summary>
    [HideInInspector]
    public List<PlayIslandLessonItem> itemList = new List<PlayIslandLessonItem>();

    public override void OnOpen()
    {
        // 课程数据
        courseData = app.playgroundManager.GetCourseData();
        courseState = app.playgroundManager.GetCourseState();

        // An unrecognised name only logs a warning and leaves the title image's current sprite
        // unchanged.
        switch (courseData.chineseName)
        {
            case "最热流行":
                islandNameImage.sprite = islandNameSprites[0];
                break;
            case "影视歌曲":
                islandNameImage.sprite = islandNameSprites[1];
                break;
            case "清新民谣":
                islandNameImage.sprite = islandNameSprites[2];
                break;
            case "品味古典":
                islandNameImage.sprite = islandNameSprites[3];
                break;
            case "玩转摇滚":
                islandNameImage.sprite = islandNameSprites[4];
                break;
            default:
                Debug.LogWarning("曲风岛名称有误");
                break;
        }

        float gap = 11f;    // item的间隔
        // 计算lessonContainer的左边到屏幕的左边的距离
        float disBetweenLessonContainerAndLeft = lessonContainer.anchoredPosition.x + gridLayout.padding.left;
        // 计算每一行的宽度如果该行只有一个物体，要占满一行，通过屏幕右边到toggles的左边的距离来计算一行的宽度
        float disBetweenTogglesAndRight = toggles.anchoredPosition.x + GameObject.FindGameObjectWithTag("Canvas").GetComponent<RectTransform>().rect.width;
        // Cell width is toggles x plus canvas width, minus (container x plus left padding), plus
        // gap. For example, with toggles at -200, a 1920-wide canvas, the container at 100,
        // padding 20 and gap 11, the width is -200 + 1920 - 120 + 11 = 1611.
        float rowWidth = disBetweenTogglesAndRight - disBetweenLessonContainerAndLeft + gap;
        // Only the width is changed; the prefab's cell height is kept.
        gridLayout.cellSize = new Vector2(rowWidth, gridLayout.cellSize.y);

        // 创建子课程，纵向排列
        Transform lessonParent = TransformHelper.FindChild<Transform>(transform, "LessonContainer");
        GameObject lessonPrototype = Resources.Load<GameObject>("Prefabs/UI/Course/PlayIslandLessonItem");
        for (int i = 0; i < courseData.GetLessonCount(); i++)
        {
            GameObject lesson = Instantiate<GameObject>(lessonPrototype, lessonParent);
            PlayIslandLessonItem item = lesson.GetComponent<PlayIslandLessonItem>();
            // Practice and state are read with the same index i, so each item starts with a
            // matching pair. Sort keeps them matched by always swapping both together.
            item.practice = courseData.GetLessonData(i) as MiraPractice; // 课程序号从0开始计算
            item.state = courseState.GetLessonState(i) as PracticeState;

            // 初始化界面控件
            item.UpdateView();
            itemList.Add(item);
        }

        // 排序
        Sort(true);

        // 筛选
        Filter(false);
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// Runs three bubble sorts in sequence, each swapping only on a strict comparison, so each pass
    /// keeps earlier ties in place and the last pass decides. The final order is by hardness, then
    /// purchased before unpurchased, then by order. For example, (hardness, order) pairs (1,3),
    /// (2,1), (1,2), all purchased, sorted ascending become (1,2), (1,3), (2,1).
    /// </summary>
    public void Sort(bool isAscendingOrder)
    {
        sortToggle.image.sprite = isAscendingOrder ? AscendingOrderSprite : DescendingOrderSprite;
        // 冒泡排序，按曲谱次序order
        for (int i = 0; i < itemList.Count - 1; i++)
        {
            for (int j = 0; j < itemList.Count - 1 - i; j++)
            {
                bool isSortByOrder = isAscendingOrder ? itemList[j].practice.order > itemList[j + 1].practice.order
                                                           : itemList[j].practice.order < itemList[j + 1].practice.order;
                if (isSortByOrder)
                {
                    // 交换两个item的信息
                    MiraPractice tempPractice = itemList[j].practice;
                    itemList[j].practice = itemList[j + 1].practice;
                    itemList[j + 1].practice = tempPractice;

                    PracticeState tempState = itemList[j].state;
                    itemList[j].state = itemList[j + 1].state;
                    itemList[j + 1].state = tempState;
                }
            }
        }

        // 按是否购买排序
        for (int i = 0; i < itemList.Count - 1; i++)
        {
            for (int j = 0; j < itemList.Count - 1 - i; j++)
            {
                // Moves purchased entries ahead of unpurchased ones in both directions, because
                // this pass ignores isAscendingOrder.
                bool isSortByHber = !itemList[j].state.isPurchased && itemList[j + 1].state.isPurchased;
                if (isSortByHber)
                {
                    // 交换两个item的信息
                    MiraPractice tempPractice = itemList[j].practice;
                    itemList[j].practice = itemList[j + 1].practice;
                    itemList[j + 1].practice = tempPractice;

                    PracticeState tempState = itemList[j].state;
                    itemList[j].state = itemList[j + 1].state;
                    itemList[j + 1].state = tempState;
                }
            }
        }


        // 按节奏难度排序
        for (int i = 0; i < itemList.Count - 1; i++)
        {
            for (int j = 0; j < itemList.Count - 1 - i; j++)
            {
                bool isSortByHardness = isAscendingOrder ? itemList[j].practice.hardness > itemList[j + 1].practice.hardness
                                                           : itemList[j].practice.hardness < itemList[j + 1].practice.hardness;
                if (isSortByHardness)
                {
                    // 交换两个item的信息
                    MiraPractice tempPractice = itemList[j].practice;
                    itemList[j].practice = itemList[j + 1].practice;
                    itemList[j + 1].practice = tempPractice;

                    PracticeState tempState = itemList[j].state;
                    itemList[j].state = itemList[j + 1].state;
                    itemList[j + 1].state = tempState;
                }
            }
        }

        // 更新界面控件
        for (int i = 0; i < itemList.Count; i++)
        {
            // Each item redraws from its new practice/state, since the swaps above changed no
            // visuals.
            itemList[i].UpdateView();
        }
    }

    /// <summary>
    /// True hides every item whose state is not purchased; false reactivates those same items.
    /// Purchased items are never touched here, and the toggle and mask sprites follow the flag.
    /// </summary>
    public void Filter(bool isDoFilter)
    {
        if (isDoFilter)
        {
            filterToggle.image.sprite = filterOnSprite;
            filterMaskImage.sprite = filterMaskOnSprite;
            /// 过滤未购买的课程
            for (int i = 0; i < itemList.Count; i++)
            {
                PlayIslandLessonItem item = itemList[i];
                if (!item.state.isPurchased)
                {
                    // The activeSelf check skips calling SetActive on items that are already
                    // hidden.
                    if (item.gameObject.activeSelf)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            filterToggle.image.sprite = filterOffSprite;
            filterMaskImage.sprite = filterMaskOffSprite;
            /// 显示所有课程
            for (int i = 0; i < itemList.Count; i++)
            {
                PlayIslandLessonItem item = itemList[i];
                if (!item.state.isPurchased)
                {
                    if (!item.gameObject.activeSelf)
                    {
                        item.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
