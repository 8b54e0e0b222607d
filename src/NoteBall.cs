/*
 * Drives a note ball on the tablature. It follows the vertical position it is given and, in
 * practice mode, shows a background disc sized from a height value, ending with an expand-and-fade
 * sequence once the last note is passed. Awake subscribes to HitMsg and RollHitMessage, and
 * OnDestroy removes both handlers. A HitMsg stops every ring and restarts a short
 * squash-and-rebound of the ball's height; a RollHitMessage outside practice mode starts ring
 * zooms for the hit note and its companions. OnDisable stops the rings, destroys the effect and
 * resets the disc scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NoteBall : MonoBehaviour {
    private RectTransform rectRtf;
    private Vector2 originSize;
    private RectTransform ballBgRtf;
    private Image virtualizeImage;
    
    public NoteBallRing[] noteBallRings;
    private float heightScale;
	private float lastScale;
    private bool isStartDisableBallBg;

    private GameObject effectGo;

    /// <summary>
    /// Pixels the ball's height is squashed by in the rebound after a hit.
    /// </summary>
    private const float heightOffest = 10;
    //键抬起弹动计数
    private float count;
    //键抬起弹动缩放
    private float scale;
    /// <summary>
    /// Base scale of the background disc; SetPos adds the height value to it and OnDisable restores
    /// it.
    /// </summary>
    private float originScale = 0.5f;

	void Awake() {
		rectRtf = GetComponent<RectTransform> ();
        ballBgRtf = TransformHelper.FindChild<RectTransform>(rectRtf, "_ballBg");
        virtualizeImage = TransformHelper.FindChild<Image>(rectRtf, "_virtualize");
        virtualizeImage.enabled = false;

        noteBallRings = GetComponentsInChildren<NoteBallRing>();
        // Captured once here so the rebound in OnRollHitTL can restore the exact original size.
        originSize = rectRtf.rect.size;

        MessageManager.RegisterMessage(typeof(HitMsg), OnRollHitTimeLine);
        MessageManager.RegisterMessage(typeof(RollHitMessage), OnRollHitResult);
    }

    /// <summary>
    /// Only pos.y is applied; the ball keeps its current x.
    /// </summary>
    public void SetPos(Vector2 pos, float heightScale, bool isPassLastNote) {
        rectRtf.anchoredPosition = new Vector2(rectRtf.anchoredPosition.x, pos.y);

		if (PracticeManager.getInstance() != null && PracticeManager.getInstance().ModelType == ModelType.Practice) {
            if (!isPassLastNote) {
                virtualizeImage.enabled = false;
                this.heightScale = heightScale;
                // A growing value sets the scale absolutely, while a shrinking one only subtracts
                // half the drop from x and y. Example: 0.3 gives 0.8, and a later 0.1 subtracts
                // (0.1 − 0.3) × 0.5 = 0.1.
                if (heightScale >= lastScale) {
                    ballBgRtf.localScale = new Vector3(originScale + heightScale, originScale + heightScale, 1);
                } else {
                    ballBgRtf.localScale += new Vector3((heightScale - lastScale) * 0.5f, (heightScale - lastScale) * 0.5f, 1);
                }



				ballBgRtf.gameObject.SetActive (true);
				lastScale = heightScale;
			} else {
                // The flag lets the fade start only once while the disc is shown; it is cleared
                // when the coroutine ends or the object is disabled.
                if (ballBgRtf.gameObject.activeInHierarchy && !this.isStartDisableBallBg) {
                    DisableRing();
                    StartCoroutine("DisableBallBg");
                }
			}
		} else {
            // Outside practice mode the disc and rings are hidden at once, without the effect.
            if (ballBgRtf.gameObject.activeInHierarchy) {
                DisableRing ();
                ballBgRtf.gameObject.SetActive(false);                
			}
		}
	}
    /// <summary>
    /// Runs about 1.8 seconds: 1 s of growth, a 0.3 s fade, then 0.5 s before the effect object is
    /// destroyed.
    /// </summary>
    private IEnumerator DisableBallBg()
    {
        this.isStartDisableBallBg = true;
        //播放特效
        if (PracticeManager.getInstance() != null)
        {
            this.effectGo = PracticeManager.getInstance().tablatureVC.CracteObject(PracticeManager.getInstance().transform, "practiceeffectballs");
        } 
        virtualizeImage.enabled = true;
        //light
        float targetScale = originScale * 15;
        Image image = ballBgRtf.GetComponent<Image>();
        image.color = new Color(1, 1, 1, 0.1f);
        // Phase one lerps the scale from 0.5 to 7.5 over one second; at half time the scale is 0.5
        // + 7 × 0.5 = 4.
        float time = 1;
        while (time > 0)
        {
            time -= Time.deltaTime;
            if (time < 0) time = 0;
            //scaleup
            float scale = originScale + (targetScale - originScale) * (1 - time / 1);
            ballBgRtf.localScale = new Vector3(scale, scale, 1);
            yield return null;
        }
        // Phase two fades alpha from 0.1 to 0 over 0.3 s while the disc keeps growing 5 units per
        // second.
        time = 0.3f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            if (time < 0) time = 0;
            //alpha fade
            image.color = new Color(1, 1, 1, 0.1f * (time / 0.3f));
            ballBgRtf.localScale += new Vector3(Time.deltaTime * 5, Time.deltaTime * 5, 0);
            yield return null;
        }
        virtualizeImage.enabled = false;
        ballBgRtf.gameObject.SetActive(false);
        // Alpha goes back to 0.3 after hiding, so the disc is visible again the next time SetPos
        // shows it.
        image.color = new Color(1, 1, 1, 0.3f);
        time = 0.5f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        if (this.effectGo != null)
        {
            GameObject.Destroy(this.effectGo);
        }
        this.isStartDisableBallBg = false;
    }

    public void OnRollHitTimeLine(Message msg) {
		HitMsg hitMsg = msg as HitMsg;
        DisableRing();
        // Stopping by name first restarts the rebound on each hit instead of running two at once.
        StopCoroutine("OnRollHitTL");
        StartCoroutine("OnRollHitTL");
    }

    IEnumerator OnRollHitTL() {
        //键抬起弹动 
        float time = 12f / PracticeManager.getInstance().tablatureVC.speed;
        // Waits 12 / speed seconds first, e.g. 0.1 s at speed 120.
        while (time > 0) {
            time -= Time.deltaTime;
            yield return null;
        }
        // Squashes the height by 5 and then by 10 pixels on consecutive frames.
        rectRtf.sizeDelta = new Vector2(originSize.x, originSize.y - 5);
        yield return null;
        rectRtf.sizeDelta = new Vector2(originSize.x, originSize.y - heightOffest);

        yield return null;
		// Eases back over ten frames: count 9 leaves height originSize.y − 9, and count 0 leaves
		// the full height.
		count = heightOffest;
		while (count > 0) {
			count--;
			scale = count / heightOffest;
			rectRtf.sizeDelta = new Vector2(originSize.x, originSize.y - scale * heightOffest);
			yield return null;
		}
		rectRtf.sizeDelta = originSize;
    }

	/// <summary>
	/// Each ring decides in StopZoom whether to play its burst, so hidden rings stay hidden.
	/// </summary>
	void DisableRing() {
		for (int i = 0; i < noteBallRings.Length; ++i) {
			noteBallRings [i].StopZoom ();
		}
	}

	/// <summary>
	/// Skipped in practice mode; otherwise every call stops the running rings before a miss is
	/// discarded.
	/// </summary>
	public void OnRollHitResult(Message msg) {
		if (PracticeManager.getInstance () != null && PracticeManager.getInstance ().ModelType == ModelType.Practice) {
			return;
		}

		DisableRing ();
		RollHitMessage msgProto = msg as RollHitMessage;

		if (!msgProto.hitRoll.isHit) {
			return;
		}
		// Ring width is the roll image's width, capped to one measure.
		float maxWidth = msgProto.hitRoll.rollImage.rectTransform.rect.width;

		if (maxWidth > PracticeManager.getInstance ().tablatureVC.measureWidth) {
			maxWidth = PracticeManager.getInstance ().tablatureVC.measureWidth;
		}

		// Seconds until the roll's far end reaches the timeline, and the rings run for 70% of
		// that. Example: x 300, width 200, timeline 100 and speed 200 give 2 s and a 1.4 s zoom.
		// Nothing starts when this is zero or less.
		float time = (msgProto.hitRoll.rollImageRTF.anchoredPosition.x + maxWidth 
			- PracticeManager.getInstance().tablatureVC.timeLineToRollPosX) / PracticeManager.getInstance ().tablatureVC.speed;
		
		if (time <= 0) {
			return;
		}
        //效果出现时间
        float timeDelay = time * 0.7f;

        //确定单音还是复式
        float delayTime = 1f;
        // Every ring is at least one beatWidth wider than the capped roll width. With extra rolls,
        // each next ring adds one more beatWidth, so the hit note's own ring, started last, is the
        // widest.
        maxWidth += PracticeManager.getInstance().tablatureVC.beatWidth;
        bool isMore = false;
        if (msgProto.hitRoll.moreRollList.Count > 0) {
            isMore = true;
            delayTime = msgProto.hitRoll.moreRollList.Count;
            // Extra rolls all start at once with isMore set. Strings are numbered from 1, hence
            // _string - 1 as the ring index.
            for (int i = 0; i < delayTime; ++i) {
                float timeOffset = (i + 1) / (delayTime + 1) * timeDelay;
                noteBallRings[msgProto.hitRoll.moreRollList[i].note._string - 1].StartZoom(msgProto.hitRoll.moreRollList[i].noteImage.color, maxWidth, timeDelay, 0, isMore);
                maxWidth += PracticeManager.getInstance().tablatureVC.beatWidth;
            }
        } else if (msgProto.hitRoll.note.samePosXNoteList.Count > 0) {
            delayTime = msgProto.hitRoll.note.samePosXNoteList.Count;
            // Notes sharing the x position are staggered. With two notes the offsets are 1/3 and
            // 2/3 of timeDelay, and each duration is shortened by its offset, so all rings finish
            // at timeDelay.
            for (int i = 0; i < delayTime; ++i) {
                float timeOffset = (i + 1) / (delayTime + 1) * timeDelay;
                noteBallRings[msgProto.hitRoll.note.samePosXNoteList[i]._string - 1].StartZoom(msgProto.hitRoll.noteImage.color, maxWidth, timeDelay - timeOffset, timeOffset, isMore);
            }
        }
        noteBallRings[msgProto.hitRoll.note._string - 1].StartZoom(msgProto.hitRoll.noteImage.color, maxWidth, timeDelay, 0, isMore);
    }

	void OnDisable() {
        StopCoroutine("DisableBallBg");
        this.isStartDisableBallBg = false;
        StopCoroutine("OnRollHitResult");
		for (int i = 0; i < noteBallRings.Length; ++i) {
			noteBallRings [i].Disable ();
		}
        if (this.effectGo != null)
        {
            GameObject.Destroy(this.effectGo);
        }
		// Returns the disc to its base scale so a later SetPos starts from it.
		ballBgRtf.localScale = new Vector3(originScale, originScale, 1f);
	}

	void OnDestroy () {
		MessageManager.RemoveMessage (typeof(HitMsg), OnRollHitTimeLine);
		MessageManager.RemoveMessage (typeof(RollHitMessage), OnRollHitResult);
	}
}
