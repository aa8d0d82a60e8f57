using UnityEngine;

/// <summary>
/// Stretches its object across the interface's visible width (from the NGUI root), keeping its
/// height, so a full-width element fits any screen shape. Awake is public so that an owner can
/// run it before its own Awake.
/// </summary>
public class CameraSizeSetter : MonoBehaviour
{
	public float margin;

	public void Awake()
	{
		if (UIRoot.list.Count == 0)
		{
			return;
		}
		Vector3 scale = transform.localScale;
		scale.x = UIRoot.list[0].getDimensions().x - 2f * margin;
		transform.localScale = scale;
	}
}
