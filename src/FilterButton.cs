/*
 * Styles one filter tab. Selected tabs take the full colour, the larger selection sprite (unless
 * likeButton) and depth 3. A negative count shows "?". The unseen badge fades out only when the
 * tab is selected.
 */
using UnityEngine;

public class FilterButton : MonoBehaviour
{
	public UIWidget ico;

	public UISprite bg;

	public UILabel numLabel;

	public GameObject unseenBadge;

	private TweenAlpha ta;

	public bool likeButton;

	private static Color bgColor = new Color(0f, 0f, 0f, 0.2f);

	private static string selectedName = "menu-selection-tab";

	public static string unselectedName = "menu-equipment-selected";

	private static Vector3 selectedSize = new Vector3(184f, 168f, 1f);

	private static Vector3 unselectedSize = new Vector3(168f, 168f, 1f);

	public void setAll(int count, Color col, bool selected, bool unseen)
	{
		ico.color = col;
		bg.color = (selected ? col : bgColor);
		if (!likeButton)
		{
			bg.spriteName = (selected ? selectedName : unselectedName);
			bg.cachedTransform.localScale = (selected ? selectedSize : unselectedSize);
		}
		bg.depth = (selected ? 3 : 1);
		if (count >= 0)
		{
			numLabel.text = count.ToString();
		}
		else
		{
			numLabel.text = "?";
		}
		if (unseenBadge != null)
		{
			unseenBadge.SetActive(unseen);
			// Any earlier fade is reset first, so repeated calls do not stack tweens.
			if (ta != null)
			{
				ta.setBeforStartAndDisable();
			}
			if (selected && unseenBadge.activeSelf)
			{
				ta = TweenAlpha.Begin(unseenBadge, 0.5f, 0f, 0.2f);
			}
		}
	}
}
