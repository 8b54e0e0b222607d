/*
 * Makes a UI star pulse by growing and shrinking its scale between 1 and 1.5 each frame, with a
 * random speed and starting size per star.
 */
using UnityEngine;
using DG.Tweening;

public class StarsShining : MonoBehaviour
{
    RectTransform thisRTF;
    float speed = 3;
    bool minToMax=true;
    void Awake()
    {
        thisRTF = GetComponent<RectTransform>();
        // The integer Random.Range excludes its maximum, so speed is 1 or 2.
        speed = Random.Range(1, 3);
        float scale=Random.Range(1f,1.5f);
        thisRTF.localScale = new Vector3(scale,scale,1);
    }

    void Update()
    {
        if (minToMax)
        {
            // Scale grows by deltaTime × speed each frame; at speed 2 and 60 fps that is about
            // 0.033, so 1 to 1.5 takes roughly a quarter second. Direction flips only after a
            // bound is crossed, so scale can pass it by one step.
            thisRTF.localScale += new Vector3(Time.deltaTime * speed, Time.deltaTime * speed, 0);
            if (thisRTF.localScale.x >= 1.5f)
            {
                minToMax = false;
            }
        }
        else
        {
            thisRTF.localScale -= new Vector3(Time.deltaTime * speed, Time.deltaTime * speed, 0);
            if (thisRTF.localScale.x <= 1f)
            {
                minToMax = true;
            }
        }
    }
}
