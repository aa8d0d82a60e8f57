/*
 * One line of a pack offer's content on its shop button: an icon and a text such as "3x Basic
 * fibre". ShopPackButton takes these from ShopControler.packContentLine's pool.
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
