/*
 * Flips the attached UI graphic's enabled state whenever more than half a second of frame time has
 * built up, making it blink.
 */
using UnityEngine;
using UnityEngine.UI;
public class Blink : MonoBehaviour
{
    MaskableGraphic m = default;
    private float timer = 0f;
    private float intervalTime = 0.5f;

    void Start()
    {
        m = this.GetComponent<MaskableGraphic>();
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer > intervalTime)
        {
            m.enabled = !m.enabled;
            timer = 0;
        }
    }
}
