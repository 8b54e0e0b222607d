/*
 * Looks up the practice map move control, finds the PracticeMapPanel on the same object on first
 * use and caches it, then initializes that panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PracticeMapManager : MonoBehaviour {
    PracticeMapPanel panel;
    public PracticeMoveControl moveControl;

    public void Init() {
        moveControl = transform.Find("PracticeMap").GetComponent<PracticeMoveControl>();

        if (panel == null) {
            panel = GetComponent<PracticeMapPanel>();
        }
        panel.Init();
    }

    public void EnableMapControl() {
    }

    public void DisableMapControl() {
    }
}
