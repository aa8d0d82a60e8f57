// Stand-in for NGUI 2.x SpringPanel: springs a draggable panel's content to a target position over the frames.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;
	float mThreshold;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
		if (mThreshold == 0f) mThreshold = Mathf.Max((target - before).magnitude * 0.005f, 0.001f);
		bool done = (target - after).magnitude <= mThreshold;
		if (done) after = target;
		Vector3 offset = after - before;
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		// With a UIDraggablePanel the step goes through MoveRelative, which also shifts the clip
		// range and calls onMovePerformed.
		if (drag != null) drag.MoveRelative(offset);
		else
		{
			transform.localPosition = after;
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) { Vector4 cr = p.clipRange; cr.x -= offset.x; cr.y -= offset.y; p.clipRange = cr; }
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}
}
