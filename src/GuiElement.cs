/*
 * Abstract pooled GUI element tied to a GuiAreaSimple. On initialise it hooks the area's click and
 * Y-size threshold events, which toggle the content, frame and background objects. Between
 * ShowFinished and HideStarted it also follows size changes to set the bounds of an attached
 * draggable panel. Missing frame or background sprites fall back to GuiManager's stub sprite.
 */
using UnityEngine;

public abstract class GuiElement : Gui
{
	public UISprite _UISpriteFrame;
	public UISprite _UISpriteBackground;
	public GameObject ContentParent;
	public UIDraggablePanel panel;
	
	
	
	public override void InitialiseObject()
	{
		base.InitialiseObject();
		if(HasArea)
		{
			AreaSimple.AreaClicked += OnGuiAreaClicked;
			AreaSimple.AreaYSizeChanged_ToSmallThanDefault += OnAreaYSizeChanged_ToSmallerThanDefault;
			AreaSimple.AreaYSizeChanged_ToBiggerThanDefault += OnAreaYSizeChanged_ToBiggerThanDefault;
			AreaSimple.AreaYSizeChanged_ToDefault += AreaYSizeChanged_ToDefault;
			AreaSimple.AreaYSizeChanged_ToZero += AreaYSizeChanged_ToZero;
		}
	}
	public override void FreeResources ()
	{
		base.FreeResources ();
		panel = null;
	}
	public GuiAreaSimple AreaSimple
	{
		get
		{
			return Area as GuiAreaSimple;
		}
	}
	public UISprite UISpriteFrame
	{
		get
		{
			// With no frame assigned, the SetActive calls below act on the shared stub instead of
			// failing on null.
			return _UISpriteFrame == null ? FunSingleton<GuiManager>.Instance.StubSprite : _UISpriteFrame;
		}
	}
	public UISprite UISpriteBackground
	{
		get
		{
			return _UISpriteBackground == null ? FunSingleton<GuiManager>.Instance.StubSprite : _UISpriteBackground;
		}
	}
	
	protected virtual void OnGuiAreaClicked()
	{
		
	}
	/// <summary>
	/// Below default height the content is hidden and only the frame stays visible.
	/// </summary>
	public virtual void OnAreaYSizeChanged_ToSmallerThanDefault(Vector3 ActualSize)
	{
		
		ContentParent.gameObject.SetActive(false);
		UISpriteFrame.gameObject.SetActive(true);
		
		
	}
	public virtual void OnAreaYSizeChanged_ToBiggerThanDefault(Vector3 ActualSize)
	{
		
		UISpriteBackground.gameObject.SetActive(true);
	}
	public virtual void AreaYSizeChanged_ToDefault(Vector3 ActualSize)
	{
		// Back at default height the content returns and the background shown when growing is
		// hidden again.
		ContentParent.gameObject.SetActive(true);
		UISpriteBackground.gameObject.SetActive(false);

	}
	public virtual void AreaYSizeChanged_ToZero(Vector3 ActualSize)
	{
		UISpriteFrame.gameObject.SetActive(false);
	}
	protected virtual void Update()
	{
	
	}
	Vector2 mySize = Vector2.zero;
	Vector2 parentPosition = Vector2.zero;
	Vector2 addPoint = Vector2.zero;
	public override void ShowFinished ()
	{
		base.ShowFinished ();
		if(HasArea)
		{
			
			// Subscribed only while shown, removed in HideStarted. The starting size and the
			// parent's y are recorded as the base for onSizeChanged.
			AreaSimple.SizeChanged += onSizeChanged;
			mySize = AreaSimple.Size;
			Vector3 parentLocal = transform.parent.localPosition;
			parentPosition.y = parentLocal.y;
		}
	}
	public override void HideStarted ()
	{
		base.HideStarted ();
		if(HasArea)
		{
			AreaSimple.SizeChanged -= onSizeChanged;
		}
	}
	public void onSizeChanged(Vector2 v)
	{
		if(panel != null)
		{
			addPoint.y = transform.localPosition.y;
			// Shrinking or unchanged height restores the panel's normal bounds. Growth clamps it
			// to the area's min and max points, shifted by the parent's y and this element's
			// current y. The x parts of both shifts stay zero.
			if(v.y <= mySize.y)
			{
				panel.RestrictWithinBounds(false);
			}
			else
			{
				panel.RestrictByVectors(AreaSimple.MinPoint + parentPosition + addPoint, AreaSimple.MaxPoint + parentPosition + addPoint, false);

			}
		}
		// Stored after the check, so the next change is compared against this size.
		mySize = v;
	}
}
