/*
 * Lets the user drag an object vertically between fixed snap heights and, on release, glides it to
 * the current, next or previous height. OnDrag moves the target and totals the drag, OnEndDrag
 * turns that total into a step of -1, 0 or +1, and the iAutoMove coroutine eases there and calls
 * snap, which sets the exact position, invokes the callback and updates the current index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System;

public class DragAndSnap : MonoBehaviour , IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [Serializable]
    public class SnapParam
    {
        public float pos;
        public string callbackargs;
    }

    [SerializeField]
    Transform target;
    [SerializeField]
    SnapParam[] snaps;

    int _currIdx = 0;
    float dragAmt;

    private const string kAutoMove = "iAutoMove";
    const float MoveThreasHold = 200f;
    private System.Action<int, string> _onSnap;
    public DragAndSnap SetTartet(Transform target){
        this.target = target;
        return this;
    }
    public DragAndSnap SetOnSnap(System.Action<int, string> onSnap)
    {
        this._onSnap = onSnap;

        return this;
    }

    void Start()
    {
        // Defaults to this object's own transform and places it on the first snap height.
        if(target == null){
            target = GetComponent<Transform>();
        }
        target.localPosition = new Vector3(target.localPosition.x, snaps[_currIdx].pos,target.localPosition.z);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragAmt = 0;
        StopCoroutine(kAutoMove);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // At the first snap only upward drags count, at the last only downward ones, so the drag
        // total cannot point past either end.
        if (_currIdx == 0)
        {
            if (eventData.delta.y < 0f)
                return;
        }
        if (_currIdx == snaps.Length - 1)
        {
            if (eventData.delta.y > 0f)
                return;
        }
        dragAmt += eventData.delta.y;
        target.localPosition += new Vector3(0, eventData.delta.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        int deltaIdx = 0;
        // A total beyond 200 units either way steps one snap; e.g. 250 gives +1, while 150 returns
        // to the current snap.
        if (dragAmt > MoveThreasHold)
        {
            deltaIdx = 1;
        }
        if (dragAmt < -200f)
        {
            deltaIdx = -1;
        }

        StartCoroutine(kAutoMove,deltaIdx);
    }

    IEnumerator iAutoMove(int deltaIdx)
    {
        int targetIdx = _currIdx + deltaIdx;
        float targetY = snaps[targetIdx].pos;
        while (Mathf.Abs(target.localPosition.y - targetY) > 4f)
        {
            Vector3 pos = target.localPosition;
            // Covers Time.deltaTime * 10 of the remaining distance each frame, so the glide slows
            // near the target and stops within 4 units, where snap places it exactly.
            pos.y = Mathf.Lerp(target.localPosition.y, targetY, Time.deltaTime * 10);
            Logger.Log("log","targetPos:"+pos);
            target.localPosition = pos;
            yield return null;
        }
        snap(targetIdx);
    }

    void snap(int targetIdx)
    {
        SnapParam sParam = snaps[targetIdx];
        target.localPosition = new Vector3(target.localPosition.x, sParam.pos, target.localPosition.z);
        if (_onSnap != null)
            _onSnap(targetIdx, sParam.callbackargs);
        _currIdx = targetIdx;
    }
}
