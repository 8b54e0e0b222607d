/*
 * Builds the practice-map screen. Init plays background music and scales the scroll view to the
 * canvas width. It then lays out one card per course in two staggered columns and loads four
 * widgets. Finally, it either starts the practice-map guide or restores the scroll offset saved at
 * the last close. OnOpen fetches and initializes the PracticeMapManager, and OnFrozen and OnResume
 * switch map control and widgets off and on while another panel is on top.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PracticeMapPanel : Panel
{
    [SerializeField]
    private AudioClip bgClip;

    [HideInInspector]
    public PracticeMapManager manager;
    private RectTransform scrollView;

    private PickCoinWidgetView pickCoinWidget;
    private GiftBagWidgetView giftBagWidget;
    private AvatarWidgetView avatarWidget;
    private MenuWidgetView_Map menuWidget;
    private RectTransform _contents;
    /// <summary>
    /// Static so the offset outlives this panel instance; it starts negative, and Init restores
    /// only values above zero.
    /// </summary>
    private static float _lastClosePos = -0.1f;
    public override void OnClose()
    {
        app.audioManager.StopMusic();
        // Saved here so the next Init can return the list to the same scroll spot.
        _lastClosePos = _contents.anchoredPosition.y;
    }

    public override void OnOpen()
    {
        manager = this.GetComponent<PracticeMapManager>();
        manager.Init();
    }

    public override void OnFrozen()
    {
        base.OnFrozen();
        manager.DisableMapControl();
        avatarWidget.Hide();
        menuWidget.Hide();
    }

    public override void OnResume()
    {
        base.OnResume();
        manager.EnableMapControl();
        avatarWidget.Show();
        menuWidget.Show();
        giftBagWidget.Show();
    }

    public void Init()
    {
        //播放背景音乐
        app.audioManager.PlayMusic(bgClip);

        int MapItemCount = app.playgroundManager.GetCourseCount();
        float width = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x;
        _contents = transform.Find("PracticeMap/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        scrollView = transform.Find("PracticeMap/Scroll View").GetComponent<RectTransform>();
        // Scales by the canvas width over 2338; for example, a width of 1169 gives 0.5.
        scrollView.localScale = new Vector3(width / 2338, width / 2338, 0);

        // Needs _contents, which is assigned just above.
        loadOnebyOne();
        avatarWidget = LoadHelper.LoadGameObjectAndGetScript<AvatarWidgetView>("Widget/AvatarWidget", this.transform);
        pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", this.transform);
        giftBagWidget = LoadHelper.LoadGameObjectAndGetScript<GiftBagWidgetView>("Widget/GiftBagWidget", this.transform);
        menuWidget = LoadHelper.LoadGameObjectAndGetScript<MenuWidgetView_Map>("Widget/MenuWidget_Map", this.transform);
        avatarWidget.Show();
        pickCoinWidget.Show();
        giftBagWidget.Show();
        menuWidget.Show();
        // The guide takes priority over restoring the saved scroll offset.
        bool isGuide = app.userManager.me.CheckNavigation("practicemap1");
        if (isGuide)
        {
            app.guideManager.guideItem.PracticeMapPanelGuide1(manager);
        }
        else if (_lastClosePos > 0)
        {
            _contents.anchoredPosition = new Vector2(_contents.anchoredPosition.x, _lastClosePos);
        }
    }

    /// <summary>
    /// 按照图片实际大小加载，修改item的位置
    /// </summary>
    private void loadOnebyOne()
    {
        // Cards alternate between a left column at x = -564 and a right column at x = 348. Each
        // column's cursor starts at 20 or -256 and drops by the height of each card placed there.
        // For example, card 0 sits at (-564, 20); with a 300-pixel-tall texture, card 2 sits at
        // (-564, -280).
        int MapItemCount = MiraApplication.getInstance().playgroundManager.GetCourseCount();
        float[] baseXPosition = { -564, 348 };
        float[] baseYPosition = { 20, -256 };
        float[] YPosition = { 20, -256 };
        AssetBundle courseImgs = ResLoader.LoadBundle($"{GlobalData.CurrInstrument}/practicemappanel/imgs");
        AssetBundle defaultImgs = null;
        List<DragAndNotifyStep.SnapParam> list = new List<DragAndNotifyStep.SnapParam>();
        for (int i = 0; i < MapItemCount; i++)
        {
            // Child 0 is the template: card 0 reuses it, and later cards are clones appended after
            // it, so index 0 keeps pointing at the template.
            RectTransform demo = _contents.GetChild(0).GetComponent<RectTransform>();
            RectTransform item;
            if (i == 0)
            {
                item = demo;
            }
            else
            {
                item = Instantiate(demo, _contents);
            }
            RawImage icon = item.GetComponent<RawImage>();

            MiraCourse data = app.playgroundManager.GetCourseData(MapName.PracticeMap, i);
            Logger.Log("debug", "Name:" + data.chineseName + " price:" + data.pickCoinPrice);
            // Course art is looked up by the course's chineseName. A missing texture falls back to
            // a default image whose bundle is loaded at most once.
            Texture tex = courseImgs.LoadAsset(data.chineseName) as Texture;
            if (tex == null)
            {
                Logger.Log("debug", "No tex Found:" + data.chineseName);
                if (defaultImgs == null)
                {
                    defaultImgs = ResLoader.LoadBundle("base/defaultimgs");
                }
                tex = defaultImgs.LoadAsset("defaultPractice") as Texture;
            }
            icon.texture = tex;
            int odd = i % 2;
            item.anchoredPosition = new Vector2(baseXPosition[odd], YPosition[odd]);
            // Without any texture, the template's own height advances the column instead.
            if (tex != null)
            {
                YPosition[odd] -= tex.height;
                // Sizes the RawImage to the texture's pixels, so the cursor drop matches the
                // card's real height.
                icon.SetNativeSize();
            }
            else
            {
                YPosition[odd] -= item.GetComponent<RectTransform>().sizeDelta.y;
            }
            CourseItem courseItem = item.gameObject.GetComponent<CourseItem>();
            // Adds CourseItem if the template lacks one; clones copy whatever the template holds.
            if(courseItem == null)
            {
                courseItem = item.gameObject.AddComponent<CourseItem>();
            }
            courseItem.Init(i, data);
        }
        float[] tmp = new float[YPosition.Length];
        for (int i = 0; i < tmp.Length; i++)
        {
            tmp[i] = -YPosition[i];
        }
        // Content height is the deeper column's extent; for example, cursors at -900 and -1100
        // give 1100.
        _contents.sizeDelta = new Vector2(_contents.sizeDelta.x, Mathf.Max(tmp));
        ResLoader.UnloadBundleLater(courseImgs);
        ResLoader.UnloadBundleLater(defaultImgs);
    }
}
