/*
 * Sizes this object to fit the label's printed text: width is text width × label scale +
 * addedSize.x. The height changes the same way only when addedSize.y is not zero.
 */
using UnityEngine;

// Callers run Start again after they change the text.
public class ByTextSizeChanger : MonoBehaviour
{
	public UILabel label;
	public Vector2 addedSize;

	public void Start()
	{
		if (label == null)
		{
			return;
		}
		Vector3 labelScale = label.cachedTransform.localScale;
		Vector2 printed = label.relativeSize;
		Vector3 scale = transform.localScale;
		scale.x = printed.x * labelScale.x + addedSize.x;
		if (addedSize.y != 0f)
		{
			scale.y = printed.y * labelScale.y + addedSize.y;
		}
		transform.localScale = scale;
	}
}
