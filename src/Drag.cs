/*
 * Base for UI items that play their sound on press and, when isCanMove is set, follow the pointer
 * inside the parent rect. Once moved they shrink to 0.8 scale, and after release they glide back
 * to the anchored position recorded at Awake. Pointer-up sets isEndDrag and the next pointer-down
 * clears it, and Update eases the item home only while it is set. Subclasses decide what a drop
 * means through OnEndDrag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(AudioPlay))]
public abstract class Drag : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEndDragHandler
{
    public bool isCanMove = false;
    public int resultNum;
    [HideInInspector]
    public Vector3 imgReduceScale = new Vector3(0.8f, 0.8f, 1f);
    [HideInInspector]
    public Vector3 imgNormalScale = new Vector3(1f, 1f, 1f);
    [HideInInspector]
    public Text childText;
    [HideInInspector]
    public RectTransform parentRTF;
    [HideInInspector]
    public RectTransform thisRTF ;
    [HideInInspector]
    public AudioPlay audioPlay;
    [HideInInspector]
    public Vector2 originPos;
    [HideInInspector]
    public Image thisImage;
    private float pointerTime;
    [HideInInspector]
    public bool isEndDrag = false;

    public void Awake()
    {
        parentRTF = transform.parent.GetComponent<RectTransform>();
        thisRTF = GetComponent<RectTransform>();
        // Home position used by Update's easing and by ResetAchoredPosition; it is captured once,
        // so later layout changes are not tracked.
        originPos = thisRTF.anchoredPosition;
        audioPlay = this.GetComponent<AudioPlay>();
        thisImage = this.GetComponent<Image>();
        childText = this.GetComponentInChildren<Text>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The sound plays even when movement is disabled.
        audioPlay.Play();
        if (!isCanMove)
        {
            return;
        }
        isEndDrag = false;
        pointerTime = Time.time;
        // Moving to the end of the parent's children draws this item above its siblings while it
        // is dragged.
        thisRTF.SetAsLastSibling();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isCanMove)
        {
            return;
        }
        // Undoes only the drag shrink; a larger scale, such as AudioPlay's 1.1, is left alone.
        if (thisRTF.localScale.x < imgNormalScale.x)
        {
            thisRTF.localScale = imgNormalScale;
        }
        isEndDrag = true;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!isCanMove)
        {
            return;
        }
        Vector2 v2 = eventData.position;
        Vector2 pos = new Vector2();
        // The position changes only when the screen point converts into the parent's local space.
        bool temp = RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRTF, v2, eventData.enterEventCamera, out pos);
        if (temp)
        {
            thisRTF.anchoredPosition = pos;
            // The 0.2-unit threshold keeps a press without real movement at normal size.
            if (Vector2.Distance(thisRTF.anchoredPosition, originPos) >= 0.2f)
            {
                thisRTF.localScale = imgReduceScale;
            }
        }
    }

    public abstract void OnEndDrag(PointerEventData eventData);

    public void Update()
    {
        if (isEndDrag && gameObject.activeSelf)
        {
            // Covers 10% of the remaining distance each frame, so a gap of 100 becomes 90, then
            // 81, and the speed depends on frame rate.
            thisRTF.anchoredPosition = Vector2.Lerp(thisRTF.anchoredPosition, originPos, 0.1f);
        }
    }

    /// <summary>
    /// 瞬间恢复到初始位置
    /// </summary>
    public void ResetAchoredPosition()
    {
        thisRTF.anchoredPosition = originPos;
    }
    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void ZoomScale()
    {
        audioPlay.ZoomScale();
    }

    public void DisableImage()
    {
        // Keeps white RGB with zero alpha, hiding the image while the GameObject stays active.
        thisImage.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0f);
    }
}
