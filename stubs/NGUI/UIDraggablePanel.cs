// Stand-in for NGUI 2.x UIDraggablePanel with the game's local changes (onMovePerformed, panelClip, stopScroll,
// AlignToPos, RestrictByVectors, alignToCenter): moves its panel's content by springs and alignment; the clip
// range follows the moves as in NGUI.
using System;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { None, MomentumAndSpring = 2 }
	public delegate void OnDragFinished();

	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public Vector3 scale = Vector3.one;
	public OnDragFinished onDragFinished;
	// Called after every move of the content.
	public Action onMovePerformed;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public Vector4 panelClip { get { UIPanel p = panel; return p != null ? p.clipRange : Vector4.zero; } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			p.clipRange = cr;
		}
		if (onMovePerformed != null) onMovePerformed();
	}

	// Offset that brings min..max (in the panel's space) inside the clip area, on the axes the panel moves along.
	Vector3 ConstrainOffset(Vector3 min, Vector3 max)
	{
		Vector4 cr = panelClip;
		if (cr.z <= 0f && cr.w <= 0f) return Vector3.zero;
		Vector2 minArea = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
		Vector2 maxArea = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
		UIPanel p = panel;
		if (p.clipping == UIPanel.Clipping.SoftClip) { minArea += p.clipSoftness; maxArea -= p.clipSoftness; }
		Vector2 o = NGUIMath.ConstrainRect(min, max, minArea, maxArea);
		return new Vector3(scale.x != 0f ? o.x : 0f, scale.y != 0f ? o.y : 0f, 0f);
	}

	void MoveBy(Vector3 offset, bool instant, float strength, Action onDone)
	{
		if (instant)
		{
			stopScroll();
			MoveRelative(offset);
			if (onDone != null) onDone();
		}
		else
		{
			SpringPanel sp = SpringPanel.Begin(gameObject, transform.localPosition + offset, strength);
			if (onDone != null) sp.onFinished = () => onDone();
		}
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 min, max;
		if (!NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max)) return false;
		return RestrictByVectors(min, max, instant);
	}

	// Moves the content so that min..max is inside the clip area; true when a move was needed (onDone follows it).
	public bool RestrictByVectors(Vector3 min, Vector3 max, bool instant, Action onDone = null)
	{
		Vector3 c = ConstrainOffset(min, max);
		if (c.magnitude <= 0.001f) return false;
		MoveBy(c, instant || dragEffect != DragEffect.MomentumAndSpring, 13f, onDone);
		return true;
	}

	// Puts the content's start (left and top edges) at the start of the clip area.
	public void AlignToPos(bool horizontal, bool vertical)
	{
		Vector3 min, max;
		Vector4 cr = panelClip;
		if (!NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max)) return;
		Vector3 d = Vector3.zero;
		if (horizontal && scale.x != 0f) d.x = (cr.x - cr.z * 0.5f) - min.x;
		if (vertical && scale.y != 0f) d.y = (cr.y + cr.w * 0.5f) - max.y;
		MoveBy(d, true, 13f, null);
	}

	// Brings pos (in the panel's space) to the centre of the clip area, then calls onDone.
	public void alignToCenter(Vector3 pos, bool instant, Action onDone, float strength)
	{
		Vector4 cr = panelClip;
		Vector3 d = new Vector3(scale.x != 0f ? cr.x - pos.x : 0f, scale.y != 0f ? cr.y - pos.y : 0f, 0f);
		MoveBy(d, instant, strength, onDone);
	}

	public void stopScroll()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	// There are no scroll bars to update.
	public void UpdateScrollbars(bool recalculateBounds) { }

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed) { stopScroll(); return; }
		if (restrictWithinPanel) RestrictWithinBounds(dragEffect == DragEffect.None);
		if (onDragFinished != null) onDragFinished();
	}
}
