using DG.Tweening;
using UnityEngine;

public class PracticeMoveControl : MonoBehaviour
{
    private bool IsMove;
    public Transform level;

    /// <summary>
    /// 定点滚动
    /// </summary>
    public void MoveToTargetY(float f ,float time)
    {
        // Detaches level first so it keeps its place while this transform jumps and moves.
        level.SetParent(transform.parent);
        transform.GetComponent<RectTransform>().localPosition = new Vector3(0, 1500f, 0);
        // DOLocalMove tweens the local position, the same space as the start point above.
        transform.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, f, 0), time);

    }
}
