/*
 * Shows the experiment stored in ExperimentProgressManager under myId as one crafting slot. The
 * slot draws either a question mark or the result item sprite, plus a progress bar, a check mark,
 * a ready object and looping "completed" tweens. LoadExperiment builds the display, while
 * setSelect and HandleFinish refresh it when selection or state changes, and all three defer to
 * setActualState for the frame, check, ready object and tweens. In setSelect and LoadExperiment, a
 * missing or empty experiment goes to HandleAccepted, which clears the slot and deactivates it.
 * Update polls the bar fill each frame, and checkBlicking pauses or restarts an alpha blink while
 * the experiment is flagged isFirst.
 */
using UnityEngine;

public class GuiCraftingSlot : FunBehaviour {

	public UISprite UISpriteFrame;
	public UISprite ItemSprite;
	public UISprite ProgressBar;
	public UILabel QuestionMark;
	public UISprite checkSprite;

	public TabContainer tabs;
	public CraftingSlots slots;

	public bool isSelected;
	/// <summary>
	/// Key for every ExperimentProgressManager lookup in this class; it is also passed to the
	/// detail screen and to slots.reselect.
	/// </summary>
	public int myId;

	public GameObject progressBarContent;

	public GameObject readyObject;
	public UISprite readySprite;

	public UITweener[] completedTween;
	public ShowHideItem badge;

	/// <summary>
	/// tweenScale pops in the item sprite, tweenScaleTxt pops in the question mark, and ts shrinks
	/// the check mark in HandleFinish; setActualState disables ts before changing the check.
	/// </summary>
	private TweenScale tweenScale;
	private TweenScale tweenScaleTxt;
	private TweenScale ts;
	
	public override void InitialiseObject()
	{
		base.InitialiseObject ();

		ItemSprite.enabled = false;
		ProgressBar.enabled = false;
		QuestionMark.enabled = false;
		if(readyObject!=null)
			readyObject.SetActive(false);
		
		// A click opens the detail screen only when data exists and the manager reports the slot
		// in use, passing the recipe, the id and the equipment result in that order.
		UIEventListener.Get (gameObject).onClick += delegate(GameObject go) { 
			ExperimentProgressManager.ExperimentData expData = ExperimentProgressManager.Instance.getExperimentData(myId);
			if(expData!=null && ExperimentProgressManager.Instance.inUse(myId))
			{
				ExperimentSwitchingContainer.Instance.SwitchToGui(ExperimentSwitchingContainer.Instance.ExperimentDetail,new object[] {expData.recipe,myId,expData.equipmentResult});
				slots.reselect(myId);
			}
		};
	}

	/// <summary>
	/// For missing or empty data the slot is cleared and isSelected is forced to false whatever was
	/// passed. Otherwise isSelected must be stored before setActualState, which reads it. The badge
	/// appears only for a finished, unselected experiment.
	/// </summary>
	public void setSelect(bool selected) {
		ExperimentProgressManager.ExperimentData expData = ExperimentProgressManager.Instance.getExperimentData(myId);
		if(expData==null || expData.state == ExperimentProgressManager.ExperimentState.empty)
		{
			HandleAccepted();
			isSelected = false;
		} else {
			isSelected = selected;
			setActualState(expData);

			checkBlicking();
			if(badge!=null)
			{
				if(expData.state == ExperimentProgressManager.ExperimentState.finished &&
				   !selected)
				{
					badge.show(false,-1,0);
				} else  {
					badge.hide();
				}
			}
		}
	}

