/*
 * Builds the play map's course tiles and widgets each time the panel opens. loadOnebyOne lays the
 * courses out in three columns, using the first child of the scroll content as the first tile and
 * cloning it for the rest. Each tile's image loads by course name from the instrument's bundle,
 * with a default image as fallback. Each column moves down by its image height plus a 45 gap, and
 * the deepest column sets the content height. Every tile gets an AlbumItem, which shows a coin
 * price on paid courses not yet bought and, on tap, opens the course or runs a coin purchase on
 * the game server.
 */
using SimpleJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayMapPanel : Panel {
    [SerializeField]
    private AudioClip bgClip;

    public PlayMapMoveControl playMapMoveControl;

    private PickCoinWidgetView pickCoinWidget;
    private GiftBagWidgetView giftBagWidget;
    private AvatarWidgetView avatarWidget;
    private MenuWidgetView_Map menuWidget;

    private RectTransform _contents;
    private void loadOnebyOne()
    {
        int _count = MiraApplication.getInstance().playgroundManager.GetCourseCount();

        // Course i goes in column i % 3, so courses 0, 1 and 2 fill the top row from left to right
        // and course 3 starts the second row.
        float[] _posX = new float[] { -639, -91, 462 };
        float _posHeight = -250;
        // Running top edge of the next tile in each column, starting 250 below the top of the
        // content.
        float[] _posY = new float[] { _posHeight, _posHeight, _posHeight };

        AssetBundle _bundle = ResLoader.LoadBundle(string.Format("{0}/playmappanel/imgs", GlobalData.CurrInstrument));
        AssetBundle _defaultBundle = null;

        List<DragAndNotifyStep.SnapParam> _snapStepMiras = new List<DragAndNotifyStep.SnapParam>();

        for (int i = 0; i < _count; i++)
        {
            // Always child 0: for i == 0 it is used in place, and later clones copy it after it
            // has been filled for course 0, so clones already carry an AlbumItem that the
            // GetComponent check below reuses.
            RectTransform _item = _contents.GetChild(0).GetComponent<RectTransform>();
            RectTransform _clone = null;
            if (i == 0)
            {
                _clone = _item;
            }
            else
            {
                _clone = Instantiate(_item, _contents);
            }
            RawImage _clig = _clone.GetComponent<RawImage>();
            MiraCourse _tmp = app.playgroundManager.GetCourseData(MapName.PlayMap, i);
            Logger.Log("debug", "Name:" + _tmp.chineseName + " price:" + _tmp.pickCoinPrice);

            
            // A missing asset gives null, which switches to the default image below.
            Texture _tex = _bundle.LoadAsset(_tmp.chineseName) as Texture;
            _clone.Find("Text").GetComponent<Text>().text = _tmp.chineseName;
            int _rank = i % 3;
            _clone.anchoredPosition = new Vector2(_posX[_rank], _posY[_rank]);
            if (_tex == null)
            {
                Logger.Log("debug", "No tex Found:" + _tmp.chineseName);
                // The default bundle loads once, on the first miss; paid courses get a different
                // placeholder from free ones.
                if (_defaultBundle == null)
                {
                    _defaultBundle = ResLoader.LoadBundle("base/defaultimgs");
                }
                _tex = _defaultBundle.LoadAsset(_tmp.isPaid ? "defaultPlay2" : "defaultPlay1") as Texture;
            }
            _clig.texture = _tex;
            // Example: in column 0, starting at -250, a 400-high image moves the next top edge to
            // -650, and the 45 gap then moves it to -695.
            _posY[_rank] = _posY[_rank] - _tex.height;
            // Sizes the RawImage to its texture so the drawn height matches the offset applied to
            // the column.
            _clig.SetNativeSize();
            _posY[_rank] = _posY[_rank] - 45;
            AlbumItem _album = _clone.gameObject.GetComponent<AlbumItem>();
            if (_album == null)
            {
                _album = _clone.gameObject.AddComponent<AlbumItem>();
            }
            _album.Init(i, _tmp);
        }



        // Negates the column ends into positive heights; the deepest column sets the content
        // height so the scroll view reaches every tile. For example, ends of -695, -900 and -600
        // give 900.
        float[] _localY = new float[_posY.Length];
        for (int i = 0; i < _localY.Length; i++)
        {
            _localY[i] = -_posY[i];
        }
        _contents.sizeDelta = new Vector2(_contents.sizeDelta.x, Mathf.Max(_localY));
        // Scrolls back to the top after the rebuild.
        _contents.anchoredPosition = new Vector2(_contents.anchoredPosition.x, 0);
        ResLoader.UnloadBundleLater(_bundle);
    }



    public override void OnClose() {
        app.audioManager.StopMusic();
    }

    public override void OnOpen() {
        // Init runs on every open, so the tiles are laid out again and the widgets are loaded
        // again each time.
        Init();
    }

    /// <summary>
    /// Hides the avatar and menu widgets while another panel is on top; OnResume shows them again,
    /// together with the gift bag widget.
    /// </summary>
    public override void OnFrozen() {
        base.OnFrozen();
        avatarWidget.Hide();
        menuWidget.Hide();
    }

    public override void OnResume() {
        base.OnResume();
        avatarWidget.Show();
        menuWidget.Show();
        giftBagWidget.Show();
    }

    
    #region Unity API

    public void Init()
    {
        // Content must be found before loadOnebyOne, which reads its children and resizes it.
        _contents = transform.Find("PlayMap/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        
        app.audioManager.PlayMusic(bgClip);

        loadOnebyOne();

        playMapMoveControl = transform.Find("PlayMap").GetComponent<PlayMapMoveControl>();

        avatarWidget = LoadHelper.LoadGameObjectAndGetScript<AvatarWidgetView>("Widget/AvatarWidget", transform);
        pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", transform);
        giftBagWidget = LoadHelper.LoadGameObjectAndGetScript<GiftBagWidgetView>("Widget/GiftBagWidget", transform);
        menuWidget = LoadHelper.LoadGameObjectAndGetScript<MenuWidgetView_Map>("Widget/MenuWidget_Map", transform);

        avatarWidget.Show();
        pickCoinWidget.Show();
        giftBagWidget.Show();
        menuWidget.Show();


        // Starts the first play map guide when the user's navigation check for playmap1 passes.
        bool playMap = app.userManager.me.CheckNavigation("playmap1");
        if(playMap)
        {
            app.guideManager.guideItem.PlayMapPanelGuide1(this);
            Logger.Log("todo","guide here");
        }
        else
        {
            
        }
    }

    #endregion

    #region 二级类
    class AlbumItem : CourseItem
    {
        /// <summary>
        /// Name of the child that holds the price badge; it is looked up again after a purchase so
        /// the badge can be hidden.
        /// </summary>
        private const string kPriceUI = "priceUI";

        public override void Init(int order, MiraCourse data)
        {
            base.Init(order, data);
            Transform _priceUI = transform.Find(kPriceUI);
            //黄色币数量
            _priceUI.gameObject.SetActive(data.isPaid && !data.isPurchased);
            if (_priceUI.gameObject.activeSelf)
            {
                _priceUI.Find("Text").GetComponent<Text>().text = string.Format("X {0}", data.pickCoinPrice);
            }
        }

        protected override void OnLoadCourse()
        {
            // Free or already purchased courses open directly; any other course checks the coin
            // balance first.
            if(!courseData.isPaid||courseData.isPurchased)
            {
                app.canvasManager.SwitchToCoursePanel();
            }
            else
            {
                //黄币不足
                if (courseData.pickCoinPrice > app.userManager.me.pickCoin)
                {
                    // With too few coins, the right button of the box pushes KryptonGoldPanel, and
                    // no purchase request is sent.
                    MessageBox.Instance.Show(true)
                        .Set(StrRes.getText(44), StrRes.getText(43), MessageBoxPanel.Style.Yellow)
                        .SetRightButtonAction(() =>
                        {
                            app.canvasManager.PushPanel(MiraPanel.KryptonGoldPanel);
                        });
                    return;
                }
                string courseName = string.Format(StrRes.getText(41), courseData.pickCoinPrice);
                MessageBox.Instance.Show(true)
                    .Set(courseName, StrRes.getText(42), StrRes.getText(43), MessageBoxPanel.Style.Blue)
                    .SetRightButtonAction(() =>
                    {
                        // Confirming sends a masked POST with the user and course ids. On a reply
                        // that has a payload and no error, the local balance is replaced, the
                        // course is marked purchased, its badge is hidden and the course panel
                        // opens.
                        new HttpRequest()
                        .setUrl("gameServer", "course/purchaseOne")
                        .setMethod("POST")
                        .setMask(true)
                        .set("userId", app.userManager.me.id)
                        .set("courseId", courseData.id)
                        .setOnResponse(jn =>
                        {
                            Logger.Log("debug", jn);
                            JsonNode _payload = jn["payload"];
                            if (_payload != null && jn["error"] == null)
                            {
                                // The balance is taken from the server reply instead of
                                // subtracting the price locally, so the local count matches what
                                // the server reports.
                                int count = (int)_payload["userAssetsInfo"]["pickCoin"];
                                app.userManager.me.pickCoin = count;
                                courseData.isPurchased = true;

                                transform.Find(kPriceUI).gameObject.SetActive(false);
                                app.canvasManager.SwitchToCoursePanel();
                            }
                        }).send();
                    });
            }
        }

    }
    #endregion

}
