/*
 * Turns a whole texture into a centre-pivoted sprite, logging a warning and returning null for
 * null textures.
 */
using UnityEngine;

public static class SpriteTools {
	
	public static Sprite SpriteFromTexture(this Texture2D texture){
		if(texture == null){
			Debug.LogWarning ("Tring to convert a null Texture");
			return null;
		}
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}
}
