/*
 * Turns its object off once delay seconds have passed since it was last enabled, so every
 * re-enable restarts the timer.
 */
using UnityEngine;

public class SelfDeactiver : MonoBehaviour
{
	public float delay = 1f;

	private float enabledAt;

	private void OnEnable()
	{
		enabledAt = Time.time;
	}

	private void Update()
	{
		if (Time.time - enabledAt >= delay)
		{
			gameObject.SetActive(false);
		}
	}
}
