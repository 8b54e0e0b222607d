using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score panel for one passage: slides left with the notation until it reaches the timeline, pulses
/// taller, then scales in the score panel.
/// </summary>
public class PracticeModelScore : MonoBehaviour
{
    private RectTransform rectRtf;      //自身rect
    private RectTransform showRtf;      //分数面板rect
    private Text hitText;               //hit,正确率分数
    private Text rhythmText;            //rhythm,节奏分数
    private Text scoreText;             //综合分数
    private Vector2 originSize;         //打分框原尺寸
    private Vector2 originPos;          //初始位置

    private int hit;        
    private int rhythm;     
    private int score;     
    private const float fixedFrame = 6f;//过渡时间
    private const float heightOffest = 60f; //偏移量
    private float count;
    private float scale;

    private void Awake()
    {
        rectRtf = GetComponent<RectTransform>();
        // Captured once in Awake; every size animation and reset returns to this size.
        originSize = rectRtf.rect.size;
        showRtf = TransformHelper.FindChild<RectTransform>(transform, "_Show");
        hitText = TransformHelper.FindChild<Transform>(rectRtf, "_hitText").GetComponent<Text>();
        rhythmText = TransformHelper.FindChild<Transform>(rectRtf, "_rhythmText").GetComponent<Text>();
        scoreText = TransformHelper.FindChild<Transform>(rectRtf, "_scoreText").GetComponent<Text>();
    }

    /// <summary>
    /// 初始化各个状态下的位置
    /// </summary>
    public void InitRtf(bool isPerformance, float posX)
    {
        if (isPerformance)
        {
            // Performance mode hides the panel entirely and leaves its position and scale as they
            // were.
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }
        originPos = new Vector2(posX, 0);
        rectRtf.anchoredPosition = originPos;
        // The score panel stays at zero scale until ShowScore reaches its last step.
        showRtf.localScale = new Vector3(0, 0, 1);
    }
    /// <summary>
    /// 展示实时分数：hit, rhthem, score
    /// </summary>
    public void ShowPracticeScore(int hit, int rhythm, int score)
    {
        this.hit = hit;
        this.rhythm = rhythm;
        this.score = score;
        //1.初始化各个面板
        showRtf.localScale = new Vector3(0, 0,1);
        // Started by name so OnDestroy can stop it by the same name. A second call while one is
        // still running starts another coroutine, and both then move the panel.
        StartCoroutine("ShowScore");
    }

    private IEnumerator ShowScore()
    {
        //2.设置分数
        hitText.text = hit.ToString();
        rhythmText.text = rhythm.ToString();
        scoreText.text = score.ToString();
        //3. 打分框开始移动， 到达时间线进入演奏状态延长停顿
        //   以浮点数越过时间线，该设置限制了数字跳动一个阶段为1f,可能会提前0.00001f
        while (rectRtf.anchoredPosition.x > PracticeManager.getInstance().tablatureVC.timeLineToRollPosX && !PracticeManager.getInstance().IsPlaying())
        {
            rectRtf.anchoredPosition -= new Vector2(PracticeManager.getInstance().tablatureVC.speed * Time.deltaTime, 0);
            yield return null;
        }
        //4.横条打分框展示
        originPos = new Vector2(PracticeManager.getInstance().tablatureVC.timeLineToRollPosX, 0);
        // Snapping here also makes DisablePracticeScore return the panel to the timeline, not to
        // the InitRtf position.
        rectRtf.anchoredPosition = originPos;//初始化位置，位置随表格流动
        //5.横条打分框竖直放大
        count = fixedFrame;
        while (count > 0)
        {
            count--;
            scale = 1 - count / fixedFrame;
            rectRtf.sizeDelta = new Vector2(originSize.x, originSize.y + scale * heightOffest);
            yield return null;
        }
        // Held at half the peak offset before shrinking. The shrink loop starts near the full 60,
        // so the height jumps from +30 to +50.
        rectRtf.sizeDelta = new Vector2(originSize.x, originSize.y + 30f);
        //横条打分框竖直缩小
        count = fixedFrame;
        while (count > 0)
        {
            count--;
            scale = count / fixedFrame;
            rectRtf.sizeDelta = new Vector2(originSize.x, originSize.y + scale * heightOffest);
            yield return null;
        }
        rectRtf.sizeDelta = originSize;
        //7.横条打分框恢复初始尺寸, 最终分数面板缩放
        count = fixedFrame;
        while (count > 0)
        {
            count--;
            // Grows from 1/6 to 1 over six frames.
            scale = (fixedFrame - count) / fixedFrame;
            showRtf.localScale = new Vector3(scale, scale, 1);
            yield return null;
        }

        showRtf.localScale = Vector3.one;
    }

    /// <summary>
    /// 取消打分框展示，复位初始化
    /// </summary>
    public void DisablePracticeScore()
    {
        // Stops a running ShowScore, then resets the visuals.
        StopCoroutine("ShowScore");
        showRtf.localScale = new Vector3(0, 0, 1);
        rectRtf.anchoredPosition = originPos;
        rectRtf.sizeDelta = originSize;
    }

    private void OnDestroy()
    {
        StopCoroutine("ShowScore");

    }
}
