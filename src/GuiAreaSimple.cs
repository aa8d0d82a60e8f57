/*
 * A clickable GUI area whose size lives in its collider's X and Y scale when a collider is set,
 * and otherwise in cachedSize. Each size change sorts the new height against DefaultSize.y into
 * zero, smaller, bigger or default. The matching event is raised only when that class differs from
 * the previous one. Clicks play an optional sound and then raise AreaClicked.
 */
using System;
using UnityEngine;

// Its size is the scale of the area collider.
public class GuiAreaSimple : GuiArea
{
	public event Action AreaClicked;
	public event Action<Vector3> AreaYSizeChanged_ToSmallThanDefault;
	public event Action<Vector3> AreaYSizeChanged_ToBiggerThanDefault;
	public event Action<Vector3> AreaYSizeChanged_ToDefault;
	public event Action<Vector3> AreaYSizeChanged_ToZero;

	public Collider AreaCollider;

	public AudioClip clickSound;

	private bool soundOn = true;

	private enum YState
	{
		Default,
		Smaller,
		Bigger,
		Zero
	}

	private YState yState = YState.Default;

	protected override void Awake()
	{
		base.Awake();
		if (DefaultSize == Vector2.zero)
		{
			// An unset default takes the size at Awake, e.g. the collider's scale.
			DefaultSize = Size;
		}
		GameObject clickTarget = AreaCollider != null ? AreaCollider.gameObject : gameObject;
		UIEventListener.Get(clickTarget).onClick += OnAreaClick;
	}

	public override Vector2 Size
	{
		get
		{
			if (AreaCollider != null)
			{
				return AreaCollider.transform.localScale;
			}
			return cachedSize;
		}
		set
		{
			// The comparison uses the collider-based Size, so a value equal to the current scale
			// changes nothing.
			if (Size == value)
			{
				return;
			}
			if (AreaCollider != null)
			{
				// Only X and Y are set; the collider's Z scale is kept.
				Vector3 scale = AreaCollider.transform.localScale;
				scale.x = value.x;
				scale.y = value.y;
				AreaCollider.transform.localScale = scale;
			}
			cachedSize = value;
			OnSizeChanged();
		}
	}

	public Vector2 MinPoint
	{
		get
		{
			return -Extends;
		}
	}

	public Vector2 MaxPoint
	{
		get
		{
			return Extends;
		}
	}

	protected override void OnSizeChanged()
	{
		base.OnSizeChanged();
		Vector2 size = Size;
		YState state;
		// With DefaultSize.y 50, a height of 30 gives Smaller, while a height of 0 or less gives
		// Zero even though it is also smaller.
		if (size.y <= 0f)
		{
			state = YState.Zero;
		}
		else if (size.y < DefaultSize.y)
		{
			state = YState.Smaller;
		}
		else if (size.y > DefaultSize.y)
		{
			state = YState.Bigger;
		}
		else
		{
			state = YState.Default;
		}
		if (state == yState)
		{
			return;
		}
		yState = state;
		Action<Vector3> handler = null;
		switch (state)
		{
		case YState.Zero:
			handler = AreaYSizeChanged_ToZero;
			break;
		case YState.Smaller:
			handler = AreaYSizeChanged_ToSmallThanDefault;
			break;
		case YState.Bigger:
			handler = AreaYSizeChanged_ToBiggerThanDefault;
			break;
		default:
			handler = AreaYSizeChanged_ToDefault;
			break;
		}
		if (handler != null)
		{
			// The Vector2 size reaches handlers as a Vector3 with z 0.
			handler(size);
		}
	}

	public ActionBasic TweenToYSize(float ySize, float duration, FunBehaviour handler)
	{
		TweenSimpleAreaSize tween = FunSingleton<GuiManager>.Instance.TweenSimpleAreaSizeActionPrefab.GetInstance(gameObject, handler) as TweenSimpleAreaSize;
		tween.ActionTime = duration;
		// The width is kept; only the height is tweened.
		tween.DestinationScale = new Vector2(Size.x, ySize);
		return tween.Run();
	}

	public void setSoundStatus(bool on)
	{
		soundOn = on;
	}

	private void OnAreaClick(GameObject go)
	{
		if (soundOn && clickSound != null && ParticlesPlayer.particlePlayer != null)
		{
			ParticlesPlayer.particlePlayer.playSound(clickSound, 1f);
		}
		if (AreaClicked != null)
		{
			AreaClicked();
		}
	}
}
