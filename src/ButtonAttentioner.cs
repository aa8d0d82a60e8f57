/*
 * Pulses a button: in each period its scale grows from baseSize to maxSize while the optional ring
 * fades out, timed from its last instantiation.
 */
using UnityEngine;

public class ButtonAttentioner : PoolableObject
{
	public Vector3 baseSize = Vector3.one;
	public Vector3 maxSize = Vector3.one;
	public float period = 1f;
	public UIWidget ring;

	private void Update()
	{
		float phase = ((Time.time - LastInstatiationTime) % period) / period;
		transform.localScale = Vector3.Lerp(baseSize, maxSize, phase);
		if (ring != null)
		{
			ring.alpha = 1f - phase;
		}
	}
}
