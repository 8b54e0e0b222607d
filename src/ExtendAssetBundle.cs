/*
 * Adds an AssetBundle extension that loads a texture asset by name and wraps the whole texture in
 * a center-pivoted sprite.
 */
using UnityEngine;

public static class ExtendAssetBundle {
	public static Sprite LoadAssetAsSprite(this AssetBundle bundle, string assetName) {
		Texture tex = bundle.LoadAsset(assetName) as Texture;
		return Sprite.Create (tex as Texture2D, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
	}
}
