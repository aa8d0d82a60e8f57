/*
 * Keeps at most one of its switchable guis on screen at a time. The first Show also shows
 * DefaultGui, and HideFinished hides whichever gui is current. SwitchToGui loads any parameters
 * into the target, hides the current gui and shows the new one. switchDefaultGui only changes
 * which gui the next ShowDefault picks.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using UnityEngine;

[Serializable]
public class SwitchingGuiContainer : GuiRoot
{
	public Gui DefaultGui;
	public Gui CurrentDisplayedInstance;
	public List<Gui> AllSwitchingGuis = new List<Gui>();

	/**
	 * Show this one and all sub guis
	 */
	public override void Show(){
		// Checked before base.Show, so a repeated Show does not reset the view to the default.
		bool WasShowedAlready = IsShowed;
		base.Show();
		if(DefaultGui != null && !WasShowedAlready){
			ShowDefault();
		}
	}


	/**
	 * Hide this one and all sub guis
	 */
	public override void HideFinished(){
		base.HideFinished();
		HideCurrent();
	}


	public void SwitchToGui(Gui InstanceToBeShowedUp){
		SwitchToGui(InstanceToBeShowedUp, null);
    }

    public virtual void SwitchToGui(Gui InstanceToBeShowedUp, params object[] Parameters)
    {
		// Parameters are loaded before Show, so the gui comes up with them. A call with no
		// parameters passes a null array and skips this.
		if(Parameters != null && Parameters.Length > 0){
			InstanceToBeShowedUp.LoadParameters(Parameters);
		}
		if(CurrentDisplayedInstance == null){
			CurrentDisplayedInstance = InstanceToBeShowedUp; 
			InstanceToBeShowedUp.Show();
        }
        else if(CurrentDisplayedInstance != InstanceToBeShowedUp){
			HideCurrent();
			CurrentDisplayedInstance = InstanceToBeShowedUp;
			InstanceToBeShowedUp.Show();
        }
        else{
        	// Switching to the current gui does not show it again, but any parameters have already
        	// been loaded.
        	Debug.LogWarning("You are trying to display what is already displayed: "+InstanceToBeShowedUp.name);
        }
	}


	public void HideCurrent(){
		if(CurrentDisplayedInstance != null){
			CurrentDisplayedInstance.Hide();
			CurrentDisplayedInstance = null;
		}
	}


	public void ShowDefault(){
		SwitchToGui(DefaultGui);
	}

	public override void UpdateContent(){
		base.UpdateContent();
		if(IsShowed && CurrentDisplayedInstance != null && CurrentDisplayedInstance.IsShowed){
			CurrentDisplayedInstance.UpdateContent();
		}
	}

	/**
	 * BASICALLY NO NEED TO BE THIS WAY, it should switch it self. Just leave it here...
	 */
	public void switchDefaultGui(int num)
    {
        // This does not touch the displayed gui, and an index outside AllSwitchingGuis throws
        // ArgumentOutOfRangeException.
        DefaultGui = AllSwitchingGuis[num];
    }
}
