/*
 * Ukulele study map. Sprites are picked by index, with "-w" for locked and "-r" for enabled, and
 * unlock sounds come from an ukulele asset bundle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class StudyCourseUnlockController_Ukulele : StudyCourseUnlockController
{
	public const string UnlockBundlePath = "ukulele/studymappanel/unlockaudios";

	private SpriteAtlas atlas;

	public StudyCourseUnlockController_Ukulele()
	{
	}

	protected override string GetInstrumentMapName()
	{
		return "UkuleleStudyMap";
	}

	protected override void EnableLevelBtn(int idx, bool enabled)
	{
		// The level atlas is loaded on first use and then cached. Level 3 enabled uses "lv3-r".
		if (this.atlas == null)
		{
			this.atlas = (this._objLoader.GetObject("levelsprites") as SpriteAtlas);
		}
		string format = (!enabled) ? "lv{0}-w" : "lv{0}-r";
		Sprite sprite = this.atlas.GetSprite(string.Format(format, idx));
		this.lvBtns[idx].GetComponent<Image>().sprite = sprite;
	}

	protected override void EnableStationBtn(int idx, bool enable)
	{
		string name = (!enable) ? string.Format("{0}-w", idx) : string.Format("{0}-r", idx);
		Sprite sprite = this.stationSprites.GetSprite(name);
		Image image = this.courseItemsArr[idx].transform.GetChild(0).GetComponent<Image>();
		image.sprite = sprite;
		// Resizes the station's first-child image to the new sprite's own size.
		image.SetNativeSize();
	}

	protected override AudioClip LoadUnlockAudio(int courseOrder)
	{
		// Same bundle handling as the guitar map, with the clip named by course order.
		AssetBundle assetBundle = ResLoader.LoadBundle("ukulele/studymappanel/unlockaudios");
		AudioClip result = assetBundle.LoadAsset(courseOrder.ToString()) as AudioClip;
		ResLoader.UnloadBundleLater(assetBundle);
		return result;
	}
}
