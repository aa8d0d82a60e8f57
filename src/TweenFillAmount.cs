/*
 * Tweens a UISprite's fill amount between from and to as UITweener drives the factor from 0 to 1;
 * Begin starts from the sprite's current fill and applies at once when the duration makes the
 * tween instant. With no UISprite on the object, reads give 0 and writes are dropped.
 */
using UnityEngine;

public class TweenFillAmount : UITweener
{
	public float from;
	public float to = 1f;

	private UISprite mSprite;

	public UISprite cachedSprite
	{
		get
		{
			if (mSprite == null)
			{
				mSprite = GetComponent<UISprite>();
			}
			return mSprite;
		}
	}

	public float fillAmount
	{
		get
		{
			return cachedSprite != null ? cachedSprite.fillAmount : 0f;
		}
		set
		{
			if (cachedSprite != null)
			{
				cachedSprite.fillAmount = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		fillAmount = Mathf.Lerp(from, to, factor);
	}

	public static TweenFillAmount Begin(GameObject go, float duration, float fill, float delay)
	{
		TweenFillAmount comp = UITweener.Begin<TweenFillAmount>(go, duration);
		comp.from = comp.fillAmount;
		comp.to = fill;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}
