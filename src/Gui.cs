/*
 * Base class for pooled, hideable GUI pieces that may carry a GuiArea on the same object. On
 * initialise it subscribes to the area's size change and re-raises it as two events: a plain one
 * and one carrying myId. It also places the object in table coordinates, which depend on whether
 * the area is a simple one. Each show and hide phase is reported to GuiManager after the base step
 * runs.
 */
using System;
using UnityEngine;

public class Gui : PoolableHideable
{
	public event Action AreaOfGuiChanged;
	public event Action<int> areaOfContainableChange;
	
	public GameObject AreaScaledObjects;
	public int myId;
	private GuiArea _Area;
	
	/// <summary>
	/// Looks the component up on every read, unlike Area below, which caches it.
	/// </summary>
	protected GuiArea GuiArea
	{
		get
		{
			return GetComponent<GuiArea>();
		}
	}
	public override void InitialiseObject ()
	{
		base.InitialiseObject();
		if(HasArea)
		{
			Area.SizeChanged += OnAreaSizeChanged;
		}
	}
	public override void FreeResources ()
	{
		base.FreeResources();
		if(HasArea)
		{
			// Clears every handler on the area, not just this one, so InitialiseObject can
			// subscribe again after reuse without stacking handlers.
			Area.SizeChanged = null;
		}
		this.AreaOfGuiChanged = null;
		this.areaOfContainableChange = null;
	}
	protected virtual void OnAreaSizeChanged(Vector2 newSize)
	{
		if(AreaOfGuiChanged != null)
		{
			AreaOfGuiChanged();
		}
		if(areaOfContainableChange != null)
		{
			areaOfContainableChange(myId);
		}
	}
	public override void Show ()
	{
		// Content is refreshed only on a real transition into shown, and before the base show
		// starts.
		if(!IsShowed)
		{
			UpdateContent();
			base.Show();
		}
	}
	public virtual void LoadParameters(params object[] Parameters)
	{
		
	}
	public bool IsSimpleElement
	{
		get
		{
			// With no area at all the element counts as simple.
			if(HasArea)
			{
				return typeof(GuiAreaSimple).IsAssignableFrom(Area.GetType());
			}
			return true;
		}
	}
	public float TableZposition
	{
		get
		{
			return transform.localPosition.z;
		}
		set
		{
			Vector3 vec = transform.localPosition;
			vec.z = value;
			transform.localPosition = vec;
		}
	}
	public Vector2 TablePositionForComposed
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}
	
	public Vector2 TablePositionForElements
	
	{
		get
		{
			// The transform sits at the area's centre and the table position is its top-left
			// corner: with extents (50,20) and local position (100,0), the getter gives (50,20)
			// and the setter maps it back.
			return HasArea ? transform.localPosition + new  Vector3(-Area.Extends.x, Area.Extends.y) : transform.localPosition;
		}
		set
		{
			if(HasArea)
			{
				transform.localPosition = value + new Vector2(Area.Extends.x, - Area.Extends.y );
			}
			else
			{
				transform.localPosition = value;
			}
		}
	}
	public virtual Vector2 CenterPosition
	{
		get
		{
			// Composed elements keep their transform at the top-left corner, so the centre is
			// shifted by (+extents.x, -extents.y). Non-simple always means an area exists, so Area
			// is set here.
			return IsSimpleElement? transform.localPosition : transform.localPosition - new Vector3(-Area.Extends.x, Area.Extends.y);
		}
	}
	public virtual Vector2 TablePosition
	{
		get
		{
			return IsSimpleElement? TablePositionForElements : TablePositionForComposed;
		}
		set
		{
			if(IsSimpleElement)
			{
				TablePositionForElements = value;
			}
			else
			{
				TablePositionForComposed = value;
			}
		}
	}
	public virtual void UpdateContent()
	{
		
	}
	public override void ShowStarted ()
	{
		base.ShowStarted ();
		FunSingleton<GuiManager>.Instance.RegisterShowingUpGui(this);
	}
	public override void ShowFinished ()
	{
		base.ShowFinished ();
		FunSingleton<GuiManager>.Instance.GuiFinishedShowingUp(this);
	}
	public override void HideStarted ()
	{
		base.HideStarted ();
		FunSingleton<GuiManager>.Instance.RegisterHidingGui(this); 
	}
	public override void HideFinished ()
	{
		base.HideFinished ();
		FunSingleton<GuiManager>.Instance.GuiFinishedHiding(this);
	}
	public bool HasArea
	{
		get
		{
			return Area != null;
		}
	}
	public GuiArea Area
	{
		get
		{
			// Also fetched again once Unity reports a destroyed component as null.
			if(_Area == null)
			{
				_Area = GetComponent<GuiArea>();
			}
			return _Area;
		}
	}
}
