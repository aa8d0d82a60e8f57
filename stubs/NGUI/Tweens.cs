// Stand-ins for NGUI 2.x TweenPosition, TweenScale, TweenRotation, TweenAlpha and TweenColor, with the game's local
// Begin overloads that take a delay (and TweenRotation's from/to form).
using UnityEngine;

public class TweenPosition : UITweener
{
	public Transform cachedTransform { get { return transform; } }
	public Vector3 from;
	public Vector3 to;

	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, 0f); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, float delay)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) { return Begin(go, duration, scale, 0f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale, float delay)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

	/// <summary>
	/// Lerps the Euler angles axis by axis, where NGUI 2.x slerps between Quaternion.Euler(from)
	/// and Quaternion.Euler(to), so turns about several axes take another path midway.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished) { rotation = Quaternion.Euler(from * (1f - factor) + to * factor); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot, float delay)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		return Set(comp, comp.rotation.eulerAngles, rot.eulerAngles, delay);
	}

	public static TweenRotation Begin(GameObject go, float duration, Vector3 from, Vector3 to, float delay)
	{
		return Set(Begin<TweenRotation>(go, duration), from, to, delay);
	}

	static TweenRotation Set(TweenRotation comp, Vector3 from, Vector3 to, float delay)
	{
		// Turn the short way round, as a quaternion blend would.
		for (int i = 0; i < 3; i++)
		{
			float d = Mathf.DeltaAngle(from[i], to[i]);
			to[i] = from[i] + d;
		}
		comp.from = from;
		comp.to = to;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float mAlpha = 1f;

	public float alpha
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) return p.alpha;
			UIWidget w = GetComponentInChildren<UIWidget>();
			return w != null ? w.alpha : mAlpha;
		}
		set
		{
			mAlpha = value;
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) { p.alpha = value; return; }
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) w.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha) { return Begin(go, duration, alpha, 0f); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color mColor = Color.white;

	public Color color
	{
		// Only a UIWidget on the object or below it is tinted, while NGUI 2.x also tints a Light
		// or the renderer's material; with no widget the value is only kept in mColor.
		get { UIWidget w = GetComponentInChildren<UIWidget>(); return w != null ? w.color : mColor; }
		set { mColor = value; UIWidget w = GetComponentInChildren<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color, float delay)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.delay = delay;
		comp.FinishIfInstant();
		return comp;
	}
}
