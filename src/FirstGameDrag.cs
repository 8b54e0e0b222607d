/*
 * Two-way choice drag. The item follows the pointer like Drag until it crosses x = -305 or x =
 * 305. Crossing locks choice 1 (left) or 2 (right) and stops further movement. Every drag frame
 * reports the current resultNum to the parent FirstMiniGamePanel. Release commits a nonzero choice
 * and snaps the item home.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FirstGameDrag : Drag
{
    private bool isMove = true;
    FirstMiniGamePanel firstMiniGamePanel;

    /// <summary>
    /// Hides Drag.Awake, so base.Awake must run first to fill parentRTF and thisRTF, which the
    /// override uses.
    /// </summary>
    private new void Awake()
    {
        base.Awake();
        firstMiniGamePanel = transform.parent.GetComponent<FirstMiniGamePanel>();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!isCanMove)
        {
            return;
        }
        if (isMove)
        {
            Vector2 v2 = eventData.position;
            Vector2 pos = new Vector2();
            bool temp = RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRTF, v2, eventData.enterEventCamera, out pos);
            if (temp)
            {
                thisRTF.anchoredPosition = pos;
                if (Vector2.Distance(thisRTF.anchoredPosition, originPos) >= 0.2f)
                {
                    thisRTF.localScale = imgReduceScale;
                }
            }
            if (thisRTF.anchoredPosition.x < -305)
            {
                isMove = false;
                resultNum = 1;
            }
            else if (thisRTF.anchoredPosition.x > 305)
            {
                isMove = false;
                resultNum = 2;
            }
            // Sent on every moving drag frame, with 0 until a side has been crossed.
            firstMiniGamePanel.ShowResult(resultNum);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        isEndDrag = true;
        isMove = true;
        if (resultNum != 0)
        {
            firstMiniGamePanel.SelectResult(resultNum);
        }
        // Cleared so the next drag starts undecided.
        resultNum = 0;
        // Snaps home at once, leaving Update's easing nothing to do.
        ResetAchoredPosition();
    }
}
