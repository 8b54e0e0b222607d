/*
 * Records the world position at Start and restores it every frame.
 */
using UnityEngine;

public class FixPosition : MonoBehaviour
{
    private Vector3 startPos;

    void Start()
    {
        startPos = this.transform.position;
    }
    void Update()
    {
        this.transform.position = startPos;
    }

}
