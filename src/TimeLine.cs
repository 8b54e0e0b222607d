/*
 * Bounces a timeline marker down and back on each HitMsg after a speed-scaled delay; the handler
 * is registered in Awake and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeLine : MonoBehaviour
{
    RectTransform rectRtf;
    Vector2 originPos;
    const float heightOffest = 15f;

    void Awake()
    {
        rectRtf = this.GetComponent<RectTransform>();
        originPos = rectRtf.anchoredPosition;
        MessageManager.RegisterMessage(typeof(HitMsg), OnRollHitTimeLine);
    }

    public void OnRollHitTimeLine(Message msg)
    {
        HitMsg hitMsg = msg as HitMsg;
        // Each hit waits and bounces on its own, so a later hit leaves an earlier one running.
        StartCoroutine("OnRollHitTL");
    }

    float count;
    float scale;

    /// <summary>
    /// 按钮下落到达按键区时间为12s（按速度缩放）
    /// </summary>
    IEnumerator OnRollHitTL()
    {
        // At speed 2 the wait is 6 seconds, counted down by frame time.
        float time = 12f / PracticeManager.getInstance().tablatureVC.speed;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        // Drops halfway, then fully to 15 below origin on the next frame, before easing back.
        rectRtf.anchoredPosition = new Vector2(originPos.x, originPos.y - 7.5f);
        yield return null;
        rectRtf.anchoredPosition = new Vector2(originPos.x, originPos.y - heightOffest);
        yield return null;
        count = 10;
        // Ten frames lift it back linearly: offsets 13.5, 12, and so on down to 0.
        while (count > 0)
        {
            count--;
            scale = count / 10;
            rectRtf.anchoredPosition = new Vector2(originPos.x, originPos.y - scale * heightOffest);
            yield return null;
        }
        // Ends exactly at the stored origin, the position recorded in Awake.
        rectRtf.anchoredPosition = (originPos);
    }


    void OnDestroy()
    {
        StopCoroutine("OnRollHitTL");
        MessageManager.RemoveMessage(typeof(HitMsg), OnRollHitTimeLine);
    }
}
