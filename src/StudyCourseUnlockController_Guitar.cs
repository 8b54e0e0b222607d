/*
 * Guitar study map. Level buttons use board sprites from the "lvsprites" atlas, stations use
 * "{index}_courseboard" sprites, and unlock sounds come from a guitar asset bundle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class StudyCourseUnlockController_Guitar : StudyCourseUnlockController
{
	public const string UnlockBundlePath = "guitar/studymappanel/unlockaudios";

	private Color levelNormalNumEnabledColor = new UnityEngine.Color(0.75f, 0.25f, 0.12f, 1f);

	private Color levelNormalNumLockedColor = new UnityEngine.Color(0.88f, 0.33f, 0.32f, 1f);

	public StudyCourseUnlockController_Guitar()
	{
	}

	protected override string GetInstrumentMapName()
	{
		return "GuitarStudyMap";
	}

	protected override void EnableLevelBtn(int idx, bool enabled)
	{
		// Level 0 is never redrawn. The last button uses the final board. Suffix 1 marks locked
		// and 2 marks enabled, and the number image in the first child gets a matching tint.
		if (idx == 0)
		{
			return;
		}
		Button button = this.lvBtns[idx];
		bool flag = idx == this.lvBtns.Length - 1;
		string name = null;
		if (flag)
		{
			name = ((!enabled) ? "levelboardfinal1" : "levelboardfinal2");
		}
		else
		{
			name = ((!enabled) ? "levelboard1" : "levelboard2");
		}
		SpriteAtlas spriteAtlas = this._objLoader.GetObject("lvsprites") as SpriteAtlas;
		button.image.sprite = spriteAtlas.GetSprite(name);
		if (button.transform.childCount > 0)
		{
			button.transform.GetChild(0).GetComponent<Image>().color = ((!enabled) ? this.levelNormalNumLockedColor : this.levelNormalNumEnabledColor);
		}
	}

	protected override void EnableStationBtn(int idx, bool enable)
	{
		string name = (!enable) ? string.Format("{0}_courseboard1", idx) : string.Format("{0}_courseboard2", idx);
		Transform transform = this.courseItemsArr[idx].transform.Find("Image");
		Image image = transform.GetComponent<Image>();
		// Adds an Image when the station's "Image" child has none, so the sprite can always be
		// set.
		if (image == null)
		{
			image = transform.gameObject.AddComponent<Image>();
		}
		image.sprite = this.stationSprites.GetSprite(name);
	}

	protected override AudioClip LoadUnlockAudio(int courseOrder)
	{
		// Loads the bundle and takes the clip named by the course order, such as "3". It then
		// schedules the bundle for later unloading and returns the clip.
		AssetBundle assetBundle = ResLoader.LoadBundle("guitar/studymappanel/unlockaudios");
		AudioClip result = assetBundle.LoadAsset(courseOrder.ToString()) as AudioClip;
		ResLoader.UnloadBundleLater(assetBundle);
		return result;
	}
}