	/// <summary>
	/// Returns every visual to its idle state, restores the unselected frame and rewinds the
	/// completed tweens before deactivating the whole object, which also stops Update from running.
	/// </summary>
	public void HandleAccepted ()
	{
		ItemSprite.enabled = false;
		QuestionMark.enabled = false;
		ProgressBar.enabled = false;
		if(readyObject!=null)
			readyObject.SetActive(false);
		
		if(UISpriteFrame!=null)
			NGUIManager.Instance.LoadUISpriteProportionally(UISpriteFrame, "menu-crafting-smallbox");
		if(checkSprite!=null)
			checkSprite.enabled = false;
		resetTweens();

		if(progressBarContent!=null)
			progressBarContent.SetActive(false);

		if(badge!=null)
		{
			badge.hide();
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// With nowStart true, the icon animates up from scale one; with it false, the icon snaps
	/// straight to its final size and any earlier pop-in tween is disabled.
	/// </summary>
	public void LoadExperiment (bool nowStart)
	{

		ItemSprite.enabled = false;
		ExperimentProgressManager.ExperimentData expData = ExperimentProgressManager.Instance.getExperimentData(myId);
		if(expData == null || expData.state == ExperimentProgressManager.ExperimentState.empty)
		{
			HandleAccepted();
			return;
		}
		if(badge!=null)
		{
			if(expData.state == ExperimentProgressManager.ExperimentState.finished)
			{
				badge.show(false,-1,0);
			} else  {
				badge.hide();
			}
		}

		gameObject.SetActive(true);
		if(expData.isExperiment)
		{
			QuestionMark.enabled = true;
			ItemSprite.enabled = false;
			if(nowStart)
			{
				QuestionMark.cachedTransform.localScale = Vector3.one;
				// Scales the label from Vector3.one to txtSize (80 by 80) over 0.3 seconds.
				tweenScaleTxt = TweenScale.Begin(QuestionMark.gameObject,0.3f,txtSize,0);
			} else {
				if(tweenScaleTxt)
					tweenScaleTxt.enabled = false;
				QuestionMark.cachedTransform.localScale = txtSize;
			}
			if(expData.isFirst)
			{
				// The tween fades to alpha 0 over 0.5 seconds; from and alpha are then set to 1
				// and the style to PingPong, so the icon blinks between fully visible and hidden.
				questinMarkBlickAlpha = TweenAlpha.Begin(QuestionMark.gameObject,0.5f,0,0);
				questinMarkBlickAlpha.from = 1;
				questinMarkBlickAlpha.alpha = 1;
				questinMarkBlickAlpha.style = UITweener.Style.PingPong;
			} else {
				if(questinMarkBlickAlpha!=null)
					questinMarkBlickAlpha.setBeforStartAndDisable();
			}
		} else {
			QuestionMark.enabled = false;
			ItemSprite.enabled = true;
			if (nowStart) {
				ItemSprite.spriteName = expData.recipe.result.SpriteName;
				ItemSprite.cachedTransform.localScale = Vector3.one;
				// Target scale equals the atlas sprite's native size times the category's
				// spriteScale times 0.8, the same factor the non-animated branch uses.
				tweenScale = TweenScale.Begin (ItemSprite.gameObject, 0.3f, NGUIManager.Instance.GetSpriteSize (ItemSprite.GetAtlasSprite (), ItemSprite.atlas, 1f) * EquipmentInventory.spriteScale [(int)expData.recipe.result.Category] * 0.8f, 0.5f);
			} else {
				if(tweenScale != null)
					tweenScale.enabled = false;
				NGUIManager.Instance.LoadUISpriteProportionally (ItemSprite, expData.recipe.result.SpriteName, EquipmentInventory.spriteScale [(int)expData.recipe.result.Category] * 0.8f);
			}
			if(expData.isFirst)
			{
				itemBlickAlpha = TweenAlpha.Begin(ItemSprite.gameObject,0.5f,0,0);
				itemBlickAlpha.from = 1;
				itemBlickAlpha.alpha = 1;
				itemBlickAlpha.style = UITweener.Style.PingPong;
			} else {
				if(itemBlickAlpha!=null)
					itemBlickAlpha.setBeforStartAndDisable();
			}
		}
		// Runs after the icon is set up so the frame, check and tweens match the current state;
		// the bar, check and ready sprites are yellow for experiments and light blue otherwise.
		setActualState(expData);

		ProgressBar.enabled = true;
		ProgressBar.color = expData.isExperiment? DialogGui.yellow: DialogGui.lightBlue;
		ProgressBar.fillAmount = expData.CompleteFract;
		if(checkSprite!=null)
			checkSprite.color = expData.isExperiment? DialogGui.yellow: DialogGui.lightBlue;
		if(readySprite!=null)
			readySprite.color = expData.isExperiment? DialogGui.yellow: DialogGui.lightBlue;
	}

	/// <summary>
	/// Depends on isSelected being current. A finished experiment shows the check, hides the
	/// progress content and shows the ready object only when unselected. Unselected finished slots
	/// loop the completed tweens, unselected unfinished ones rewind them, and selected slots switch
	/// them to Once instead of rewinding.
	/// </summary>
	public void setActualState (ExperimentProgressManager.ExperimentData data)
	{
		if(ts!=null)
			ts.enabled = false;
		if(checkSprite!=null)
		{
			checkSprite.enabled = data.state == ExperimentProgressManager.ExperimentState.finished;
			// MakePixelPerfect resizes the check after the scale tween in ts has been stopped.
			checkSprite.MakePixelPerfect();
		}

		if(readyObject!=null)
			readyObject.SetActive(data.state == ExperimentProgressManager.ExperimentState.finished && !isSelected);

		if(progressBarContent!=null)
			progressBarContent.SetActive(!(data.state == ExperimentProgressManager.ExperimentState.finished));
		if(!isSelected)
		{
			if(UISpriteFrame!=null)
				NGUIManager.Instance.LoadUISpriteProportionally(UISpriteFrame, "menu-crafting-smallbox");
			if(data.state == ExperimentProgressManager.ExperimentState.finished) {
				startTweens();
			} else { 
				resetTweens();
			}
		} else {
			if(UISpriteFrame!=null)
				NGUIManager.Instance.LoadUISpriteProportionally(UISpriteFrame, "menu-crafting-smallbox-selected");
			finishTweens();
		}
	}

	void resetTweens() {
		if(completedTween!=null)
		{
			foreach(UITweener twn in completedTween)
			{
				// Only tweens that are still enabled get rewound and disabled.
				if(twn.enabled)
					twn.setBeforStartAndDisable();
			}
		}
	}

	void finishTweens() {
		if(completedTween!=null)
		{
			foreach(UITweener twn in completedTween)
			{
				twn.style = UITweener.Style.Once;
			}
		}
	}

	void startTweens()
	{	
		if(completedTween!=null)
		{
			foreach(UITweener twn in completedTween)
			{
				// Each tween is rewound first so the loop always restarts from its beginning.
				twn.ResetTween();
				twn.style = UITweener.Style.Loop;
				twn.Play(true);
			}
		}
	}

	/// <summary>
	/// Refreshes the slot once its experiment finishes. The check-mark burst runs only when the
	/// slot is active, the check is visible and slots.foundScreen is not showing. The check is
	/// blown up to 15 times its scale, then tweened back to the saved scale over 0.4 seconds while
	/// an explosion plays at its position; the last argument is 2 for experiments and 1 otherwise.
	/// </summary>
	public void HandleFinish() {
		ExperimentProgressManager.ExperimentData expData = ExperimentProgressManager.Instance.getExperimentData(myId);
		if(expData!=null && expData.state != ExperimentProgressManager.ExperimentState.empty)
		{
			setActualState(expData);
			if(badge!=null && !isSelected && gameObject.activeInHierarchy)
			{
				badge.show(false,-1,0);
			}
			
			if(checkSprite!=null && gameObject.activeInHierarchy && checkSprite.enabled && !slots.foundScreen.IsShowed)
			{
				Vector3 savePos = checkSprite.cachedTransform.localScale;
				checkSprite.cachedTransform.localScale = savePos*15;
				ts = TweenScale.Begin(checkSprite.gameObject,0.4f,savePos,0);

				ScreenGuiContainer.Instance.playExplosionOnPos(checkSprite.cachedTransform.position,checkSprite.cachedTransform.parent,0.35f,expData.isExperiment? 2: 1);
			}
		}
	}

	/// <summary>
	/// Polls the completion fraction every frame rather than waiting for change events.
	/// </summary>
	void Update() {
		ExperimentProgressManager.ExperimentData expData = ExperimentProgressManager.Instance.getExperimentData(myId);
		if(expData!=null)
		{
			ProgressBar.fillAmount = expData.CompleteFract;
		}
	}
	
	/// <summary>
	/// Shared final scale for the question-mark label, used both as a tween target and as the
	/// snapped size.
	/// </summary>
	public static Vector3 txtSize = new Vector3(80f,80f,1f);

	private TweenAlpha itemBlickAlpha;
	private TweenAlpha questinMarkBlickAlpha;
	/// <summary>
	/// While isFirst holds, the blink is paused by clearing canContinue when this slot's detail
	/// screen is open. Otherwise a running blink is resumed, and a missing or disabled one is
	/// restarted with the same 0.5-second PingPong setup as LoadExperiment. Once isFirst is false,
	/// both blinks are rewound and disabled.
	/// </summary>
	public void checkBlicking ()
	{
		ExperimentProgressManager.ExperimentData expData = ExperimentProgressManager.Instance.getExperimentData(myId);
		if(expData==null || expData.state == ExperimentProgressManager.ExperimentState.empty)
			return;
		if(expData.isFirst)
		{
			// True only when the crafting detail subscreen is visible and showing this same slot
			// id.
			bool slotDetail =  ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed &&
				ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.CraftingProgressSubscreen.slotId ==myId;
			if(expData.isExperiment)
			{
				//questionMark
				if(slotDetail) {
					if(questinMarkBlickAlpha!=null)
						questinMarkBlickAlpha.canContinue = false;
				} else {
					if(questinMarkBlickAlpha!=null)
					{
						if(questinMarkBlickAlpha.enabled)
						{
							questinMarkBlickAlpha.canContinue = true;
						} else {
							questinMarkBlickAlpha = TweenAlpha.Begin(QuestionMark.gameObject,0.5f,0,0);
							questinMarkBlickAlpha.from = 1;
							questinMarkBlickAlpha.alpha = 1;
							questinMarkBlickAlpha.style = UITweener.Style.PingPong;
						}
					} else {
						questinMarkBlickAlpha = TweenAlpha.Begin(QuestionMark.gameObject,0.5f,0,0);
						questinMarkBlickAlpha.from = 1;
						questinMarkBlickAlpha.alpha = 1;
						questinMarkBlickAlpha.style = UITweener.Style.PingPong;
					}
				}
			} else {
				//item
				if(slotDetail)
				{
					if(itemBlickAlpha!=null)
						itemBlickAlpha.canContinue = false;
				} else {
					
					if(itemBlickAlpha!=null)
					{
						if(itemBlickAlpha.enabled)
						{
							itemBlickAlpha.canContinue = true;
						} else {
							itemBlickAlpha = TweenAlpha.Begin(ItemSprite.gameObject,0.5f,0,0);
							itemBlickAlpha.from = 1;
							itemBlickAlpha.alpha = 1;
							itemBlickAlpha.style = UITweener.Style.PingPong;
						}
					} else {
						itemBlickAlpha = TweenAlpha.Begin(ItemSprite.gameObject,0.5f,0,0);
						itemBlickAlpha.from = 1;
						itemBlickAlpha.alpha = 1;
						itemBlickAlpha.style = UITweener.Style.PingPong;
					}
				}
			}
		} else {
			if(itemBlickAlpha!=null)
				itemBlickAlpha.setBeforStartAndDisable();
			if(questinMarkBlickAlpha!=null)
				questinMarkBlickAlpha.setBeforStartAndDisable();
		}
	}
}
