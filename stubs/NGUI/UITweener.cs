// Stand-in for NGUI 2.x UITweener with the game's local changes (delay argument to Begin, setBeforStartAndDisable,
// setCompleteAndDisable, ResetTween, canContinue): moves a value over the frames of its duration, then fires onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	// Cleared to let a looping tween end at the end of its current cycle, back at its start.
	public bool canContinue = true;

	float mAmountPerDelta = 1f;
	float mFactor;
	float mWait;
	bool mStarted;

	public float amountPerDelta
	{
		get
		{
			float d = duration > 0f ? 1f / duration : 1000f;
			mAmountPerDelta = mAmountPerDelta < 0f ? -d : d;
			return mAmountPerDelta;
		}
	}

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	void Update()
	{
		if (!enabled) return;
		// As in NGUI, tweens run on while the game is paused unless told to follow the time scale.
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mWait = delay; }
		if (mWait > 0f) { mWait -= delta; if (mWait > 0f) return; delta = -mWait; mWait = 0f; }

		float before = mFactor;
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop && mFactor > 1f)
		{
			if (!canContinue) { StopAtStart(); return; }
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
			else if (mFactor < 0f)
			{
				if (!canContinue) { StopAtStart(); return; }
				mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			// Unless a callback started it again.
			if ((mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f)) enabled = false;
		}
		else Sample(mFactor, false);
	}

	void StopAtStart()
	{
		mFactor = 0f;
		mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
		Sample(0f, false);
		enabled = false;
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
		else if (method == Method.BounceIn) val = Bounce(val);
		else if (method == Method.BounceOut) val = 1f - Bounce(1f - val);
		// A curve without keys (never set up) leaves the eased value as it is.
		OnUpdate(animationCurve != null && animationCurve.length > 0 ? animationCurve.Evaluate(val) : val, isFinished);
	}

	static float Bounce(float val)
	{
		if (val < 0.363636f) return 7.5685f * val * val;
		if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
		if (val < 0.909090f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
		val -= 0.9545454f; return 7.5625f * val * val + 0.984375f;
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	public void Reset()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Back to the start, running again from its delay.
	public void ResetTween()
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		canContinue = true;
		Reset();
		enabled = true;
	}

	public void setBeforStartAndDisable()
	{
		mStarted = false;
		mFactor = 0f;
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		Sample(0f, false);
		enabled = false;
	}

	public void setCompleteAndDisable()
	{
		mFactor = 1f;
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		Sample(1f, true);
		enabled = false;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mWait = 0f;
		comp.delay = 0f;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.method = Method.Linear;
		comp.animationCurve = null;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.canContinue = true;
		comp.enabled = true;
		return comp;
	}

	// Ends a zero-length tween at once, as NGUI's Begin does.
	protected void FinishIfInstant()
	{
		if (duration <= 0f && delay <= 0f) { Sample(1f, true); enabled = false; }
	}
}
