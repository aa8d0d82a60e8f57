////////////////////////////////////////////
/// /////////// - GuiElement_Mission - /////
//////////////////////////////////////////
using UnityEngine;
using System;

public class GuiElement_Mission : GuiElementWithContent {		
		public UILabel missionDescription; //label of mission description
		public MissionRewardLoader missionReward; //reward loader
		public UISprite missionCompleteFiller; //progress bar
		public UISprite missionGiver; // icon of quest giver
		public UISprite giverHelmet; //helmet of giver

		public GameObject gicerObject;

		/// <summary>
		/// Tint applied to the reward icon once it switches to the completed sprite, in
		/// onFinishScaleDown.
		/// </summary>
		public static Color greenColor = new Color(0.3882353f, 0.89411765f,0.07450981f);
		//skip mission parametrs
		public GuiContainerMain_Missions missionGui;
		/// <summary>
		/// Index passed to MissionManager for the skip cost and the skip itself, and to
		/// missionGui.skip.
		/// </summary>
		public int missionNum;

		public ParticleSystem collectParticles;
		public UIDragPanelContents dragContent;

		public AudioClip completedSound;
		/// <summary>
		/// The scale tween that is currently running on the reward sprite. LoadFromContent disables
		/// it so a reused element stops any animation it had before.
		/// </summary>
		TweenScale ts;

		/// <summary>
		/// Set by startRewardAnimation and called by moveFinished as the last step of the reward
		/// chain.
		/// </summary>
		public Action cb;
		Vector3 tar;


		/// <summary>
		/// Occurs when item is clicked.
		/// </summary>
		public event System.Action<object> ItemClicked;
		/// <summary>
		/// Loads the content to GUI element.
		/// </summary>
		/// <param name="loadContent">Load content.</param>
		public override void LoadFromContent (object loadContent) {
			base.LoadFromContent(loadContent);
			// A null argument also fails this `is` test, so it is logged and the element is left
			// unchanged after base.LoadFromContent has already run.
			if (!(loadContent is MissionManager.Mission))
			{
				Debug.LogError("Try load null or wrong object to mission item!!!");
				return;
			}
			MissionManager.Mission content = loadContent as MissionManager.Mission;

			missionReward.LoadFromContent(content.reward);

			missionDescription.text = content.desc;

			// Shows the stored fraction. showInGame later replaces it with the live in-game value.
			missionCompleteFiller.fillAmount = content.lastCompletedFract;
			if (ts!=null)
				ts.enabled =false;

			//set giver icon and helmet
			String name = "miner-head";
			// Base local position of the helmet. Each head type below shifts it.
			Vector3 girlPos = new Vector3(4, 163, -1);

			// A negative giver id is turned into its absolute value before the head type is
			// picked, so -10 and 10 give the same head.
			int giverId=content.missionGiverID;
			if (giverId<1)
				giverId = -content.missionGiverID;
			// The low three bits pick the head sprite; any other value keeps the miner head. For
			// example, id 11 gives 11 & 7 = 3, which loads the alien head and moves the helmet to
			// (2, 163 - girlHelmOffsetY, -1).
			switch(giverId & 7){
				case 2:
					name = "miner-head-girl";
					girlPos.y += MinerEquipmentSetter.girlHelmOffsetY;
					girlPos.x -= 7;
					break;
				case 3:
					name = "alien-head";
					girlPos.y -= MinerEquipmentSetter.girlHelmOffsetY;
					girlPos.x -= 2;
					break;
			}
			NGUIManager.Instance.LoadUISpriteProportionally(missionGiver, name, 1);
			if (giverId >=0)
			{
				if (giverHelmet!=null)
				{
					// The helmet sprite is looked up by giver id and placed at the position
					// adjusted above.
					NGUIManager.Instance.LoadUISpriteProportionally(giverHelmet, ResourcesManager.Instance.getHelmetSpriteForGiver( giverId), 1);
					giverHelmet.cachedTransform.localPosition= girlPos;
				}
			}else{
				if (giverHelmet!=null)
				{
					NGUIManager.Instance.LoadUISpriteProportionally(giverHelmet, ResourcesManager.Instance.getHelmetSpriteForGiver( 0), 1);
					giverHelmet.cachedTransform.localPosition= girlPos;
				}
			}
			//stop completed particles
			if (collectParticles!=null)
			{
				// Stop and Clear together remove particles left over from an earlier completion on
				// this pooled element.
				collectParticles.Stop();
				collectParticles.Clear();
			
			}
			if (dragContent!=null )
			{
				dragContent.changeDraggablePanel();
			
			}

		}
	void moveFinished( UITweener p){
		// Hands control back to whoever started startRewardAnimation, after the reward icon has
		// finished flying.
		cb();
	}
	
