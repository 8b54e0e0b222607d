/*
 * Runs a multi-question chord quiz: for each value of the inherited index it fills three chord
 * slots, hides the slot at missingNum, and offers two choice items. SetSelectedResultNum copies a
 * chosen item into the blank slot and restarts ProcessAfterSelected, which plays the whole chord
 * as it sounds with that choice. Submitting runs PlayProcess, which grades against resultNums,
 * updates the inherited score, shows the correct chord after a wrong answer, and then advances to
 * the next question or the score panel. Every per-question array is read at index, so each needs
 * at least resultNums.Length entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SecondMiniGamePanel : GamePanel
{
    private RectTransform BGImageRTF;//背景
    private RectTransform sliderImageRTF;
    private Text sliderText;//滑动条上面的题号 1/6
    private Text scoreText;//计分板
    private Text chordsDescribeText;//谱子上面的描述
    private Image chordsAudioImageBGImgae;//谱子的图片
    private Image resultImage;//结果图片
    private GameObject submitBtnGo;//确定按钮 
    private GameObject choicesGo;//谱子下面的选项的容器

    public Sprite rightSprite;
    public Sprite errorSprite;
    public Color rightColor;//正确颜色
    public Color errorColor;//错误颜色
    public AudioClip[] audios1;//谱子的音频，属于和弦
    public AudioClip[] audios3;
    public AudioClip[] choiceAudios1;//和弦选项1的音频
    public AudioClip[] choiceAudios2;//和弦选项2的音频
    public AudioClip[] rightChordsAudios;//和弦正确的音频
    public AudioClip[] errorChordsAudios;//和弦错误的音频
    /// <summary>
    /// Expected resultNum of the correct choice for each question; its length sets the question
    /// count and the progress bar's denominator.
    /// </summary>
    public int[] resultNums;//结果
    public string[] describeStrs;//前面的描述做题要求
    public string[] audio1Names;//和弦1的名字
    public string[] audio3Names;//和弦3的名字
    public string[] choiceAudio1Names;//选项1的名字
    public string[] choiceAudio2Names;
    /// <summary>
    /// Index into chordsAudioDrags of the slot left blank; RefreshView fills slots 0 and 2
    /// directly, so the default 1 makes the middle slot the gap.
    /// </summary>
    public int missingNum = 1;//和弦缺少那个数


    private SecondGameDrag[] chordsAudioDrags = new SecondGameDrag[3];
    private SecondGameDrag[] choiceAudioDrags = new SecondGameDrag[2];
    private AudioSource resultAudioSource;
    private AudioSource audioSource;
    private float width;

    /// <summary>
    /// The choice item currently placed in the blank slot; null until a drop happens, and cleared
    /// again for every question by RefreshView.
    /// </summary>
    private SecondGameDrag selectedSeconGameDrag;

    void Awake()
    {
        base.Awake();
        BGImageRTF = transform.FindChild<RectTransform>("BgImage");
        sliderImageRTF = transform.FindChild<RectTransform>("SliderImage");
        sliderText = transform.FindChild<Transform>("SliderText").GetComponent<Text>();
        scoreText = transform.FindChild<Transform>("ScoreText").GetComponent<Text>();
        chordsDescribeText = transform.FindChild<Transform>("ChordsDescribeText").GetComponent<Text>();
        chordsAudioImageBGImgae = transform.FindChild<Image>("ChordsAudioImageBG");
        resultImage = transform.FindChild<Image>("ResultImage");
        submitBtnGo = transform.FindChild<Transform>("SubmitButton").gameObject;
        choicesGo = transform.FindChild<Transform>("Choices").gameObject;
        chordsAudioDrags[0] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_1").GetComponent<SecondGameDrag>();
        chordsAudioDrags[1] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_2").GetComponent<SecondGameDrag>();
        chordsAudioDrags[2] = chordsAudioImageBGImgae.transform.FindChild<Transform>("AudioImage_3").GetComponent<SecondGameDrag>();
        choiceAudioDrags[0] = choicesGo.transform.FindChild<Transform>("ChoiceAudioImage_1").GetComponent<SecondGameDrag>();
        choiceAudioDrags[1] = choicesGo.transform.FindChild<Transform>("ChoiceAudioImage_2").GetComponent<SecondGameDrag>();

    }

    public override void OnOpen()
    {
        audioSource = GetComponent<AudioSource>();
        resultAudioSource = resultImage.GetComponent<AudioSource>();
        // The slider track width is cached here and used by every RefreshView call, so OnOpen has
        // to run before any refresh.
        width = sliderImageRTF.parent.GetComponent<RectTransform>().rect.width;
        RefreshView();
    }

    public override void RefreshView()
    {
        scoreText.text = scoreStr + score;
        sliderText.text = (index + 1) + sliderStr + resultNums.Length;
        // Fill width grows with progress: with a 600-unit track and 6 questions, question 1 gets
        // 100 units and question 6 the full 600.
        sliderImageRTF.sizeDelta = new Vector2(width * (index + 1) / resultNums.Length, sliderImageRTF.rect.height);//每次点进来长度都+=N
        chordsDescribeText.text = describeStrs[index];
        chordsAudioDrags[0].audioPlay.SetAudioClip(audios1[index]);
        // The blank slot loses its clip and is hidden until a choice is dropped onto the chart.
        chordsAudioDrags[missingNum].audioPlay.SetAudioClip(null);
        chordsAudioDrags[missingNum].gameObject.SetActive(false);
        chordsAudioDrags[2].audioPlay.SetAudioClip(audios3[index]);
        choiceAudioDrags[0].audioPlay.SetAudioClip(choiceAudios1[index]);
        choiceAudioDrags[1].audioPlay.SetAudioClip(choiceAudios2[index]);
        chordsAudioDrags[0].childText.text = audio1Names[index];
        chordsAudioDrags[missingNum].childText.text = string.Empty;
        chordsAudioDrags[2].childText.text = audio3Names[index];
        // Each choice item is moved back to its starting position for the new question.
        for (int i = 0; i < choiceAudioDrags.Length; i++)
        {
            choiceAudioDrags[i].ResetAchoredPosition();
        }
        // Per-question reset: chart tinted errorColor, submit hidden, choices shown, result
        // hidden, selection cleared; PlayProcess expects a selection, which is why submit stays
        // hidden until SetSelectedResultNum runs.
        chordsAudioImageBGImgae.color = errorColor;
        submitBtnGo.SetActive(false);
        choicesGo.gameObject.SetActive(true);
        resultImage.gameObject.SetActive(false);
        selectedSeconGameDrag = null;
    }

    public override void OnClose()
    {
    }

    public void SetSelectedResultNum(SecondGameDrag secondGameDrag)//选项拖到谱子上之后调用
    {
        // A second drop replaces the first: the earlier item is passed SetActive(true) before the
        // blank slot takes the new item's clip and label.
        if (selectedSeconGameDrag != null)
        {
            selectedSeconGameDrag.SetActive(true);
        }
        selectedSeconGameDrag = secondGameDrag;
        chordsAudioDrags[missingNum].gameObject.SetActive(true);
        chordsAudioDrags[missingNum].audioPlay.SetAudioClip(secondGameDrag.audioPlay.GetAudioClip());
        // While a choice is pending, the label backing is white with rightColor text; PlayProcess
        // inverts these colors when the answer is graded.
        chordsAudioDrags[missingNum].transform.GetChild(1).GetComponent<Image>().color = Color.white;
        chordsAudioDrags[missingNum].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = rightColor;
        chordsAudioDrags[missingNum].childText.text = secondGameDrag.childText.text;

        // Unity coroutines started by name must be stopped by name, so this pair restarts the
        // preview and keeps quick successive drops from stacking previews.
        StopCoroutine("ProcessAfterSelected");
        StartCoroutine("ProcessAfterSelected");

        submitBtnGo.SetActive(true);
    }

    IEnumerator ProcessAfterSelected()//选择了一个选项之后就会执行这个协程。内容是和弦的音频会根据选项的内容进行改变
    {
        // The preview plays one prepared full-chord clip: the right version when the chosen
        // resultNum matches resultNums[index], otherwise the wrong version.
        if (selectedSeconGameDrag.resultNum == resultNums[index])
        {
            audioSource.clip = rightChordsAudios[index];
        }
        else
        {
            audioSource.clip = errorChordsAudios[index];
        }
        audioSource.Play();
        yield return null;
        // Once the chord has started, every slot runs its ZoomScale effect together.
        for (int i = 0; i < chordsAudioDrags.Length; i++)
        {
            chordsAudioDrags[i].ZoomScale();
        }
    }


    public void OnClickSubmit()
    {
        // Restarting by name keeps a second click from running two grading passes at once.
        StopCoroutine("PlayProcess");
        StartCoroutine("PlayProcess");
    }

    IEnumerator PlayProcess() //点击确定之后执行
    {
        
        chordsAudioDrags[missingNum].gameObject.SetActive(true);
        chordsAudioDrags[missingNum].transform.GetChild(1).GetComponent<Image>().color = errorColor;
        chordsAudioDrags[missingNum].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.white;
        // Choice items carry resultNum 1 or 2; 1 takes the label from choiceAudio1Names and any
        // other value from choiceAudio2Names.
        if (selectedSeconGameDrag.resultNum == 1)
        {
            chordsAudioDrags[missingNum].childText.text = choiceAudio1Names[index];
        }
        else
        {
            chordsAudioDrags[missingNum].childText.text = choiceAudio2Names[index];
        }
        bool result = (selectedSeconGameDrag.resultNum == resultNums[index]);
        if (result)
        {
            // Each correct answer is worth 100 divided by the number of descriptions; with 6
            // questions that is about 16.67, so six right answers total roughly 100.
            score += 100f / describeStrs.Length;
            resultImage.color = rightColor;
            Image resultConstImage = resultImage.transform.GetChild(0).GetComponent<Image>();
            resultConstImage.sprite = rightSprite;
            resultConstImage.SetNativeSize();
            resultAudioSource.clip = (rightClip);
            chordsAudioImageBGImgae.color = rightColor;
        }
        else
        {
            resultImage.color = errorColor;
            Image resultConstImage = resultImage.transform.GetChild(0).GetComponent<Image>();
            resultConstImage.sprite = errorSprite;
            resultConstImage.SetNativeSize();
            resultAudioSource.clip = (errorClip);
        }
        // The chosen item is passed SetActive(true), and the choices and submit button are hidden
        // while the result is shown.
        selectedSeconGameDrag.SetActive(true);
        choicesGo.gameObject.SetActive(false);
        submitBtnGo.SetActive(false);
        resultImage.gameObject.SetActive(true);
        resultAudioSource.Play();
        yield return null;
        // Waits frame by frame until the right or wrong result sound has finished.
        while (resultAudioSource.isPlaying)
        {
            yield return null;
        }
        // With only two choices, a wrong pick means the other one was correct, so the blank slot
        // switches to that clip and name before the correct chord plays with the zoom effect.
        if (!result)
        {
            if (selectedSeconGameDrag.resultNum == 1)
            {
                chordsAudioDrags[missingNum].audioPlay.SetAudioClip(choiceAudios2[index]);
                chordsAudioDrags[missingNum].childText.text = choiceAudio2Names[index];
            }
            else
            {
                chordsAudioDrags[missingNum].audioPlay.SetAudioClip(choiceAudios1[index]);
                chordsAudioDrags[missingNum].childText.text = choiceAudio1Names[index];
            }
            resultImage.gameObject.SetActive(false);
            chordsAudioImageBGImgae.color = rightColor;
            // A 0.2 second pause separates hiding the result from playing the corrected chord.
            yield return new WaitForSeconds(0.2F);
            
            audioSource.clip = rightChordsAudios[index];
            audioSource.Play();
            yield return null;
            for (int i = 0; i < chordsAudioDrags.Length; i++)
            {
                chordsAudioDrags[i].ZoomScale();
            }
            while (audioSource.isPlaying)
            {
                yield return null;
            }
        }

        // Moving past the last question sends the score, shows it with at most two decimals and
        // opens the score panel; otherwise RefreshView loads the next question.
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
