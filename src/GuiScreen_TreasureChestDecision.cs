/*
 * Runs the decision screen for a won chest. ShowStarted takes the sell price, open price, title
 * and sprite either from the megaquest reward data or from the chest manager, then lays out the
 * buttons and centres each price label beside its icon. A click on a button goes to OnSell, which
 * credits coins, or to openTreasure, which charges crystals when the open price is positive and
 * moves on to the item-found screen. The flags fromMegaquest, isHeroic and canShowSell must be set
 * before each showing, isHeroic through LoadParameters, because HideStarted resets all three.
 */
using System;
using UnityEngine;
public class GuiScreen_TreasureChestDecision : GuiRoot
{
	public GameObject UIButton_Sell;

	public GameObject UIButtom_Open;

	public UISprite openBG;

	public UILabel UILabel_SellPrice;

	public UILabel title;
	
	private int SellPrice;

	private int openPrice;

	public UILabel openCost;

	public UISprite treasureSprite;

	public ParticleSystem particles;

	public bool isHeroic;

	public bool fromMegaquest;

	public Action callback;
	
	public GameObject x2;

	public Transform sellPriceIco;
	public Transform openPriceIco;

	public GameObject addCoins;

	public GameObject addCrystals;

	private TweenAlpha openBgTween;

	public bool canShowSell = true;

	protected override void Awake ()
	{
		base.Awake ();
		// Registers this instance on the container so other screens can set its flags and callback
		// before showing it.
		ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance = this;
		
		UIEventListener.Get (UIButton_Sell).onClick += delegate(GameObject go) {
			OnSell (go);
		} ;
		
		UIEventListener.Get (UIButtom_Open).onClick += delegate(GameObject go) {
			openTreasure (go);
		};
		
		UIEventListener.Get (addCoins).onClick += delegate(GameObject o) {
			ScreenGuiContainer.Instance.getCoins (null);
		};
		UIEventListener.Get (addCrystals).onClick += delegate(GameObject o) {
			ScreenGuiContainer.Instance.getCrystals (null);
		};
	}

	void openTreasure(GameObject go) {
		EgameStart.uploadEvent("Open_Box1");
		
		// A zero or negative open price means the chest is free, so payment is skipped entirely.
		if(openPrice>0){
			// If canPayCrystals refuses, the method returns early and the screen stays open with
			// nothing changed.
			if(SpecialInvetory.Instance.canPayCrystals(openPrice, true, null, null)){
				SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, openPrice, true);
			}else{
				return;
			}
		}

