/*
 * Sets one pack line's icon through the manager, sized from its atlas at icoScale, and sets its
 * text.
 */
using UnityEngine;

public class ShopPackContentLine : PoolableObject
{
	public UISprite ico;

	public UILabel text;

	public float icoScale = 0.5f;

	public void set(string spriteName, string lineText)
	{
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico, spriteName, icoScale);
		text.text = lineText;
	}
}
