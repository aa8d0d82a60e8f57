using System.Collections.Generic;
using System.Security.Permissions;
using UnityEngine;


/// <summary>
/// A scene-wide singleton that holds shared prefabs, stubs, cameras and containers, and gates touch
/// input with a counting lock. Guis that start showing or hiding register their name and take a
/// lock. The matching Finished call removes the name and releases it. The lock's GotLocked and
/// GotUnlocked events switch touch on the 2D UI camera off and on, so any Register without its
/// Finished call leaves touch disabled.
/// </summary>
public class GuiManager : FunSingleton<GuiManager>{
    public UITableHeader UITableHeaderPrefab;
    public TweenSimpleAreaSize TweenSimpleAreaSizeActionPrefab;
	public GameObject TemporaryObjectsParent;
	public UICamera _main2DCamera;
	public Camera GUICamera;
	public DialogManager dialogManager;
	public UISprite StubSprite;
	public UILabel StubLabel;
	public GuiRecipe RecipeStub;
	public GuiElementItemWithButton ItemStub;
	public ButtonAttentioner buttonAttentionerPrefab;
	public ClanMemberWithButton clanMemberWithButtonPrefab;
	public GameObject GuiLayerGameobject;
	public GameObject DefaultLayer;
    public List<string> Records = new List<string>();
	public CountingLock inputLock;
	public List<string> ShowingUpGuis; //For traceability - we will see who refuses to finish showing up and counts as locking forever
	public List<string> HidingGuis;
	public EffectLine effectLinePrefab;
	public ScreenGuiContainer ScreensContainer;

	public int GUILayer
	{
		get{
			return GuiLayerGameobject.layer;
		}
	}

	protected override void Awake(){
		inputLock = new CountingLock();
		inputLock.GotLocked += TurnOffInput;
		inputLock.GotUnlocked += TurnOnInput;
		// the pool lists in poolable objects get initialized
		// only on load
		var warmupInstance = UITableHeaderPrefab.PoolInstantiate();
		UITableHeaderPrefab.PoolInstantiate().MarkAsPoolFree();
		warmupInstance.MarkAsPoolFree();
		base.Awake();
		// The mouse stays off on the UI camera, so the lock only toggles touch.
		_main2DCamera.useMouse = false;
	}

	public void RegisterShowingUpGui(Gui gui){
		ShowingUpGuis.Add(gui.name);
		LockInput();
	}
	public void RegisterHidingGui(Gui gui){
		HidingGuis.Add(gui.name);
		LockInput();
	}
	public void GuiFinishedShowingUp(Gui gui){
		// List.Remove drops the first entry with this name, so guis that share a name share their
		// entries.
		ShowingUpGuis.Remove(gui.name);
		UnlockInput();
	}
	public void GuiFinishedHiding(Gui gui){
		HidingGuis.Remove(gui.name);
		UnlockInput();
	}

	public void LockInput(){
		inputLock.Lock();
	}

	public void UnlockInput(){
		inputLock.Unlock();
	}

	void TurnOffInput(){
		_main2DCamera.useTouch = false;
	}

	void TurnOnInput(){
		_main2DCamera.useTouch = true;
	}
}
