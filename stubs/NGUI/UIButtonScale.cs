// Stand-in for NGUI 2.x UIButtonScale: scales its target while pressed (instantly; nothing is drawn).
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 mScale;
	bool mStarted;

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null) tweenTarget.localScale = mScale;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Start();
		tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}
}
