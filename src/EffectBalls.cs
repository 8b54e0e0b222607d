/*
 * Plays a burst of 11 or 12 effect balls: the first child plus 10 or 11 copies of it. Each ball
 * waits a random time of up to 0.8 seconds, then appears at a random position, plays its Animation
 * and gets a random tint on its "pt/fk" image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EffectBalls : MonoBehaviour {

    // Use this for initialization
    void Awake() {
        GameObject root = transform.GetChild(0).gameObject;
        // The template is hidden before cloning, so every copy also starts hidden until its own
        // coroutine shows it.
        root.SetActive(false);
        setRand(root);
        for (int i = Random.Range(10, 12); i > 0; i--) {
            GameObject go = GameObject.Instantiate(root, transform);
            setRand(go);
        }
    }

    private void setRand(GameObject go) {
        StartCoroutine(play(go));
    }

    private IEnumerator play(GameObject go) {
        yield return new WaitForSeconds(Random.Range(0f, 0.8f));
        // The horizontal spread is at least ±960 and wider on screens over 1920 pixels; the height
        // is a whole number from 150 to 249.
        float width = Mathf.Max(960, Screen.width / 2);
        go.transform.localPosition = new Vector3(Random.Range(-width, width), Random.Range(150, 250), 0);
        go.SetActive(true);
        go.GetComponent<Animation>().Play();
        go.transform.Find("pt/fk").GetComponent<Image>().color = new Color(Random.Range(0, 1f), Random.Range(0, 1f), Random.Range(0, 1f));
    }

    void OnDestroy() {
        StopCoroutine("play");
    }
}
