/*
 * Fades the object in after activating it, or fades it out if it is active; softlyOff does not
 * deactivate the object.
 */
using UnityEngine;

public class UIReflectionEffect : MonoBehaviour
{
	public float fadeDuration = 0.3f;
	public float onAlpha = 1f;

	public void softlyOn()
	{
		gameObject.SetActive(true);
		TweenAlpha.Begin(gameObject, fadeDuration, onAlpha);
	}

	public void softlyOff()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		TweenAlpha.Begin(gameObject, fadeDuration, 0f);
	}
}
