using UnityEngine;
using DG.Tweening;

public class PlayMapMoveControl : MonoBehaviour
{
    public Transform level;
    /// <summary>
    /// The level is reparented first so it stays put while this transform is reset to y 698 and
    /// tweened to f, both as anchored positions.
    /// </summary>
    public void MoveToTargetY(float f,float time)
    {
        level.SetParent(transform.parent);
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 698);
        transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, f), time, false);
    }
}
