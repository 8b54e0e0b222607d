/*
 * Lesson entry card that shows either a lock face with the coin cost or a go face with a
 * lesson-type icon. A lock click rejects visitor logins, starts a purchase for enabled lessons
 * (after a prompt for lesson order 1 of course order 0), and otherwise plays a fading hint. A
 * purchase checks the coin balance, then subscribes to the success event; the handler
 * unsubscribes, flips the card and loads the lesson. isDoingAnim blocks clicks while either
 * animation coroutine runs, and SetLesson must run before UpdateView.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StudyCourseEntryItem : MiraElement
{
     public Image lockImage;
     public Text pickCoinCountText;
     public Text hintText;
     public Image goButtonImage;

     public GameObject lockGameObject;
     public GameObject goGameObject;
     
     public AudioSource audioSource;
     public AudioClip purchaseSuccessClip;
     public AudioClip purchaseFailClip;
     public AudioClip enterPracticeClip;

     public Sprite videoSprite;
     public Sprite practiceSprite;
     public Sprite gameSprite;
    

     /// <summary>
     /// Set only by SetLesson; UpdateView reads both, so it cannot run before a lesson is assigned.
     /// </summary>
     private MiraLesson lessonData;
     private LessonState lessonState;
     /// <summary>
     /// All durations are in seconds: 0.5 for each fade, 1.5 to hold the hint, and 0.3 for each
     /// half of the card flip.
     /// </summary>
     private float fadeTime = 0.5f;
     private float waitTime = 1.5f;
     private float rotateTime = 0.3f;

     /// <summary>
     /// Set true for the whole of HintAnim and PurchaseAnim; both click handlers return early while
     /// it is set, so repeated taps cannot restart an animation.
     /// </summary>
     private bool isDoingAnim;


    void Awake()
    {
        // The card starts on the go face with the hint hidden; UpdateView picks the real face once
        // a lesson is set.
        lockGameObject.SetActive(false);
        goGameObject.SetActive(true);
        hintText.gameObject.SetActive(false);
    }

    public void SetLesson(MiraLesson lessonData, LessonState lessonState)
    {
        this.lessonData = lessonData;
        this.lessonState = lessonState;
        UpdateView();
    }

    #region OnClick

    public void OnLockButtonClick()
    {   
        // The visitor check comes before the animation guard, so a visitor always gets the
        // re-login box, even during an animation.
        if(UnityEngine.PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            MessageBox.Instance.Show().Set("游客登录不支持该操作，请以其它方式登录","重新登录",MessageBoxPanel.Style.Blue).SetRightButtonAction(app.userManager.LogOutReset);
            return;
        }

        if (isDoingAnim) return;
        if (lessonState.isEnabled)  //为了避免玩家在课程一锁定状态的时候买课程二，所以我们只检查镇定状态，不检查是否为基础状态
        {

            // Only for lesson order 1 of course order 0 does the purchase wait for the user to
            // confirm the coin message; every other enabled lesson buys at once.
            if (app.playgroundManager.GetCourseData().order == 0 && lessonData.order == 1)
            {
                MessageBox.Instance.Show().Set("我们为你准备了一些拨片币,\n使用它们开启课程吧", "好的", MessageBoxPanel.Style.Yellow).SetRightButtonAction(() => 
                {
                    PurchasePractice();
                });
            }
            else
            {
                PurchasePractice();
            }
            
            
        }
        else
        {
            // A lesson that is not enabled gets only the hint animation and never reaches a
            // purchase.
            StartCoroutine("HintAnim");
        }
    }

    public void OnGoButtonClick()
    {
        if (isDoingAnim) return;
        
        // The enter sound plays before the login check, so visitors hear it even when they are
        // refused.
        PlayEnterPracticeSound();
        string loginType = UnityEngine.PlayerPrefs.GetString("loginType");
        // Visitors may enter only video lessons; every other lesson type gets the re-login prompt
        // instead of loading.
        if (loginType.Equals("visitor") && app.playgroundManager.GetLessonData().type != LessonType.Video)//视频以外为互动
        {
            MessageBox.Instance.Show().Set("游客登录不支持该操作，请以其它方式登录","重新登录",MessageBoxPanel.Style.Blue).SetRightButtonAction(app.userManager.LogOutReset);

                
        }
        else
        {
            app.playgroundManager.LoadLesson();
        }
        
    }
   
    #endregion

    #region IEnumeration
    /// <summary>
    /// Fades the lock and coin count out over 0.5 s, shows the hint for 1.5 s, fades the hint out
    /// over 0.5 s, then restores all three saved colours, about 2.5 s in total. Restoring the
    /// colours lets the next run start from fully visible elements.
    /// </summary>
    IEnumerator HintAnim()
    {
        isDoingAnim = true;
        PlayFailSound();

        var lockImageOriginColor = lockImage.color;
        var pickCoinCountTextOriginColor = pickCoinCountText.color;
        var hintTextOriginColor = hintText.color;

        // Keeps each element's RGB and only drives alpha to 0.
        lockImage.DOColor(new Color(lockImageOriginColor.r, lockImageOriginColor.g, lockImageOriginColor.b, 0), fadeTime);
        pickCoinCountText.DOColor(new Color(pickCoinCountTextOriginColor.r, pickCoinCountTextOriginColor.g, pickCoinCountTextOriginColor.b, 0), fadeTime);

        yield return new WaitForSeconds(fadeTime);

        hintText.gameObject.SetActive(true);

        yield return new WaitForSeconds(waitTime);

        hintText.DOColor(new Color(hintTextOriginColor.r, hintTextOriginColor.g, hintTextOriginColor.b, 0), fadeTime);

        yield return new WaitForSeconds(fadeTime);

        hintText.gameObject.SetActive(false);
        hintText.color = hintTextOriginColor;
        lockImage.color = lockImageOriginColor;
        pickCoinCountText.color = pickCoinCountTextOriginColor;

        isDoingAnim = false;
    }

    /// <summary>
    /// Flips the card like a coin: the lock face turns edge-on in 0.3 s, then the go face turns
    /// from edge-on to facing in 0.3 s, and after a further 0.5 s the lesson loads. The UI mask
    /// blocks input for the whole run and is lifted only after LoadLesson is called.
    /// </summary>
    IEnumerator PurchaseAnim()
    {
        isDoingAnim = true;
        app.canvasManager.SetUIMask(true);
        PlaySuccessSound();

        goGameObject.SetActive(true);
        var goRect = goGameObject.GetComponent<RectTransform>();
        var lockRect = lockGameObject.GetComponent<RectTransform>();

        // Rotate adds 270 degrees about Y to the current rotation, so from zero the go face starts
        // edge-on, hidden, before it turns back to zero.
        goRect.Rotate(new Vector3(0, 270, 0));

        lockRect.DOLocalRotate(new Vector3(0, 90, 0), rotateTime);

        yield return new WaitForSeconds(rotateTime);

        goRect.DOLocalRotate(Vector3.zero, rotateTime);

        yield return new WaitForSeconds(rotateTime);

        lockGameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        
        app.playgroundManager.LoadLesson();
        app.canvasManager.SetUIMask(false);
        isDoingAnim = false;
    }
    #endregion



    #region LogicalFunction
    public void UpdateView()
    {
        // Both faces come from the same call, so exactly one of lock or go is shown.
        lockGameObject.SetActive(!lessonState.GetEnabledStateConsideringPurchase());
        goGameObject.SetActive(lessonState.GetEnabledStateConsideringPurchase());
        pickCoinCountText.text = lessonData.pickCoinRequirement.ToString();
        switch (lessonData.type)
        {
            case LessonType.Video:
                goButtonImage.sprite = videoSprite;
                break;
            case LessonType.Practice:
                goButtonImage.sprite = practiceSprite;
                break;
            case LessonType.Game:
                goButtonImage.sprite = gameSprite;
                break;
            // An unknown lesson type logs an error and leaves the previous sprite on the button.
            default:
                Debug.LogError("Type Error");
                break;
        }
    }

    




    //购买练习：拨片币不够就提示购买失败并且弹出套餐，否则发起购买
    public void PurchasePractice()
    {
        // Compares the playground manager's current lesson cost with the user's balance; a balance
        // equal to the cost is enough.
        if(app.playgroundManager.GetLessonData().pickCoinRequirement > app.userManager.me.pickCoin)
        {
            PlayFailSound();

            string message ="拨片币不够啦..";
            // Closing the message can open the promotion panel, which OpenPromotionPanel skips for
            // users who already bought that product.
            MessageBox.Instance.Show().Set(message, "好     的", MessageBoxPanel.Style.Yellow).SetRightButtonAction(OpenPromotionPanel);
            
            
        }
        else
        {
            // The handler is attached just before the request so the success event reaches this
            // card.
            MessageCenter.PurchasePracticeSuccessEvent += OnPurchasePractice;
            app.playgroundManager.PurchasePractice();
        }
    }


    private void OpenPromotionPanel()
    {
        // The package panel is skipped once that product has been bought.
        if (!app.userManager.me.isStudyPlanProductPurchased)
        {
            app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
        }
    }

    //成功回调
    public void OnPurchasePractice(object sender, System.EventArgs e)
    {
        // Detaching first means the success event fires this card's animation only once per
        // purchase.
        MessageCenter.PurchasePracticeSuccessEvent -= OnPurchasePractice;
        

        StartCoroutine("PurchaseAnim");
    }
    #endregion

    #region Audio

    /// <summary>
    /// All three sound helpers share one AudioSource, so starting a new clip cuts off whichever
    /// clip is playing.
    /// </summary>
    void PlaySuccessSound()
    {
        audioSource.clip = purchaseSuccessClip;
        audioSource.Play();
    }

    void PlayFailSound()
    {
        audioSource.clip = purchaseFailClip;
        audioSource.Play();
    }

    void PlayEnterPracticeSound()
    {
        audioSource.clip = enterPracticeClip;
        audioSource.Play();
    }
    #endregion
}
