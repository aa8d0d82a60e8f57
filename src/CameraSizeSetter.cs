using UnityEngine;

// Awake is public so that an owner can run it before its own Awake.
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
