/*
 * Slides a text banner in from below, holds it, slides it back and pops itself. Awake keeps the
 * editor position as showPos and puts hidePos two rect heights lower. OnOpen takes the message
 * from canvasManager's param, starts hidden and resets the timer. Update eases toward showPos for
 * 3 s, then toward hidePos, and pops at 4 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBanner : Panel
{
    public Text message;
    public RectTransform rect;

    private Vector2 showPos;//设置动画播放的位置和时间
    private Vector2 hidePos;
    private float timer;
    private float hideTime = 3f;
    private bool isUpdate = true;

    void Awake()
    {
        showPos = rect.anchoredPosition;
        hidePos = new Vector2(showPos.x, showPos.y - 2f * rect.rect.height);
    }
    /// <summary>
    /// The message is consumed from the canvas manager's param and cleared, so each banner shows it once.
    /// </summary>
    public override void OnOpen()
    {
        message.text = app.canvasManager.getParam();
        app.canvasManager.setParam(string.Empty);

        rect.anchoredPosition = hidePos;
        timer = 0f;
    }

    public override void OnClose()
    {

    }

    void Update()
    {
        if (isUpdate)
        {
            timer += Time.deltaTime;
            if (timer >= hideTime + 1f)
            {
                // Cleared before PopMe so the pop is requested only once.
                isUpdate = false;
                PopMe();
            }

            Vector2 targetPos = timer < hideTime ? showPos : hidePos;
            float arg = timer < hideTime ? 3 : 1;
            // Lerping by factor × deltaTime each frame is an exponential ease. At 60 fps a factor
            // of 3 closes 5% of the remaining gap per frame, and the slide-out factor of 1 closes
            // about 1.7%.
            rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, targetPos, arg * Time.deltaTime);//速度系数
        }
    }
}
