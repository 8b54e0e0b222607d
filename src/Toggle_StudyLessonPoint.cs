/*
 * Lesson indicator dot that joins its parent's ToggleGroup and swaps its "Imageback" and
 * "Imagefront" child images when its value changes, showing Imageback when on and Imagefront when
 * off. Both children must exist under exactly those names for Awake to succeed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggle_StudyLessonPoint : MonoBehaviour
{
    private Toggle toggle;
    private Image imageback;
    private Image imagefront;

    void Awake()
    {
        toggle = this.GetComponent<Toggle>();
        // Sharing the parent's group means turning one point on turns the others off.
        toggle.group = transform.parent.GetComponent<ToggleGroup>();
        imageback = transform.Find("Imageback").GetComponent<Image>();
        imagefront = transform.Find("Imagefront").GetComponent<Image>();

        toggle.onValueChanged.AddListener((bool isOn) =>
        {
            imageback.gameObject.SetActive(isOn);
            imagefront.gameObject.SetActive(!isOn);
        });
    }

    /// <summary>
    /// Ignores false; points are turned off only through the ToggleGroup when another point is
    /// turned on.
    /// </summary>
    public void SetToggleState(bool isOn)
    {
        if(isOn)
        {
            toggle.isOn = true;
        }
    }

}
