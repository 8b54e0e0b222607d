/*
 * Shows a capo number in the "_capoNum" child text; SetCapo finds that text itself if Awake has
 * not cached it yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class Capo : MonoBehaviour {

    private Text capoNum;

    // Use this for initialization
    void Awake() {
        capoNum = transform.FindChild<Transform>("_capoNum").GetComponent<Text>();
    }

    public void SetCapo(int capoNum) {
        if (this.capoNum == null) {
            this.capoNum = transform.FindChild<Transform>("_capoNum").GetComponent<Text>();
        }
        this.capoNum.text = capoNum.ToString();
    }
}
