/*
 * Converts a texture, given directly or as a Unity Object, into a sprite that covers the whole
 * texture with a centered pivot.
 */
using UnityEngine;

public class UTools {

	public static Sprite TexToSprite(Texture tex) {
		return Sprite.Create (tex as Texture2D, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
	}

	public static Sprite ObjectToSprite(Object texObj) {
		Texture tex = texObj as Texture;
		return Sprite.Create (tex as Texture2D, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
	}

}
