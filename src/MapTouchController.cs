/*
 * Turns raw touch input into map moves and zooms each frame, unless the canvas is showing a mask.
 * A single touch that begins within 0.2 s of the previous single-touch begin counts as a double
 * tap and glides the map back to the current course. One finger with fingerId 0 drags the map,
 * with screen pixels converted to canvas units. With two or more touches, the ratio of the finger
 * gap between frames is passed to MapScaleController as a factor, then MapMoveController
 * recomputes its bounds. Buttons under the map broadcast drag messages that disable every such
 * button until the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///     地图触控制
///     接收手势事件
/// </summary>
/// <see cref="MapMoveController"/>
/// <see cref="MapScaleController"/>
public class MapTouchController : MiraElement
{
    /// <summary>
    /// Each frame's zoom factor is the current gap divided by this value, which is then replaced by
    /// the current gap.
    /// </summary>
    private float lastDistance; //通过手指距离计算出来的 计算缩放比例
    private float twoTouchDistance; //手指间的距离

    private bool isTwoTouch; //是否是双指操作
    private Vector2 firstTouch = Vector2.zero;
    private Vector2 secondTouch = Vector2.zero;

    private float scaleFactor = 0.06f; //双指放大时的倍数

    private float doubleClickRate = 0.2f; //双击的间隔
    /// <summary>
    /// Time of the last single-touch begin, compared with t2 at the next one.
    /// </summary>
    private float t1; //用于双击判定
    private float t2;

    private MapMoveController mapMoveController;
    private MapScaleController mapScaleController;


    #region Unity API

    private void Awake()
    {
        mapMoveController = GetComponent<MapMoveController>();
        mapScaleController = GetComponent<MapScaleController>();

        transform.Find("_dragBg").gameObject.AddComponent<DragSender>();
        var buttons = GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.AddComponent<DragSender>();
            buttons[i].gameObject.AddComponent<DragReceiver>();
        }

    }

    public void Init()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (app.canvasManager.HasMask())//如果有遮罩显示则停止响应
        {
            return;
        }

        // 双击检查
        if (Input.touchCount == 1) {
            // Example: taps beginning at 1.00 s and 1.15 s are 0.15 s apart, which is under 0.2,
            // so the second is a double tap. t1 moves on every tap, so a third tap at 1.30 s
            // triggers again.
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                t2 = Time.realtimeSinceStartup;
                if (t2 - t1 < doubleClickRate) {
                    OnDoubleClick();
                }
                t1 = t2;
            }

        }

        //拖动处理
        if (Input.touchCount == 1)
        {
            // Only the touch with fingerId 0 drags the map; the early return also skips the
            // two-finger block, which cannot apply with a single touch.
            if (Input.GetTouch(0).fingerId != 0)
            {
                return;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // A new touch cancels any glide so the finger takes over at once.
                mapMoveController.StopMove();
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                MoveMap(Input.GetTouch(0).deltaPosition);
            }
        }
        //双指操作处理
        if (Input.touchCount > 1)
        {
            mapMoveController.StopMove();

            // Only the second touch's phase starts or ends a pinch. lastDistance is set at Began,
            // so the first ScaleMap call gives a factor close to 1.
            if (Input.GetTouch(1).phase == TouchPhase.Began)
            {
                RecordTwoTouchBeginData();
                isTwoTouch = true;
            }
            else if (Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                ResetTwoTouchData();
                isTwoTouch = false;
            }

            if (isTwoTouch)
            {
                ScaleMap();
            }
        }
    }

    void OnEnable()
    {
        
    }

    #endregion

    #region 底层处理逻辑

    private void OnDoubleClick() {
        mapMoveController.MoveToOriginPosition();
    }

    private void MoveMap(Vector2 deltaPosInScreen)
    {
        Vector2 scaler = new Vector2(
            app.canvasManager.canvasRtf.rect.width,
            app.canvasManager.canvasRtf.rect.height);
        // Example: a 10-pixel move on a screen 1080 pixels wide, with a canvas 1920 wide, moves
        // the map about 17.8 canvas units.
        Vector2 deltaPos = new Vector2(deltaPosInScreen.x * scaler.x / Screen.width, deltaPosInScreen.y * scaler.y / Screen.height);
        mapMoveController.MoveToTargetPosImmediateByDeltaPos(deltaPos);
    }

    /// <summary>
    /// 双指缩放时调用
    /// </summary>
    private void ScaleMap()
    {
        firstTouch = Input.touches[0].position;
        secondTouch = Input.touches[1].position;

        // Example: fingers moving from 200 to 220 pixels apart give a factor of 1.1 for this
        // frame; the factors of successive frames multiply into the total zoom.
        twoTouchDistance = Vector2.Distance(firstTouch, secondTouch);

        //通过两指之前距离的变化计算出放大倍数
        float scale = twoTouchDistance / lastDistance;
        //调整地图Scale 缩放
        mapScaleController.ScaleImmediate(scale);
        // The bounds depend on scale, so they are recomputed after every zoom step, which also
        // clamps the position.
        mapMoveController.SetLimit();

        lastDistance = twoTouchDistance;
    }

    /// <summary>
    /// 记录双指按下时的状态
    /// </summary>
    private void RecordTwoTouchBeginData()
    {
        firstTouch = Input.touches[0].position;
        secondTouch = Input.touches[1].position;
        lastDistance = Vector2.Distance(firstTouch, secondTouch);
    }

    /// <summary>
    /// 重置放大时的状态
    /// </summary>
    private void ResetTwoTouchData()
    {
        // lastDistance is left as it is, because the next pinch start overwrites it.
        firstTouch = Vector2.zero;
        secondTouch = Vector2.zero;
    }

    #endregion

    #region 手势消息处理

    /// <summary>
    /// Constructing the message dispatches it, so writing new MsgBeginUIDrag() alone broadcasts the
    /// event.
    /// </summary>
    class MsgBeginUIDrag : Message
    {
        public MsgBeginUIDrag()
        {
            MessageManager.DispatchMessage(this);
        }
    }

    class MsgEndUIDrag : Message
    {
        public MsgEndUIDrag()
        {
            MessageManager.DispatchMessage(this);
        }
    }

    /// <summary>
    /// Attached in Awake to the drag background and to every child button; it sends only the begin
    /// and end of a drag.
    /// </summary>
    class DragSender : EventTrigger
    {
        public override void OnBeginDrag(PointerEventData eventData)
        {
            new MsgBeginUIDrag();
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            new MsgEndUIDrag();
        }
    }

    /// <summary>
    /// Each button stays non-interactable from any UI drag begin until the next drag end, whichever
    /// object started the drag, so a drag does not end as a click.
    /// </summary>
    class DragReceiver : MonoBehaviour
    {
        private void OnBeginUIDrag(Message msg)
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.interactable = false;
            }
        }

        private void OnEndUIDrag(Message msg)
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.interactable = true;
            }
        }

        private void Awake()
        {
            MessageManager.RegisterMessage(typeof(MsgBeginUIDrag), OnBeginUIDrag);
            MessageManager.RegisterMessage(typeof(MsgEndUIDrag), OnEndUIDrag);
        }

        /// <summary>
        /// Unregisters both handlers so the message manager keeps no callbacks to a destroyed
        /// button.
        /// </summary>
        private void OnDestroy()
        {
            MessageManager.RemoveMessage(typeof(MsgBeginUIDrag), OnBeginUIDrag);
            MessageManager.RemoveMessage(typeof(MsgEndUIDrag), OnEndUIDrag);
        }

    }

    #endregion
}
