using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using UnityEngine;


/**
 * Can have any number of static or instantiated subguis.
 * Static one is not destroyed in pool, they are expected to lie in the object already.
 * Each SubGui must have Gui Area defined.
 */
public class GuiRoot:Gui
{
    public ListWithChangedEvent<Gui> SubGuisInstantiated = new ListWithChangedEvent<Gui>();
    public List<Gui> StaticSubGuis = new List<Gui>();


	public override void InitialiseObject(){
		base.InitialiseObject();
		if(StateInPool != STATE_IN_POOL.STATIC){
			MyAssert.IsEmptyList(SubGuisInstantiated, "SubGuisInstatiated");
		}
		SubGuisInstantiated.Changed += OnStructureChanged;
	}

	public override void FreeResources(){
		base.FreeResources();
		//Temporary list to not modify while iterating
		List<Gui> instancesArray = new List<Gui>(SubGuisInstantiated);
		foreach (Gui instance in instancesArray) {
			instance.SimplePoolDestory();
		}

	}

	public List<IGuiContainable> GetAllSubGuisWithTableInterface(){
		List<IGuiContainable> ret = new List<IGuiContainable>();
		foreach(Gui gui in SubGuisInstantiated){
			if(gui is IGuiContainable){
				ret.Add(gui as IGuiContainable);
			}
		}
		return ret;
	}

	public override void UpdateContent(){
		base.UpdateContent();
		//Update only those which are shown up
		if(IsShowed){
			foreach(Gui gui in StaticSubGuis){
				if(gui.IsShowed){
					gui.UpdateContent();
				}
			}
		}
	}

	public int InstatiatedSubGuisCount{
		get{ return SubGuisInstantiated.Count;}
	}

	/**
	 * Show this one and all sub guis
	 */
	public override void Show(){
		base.Show();
		foreach(Gui gui in StaticSubGuis){
			gui.Show();
		}
		
		foreach(Gui gui in SubGuisInstantiated){
			gui.Show();
		}
	}

	/**
	 * Hide this one and all sub guis
	 */
	public override void HideFinished(){
		base.HideFinished();
		foreach(Gui gui in StaticSubGuis){
			gui.Hide();
		}
		
		foreach(Gui gui in SubGuisInstantiated){
			gui.Hide();
		}
	}

	/**
	 * To be implemented in GuiRoot which is not attached to Screen.
	 * Is called before calculation of ComposedAreaSize, so it is possible in this way to "preSet" elements area
	 * without triggering recalculation for each of them.
	 * After this function is finisihed, RecalculateComposedAreaSize() is called.
	 * */
	protected virtual void DoBeforeRecalculatingSize(){
	}

	protected virtual void RecalculateComposedAreaSize(){
		DoBeforeRecalculatingSize();
		GuiArea.RecalculateCachedSize();
	}


	/**
	 * Is called when any subGui changed its size or count of subguis changed.
	 * Does recalculation of whole area.
	 */
	protected virtual void OnStructureChanged(){
		if(HasArea){
			RecalculateComposedAreaSize();
		}
	}


	//---------------ADDING AND REMOVING SUBGUIS -------------

	public virtual void AddSubGuis(List<Gui> subGuis){
		foreach(Gui gui in subGuis){
			InitialiseAddedSubgui(gui);
		}
		SubGuisInstantiated.AddRange(subGuis);
	}

	public virtual void AddSubGui(Gui subGui){
		InitialiseAddedSubgui(subGui);
		SubGuisInstantiated.Add(subGui);
	}

	protected virtual void InitialiseAddedSubgui(Gui subGui){
		subGui.ObjectFreed+=SubGuiFreed;
		if(subGui.HasArea){
			subGui.AreaOfGuiChanged += OnSubGuiSizeChanged;
		}
		else{
			Debug.LogWarning("In "+name+" adding subgui with no area, it's name is "+subGui.name);
		}
		if(IsShowed){
			subGui.Show();
		}
	}

	protected virtual void OnSubGuiSizeChanged(){

	}

	/**
	 * Removes subGui invisibly, when freed it is actually removed
	 */
	public virtual void RemoveSubGui(Gui subGui){
		MyAssert.EqualsObj(true, SubGuisInstantiated.Contains(subGui), "Trying to remove nonregistered subgui");
		SubGuisInstantiated.Remove(subGui);
		subGui.ObjectFreed-=SubGuiFreed;
		subGui.AreaOfGuiChanged -= OnSubGuiSizeChanged;
	}
	/**
	 * Removes subGui invisibly, when freed it is actually removed
	 */
	public virtual void RemoveSubGuis(List<Gui> subGui){
		SubGuisInstantiated.RemoveAll(
			delegate(Gui e) {
			   return subGui.Contains(e);
			}
		);
		for(int i=0;i<subGui.Count;i++){
			subGui[i].ObjectFreed-=SubGuiFreed;
			subGui[i].AreaOfGuiChanged -= OnSubGuiSizeChanged;
			subGui[i].MarkAsPoolFree();

		}
	}


	/**
	 * Is invoked when pool frees subGui.
	 */
	public void SubGuiFreed(FunBehaviour funBehavourOfSubGui){
		Gui subGui = (Gui)funBehavourOfSubGui;
		RemoveSubGui(subGui);
	}


}
