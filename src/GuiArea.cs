/*
 * Base for GUI areas. It caches a size and raises SizeChanged only on a real change. Extends is
 * half the size, e.g. 100x40 gives 50x20.
 */
using System;
using UnityEngine;

public class GuiArea : FunBehaviour
{
	public Action<Vector2> SizeChanged;

	public Vector2 DefaultSize;

	[SerializeField]
	protected Vector2 cachedSize;

	public virtual Vector2 Size
	{
		get
		{
			return cachedSize;
		}
		set
		{
			if (cachedSize != value)
			{
				cachedSize = value;
				OnSizeChanged();
			}
		}
	}

	public Vector2 Extends
	{
		get
		{
			return Size * 0.5f;
		}
	}

	public virtual void RecalculateCachedSize()
	{
	}

	public virtual void updateDefaultSize(Vector2 change)
	{
		DefaultSize += change;
	}

	protected virtual void OnSizeChanged()
	{
		if (SizeChanged != null)
		{
			SizeChanged(Size);
		}
	}
}
