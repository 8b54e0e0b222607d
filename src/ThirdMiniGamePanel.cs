/*
 * Provides a four-slot chord quiz panel and the drag item it uses. A movable ThirdGameDrag tests
 * overlap with the AudioImage_4 target while dragged, shrinks the target as hover feedback, and on
 * release over it hands itself to ThirdMiniGamePanel.SetSelectedResultNum and hides. The panel
 * fills the chord slots for each question, blanks the missingNum slot, previews a choice by
 * playing every slot's clip in order, and grades on submit in PlayProcess. Grading updates the
 * inherited score, replays the corrected sequence after a wrong answer, then advances index to the
 * next question or the score panel.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ThirdGameDrag : Drag
{
    private ThirdMiniGamePanel thirdMiniGamePanel;
    private RectTransform targetRTF;

    private void Awake()
    {
        base.Awake();
        // Items that can't move skip the panel lookup; the drag handlers also return early for
        // them, so these references are never read.
        if (!isCanMove)
        {
            return;
        }
        // The panel is expected two levels above each movable item, and the drop target is found
        // by the name AudioImage_4.
        thirdMiniGamePanel = transform.parent.parent.GetComponent<ThirdMiniGamePanel>();
        targetRTF = thirdMiniGamePanel.transform.FindChild<RectTransform>("AudioImage_4");
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!isCanMove)
        {
            return;
        }
        base.OnDrag(eventData);
        // Overlap uses widths only: the centers must lie within the sum of the half-widths, so a
        // 100-wide target and an 80-wide item overlap up to 90 units apart, whatever their
        // heights.
        if (Vector2.Distance(thisRTF.anchoredPosition, targetRTF.anchoredPosition) <= targetRTF.rect.width / 2 + thisRTF.rect.width / 2)
        {
            // While overlapping, the target shrinks to imgReduceScale as hover feedback and
            // returns to imgNormalScale once the item moves away.
            targetRTF.localScale = imgReduceScale;
        }
        else
        {
            targetRTF.localScale = imgNormalScale;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!isCanMove)
        {
            return;
        }
        // The target's scale is reset first so it never stays shrunk after a release.
        targetRTF.localScale = imgNormalScale;
        if (Vector2.Distance(thisRTF.anchoredPosition, targetRTF.anchoredPosition) <= targetRTF.rect.width / 2 + thisRTF.rect.width / 2)
        {
            // The panel is told first, so it can restore any previous choice before this item
            // hides itself.
            thirdMiniGamePanel.SetSelectedResultNum(this);
            SetActive(false);
        }
    }
}

public class ThirdMiniGamePanel : GamePanel
{
    private RectTransform BGImageRTF;//背景
    private RectTransform sliderImageRTF;//滑动条子节点
    private Text sliderText;//滑动条上面的题号 1/6
    private Text scoreText;//计分板
    private Image chordsAudioImageBGImgae;//谱子的图片
    private Image resultImage;//结果图片
    private GameObject submitBtnGo;//确定按钮
    private GameObject choicesGo;//谱子下面的选项的容器
    
    public Sprite rightSprite;//结果的框
    public Sprite errorSprite;
    public Color rightColor;//正确颜色
    public Color errorColor;
    public AudioClip[] audios1;//谱子的音频
    public AudioClip[] audios2;
    public AudioClip[] audios3;
    public AudioClip[] choiceAudios1;//选项1的音频
    public AudioClip[] choiceAudios2;

    /// <summary>
    /// Expected resultNum for each question; its length is the question count, the progress
    /// denominator and the scoring divisor.
    /// </summary>
    public int[] resultNums;//结果

    public string[] audio1Names;//谱子的名字
    public string[] audio2Names;
    public string[] audio3Names;
    public string[] choiceAudio1Names;//选项的名字
    public string[] choiceAudio2Names;
    /// <summary>
    /// Index of the chord slot left blank for the player to fill.
    /// </summary>
    public int missingNum = 1;//默认谱子选择那个空

    private ThirdGameDrag selectedThirdGameDrag;
    /// <summary>
    /// The four chart slots; ProcessAfterSelected and the corrected replay play them in array
    /// order.
    /// </summary>
    private ThirdGameDrag[] chordsAudioDrags = new ThirdGameDrag[4];
    private ThirdGameDrag[] choiceAudioDrags = new ThirdGameDrag[2];
    private AudioSource resultAudioSource;
    private AudioSource audioSource;
    private float width;

    

    void Awake()
    {
        base.Awake();
        BGImageRTF = transform.FindChild<RectTransform>("BgImage");
        sliderImageRTF = transform.FindChild<RectTransform>("SliderImage");
        sliderText = transform.FindChild<Transform>("SliderText").GetComponent<Text>();
        scoreText = transform.FindChild<Transform>("ScoreText").GetComponent<Text>();
        chordsAudioImageBGImgae = transform.FindChild<Image>("ChordsAudioImageBG");
        resultImage = transform.FindChild<Image>("ResultImage");
        submitBtnGo = transform.FindChild<Transform>("SubmitButton").gameObject;
        choicesGo = transform.FindChild<Transform>("Choices").gameObject;
        chordsAudioDrags[0] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_1").GetComponent<ThirdGameDrag>();
        chordsAudioDrags[1] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_2").GetComponent<ThirdGameDrag>();
        chordsAudioDrags[2] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_3").GetComponent<ThirdGameDrag>();
        chordsAudioDrags[3] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_4").GetComponent<ThirdGameDrag>();
        choiceAudioDrags[0] = choicesGo.transform.FindChild<Transform>("ChoiceAudioImage_1").GetComponent<ThirdGameDrag>();
        choiceAudioDrags[1] = choicesGo.transform.FindChild<Transform>("ChoiceAudioImage_2").GetComponent<ThirdGameDrag>();
    }

    public override void OnOpen()
    {
        audioSource = GetComponent<AudioSource>();
        resultAudioSource = resultImage.GetComponent<AudioSource>();
        // The slider track width is cached here and used by every RefreshView call, so OnOpen has
        // to run first.
        width = sliderImageRTF.parent.GetComponent<RectTransform>().rect.width;
        RefreshView();
    }

    public override void RefreshView()
    {
        scoreText.text = scoreStr + score.ToString("0.##");
        sliderText.text = (index + 1) + sliderStr + resultNums.Length;
        // Fill width is the track width times the progress fraction: a 600-unit track with 6
        // questions gives 100 units on question 1.
        sliderImageRTF.sizeDelta = new Vector2(width * (index + 1) / resultNums.Length, sliderImageRTF.rect.height);//每次点进来长度都+=N
        chordsAudioDrags[0].audioPlay.SetAudioClip(audios1[index]);
        chordsAudioDrags[1].audioPlay.SetAudioClip(audios2[index]);
        chordsAudioDrags[2].audioPlay.SetAudioClip(audios3[index]);
        // The null clip is set after the three fixed clips, so it overrides whichever slot
        // missingNum names, and that slot stays hidden until a choice arrives.
        chordsAudioDrags[missingNum].audioPlay.SetAudioClip(null); //谱子的一个的设置缺少
        chordsAudioDrags[missingNum].gameObject.SetActive(false);
        choiceAudioDrags[0].audioPlay.SetAudioClip(choiceAudios1[index]);
        choiceAudioDrags[1].audioPlay.SetAudioClip(choiceAudios2[index]);
        chordsAudioDrags[0].childText.text = audio1Names[index];
        chordsAudioDrags[1].childText.text = audio2Names[index];
        chordsAudioDrags[2].childText.text = audio3Names[index];
        chordsAudioDrags[missingNum].childText.text = string.Empty;//虽然没有音频但是需要设置空字符串
        for (int i = 0; i < choiceAudioDrags.Length; i++)
        {
            // Each choice item goes back to its starting position for the new question.
            choiceAudioDrags[i].ResetAchoredPosition();
        }
        // Per-question reset: errorColor chart, submit hidden, choices visible, result hidden,
        // selection cleared; PlayProcess expects a selection, so submit stays hidden until
        // SetSelectedResultNum runs.
        chordsAudioImageBGImgae.color = errorColor;
        submitBtnGo.SetActive(false);
        choicesGo.gameObject.SetActive(true);
        resultImage.gameObject.SetActive(false);
        selectedThirdGameDrag = null;
    }

    public override void OnClose()
    {
    }


    public void SetSelectedResultNum(ThirdGameDrag thirdGameDrag)//选项拖到谱子上之后调用。没有发声的和弦进行赋值
    {
        // A later drop replaces the earlier one: the earlier item is passed SetActive(true) before
        // the new item fills the blank slot.
        if (selectedThirdGameDrag != null)
        {
            selectedThirdGameDrag.SetActive(true);
        }
        selectedThirdGameDrag = thirdGameDrag;
        chordsAudioDrags[missingNum].gameObject.SetActive(true);//谱子没有声音的那个下标显示
        chordsAudioDrags[missingNum].audioPlay.SetAudioClip(thirdGameDrag.audioPlay.GetAudioClip());//获取选项的音频
        chordsAudioDrags[missingNum].transform.GetChild(1).GetComponent<Image>().color = Color.white; //文本背景色设置
        chordsAudioDrags[missingNum].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = rightColor;//文本颜色设置
        chordsAudioDrags[missingNum].childText.text = thirdGameDrag.childText.text;
        // Restarting by name stops an unfinished preview so two sequences never play at once.
        StopCoroutine("ProcessAfterSelected");
        StartCoroutine("ProcessAfterSelected");
        submitBtnGo.SetActive(true);
    }

    IEnumerator ProcessAfterSelected()//选择完成之后播放所有的和弦音频
    {
        // Slots play in turn; one frame is skipped after Play before GetIsPlaying is polled, and
        // the next slot starts only when the current one stops.
        for (int i = 0; i < chordsAudioDrags.Length; i++)
        {
            chordsAudioDrags[i].audioPlay.Play();
            yield return null;
            while (chordsAudioDrags[i].audioPlay.GetIsPlaying())
            {
                yield return null;
            }
        }
    }
    
    public void OnClickSubmit()//确定按钮触发事件
    {
        // The preview is stopped so it doesn't sound under the result clip, and PlayProcess is
        // restarted by name to avoid two grading passes.
        StopCoroutine("ProcessAfterSelected");
        StopCoroutine("PlayProcess");
        StartCoroutine("PlayProcess");
    }

    IEnumerator PlayProcess() //点击确定
    {
        // The label colors invert from the pending white backing with rightColor text to an
        // errorColor backing with white text, marking the slot as graded.
        chordsAudioDrags[missingNum].gameObject.SetActive(true);
        chordsAudioDrags[missingNum].transform.GetChild(1).GetComponent<Image>().color = errorColor;
        chordsAudioDrags[missingNum].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.white;
        // Choice items carry resultNum 1 or 2; 1 shows the first choice's name and any other value
        // the second's.
        if (selectedThirdGameDrag.resultNum == 1)
        {
            chordsAudioDrags[missingNum].childText.text = choiceAudio1Names[index];
        }
        else
        {
            chordsAudioDrags[missingNum].childText.text = choiceAudio2Names[index];
        }
        bool result = (selectedThirdGameDrag.resultNum == resultNums[index]);
        
        if (result)
        {
            // Each correct answer adds 100 divided by the question count; with 6 questions each
            // adds about 16.67, shown to two decimals by the "0.##" format.
            score += 100f / resultNums.Length;//每次积分增加
            resultImage.color = rightColor;
            Image resultConstImage = resultImage.transform.GetChild(0).GetComponent<Image>();
            resultConstImage.sprite = rightSprite;
            resultConstImage.SetNativeSize();
            chordsAudioImageBGImgae.color = rightColor;
            resultAudioSource.clip = (rightClip);
        }
        else
        {
            resultImage.color = errorColor;
            Image resultConstImage = resultImage.transform.GetChild(0).GetComponent<Image>();
            resultConstImage.sprite = errorSprite;
            resultConstImage.SetNativeSize();
            resultAudioSource.clip = (errorClip);
        }
        // The chosen item is passed SetActive(true), and the choices and submit button give way to
        // the result image and sound.
        selectedThirdGameDrag.SetActive(true);
        choicesGo.gameObject.SetActive(false);
        submitBtnGo.SetActive(false);
        resultImage.gameObject.SetActive(true);//结果框出来
        resultAudioSource.Play();
        yield return null;
        // Waits frame by frame for the result sound to end before any correction or advance.
        while (resultAudioSource.isPlaying)
        {
            yield return null;
        }
        if (!result)//如果音频错误的话,从类型再播放一遍,给予反馈
        {
            // With two choices, a wrong pick means the other one was correct, so the blank slot
            // switches to that clip and name.
            if (selectedThirdGameDrag.resultNum == 1)
            {
                chordsAudioDrags[missingNum].audioPlay.SetAudioClip(choiceAudios2[index]);
                chordsAudioDrags[missingNum].childText.text = choiceAudio2Names[index];//更改正确音频的名字和音频
            }
            else
            {
                chordsAudioDrags[missingNum].audioPlay.SetAudioClip(choiceAudios1[index]);
                chordsAudioDrags[missingNum].childText.text = choiceAudio1Names[index];
            }
            resultImage.gameObject.SetActive(false);
            chordsAudioImageBGImgae.color = rightColor;
            // Once the result image is hidden and the chart turns rightColor, a 0.2 second pause
            // comes before all slots replay with the correct clip in place.
            yield return new WaitForSeconds(0.2F);
            // This replays the slots in the same one-at-a-time order as ProcessAfterSelected, so
            // the player hears the corrected chord sequence before moving on.
            for (int i = 0; i < chordsAudioDrags.Length; i++)
            {
                chordsAudioDrags[i].audioPlay.Play();
                yield return null;
                while (chordsAudioDrags[i].audioPlay.GetIsPlaying())
                {
                    yield return null;
                }
            }
        }

        // Past the last question the score is sent, shown with at most two decimals and the score
        // panel opens; otherwise RefreshView loads the next question.
        index++;
        if (index >= resultNums.Length)
        {
            Debug.Log("*******************open score panel");
            SendGameScore();
            scoreText.text = scoreStr + score.ToString("0.##");
            OpenScorePanel();
        }
        else
        {
            RefreshView();
        }
    }
}
