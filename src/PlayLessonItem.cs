/*
 * Displays one practice lesson in the course grid and handles opening or buying it. Init binds
 * data and state, UpdateView redraws text and stars, and the purchase path registers a one-shot
 * PurchaseLessonMessage handler before asking playgroundManager to buy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayLessonItem : MiraElement{
	[HideInInspector]
	public PlayCourseManager manager;
	[HideInInspector]
	public MiraPractice practiceData;
	[HideInInspector]
	public PracticeState practiceState;

	[SerializeField]
	private StarController starController;
	[SerializeField]
	private HorizontalLayoutGroup horizontalLayout;
	[SerializeField]
	private Button itemButton;
	[SerializeField]
	private Text lessonNameText;
	[SerializeField]
	private Text practiceTimesText;
	[SerializeField]
	private Text pickCoinRequirementText;

	[Header("难度等级")]
	[SerializeField]
	private Text hardnessText;

	[Header("付费/免费")]
	[SerializeField]
	private GameObject pickCoinTextGo;

	public void Init(PlayCourseManager manager, MiraPractice practiceData, PracticeState practiceState){
		this.manager = manager;
		this.practiceData = practiceData;
		this.practiceState = practiceState;

		// OnButtonClick reads practiceData at click time, so after Sort swaps data between items a
		// click opens the lesson this item now shows.
		itemButton.onClick.AddListener(OnButtonClick);
	}

	public void UpdateView() {
		// hardness is shown one-based: hardness 0 reads lv.1.
		hardnessText.text = "lv." + (practiceData.hardness + 1);
		lessonNameText.text = practiceData.chineseName;
		practiceTimesText.text = practiceState.practiceTimes.ToString();
        var StarLevel = MiraTools.ScoreToStarLevel(practiceState.highestScore);
        starController.SetViewImmediate(StarLevel);
	}

    public void PlayStarAnim() {
        // Disabled practices keep the star view set by UpdateView.
        if (practiceState.isEnabled){
            // 根据分数改变星星
            var StarLevel = MiraTools.ScoreToStarLevel(practiceState.highestScore);
            starController.SetViewWithAnim(0.5f, 0.5f, StarLevel, null);
        }
    }

    public void PurchasePractice(){
        // With too few coins a message box appears whose right button opens KryptonGoldPanel, and
        // no purchase is requested.
        if (practiceData.pickCoinRequirement > app.userManager.me.pickCoin){
            MessageBox.Instance.Show(true).Set("拨片币不够啦..", "好     的", MessageBoxPanel.Style.Yellow).SetRightButtonAction(()=>{
                app.canvasManager.PushPanel(MiraPanel.KryptonGoldPanel);
            });
            return;
        }

        // Registered before the request so the reply is caught; OnPurchasePractice removes itself,
        // so each purchase handles one message.
        MessageManager.RegisterMessage(typeof(PurchaseLessonMessage), OnPurchasePractice);
        app.playgroundManager.PurchasePractice();
    }

	/// <summary>
	/// 刷新当前Practice，一个Practice可能由弹奏，练习，游戏组成
	/// </summary>
    public void OnPurchasePractice(Message purchaseLessonMessage){
        MessageManager.RemoveMessage(typeof(PurchaseLessonMessage), OnPurchasePractice);

        var msg = (PurchaseLessonMessage)purchaseLessonMessage;
        practiceData = (MiraPractice)msg.lessonData;

        // A positive price means a paid purchase: confirm, offer LoadLesson on the right button
        // and redraw; a price of 0 or less loads the lesson at once.
        if (practiceData.pickCoinRequirement > 0){
            app.audioManager.PlaySFXOnClickFunItem();
            MessageBox.Instance.Show(true).Set("购买成功，开始弹奏这首歌吧！", "稍     后", "开     始", MessageBoxPanel.Style.Yellow).SetRightButtonAction(app.playgroundManager.LoadLesson);
            UpdateView();
        }
        else{
            app.playgroundManager.LoadLesson();
        }
    }

    public void OnButtonClick(){
        // latestLessonIdx stores the lesson's order, not its list index;
        // PlayLessonScrollController.Init matches it against practiceData.order.
        app.playgroundManager.GetCourseState().latestLessonIdx = practiceData.order;
        app.playgroundManager.LoadLesson();
    }
}
