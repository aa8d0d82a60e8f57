/*
 * Fills a pooled label and stretches its plate to fit the text. The width is the label's scaled
 * width rounded up plus padding: 87.2 plus the default 30 gives 118. That width becomes the
 * plate's x scale and is returned whether or not a plate exists.
 */
using UnityEngine;

public class LabelForItem : PoolableObject
{
	public UILabel label;
	public UISprite plate;
	public float padding = 30f;

	public float preset(string text, Color plateColor, Color textColor)
	{
		label.text = text;
		label.color = textColor;
		float width = Mathf.Ceil(label.relativeSize.x * label.cachedTransform.localScale.x) + padding;
		if (plate != null)
		{
			plate.color = plateColor;
			Vector3 scale = plate.cachedTransform.localScale;
			scale.x = width;
			plate.cachedTransform.localScale = scale;
		}
		return width;
	}
}