		if(fromMegaquest) {
			MissionManager.Instance.openMegaquestTreasure();
			ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.showMegaquest(callback, MissionManager.Instance.megaquestrewardData);
			// Only the megaquest branch hides this screen itself, after handing the callback to
			// the item-found screen; the other branches leave that to SwitchToGui.
			Hide();
		} else if(isHeroic) {
			
			InGameSerializedSingleton<EndGameProgressManager>.Instance.openHeroicChest(true);
			// Heroic chests pass 1 as the second SwitchToGui argument, where normal chests pass 0.
			ScreenGuiContainer.Instance.
				SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance, 1);
				
		}else{
			InGameSerializedSingleton<EndGameProgressManager>.Instance.switchTo(EndGameProgressManager.DataToSend.SeeNextEndLevel.TreasureItemFound);
			ScreenGuiContainer.Instance.
				SwitchToGui(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance, 0);
		}
	}
	
	public override void ShowStarted ()
	{
		ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.notVisible);

		base.ShowStarted ();
		
		x2.SetActive(SpecialInvetory.Instance.haveCoinDoubler);
		
		if(fromMegaquest){
			// The format argument is the megaquest count minus one.
			title.text = string.Format(Language.Get("MEGAQUEST_CHEST"), MissionManager.Instance.getMegaquest().count - 1);
			title.color = DialogGui.yellow;
			SellPrice = MissionManager.Instance.megaquestrewardData.sellCost;
			openPrice = MissionManager.Instance.megaquestrewardData.openCost;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally (treasureSprite, TreasureChestManager.getTreasureSprite(MissionManager.Instance.megaquestrewardData.treasureType), 2);
			
			FunSingleton<GameController>.Instance.setMenu("megaquest chest decision",false);
		}else{
			if(isHeroic) {
				title.text = Language.Get("HEROMODE_REWARD");
			}else{
				title.text = Language.Get("WHAT_IN_CHEST");
			}
			title.color = DialogGui.yellow;
			SellPrice = FunSingleton<TreasureChestManager>.Instance.GetTreasureValue(isHeroic);
			openPrice = FunSingleton<TreasureChestManager>.Instance.getOpenCost(isHeroic);
			
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally (treasureSprite, FunSingleton<TreasureChestManager>.Instance.getTakenTreasureSpriteName(isHeroic), 2);
			
			FunSingleton<GameController>.Instance.setMenu("treasure chest decision", true);
		}
		
		UIButton_Sell.SetActive(canShowSell);
		
		Vector3 lp = UIButtom_Open.transform.localPosition;
		// With the sell button hidden, the open button moves to the centre (x 0); otherwise it
		// sits at x 340 beside the sell button.
		lp.x = canShowSell ? 340 : 0;
		UIButtom_Open.transform.localPosition = lp;
		
		if(!canShowSell){
			// When only opening is offered, the open background fades between alpha 1 and 0 every
			// half second in ping-pong. A later showing with selling allowed resets that tween.
			openBgTween = TweenAlpha.Begin(openBG.gameObject, .5f, 0,0);
			openBgTween.from = 1;
			openBgTween.alpha = 1;
			openBgTween.style = UITweener.Style.PingPong;
		}
		else if(openBgTween != null){
			openBgTween.setBeforStartAndDisable();
		}

		if(openPrice > 0){
			openCost.text = openPrice.ToString();
		}else{
			openCost.text = Language.Get ("FREE");
		}
		// Formats with thousands separators in the current culture, for example 1500 becomes
		// "+1,500" under an English culture.
		UILabel_SellPrice.text = string.Format(Language.usedCultureInfo, "+{0:N0}", SellPrice);
		
		particles.Play();
		
		// Must run after both price labels have their text, since alignButtons measures their
		// rendered widths.
		alignButtons();
	}

	private void alignButtons() {
		
		// Centres each label and its icon as one group around x 0 with a 20-unit gap. For example,
		// text 60 wide and icon 30 wide give total 110, text x = floor(-50/2) = -25 and icon x =
		// ceil(80/2) = 40.
		float textWidth = UILabel_SellPrice.relativeSize.x * UILabel_SellPrice.cachedTransform.localScale.x;
		float callerWidth = sellPriceIco.localScale.x;
		float total = Mathf.Ceil(textWidth + callerWidth + 20);
		Vector3 textPos = UILabel_SellPrice.cachedTransform.localPosition;
		textPos.x = Mathf.Floor((textWidth - total) * 0.5f);
		UILabel_SellPrice.cachedTransform.localPosition = textPos;

		Vector3 callerPos = sellPriceIco.localPosition;
		float toPos = Mathf.Ceil((total - callerWidth) * 0.5f);
		callerPos.x = toPos;
		sellPriceIco.localPosition = callerPos;

		// The doubler badge sits 26 units to the right of the sell icon.
		callerPos.x += 26;
		x2.transform.localPosition = callerPos;
		// open

		
		textWidth = openCost.relativeSize.x * openCost.cachedTransform.localScale.x;
		callerWidth = openPriceIco.localScale.x;
		total = Mathf.Ceil(textWidth + callerWidth + 20);
		textPos = openCost.cachedTransform.localPosition;
		textPos.x = Mathf.Floor((textWidth - total) * 0.5f);
		openCost.cachedTransform.localPosition = textPos;

		callerPos = openPriceIco.localPosition;
		callerPos.x = Mathf.Ceil((total - callerWidth) * 0.5f);
		openPriceIco.localPosition = callerPos;
	}
	
	void OnSell(GameObject go)
	{
		if(fromMegaquest){
			// The megaquest sale does not apply the coin doubler here; its coins come from
			// MissionManager, and the callback runs before the screen hides.
			MissionManager.Instance.addMegaquestCoins();
			if(callback != null)
				callback();
			
			ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visibleWithMain);
			Hide();
		}else{
			if(SpecialInvetory.Instance.haveCoinDoubler)
				SellPrice = SellPrice * 2;
			
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, SellPrice,true);
			
			if(isHeroic) {
				InGameSerializedSingleton<EndGameProgressManager>.Instance.openHeroicChest(false);
				InGameSerializedSingleton<EndGameProgressManager>.Instance.onlySetHeroicAdded();
			}
					
			ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.StatsScreenInstance);
		}
	}

	public override void HideStarted ()
	{
		base.HideStarted ();
		if(fromMegaquest){
			FunSingleton<GameController>.Instance.setMenu(string.Empty, false);
		}
		// Cleared so the next showing defaults to a normal, sellable chest unless the caller sets
		// the flags again.
		fromMegaquest = false;
		isHeroic = false;
		
		canShowSell = true;
		
		particles.Stop();
	}

	public override void LoadParameters (params object[] Parameters)
	{
		base.LoadParameters (Parameters);
		
		isHeroic = false;
		// Only an int first parameter equal to 1 marks the chest as heroic; a missing, null or
		// non-int parameter leaves it false.
		if (Parameters != null && Parameters.Length > 0 && Parameters[0] is int) {
			isHeroic = (int) Parameters[0] == 1;
		}
	}
}
