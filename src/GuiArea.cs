using System;
using UnityEngine;

/// <summary>
/// The rectangle a Gui takes in its table: its size, half-size and the size it was laid out for.
/// Tells SizeChanged when the size changes.
/// </summary>
public class GuiArea : FunBehaviour
{
	public Action<Vector2> SizeChanged;

	/// <summary>
	/// The size the area has when nothing is expanded or shrunk.
	/// </summary>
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

	/// <summary>
	/// Half of the size: the distance from the area's centre to its edges.
	/// </summary>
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
