/*
 * Sets sprite names on UISprites, switching atlases when needed, and sizes sprites from their
 * atlas rectangles times a scale.
 */
using UnityEngine;

// A sprite missing from the widget's atlas is taken from the main gui atlas.
public class NGUIManager : FunSingleton<NGUIManager>
{
	public UIAtlas nguiAtlas;
	public Material guiDuplicateMaterial;

	public void LoadUISprite(UISprite sprite, string spriteName)
	{
		// The atlas is swapped only when the main atlas has the name. Otherwise the name is set on
		// the current atlas anyway.
		if ((sprite.atlas == null || sprite.atlas.GetSprite(spriteName) == null)
			&& nguiAtlas != null && nguiAtlas.GetSprite(spriteName) != null)
		{
			sprite.atlas = nguiAtlas;
		}
		sprite.spriteName = spriteName;
	}

	public void LoadUISpriteProportionally(UISprite sprite, string spriteName, float scale = 1f)
	{
		LoadUISprite(sprite, spriteName);
		UIAtlas.Sprite atlasSprite = sprite.GetAtlasSprite();
		if (atlasSprite != null)
		{
			// Example: a 64 by 32 sprite with pixelSize 1 and scale 0.5 gets a local scale of 32
			// by 16.
			sprite.cachedTransform.localScale = GetSpriteSize(atlasSprite, sprite.atlas, scale);
		}
	}

	// The sprite's size in pixels of the gui, times scale.
	public Vector3 GetSpriteSize(UIAtlas.Sprite sprite, UIAtlas atlas, float scale)
	{
		// Without a sprite or atlas, the size falls back to scale on both axes.
		if (sprite == null || atlas == null)
		{
			return new Vector3(scale, scale, 1f);
		}
		return new Vector3(sprite.outer.width * atlas.pixelSize * scale, sprite.outer.height * atlas.pixelSize * scale, 1f);
	}

	public Vector3 getSizeForSpriteName(string spriteName)
	{
		return GetSpriteSize(nguiAtlas != null ? nguiAtlas.GetSprite(spriteName) : null, nguiAtlas, 1f);
	}
}
