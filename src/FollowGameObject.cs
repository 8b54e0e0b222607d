using UnityEngine;

/// <summary>
/// Keeps this object on the target's position every frame, e.g. a highlighted copy over a
/// scrolling list item.
/// </summary>
public class FollowGameObject : MonoBehaviour
{
    private GameObject target;

    public void SetTarget(GameObject target)
    {
        this.target = target;
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.transform.position;
        }
    }
}
