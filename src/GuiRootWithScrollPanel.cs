/*
 * Optionally sets the market menu through GameController, runs the base show start, then realigns
 * the draggable panel, and logs an error when no panel is assigned.
 */
using System;
using System.Security.Permissions;
using UnityEngine;

using Type = System.Type;

/**
 * Ordinary GuiRoot with setting panel referenced position
 */
public class GuiRootWithScrollPanel : GuiRoot {
	public UIDraggablePanel panel;
    public bool canSetName = false;

    public override void ShowStarted(){
        if (canSetName)
        {
            GameController.Instance.setMenu("menu - market", true);
        }
		base.ShowStarted();
		if(panel != null){
			panel.AlignToPos(true, true);
		}
		else{
			Debug.LogError("GuiRootWithScrollPanel but no panel ShowStarted - "+this.name);
		}
	}
}
