/*
 * Makes one toggle in its parent's ToggleGroup into a page dot that shows one of two child images
 * depending on whether it is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudyLessonPoint : MonoBehaviour {
    Toggle toggle;
    Image imageback;
    Image imagefront;

    void Start() {
        toggle = GetComponent<Toggle>();
        // Joining the parent's group means turning this dot on turns the others off.
        toggle.group = transform.parent.GetComponent<ToggleGroup>();
        imageback = transform.Find("Imageback").GetComponent<Image>();
        imagefront = transform.Find("Imagefront").GetComponent<Image>();
        toggle.onValueChanged.AddListener(isOn => {
            imageback.gameObject.SetActive(isOn);
            imagefront.gameObject.SetActive(!isOn);
        });
    }

    /// <summary>
    /// Only turns the dot on; passing false does nothing, since switching off is left to the group.
    /// </summary>
    public void SetToggleState(bool isOn) {
        if (isOn) {
            toggle.isOn = isOn;
        }
    }
}
