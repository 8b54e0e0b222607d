/*
 * Sweeps a UI clock hand clockwise at 120 degrees per second to the target passed to StartMove,
 * then snaps it onto that angle.
 */
using UnityEngine;

public class ProfileClockHand : MonoBehaviour
{

    RectTransform rect;
    bool isStart;
    float nowValue;
    float finalValue;


    bool isRotate;

    float speed = 120;
    void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        nowValue = rect.rotation.eulerAngles.z;
        // Euler z comes in [0, 360); this maps it to (-360, 0], the range of targets.
        if (nowValue > 0)
            nowValue -= 360;
        // After passing -180, a reading above -180 means the hand wrapped past -360, so it counts
        // as arrived.
        if (nowValue > -180 && isRotate)
        {
            nowValue = finalValue;
        }
        if (isStart)
        {
            if (nowValue > finalValue)
            {
                rect.Rotate(Vector3.back * speed * Time.deltaTime);
                if (nowValue < -180)
                {
                    isRotate = true;
                }
            }
        }
        // Before StartMove, finalValue is 0, so the hand is held at zero.
        if (nowValue <= finalValue)
        {
            rect.rotation = Quaternion.Euler(0, 0, finalValue);
            isStart = false;
        }
    }

    public void StartMove(float finalValue)
    {
        if (finalValue > -360)
            this.finalValue = finalValue;
        else
            this.finalValue = -355f;

        isStart = true;
    }
}
