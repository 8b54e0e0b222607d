/*
 * Main menu panel. On open it plays its clip, builds its buttons and widgets, and runs the
 * TopPanelAnim intro with input blocked. When the intro ends, input is enabled and either the
 * flow1 guide runs, or the first-entry gift bag offer and CheckwhetherLocateTo follow. The three
 * large buttons load maps chosen by the current instrument.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TopPanel : Panel
{
    private CanvasGroup Cg;
    AvatarWidgetView avatarWidget;
    MenuWidgetView_Top menuWidget;
    GiftBagWidgetView giftBagWidget;
    PickCoinWidgetView pickCoinWidget;

    TopPanelAnim anim;
    RectTransform studyRtf, practiceRtf, playRtf;
    Button myPlanButton;
    RawImage characterImage;

    Button studyButton, practiceButton, playButton;
    [SerializeField] AudioClip bgClip;

    public TopPanel()
    {

    }

    public override void OnClose()
    {

    }

    public override void OnOpen()
    {
        app.audioManager.PlaySFX(bgClip);
        // Init runs on every open, adding the listeners and loading the widgets each time.
        Init();
    }

    public override void OnFrozen()
    {
        base.OnFrozen();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Uses the widget loaded in Init, so OnOpen must have run first.
        giftBagWidget.Show();
    }

    void Init()
    {
        Cg = GetComponent<CanvasGroup>();

        characterImage = transform.Find("Character").GetComponent<RawImage>();
        studyButton = transform.Find("Study").GetComponent<Button>();
        practiceButton = transform.Find("Practice").GetComponent<Button>();
        playButton = transform.Find("Play").GetComponent<Button>();

        studyButton.onClick.AddListener(OnStudyButtonClick);
        practiceButton.onClick.AddListener(OnPracticeButtonClick);
        playButton.onClick.AddListener(OnPlayButtonClick);

        avatarWidget = LoadHelper.LoadGameObjectAndGetScript<AvatarWidgetView>("Widget/AvatarWidget", this.transform);
        giftBagWidget = LoadHelper.LoadGameObjectAndGetScript<GiftBagWidgetView>("Widget/GiftBagWidget", this.transform);
        pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", this.transform);
        menuWidget = transform.Find("Menu").GetComponent<MenuWidgetView_Top>();
        myPlanButton = transform.Find("MyPlanButton").GetComponent<Button>();
        myPlanButton.onClick.AddListener(OnMyPlanButtonClick);
        // The plan button is moved under the loaded avatar widget and placed at (170, 35) in its
        // space.
        myPlanButton.transform.SetParent(avatarWidget.transform);
        myPlanButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(170f, 35f);
        Cg.interactable = false;

        anim = GetComponent<TopPanelAnim>();
        // Init first puts every animated element in its hidden start state. Speed 2.2 shortens
        // every timing, so the widgets appear about 0.73 s in.
        anim.Init();
        anim.StartAnim(0, 2.2f, () =>
        {
            avatarWidget.Show();
            menuWidget.Show();
            pickCoinWidget.Show();
            giftBagWidget.Show();
        }, OnAnimComplete);
    }

    void OnAnimComplete()
    {
        Cg.interactable = true;
        bool isFlowguide = app.userManager.me.CheckNavigation("flow1");
        if (isFlowguide)
        {
            app.guideManager.guideItem.TopPanelFlowGuide();
        }
        else
        {
            // The gift bag panel is pushed only on a first entry without the study plan purchase.
            // The first-entry flag is cleared either way, but only on the non-guide path.
            if (!app.userManager.me.isStudyPlanProductPurchased && app.canvasManager.isFirstTimeEnteringTopPanel)
            {
                app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
            }
            app.canvasManager.isFirstTimeEnteringTopPanel = false;
            app.CheckwhetherLocateTo();
        }
    }

    public void OnStudyButtonClick()
    {
        // The map name comes from the instrument enum, for example GuitarStudyMap for
        // Instrument.Guitar.
        app.playgroundManager.LoadMap($"{GlobalData.CurrInstrument}StudyMap");
    }

    public void OnPracticeButtonClick()
    {
        app.playgroundManager.LoadMap($"{GlobalData.CurrInstrument}PracticeMap");
    }

    public void OnPlayButtonClick()
    {
        app.playgroundManager.LoadMap(MapName.PlayMap);
    }




    private void OnMyPlanButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.StudyPlanPanel);
    }
}
