using UnityEngine;

/// <summary>
/// A pooled ring over a button that draws attention to it: again and again it grows from baseSize
/// to maxSize while it fades out. Its owner sets the sizes and frees it to the pool.
/// </summary>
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
