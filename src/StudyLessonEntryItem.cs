/*
 * Drives one lesson's entry button: it draws the locked or unlocked icon and the coin price, and
 * on click decides whether to scroll, refuse, open, unlock or buy. It reads all lesson data and
 * state through studyLessonItem, so Init must run before any other member. A click on an unlocked
 * lesson loads it. An enabled but locked lesson plays UnlockAnim and then loads when the study
 * plan product is owned; otherwise it goes through PurchasePractice, whose reply message starts
 * the same animation. A lesson that is not enabled gets HintAnim.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;

public class StudyLessonEntryItem : MiraElement {
    [HideInInspector]
    public StudyLessonItem studyLessonItem;

    [SerializeField] Text pickCoinRequirement;
    [SerializeField] Text hintText;

    // 是否解锁图标
    [SerializeField] GameObject lockGameObject;
    // 解锁后显示
    [SerializeField] GameObject videoPlayGameObject;
    [SerializeField] GameObject practicePlayGameObject;
    [SerializeField] GameObject gamePlayGameObject;
    [SerializeField] GameObject chordTrainerGameObject;
    // 圆形背景
    [SerializeField] Image circleImage;
    [SerializeField] Color circleLockColor;
    [SerializeField] Color circleEnableColor;
    // 购买音效
    [SerializeField] AudioClip purchaseSuccessClip;
    [SerializeField] AudioClip purchaseFailClip;

    Button button;
    float fadeTime = 0.5f;
    float waitTime = 1.5f;
    float rotateTime = 0.3f;

    /// <summary>
    /// Keeps the owning item and subscribes the click; each call adds one more listener, so calling
    /// it twice would run OnButtonClick twice per click.
    /// </summary>
    public void Init(StudyLessonItem studyLessonItem) {
        this.studyLessonItem = studyLessonItem;
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// A click on a lesson that is not centered only scrolls to it; nothing opens until it is the
    /// focused item.
    /// </summary>
    public void OnButtonClick() {
        if (studyLessonItem.manager.currentShowLessonOrder != studyLessonItem.lessonData.order) {
            studyLessonItem.manager.scrollController.MoveByLessonOrder(studyLessonItem.lessonData.order);
            return;
        }
        // Visitor logins may only act while the playground's current course and lesson both have
        // order 0; any other position shows a prompt whose button logs out.
        if (PlayerPrefs.GetString("loginType").Equals("visitor")) {
            if (app.playgroundManager.GetCourseData().order != 0 || app.playgroundManager.GetLessonData().order != 0) {
                MessageBox.Instance.Show(true).Set("游客登录不支持该操作，请以其它方式登录", "重新登录", MessageBoxPanel.Style.Blue)
                    .SetRightButtonAction(app.userManager.LogOutReset);
                return;
            }
        }
        if (IsUnlock()) {
            app.playgroundManager.LoadLesson();
        } else if (studyLessonItem.lessonState.isEnabled) {
            // Owners of the study plan product unlock without paying coins; the animation then
            // loads the lesson itself.
            if (app.userManager.me.isStudyPlanProductPurchased) {
                StartCoroutine("UnlockAnim");
            } else {
                PurchasePractice();
            }
        } else {
            StartCoroutine(HintAnim());
        }
    }

    /// <summary>
    /// Runs for about 2.5 seconds (0.5 fade, 1.5 hold, 0.5 fade) with the button disabled, so
    /// repeated clicks cannot stack animations.
    /// </summary>
    private IEnumerator HintAnim() {
        button.interactable = false;

        app.audioManager.PlaySFX(purchaseFailClip);

        Image lockImage = lockGameObject.GetComponent<Image>();
        // Original colours are captured first and restored at the end, so the next run fades from
        // full opacity again.
        Color lockImageOriginColor = lockImage.color;
        Color pickCoinTextOriginColor = pickCoinRequirement.color;
        Color hintTextOriginColor = hintText.color;
        lockImage.DOColor(new Color(lockImageOriginColor.r, lockImageOriginColor.g, lockImageOriginColor.b, 0f), fadeTime);
        pickCoinRequirement.DOColor(new Color(pickCoinTextOriginColor.r, pickCoinTextOriginColor.g, pickCoinTextOriginColor.b, 0f), fadeTime);
        yield return new WaitForSeconds(fadeTime);

        hintText.gameObject.SetActive(true);
        yield return new WaitForSeconds(waitTime);

        hintText.DOColor(new Color(hintTextOriginColor.r, hintTextOriginColor.g, hintTextOriginColor.b, 0f), fadeTime);
        yield return new WaitForSeconds(fadeTime);

        hintText.gameObject.SetActive(false);
        hintText.color = hintTextOriginColor;

        lockImage.color = lockImageOriginColor;
        pickCoinRequirement.color = pickCoinTextOriginColor;

        button.interactable = true;
    }

    /// <summary>
    /// Flips the card to 90 degrees on Y, where it is edge-on, swaps to the unlocked icon out of
    /// sight, then jumps to 270 and turns back to 0 so the flip seems to continue one way; about
    /// 1.1 seconds in all before the lesson loads.
    /// </summary>
    IEnumerator UnlockAnim() {
        button.interactable = false;

        app.audioManager.PlaySFX(purchaseSuccessClip);

        RectTransform selfRtf = GetComponent<RectTransform>();
        selfRtf.DOLocalRotate(new Vector3(0f, 90f, 0f), rotateTime);
        yield return new WaitForSeconds(rotateTime);

        ShowUnlockIcon();

        selfRtf.rotation = Quaternion.Euler(0f, 270f, 0f);
        selfRtf.DOLocalRotate(Vector3.zero, rotateTime);
        yield return new WaitForSeconds(rotateTime);

        yield return new WaitForSeconds(0.5f);

        button.interactable = true;

        app.playgroundManager.LoadLesson();
    }

    /// <summary>
    /// Called through StudyLessonItem.UpdateView to redraw the icon and price from the current
    /// state.
    /// </summary>
    public void UpdateView() {
        if (IsUnlock()) {
            ShowUnlockIcon();
        } else {
            ShowLockIcon();
        }
        // The coin price is hidden for study plan owners; for video lessons the text is left as it
        // was.
        if (app.userManager.me.isStudyPlanProductPurchased) {
            pickCoinRequirement.gameObject.SetActive(false);
        } else {
            pickCoinRequirement.gameObject.SetActive(true);
            switch (studyLessonItem.lessonData.type) {
            case LessonType.Video: break;
            case LessonType.Practice:
                pickCoinRequirement.text = (studyLessonItem.lessonData as MiraPractice).pickCoinRequirement.ToString();
                break;
            case LessonType.Game:
                pickCoinRequirement.text = (studyLessonItem.lessonData as MiraGame).pickCoinRequirement.ToString();
                break;
            case LessonType.Null_Invalid:
                // LessonType Error
                break;
            default: // LessonType Error
                break;
            }
        }
    }

    /// <summary>
    /// A lesson is affordable when its requirement is no greater than the user's coins, e.g.
    /// requirement 30 with 30 coins is enough.
    /// </summary>
    public void PurchasePractice() {
        bool pickCoinLack = false;
        switch (studyLessonItem.lessonData.type) {
        case LessonType.Video: {
            Debug.LogError("逻辑错误，视频不可购买");
        }
        return;

        case LessonType.Practice: {
            pickCoinLack = (studyLessonItem.lessonData as MiraPractice).pickCoinRequirement > app.userManager.me.pickCoin;
        }
        break;

        case LessonType.Game: {
            pickCoinLack = (studyLessonItem.lessonData as MiraGame).pickCoinRequirement > app.userManager.me.pickCoin;
        }
        break;

        case LessonType.Null_Invalid:
        default: {
            Debug.LogError("LessonType Error");
        }
        return;
        }
        if (pickCoinLack) {
            app.audioManager.PlaySFX(purchaseFailClip);

            // Lacking coins, the prompt's button opens the gift bag panel.
            MessageBox.Instance.Show(true).Set("拨片币不够啦..", "好     的", MessageBoxPanel.Style.Yellow)
                .SetRightButtonAction(() => { app.canvasManager.PushPanel(MiraPanel.GiftBagPanel); });
        } else {
            // The reply handler is registered before the purchase request so the reply cannot be
            // missed; OnPurchasePractice removes it again, so it handles one reply per purchase.
            MessageManager.RegisterMessage(typeof(PurchaseLessonMessage), OnPurchasePractice);
            app.playgroundManager.PurchasePractice();
        }
    }

    /// <summary>
    /// Videos only need to be enabled; practices and games must also be purchased. Types not listed
    /// here return false.
    /// </summary>
    private bool IsUnlock() {
        bool isUnlock = false;
        switch (studyLessonItem.lessonData.type) {
        case LessonType.Video: {
            isUnlock = studyLessonItem.lessonState.isEnabled;
        }
        break;
        case LessonType.Practice: {
            isUnlock = studyLessonItem.lessonState.isEnabled && (studyLessonItem.lessonState as PracticeState).isPurchased;
        }
        break;
        case LessonType.Game: {
            isUnlock = studyLessonItem.lessonState.isEnabled && (studyLessonItem.lessonState as GameState).isPurchased;
        }
        break;
        case LessonType.Null_Invalid: {
            Debug.LogError("LessonTypeError!");
        }
        break;
        }
        return isUnlock;
    }

    /// <summary>
    /// At most one play icon is shown: game lessons whose payload is "chordTrainer" get the chord
    /// trainer icon, other games the generic game icon.
    /// </summary>
    private void ShowUnlockIcon() {
        circleImage.color = circleEnableColor;

        LessonType lessonType = studyLessonItem.lessonData.type;
        
        lockGameObject.SetActive(false);
        videoPlayGameObject.SetActive(lessonType == LessonType.Video);
        practicePlayGameObject.SetActive(lessonType == LessonType.Practice);
        gamePlayGameObject.SetActive(lessonType == LessonType.Game && studyLessonItem.lessonData.payload != "chordTrainer");
        chordTrainerGameObject.SetActive(lessonType == LessonType.Game && studyLessonItem.lessonData.payload == "chordTrainer");
    }

    /// <summary>
    /// Hides every play icon so only the lock shows.
    /// </summary>
    private void ShowLockIcon() {
        circleImage.color = circleLockColor;
        lockGameObject.SetActive(true);
        videoPlayGameObject.SetActive(false);
        practicePlayGameObject.SetActive(false);
        gamePlayGameObject.SetActive(false);
        chordTrainerGameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the unlock flip, which then loads the lesson.
    /// </summary>
    private void OnPurchasePractice(Message purchaseLessonMessage) {
        MessageManager.RemoveMessage(typeof(PurchaseLessonMessage), OnPurchasePractice);
        StartCoroutine("UnlockAnim");
    }
}
