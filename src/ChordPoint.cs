/*
 * One dot in a chord diagram: it caches its RectTransform and Image and holds the string, fret and
 * finger that ChordChart assigns to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChordPoint : MonoBehaviour {

    [HideInInspector]
    public RectTransform rectRtf;
    [HideInInspector]
    public Image thisImage;
    [HideInInspector]
    public int _string, _fret, finger;

    void Awake() {
        rectRtf = GetComponent<RectTransform>();
        thisImage = GetComponent<Image>();
    }
}
