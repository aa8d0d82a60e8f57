/*
 * Plays the level-up screen as a chain of tweens, where each stage's onFinished starts the next.
 * show resets positions and earlier tweens, fades the screen in, bounces the miner head and the
 * title, and then moves both upward. topOnPosition reveals the arrows and rank text, and
 * levelOnPos reveals the reward lines. rewardCompleted reveals the energy block, fills the bottles
 * one after another and grants pending rewards. bottleFilled ends by sliding in the buttons. hide
 * fades everything out and runs the caller's callback once the screen is inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelUpScreen : MonoBehaviour {

    public bool isShowed=false;
	public AudioClip levelUpSound;
	public AudioClip rewardSound;

	public ParticleSystem leftparticles;
	public ParticleSystem rightparticles;
	public ParticleSystem topParticles;

	public MinerEquipmentSetter minerHead;
	public UIPanel minerHeadPanel;
	private TweenPosition minerTween;
	public Transform levelUpHolder;
	public UILabel levelUpText;
	private TweenPosition holderTweener;

	public Transform doneButton;
	public Transform allButtonTransform;
	private TweenPosition doneTween;

	public UISprite[] arrows;
	public UILabel rankText;

	public UISprite rewardBG;
	public UILabel rewardMain;
	public UILabel rewardNum;
	public UISprite rewardSprite;

	public UISprite energyBG;
	public UILabel energyText;
	public BottleFiller bottle;
	private List<BottleFiller> bottles;

	public AnimationCurve bounceCurve;
	public AnimationCurve moveCurve;

	public static Color inactiveColor = new Color(93f / 255f, 106f / 255f, 122f / 255f);

	public FBshareButton shareButton;

	private Vector3 headPosCenter = new Vector3 (0, 150, -1);
	private Vector3 headPosTop = new Vector3 (0, 400, -1);

	private Vector3 levelUpHolderPosCenter = new Vector3 (0, -200, 0);
	private Vector3 levelUpHolderPosTop = new Vector3 (0, 50, 0);

	private Vector3 doneButtonHide = new Vector3 (0, -200, 0);
	private Vector3 doneButtonShow = new Vector3 (0, 152, 0);

	/// <summary>
	/// Slots 0-11 hold the tweens started by the later stages, so show can stop any still running
	/// from a previous display.
	/// </summary>
	private UITweener[] tweens = new UITweener[12];

	private Vector3 rankTextPos = new Vector3 (0, -130, -1);
	public float bounceY=25;
	public float bounceTime = 0.6f;
	
	/// <summary>
	/// baseBottleX and 50-unit spacing are used when the lives limit is 5; otherwise baseBottleX2
	/// and 44-unit spacing.
	/// </summary>
	public float baseBottleX = 201;
	public float baseBottleX2 = 161;
    

	public void show(){
        FunSingleton<GameController>.Instance.setMenu("level up");

        this.isShowed = true;
        minerHead.Show ();

		// Stopping the old tweens keeps them from moving objects after the positions below are
		// reset.
		if (minerTween != null)
									minerTween.enabled = false;
		if (holderTweener != null)
									holderTweener.enabled = false;
		if (doneTween != null)
									doneTween.enabled = false;
		for (int i = 0; i < tweens.Length; i++) {
			if (tweens [i] != null)
											tweens [i].enabled = false;
		}
		minerHead.transform.localPosition = headPosCenter;
		this.levelUpHolder.localPosition = levelUpHolderPosCenter;
		TweenAlpha alpha=TweenAlpha.Begin (this.gameObject, 0.4f, 1f, 0f);
		alpha.onFinished=delegate(UITweener tw){
			ParticlesPlayer.particlePlayer.playSound(levelUpSound,1);
		};
		for (int i=0;i<this.arrows.Length;i++){
			this.arrows[i].enabled=false;
		}
		this.levelUpText.alpha=0;
		this.minerHeadPanel.alpha=0;
		// In each Begin call the last argument is the start delay. The head fades in after 0.6 s
		// and the title after 0.9 s, giving the staggered entrance.
		TweenAlpha.Begin (this.minerHead.gameObject, this.bounceTime*0.5f, 1f, 0.6f);
		TweenAlpha alp=TweenAlpha.Begin (this.levelUpText.gameObject, this.bounceTime, 1f, 0.9f);
		Vector3 pos = this.headPosCenter;
		// The bounce target is the center raised by 2 * bounceY, 50 units by default, shaped by
		// bounceCurve.
		pos.y+=this.bounceY*2;
		minerTween=TweenPosition.Begin(this.minerHead.gameObject,this.bounceTime,pos, 0.6f);
		minerTween.animationCurve=this.bounceCurve;
		// Sampling at 0 puts the object at its start position right away, instead of leaving it
		// where it was during the delay.
		minerTween.Sample(0,false);
		pos=this.levelUpHolderPosCenter;
		pos.y+=this.bounceY*2;
		holderTweener=TweenPosition.Begin (this.levelUpHolder.gameObject, this.bounceTime, pos, 0.9f);
		holderTweener.animationCurve=this.bounceCurve;
		holderTweener.Sample(0,false);
		// When the title fade ends (0.9 + 0.6 = 1.5 s by default), head and holder move to their
		// top positions, and the holder's arrival calls topOnPosition.
		alp.onFinished = delegate(UITweener tw) {
			minerTween=TweenPosition.Begin(this.minerHead.gameObject,0.5f,this.headPosTop,0.4f);
			minerTween.animationCurve=this.moveCurve;
			this.leftparticles.Play();
			this.rightparticles.Play();
			this.topParticles.Play();
			holderTweener=TweenPosition.Begin (this.levelUpHolder.gameObject, 0.5f, this.levelUpHolderPosTop, 0.6f);
			holderTweener.animationCurve = this.moveCurve;
			holderTweener.onFinished = this.topOnPosition;
		};

		this.allButtonTransform.localPosition = this.doneButtonHide;

		//set levelDisplay
		this.rankText.text = string.Format (Language.Get("levelAndRank"), InGameSerializedSingleton<LevelManager>.Instance.actualLevel, InGameSerializedSingleton<LevelManager>.Instance.actualRank);
		// The rank text stays hidden until topOnPosition fades it in.
		this.rankText.enabled = false;
		this.shareButton.preset ("description",
		                         string.Format (Language.Get("open_graph_levelup"), InGameSerializedSingleton<LevelManager>.Instance.actualLevel), false);
		
		//set rewardLabel
		this.rewardBG.alpha = 0;
		this.rewardMain.alpha=0;
		this.rewardNum.alpha=0;
		this.rewardNum.text=InGameSerializedSingleton<LevelManager>.Instance.actualReward.ToString ();
		this.rewardSprite.alpha=0;
		
		//energy
		int refill = EnergyManagerWithBatteries.LevelUpRefill;
		// Bottles are cloned from the template until there are as many as the refill count; the
		// list only grows and is reused on later shows.
		if (this.bottles == null) {
			this.bottles = new List<BottleFiller>{this.bottle};
		}
		while (this.bottles.Count<refill) {
			BottleFiller newBottle=(BottleFiller)GameObject.Instantiate(this.bottle);
			newBottle.transform.parent=this.bottle.transform.parent;
			newBottle.transform.localScale=Vector3.one;
			this.bottles.Add(newBottle);
		}
		Vector3 newPos = this.bottle.transform.localPosition;
		// The x of bottle i is 201 + 50i when the limit is 5, else 161 + 44i, so the third bottle
		// sits at 301 or 249.
		bool isNot5 = EnergyManagerWithBatteries.Instance.livesLimit != 5;

		for (int i=0;i<this.bottles.Count;i++) {

			if (isNot5)
			{
				newPos.x =this.baseBottleX2+i*44;
			}
			else
			{
				newPos.x = this.baseBottleX + i * 50;
			}
			this.bottles[i].transform.localPosition=newPos;
			this.bottles[i].setHidden(i);
		}

		this.energyBG.alpha = 0;
		this.energyText.alpha = 0;
		
		// Activated last, after every widget has its start state.
		this.gameObject.SetActive (true);
	}

	private void topOnPosition(UITweener tw){
		this.animArrows();
		this.rankText.enabled = true;
		this.rankText.alpha = 0;
		this.rankText.cachedTransform.localPosition = this.rankTextPos;
		// The rank text fades in and rises by bounceY; the end of its move calls levelOnPos.
		tweens[0] = TweenAlpha.Begin (this.rankText.gameObject, this.bounceTime, 1, 0);
		Vector3 endPos = this.rankTextPos;
		endPos.y += this.bounceY;
		tweens[1] = TweenPosition.Begin (this.rankText.gameObject, this.bounceTime, endPos, 0);
		tweens [1].onFinished = this.levelOnPos;
	}

	private void animArrows(){
		// Arrows animate only while isShowed is set, which show sets.
		if (this.isShowed) {
			for (int i=0;i<this.arrows.Length;i++){
				this.arrows[i].alpha=0;
				TweenAlpha.Begin(this.arrows[i].gameObject, 1, 1,0);
				this.arrows[i].enabled=true;
			}
		}
	}

	public void hide(System.Action hideFinished){
		// The top particles stop at once. When the 0.2 s fade ends, the head is hidden, the screen
		// is deactivated, the particles are cleared and hideFinished runs if it was given.
		TweenAlpha alpha=TweenAlpha.Begin(this.gameObject, 0.2f, 0, 0);
		topParticles.Stop ();
		alpha.onFinished = delegate(UITweener o) {
			minerHead.Hide ();
			this.gameObject.SetActive(false);
			topParticles.Clear();
            if (hideFinished != null)
            {
                hideFinished.Invoke();
            }
		};
		TweenAlpha.Begin (this.minerHead.gameObject, 0.15f, 0, 0);
	}

    

	/// <summary>
	/// The background, main text, number and sprite appear in turn: the main text at 0.3 s, the
	/// number at bounceTime + 0.1 and the sprite at 2 * bounceTime + 0.1 (0.7 s and 1.3 s by
	/// default). Each starts at y 0 and rises to bounceY. The end of the sprite's move calls
	/// rewardCompleted.
	/// </summary>
	private void levelOnPos(UITweener tw){
		tweens [2] = TweenAlpha.Begin (this.rewardBG.gameObject, 0.4f, 1f, 0);
		tweens [3] = TweenAlpha.Begin (this.rewardMain.gameObject, this.bounceTime, 1f, 0.3f);
		Vector3 pos=this.rewardMain.cachedTransform.localPosition;
		pos.y = 0;
		this.rewardMain.cachedTransform.localPosition=pos;
		pos.y = this.bounceY;
		tweens [4] = TweenPosition.Begin (this.rewardMain.gameObject, this.bounceTime, pos, 0.3f);
		tweens [5] = TweenAlpha.Begin (this.rewardNum.gameObject, this.bounceTime, 1f, this.bounceTime+0.1f);
		pos = this.rewardNum.cachedTransform.localPosition;
		pos.y = 0;
		this.rewardNum.cachedTransform.localPosition=pos;
		pos.y = this.bounceY;
		tweens [6] = TweenPosition.Begin (this.rewardNum.gameObject, this.bounceTime, pos, this.bounceTime + 0.1f);
		tweens [7] = TweenAlpha.Begin (this.rewardSprite.gameObject, this.bounceTime, 1f, 2*this.bounceTime + 0.1f);
		pos = this.rewardSprite.cachedTransform.localPosition;
		pos.y = 0;
		this.rewardSprite.cachedTransform.localPosition=pos;
		pos.y = this.bounceY;
		tweens [8] = TweenPosition.Begin (this.rewardSprite.gameObject, this.bounceTime, pos, 2 * this.bounceTime + 0.1f);
		tweens [8].onFinished = this.rewardCompleted;
		ParticlesPlayer.particlePlayer.playSound (this.rewardSound,1);
	}

	private void rewardCompleted(UITweener tw){
		tweens[9]=TweenAlpha.Begin (this.energyBG.gameObject, 0.25f, 1f, 0);
		tweens[10]=TweenAlpha.Begin (this.energyText.gameObject, this.bounceTime, 1f, 0.2f);
		Vector3 pos=this.energyText.cachedTransform.localPosition;
		pos.y = 0;
		this.energyText.cachedTransform.localPosition=pos;
		pos.y = this.bounceY;
		tweens[11]=TweenPosition.Begin (this.energyText.gameObject, this.bounceTime, pos, 0.2f);
		
		// The fill index restarts at the first bottle, and each completed fill advances it through
		// bottleFilled.
		this.startFill = 0;
		this.bottles [0].fill (this.bottleFilled, this.bounceTime);
        EquipmentItemData equipedHelmet = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.HELMET);
        EquipmentItemData equippedPickaxe = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
        EquipmentItemData equppedClohes = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.CLOTHES);
        EquipmentItemData equippedMagicItem = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.MAGIC);
        EquipmentItemData equippedRingItem = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.RING);
        EquipmentItemData equippedLanternItem = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.LANTERN);



        // Rewards are granted only while the pending flag is set. The flag is cleared and saved in
        // the same pass, so showing the screen again grants nothing more.
        if (AttributeManager.Instance.LevelUpRewardToAdd)
        {
            if (InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel == 10)
            {
            }

            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, InGameSerializedSingleton<LevelManager>.Instance.actualReward, true);
            EnergyManagerWithBatteries.Instance.addLives(EnergyManagerWithBatteries.LevelUpRefill);
            EnergyManagerWithBatteries.Instance.saveImmediately();
            ParticlesPlayer.particlePlayer.playSound(ParticlesPlayer.particlePlayer.energyRefill);
            AttributeManager.Instance.LevelUpRewardToAdd = false;
            // Health is 20 + (level - 1) * 5, so level "4" gives 35; actualLevel is a string, and
            // int.Parse throws on a value that is not a number.
            AttributeManager.Instance.Health = 20 + (int.Parse(InGameSerializedSingleton<LevelManager>.Instance.actualLevel) - 1) * 5;
            AttributeManager.Instance.saveImmediately();
            InGameSerializedSingleton<LevelManager>.Instance.saveImmediately();


        }

	}

	private int startFill=0;
    
	private void bottleFilled(){
		this.startFill++;
		// Filling stops at the smaller of the bottle count and the lives limit; the done button
		// appears after the last fill.
		if (this.startFill < this.bottles.Count && this.startFill<EnergyManagerWithBatteries.Instance.livesLimit) {
			this.bottles[startFill].fill(this.bottleFilled,0);
		} else {
			this.showDoneButton();
		}
	}

	private void showDoneButton(){
		// Reaching level 7 also opens the alien-unlock dialog.
		if (InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel == 7) {
			BigDialog.instance.showAlienUnlock();
		}
		this.doneTween = TweenPosition.Begin (this.allButtonTransform.gameObject, 0.4f, this.doneButtonShow, 0); 
		// While fewer than 4 mines are finished, a tutorial tap hint points at the done button
		// once it has slid in.
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine < 4) {
			this.doneTween.onFinished += delegate(UITweener tw){
				GameController.Instance.tutorialControler.startTapOnPosition(this.doneButton.position,new Vector3(150,40,0));
			};
		}
	}

    
}