	void onFinishScaleLast(UITweener s){

		// Spawns a copy of the reward icon that travels from its current world position to the
		// target stored in tar.
		GainedItemSpriteMover m = ScreenGuiContainer.Instance.setSpriteAndMove( missionReward.itemSprite.spriteName,tar,missionReward.itemSprite.cachedTransform.position,1f,false,0.1f);
		if (m!=null){
			
			m.sprite.color = missionReward.itemSprite.color;
			TweenPositionGlobal tpg = m.GetComponent<TweenPositionGlobal>();
			if (tpg!=null){
				// If the copy has a position tween, the callback waits for it to finish. Otherwise
				// the callback runs at once.
				tpg.onFinished += moveFinished;
			}
			else moveFinished(null);
		}
		else
			moveFinished(null);
	}
	/// <summary>
	/// Third step of the chain: swap to the completed icon, jump to ten times the scale the sprite
	/// has after loading, then shrink back to that scale over 0.25 s while the particles play.
	/// </summary>
	void onFinishScaleDown(UITweener s){
		NGUIManager.Instance.LoadUISpriteProportionally(missionReward.itemSprite,"menu-quests-completed",1);
		missionReward.itemSprite.color= greenColor;
		Vector3 originScale = missionReward.itemSprite.cachedTransform.localScale;
		missionReward.itemSprite.cachedTransform.localScale *= 10;
		ts = TweenScale.Begin(missionReward.itemSprite.gameObject,0.25f,originScale);
		ts.method = UITweener.Method.EaseIn;
		ts.style = UITweener.Style.Once;
		ts.onFinished = this.onFinishScaleLast;
		if (collectParticles!=null)
			collectParticles.Play();
		
	}
	/// <summary>
	/// Second step: hide the x2 marker and shrink the icon to 0.01 over 0.25 s.
	/// </summary>
	void onFinishScaleUp(UITweener s){
		missionReward.x2.SetActive(false);
		ts = TweenScale.Begin(missionReward.itemSprite.gameObject,0.25f,Vector3.one*0.01f);
		ts.method = UITweener.Method.EaseIn;
		ts.style = UITweener.Style.Once;
		ts.onFinished = this.onFinishScaleDown;
		
	}
	
	
	
	
	public TweenPosition startGiverAnim(){
		// Moves gicerObject to local (-520, -60, 0) over 0.35 s. The tween is returned so the
		// caller can react when it finishes.
		return TweenPosition.Begin(gicerObject,0.35f,new Vector3(-520,-60,0));
	}
	
	
	/// <summary>
	/// First step: play the sound and scale the icon up by 1.5 over 0.15 s. tar and cb are stored
	/// here for the later steps, which start only when this tween finishes.
	/// </summary>
	public void startRewardAnimation(System.Action callBack, Vector3 target){
		ParticlesPlayer.particlePlayer.playSound(completedSound,0.85f);
		ts = TweenScale.Begin(missionReward.itemSprite.gameObject,0.15f,missionReward.itemSprite.cachedTransform.localScale *1.5f);
		ts.method = UITweener.Method.EaseIn;
		ts.style = UITweener.Style.Once;
		ts.onFinished = this.onFinishScaleUp;
		tar = target;

		cb = callBack;
	
	
	
	}
	/// <summary>
	/// Skip button. Its clicks raise ItemClicked, and setCanSkip turns its GameObject on or off.
	/// </summary>
	public UnityEngine.Collider ButtonCollider;

		protected override void Awake () {
			base.Awake ();
			if (ButtonCollider != null) {
				UIEventListener.Get (ButtonCollider.gameObject).onClick += InternalClickHandle;
			}
		}

		/// <summary>
		/// Initializing element. Only add all event handlers.
		/// </summary>
		public override void InitialiseObject() {
			base.InitialiseObject();
			// This hookup is what lets a click open the skip dialog. FreeResources clears every
			// ItemClicked handler, so it must run again after a release.
			this.ItemClicked += this.OnItemClicked;
		}

		/// <summary>
		/// Release  resources of element.
		/// </summary>
		public override void FreeResources() {
			base.FreeResources();
			this.ItemClicked = null;
			// Turns back on the background that showInGame disables.
			UISpriteBackground.enabled = true;
			TweenPosition tp = GetComponent<TweenPosition>();
			if (tp != null) {
				tp.enabled = false;
			}
		}

		/// <summary>
		/// Internals the click handle - call clcked event
		/// </summary>
		/// <param name="go">Go.</param>
		private void InternalClickHandle(GameObject go) {
			if (ItemClicked != null) {
				ItemClicked(this);
			}
		}


		/// <summary>
		/// Event handler for mission element
		/// </summary>
		/// <param name="go">button to calss skip functinality</param>
		protected void OnItemClicked(object go) {

			// skipAllowed is handed to the dialog as a callback. The price comes from getSkipCost
			// for missionNum and is shown with the diamond item.
			EgameStart.uploadEvent("Jump_MegaQuest");
				//form and show dialog
				DialogGui.Instance.showWithTitleAndCost(Language.Get("SKIP_MISSION_TITLE"),Language.Get("SKIP_MISSION"),Language.Get("NO_THANKS"),Language.Get("Skip"),null,null,skipAllowed,null,MissionManager.Instance.getSkipCost(missionNum),SpecialInvetory.Instance.DiamondItem); 
		}

		void skipAllowed(object o){
				//if mission is skipped=> hide button
				if (MissionManager.Instance.skipMission(missionNum,ItemClicked))
				{
					missionGui.skip(missionNum);
					setCanSkip(false);

				}
		}
		//show or hide skip button
		public void setCanSkip(bool can){
			// Deactivating the collider's GameObject hides the button and also stops its clicks.
			// This method needs ButtonCollider to be assigned.
			ButtonCollider.gameObject.SetActive(can);

		}
	/// mission is done
	public void showInGame(){
		setCanSkip(false);
		UISpriteBackground.enabled = false;
		MissionManager.Mission e = ElementContent as MissionManager.Mission;
		// Gets the per-mission progress function by missionID and applies it to the mission's
		// formaterData. This needs content loaded first through LoadFromContent.
		missionCompleteFiller.fillAmount = MissionProgresClass.getMissionCompleteFractInGame [e.missionID](e.formaterData) ;
	}
}   
