/*
 * Shows a colored ring image that zooms from its base scale toward a requested width, keeps slowly
 * widening while playback runs, and bursts outward when stopped. StartZoom sets the color,
 * material values and target, then starts Zoom. StopZoom ends Zoom and plays OnStop only if the
 * ring is visible, while Disable hides it immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoteBallRing : MonoBehaviour {
    [HideInInspector]
    public Image image;
    //原始大小
    private Vector2 originSize;
    private Vector3 originScale;
    //目标缩放
    private Vector3 targetScale;
    //持续时间
    private float duration;
    //计时
    private float time;

    private float delayTime;

    void Awake() {
		image = GetComponent<Image>();
        // Fixing the size at 150×150 makes the target scale maxWidth / 150, e.g. a 300-wide roll
        // gives scale 2.
        image.rectTransform.sizeDelta = new Vector2(150, 150);
        //设置原始大小
        originSize = image.rectTransform.rect.size;
        originScale = image.rectTransform.localScale;
        image.enabled = false;
    }

	public void StartZoom(Color color, float maxWidth, float time, float delayTime,bool isMore) {
        if (isMore)
        {
            image.material.SetFloat("_R1", 0.2f);
        }
        else
        {
            image.material.SetFloat("_R1", 0.14f);
        }
        this.delayTime = delayTime;
        //设置持续时间
        duration = time;
        //设置颜色
        image.color = new Color(color.r, color.g, color.b, 0.3f);
        //让Image的Rotation回归正常值上
        image.rectTransform.localRotation = Quaternion.identity;
        //设置Image的渲染队列值，使它一直铺满前面所有的物体
        image.material.renderQueue = 3000 - 1;
        //根据目标大小设置缩放值
        float scale = (float)maxWidth / (float)originSize.x;
        targetScale = new Vector3(scale, scale, 1);
        // Stopping OnStop keeps a burst that is still running from hiding the ring about to zoom.
        StopCoroutine("OnStop");
        StartCoroutine("Zoom");
    }

    IEnumerator Zoom() {
        image.rectTransform.sizeDelta = originSize;
        image.rectTransform.localScale = originScale;
        // The ring stays hidden during the delay, so staggered rings appear one after another.
        while (this.delayTime > 0) {
            this.delayTime -= Time.deltaTime;
            yield return null;
        }
        image.enabled = true;
        time = duration;
        while (time > 0) {
            time -= Time.deltaTime;
            image.rectTransform.localScale = Vector3.Lerp(originScale, targetScale, 1 - time/duration);
            yield return null;
        }
        image.rectTransform.localScale = targetScale;
        // This loop never ends on its own; StopZoom or Disable must stop it. During play the scale
        // grows 2 units per second.
        while (true) {
            if (PracticeManager.getInstance() != null && PracticeManager.getInstance().IsPlaying()) {
                image.rectTransform.localScale += new Vector3(Time.deltaTime * 2, Time.deltaTime * 2, 0);
            }
            yield return null;
        }
    }

    public void StopZoom() {
        StopCoroutine("Zoom");
        if (image.enabled) {
            StartCoroutine("OnStop");
        }   
    }

    /// <summary>
    /// Grows to 1.5× its current scale over three frames, then hides one frame later.
    /// </summary>
    IEnumerator OnStop() {
        var originScale = image.rectTransform.localScale;
        var targetScale = image.rectTransform.localScale * 1.5f;
        float count = 3;
        while (count > 0) {
            count -= 1;
            image.rectTransform.localScale = Vector3.Lerp(originScale, targetScale, 1 - count / 3);
            yield return null;
        }
        image.rectTransform.localScale = targetScale;
        yield return null;
        image.enabled = false;
    }

	public void Disable() {
		StopCoroutine ("Zoom");
		StopCoroutine ("OnStop");
		image.enabled = false;
	}
}
