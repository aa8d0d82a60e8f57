/*
 * Mirrors a Gui's shown or hidden state on a sprite on the same object, by color, sprite name or
 * both, as chosen by the changeUse flags. Awake subscribes to the Gui's show-start and hide-start
 * events and applies the current state at once.
 */
using System;
using UnityEngine;

public class UISpriteOnOff : FunBehaviour
{
	public Gui HookedUpGuiInstance;

	private UISprite AffectedSprite;

	public UISpriteOnOff.ChangeUse changeUse = UISpriteOnOff.ChangeUse.color;

	public Color GuiShowedColor = Color.white;

	public Color GuiHidenColor = Color.white;

	public string GuiShowedSprite = string.Empty;

	public string GuiHidenSprite = string.Empty;

	/// <summary>
	/// These are flags, so color | sprite (3) changes both.
	/// </summary>
	[Flags]
	public enum ChangeUse
	{
		color = 1,
		sprite = 2
	}

	protected override void Awake()
	{
		base.Awake();
		this.AffectedSprite = base.GetComponent<UISprite>();
		// HookedUpGuiInstance must be assigned before Awake runs.
		this.HookedUpGuiInstance.OnShowStarted += new Action(this.HookedGuiShowed);
		this.HookedUpGuiInstance.OnHideStarted += new Action(this.HookedGuiHiden);
		if (this.HookedUpGuiInstance.IsShowed)
		{
			this.HookedGuiShowed();
		}
		else
		{
			this.HookedGuiHiden();
		}
	}

	private void OnDestroy()
	{
		if (this.HookedUpGuiInstance != null)
		{
			this.HookedUpGuiInstance.OnShowStarted -= new Action(this.HookedGuiShowed);
			this.HookedUpGuiInstance.OnHideStarted -= new Action(this.HookedGuiHiden);
		}
	}

	public void HookedGuiShowed()
	{
		if ((this.changeUse & UISpriteOnOff.ChangeUse.color) != 0)
		{
			this.AffectedSprite.color = this.GuiShowedColor;
		}
		if ((this.changeUse & UISpriteOnOff.ChangeUse.sprite) != 0)
		{
			this.AffectedSprite.spriteName = this.GuiShowedSprite;
		}
	}

	public void HookedGuiHiden()
	{
		if ((this.changeUse & UISpriteOnOff.ChangeUse.color) != 0)
		{
			this.AffectedSprite.color = this.GuiHidenColor;
		}
		if ((this.changeUse & UISpriteOnOff.ChangeUse.sprite) != 0)
		{
			this.AffectedSprite.spriteName = this.GuiHidenSprite;
		}
	}

	public void updateAlpha(float alpha)
	{
		// The alpha is stored in both colors so that a later color switch keeps it; the sprite's
		// own alpha is set directly as well.
		this.GuiShowedColor.a = alpha;
		this.GuiHidenColor.a = alpha;
		// Guards against a call made before Awake has fetched the sprite.
		if (this.AffectedSprite != null)
		{
			this.AffectedSprite.alpha = alpha;
		}
	}
}
