/*
 * Runs the pre-dig screen where the player picks boosters and starts a normal or heroic run of the
 * selected mine. ShowStarted does most of the work. It sets up the tabs and booster toggles. It
 * colours the dig button from skill and pickaxe checks, picks the heroic button state and swaps in
 * a countdown panel when the mine is time-locked. Both start buttons go through startDig, which
 * stops at the first failed check and shows a dialog; otherwise digAnyway runs startMineCorutine
 * to load the background and launch the game. The flags haveEnought, forcePickaxeNeed and
 * canHeroic carry results between these steps, and canUpdate lets Update refresh the countdowns
 * each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BoosterSelectScreen : GuiRoot, IDialog
{
	/// <summary>
	/// Width in local units that alignButtonTexts keeps both start-button labels within; that
	/// method writes the same value 280 directly.
	/// </summary>
	private const float maxDigTextSize = 280f;
	/// <summary>
	/// Default label scale for the start buttons, set to 130x130 in the static constructor;
	/// alignButtonTexts starts from it and shrinks it only when a label would be too wide.
	/// </summary>
	public static Vector3 textOnButtonSize;
	public GameObject StartDigButton;
	public GameObject playHeroicButton;
	public UISprite heroicButtonIco;
	public GameObject heroicLockTimeObject;
	public UILabel heroicLockTime;
	public GameObject hideButton;
	public GameObject hideButtonHelper;
	public GameObject hideButtonBG;
	private TweenAlpha hideButtonBgTween;
	public MineQuestDisplayer mineQuest;
	public BoosterSelect[] boosterSelects;
	/// <summary>
	/// boosterSprites, boosteNames and ingameNames are parallel tables: index 0 is the
	/// head-start/fire booster, 1 the magnet, 2 the shield. The same order is assumed for
	/// boosterSelects by setBoosters and boosterUnlockedCallback.
	/// </summary>
	private static string[] boosterSprites;
	public static List<string> boosteNames;
	public static List<string> ingameNames;
	public UITableWithPooledContent ldbTable;
	public UILabel connectionLabel;
	public UILabel buttonText;
	public UISprite buttonSprite;
	public UILabel heroicButtonText;
	public UISprite heroicButtonSprite;
	/// <summary>
	/// False only when the mine strictly requires a skill the miner lacks; recomputed on every
	/// ShowStarted and checked again by startDig and digAnyway.
	/// </summary>
	private bool haveEnought = true;
	public GameObject flaskGo;
	public UILabel descriptionText;
	public UISprite specialIco;
	public GameObject[] newHovers;
	/// <summary>
	/// Pooled attention effect put on the heroic button; HideFinished returns it to the pool and
	/// clears the reference.
	/// </summary>
	private ButtonAttentioner attentioner;
	public GameObject canDigContent;
	public GameObject needWaitContent;
	public UILabel timeLabel;
	public UILabel unlockButtonText;
	public Transform crystalIco;
	public GameObject unlockButton;
	public GameObject waitButton;
	/// <summary>
	/// Gates Update; set when a heroic or timed-lock countdown is on screen and cleared once the
	/// lock has expired.
	/// </summary>
	private bool canUpdate;
	public TabContainer tabButonContainer;
	public SwitchingGuiContainer tabGuiSwitch;
	public Tab ingredientTab;
	public Tab descriptionTab;
	public Gui ingredientGui;
	public Gui descriptionGui;
	/// <summary>
	/// Set on each start click from the clicked object's tag, then passed on to the mine setup and
	/// to StartGame.
	/// </summary>
	private bool canHeroic;
	/// <summary>
	/// True when a Speed mine is entered without a usable pickaxe; startDig then only offers the
	/// equipment screen.
	/// </summary>
	private bool forcePickaxeNeed;
	/// <summary>
	/// Last crafting hint shown for each of the six equipment categories, so checkMagic does not
	/// repeat the same recipe for a category.
	/// </summary>
	private InventoryItemRecipe[] lastShowedBetterRecipeCrafting = new InventoryItemRecipe[6];
	private EquipmentItemData lastShowedEquipment;
	/// <summary>
	/// Counts consecutive calls that found the same equipment suggestion; checkMagic shows it only
	/// while this is below 2.
	/// </summary>
	private int equipmentCounter;
	/// <summary>
	/// Number of crafting hints given since the owned-recipe count last changed; capped at 3.
	/// </summary>
	private int recipeCraftedHint;
	private int recipeExperimentedHint;
	private InventoryItemRecipe lastShowedExperiment;
	/// <summary>
	/// Owned-recipe count when the last crafting hint was shown; a larger count re-enables the
	/// hints.
	/// </summary>
	private int ownedRecipesCount;

	public BoosterSelectScreen()
	{
	}

	/// <summary>
	/// Fills the three parallel booster tables. Their order must match the boosterSelects slots set
	/// up in the scene.
	/// </summary>
	static BoosterSelectScreen()
	{
		BoosterSelectScreen.textOnButtonSize = new Vector3(130f, 130f, 1f);
		BoosterSelectScreen.boosterSprites = new String[]
		{
			"menu-booster-firemagic",
			"menu-booster-magnet",
			"menu-booster-shield"
		};
		List<string> list = new List<string>();
		list.Add("fireMagic");
		list.Add("coinMagnet");
		list.Add("shield");
		BoosterSelectScreen.boosteNames = list;
		list = new List<string>();
		list.Add("Head start");
		list.Add("Coin magnet");
		list.Add("Shield");
		BoosterSelectScreen.ingameNames = list;
	}

	/// <summary>
	/// Both start buttons share startDig, which tells them apart by tag. The close, helper and wait
	/// buttons all route through hideClick.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(this.StartDigButton).onClick += this.startDig;
		UIEventListener.Get(this.playHeroicButton).onClick += this.startDig;
		UIEventListener.Get(this.hideButton).onClick += this.hideClick;
		UIEventListener.Get(this.hideButtonHelper).onClick += this.hideClick;
		UIEventListener.Get(this.waitButton).onClick += this.hideClick;
		UIEventListener.Get(this.unlockButton).onClick += delegate(GameObject go)
		{
			// The unlock button pays only while a countdown is running (canUpdate). On success the
			// lock panel is refreshed at once rather than on the next frame.
			if (this.canUpdate && InGameSerializedSingleton<MineManager>.Instance.unlockAndPay(InGameSerializedSingleton<MineManager>.Instance.selectedMineData, false))
			{
				this.updateTimeButtons();
			}
		};
		for (int i = 0; i < this.boosterSelects.Length; i++)
		{
			// Each booster slot handles its own clicks.
			UIEventListener.Get(this.boosterSelects[i].gameObject).onClick += this.boosterSelects[i].click;
		}
	}

	public override void ShowFinished()
	{
		base.ShowFinished();
		// Registers with the dialog manager only after the show animation ends; HideStarted
		// unregisters at the start of hiding.
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
	}

	/// <summary>
	/// Removes the three handlers that ShowStarted adds. Without this, every later show would add
	/// another copy and a hidden screen would keep reacting to leaderboard and social events.
	/// </summary>
	public override void HideStarted()
	{
		FunSingleton<GameController>.Instance.setMenu(string.Empty, false);
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		base.HideStarted();
		FunSingleton<LeaderboardControler>.Instance.startReloading -= this.ldbShowStart;
		FunSingleton<LeaderboardControler>.Instance.reloadComplete -= this.lddLoadComplete;
		InGameSerializedSingleton<OnlineFeatures>.Instance.dataLoadedChange -= this.socialDataChanged;
		ScreenGuiContainer.Instance.MainScreenInstance.checkBlickLetsDig(false);
	}

	/// <summary>
	/// Stops the pulsing background tween on the hide button and hands the heroic attention effect
	/// back to its pool. The reference is nulled so a later show cannot touch a pooled instance.
	/// </summary>
	public override void HideFinished()
	{
		base.HideFinished();
		if (this.hideButtonBgTween != null)
		{
			this.hideButtonBgTween.setBeforStartAndDisable();
		}
		if (this.attentioner != null)
		{
			this.attentioner.MarkAsPoolFree();
			this.attentioner = null;
		}
	}

	/// <summary>
	/// Closing through the dialog interface takes the same path as the close buttons, including the
	/// show-in-progress guard and the coin hand-back.
	/// </summary>
	public void DoClose()
	{
		this.hideClick(null);
	}

	private void hideClick(GameObject go)
	{
		// Clicks during the show animation are ignored, so a hide cannot overlap the opening.
		if (this.showInProgres)
		{
			return;
		}
		// Every booster slot gets putBackCoins before the screen hides, so cancelling goes through
		// each slot.
		for (int i = 0; i < this.boosterSelects.Length; i++)
		{
			this.boosterSelects[i].putBackCoins();
		}
		this.Hide();
	}

	/// <summary>
	/// Last gate before launching. It is reached from startDig with null, from the skill-warning
	/// dialog as its dig-anyway action and from the download prompt with this screen as argument.
	/// Skill, coins and energy are re-checked because the dialog callbacks skip startDig.
	/// </summary>
	private void digAnyway(object o)
	{
		if (!this.haveEnought)
		{
			return;
		}
		if (SpecialInvetory.Instance.CoinsCount < 0)
		{
			DialogGui.Instance.showNotEnought(DialogGui.notEnoughtType.Coins, new Action<object>(ScreenGuiContainer.Instance.getCoins), null, null);
			return;
		}
		if (!EnergyManagerWithBatteries.Instance.canStart())
		{
			BigDialog.instance.showRefill();
			return;
		}
		// An argument equal to this screen comes only from the download prompt below, so force is
		// true only on that retry.
		base.StartCoroutine(this.startMineCorutine(o == this));
	}

	/// <summary>
	/// Waits for MineManager.setBG to finish first. If canFinishSetBG is false afterwards, nothing
	/// else happens.
	/// </summary>
	private IEnumerator startMineCorutine(bool force)
	{
		yield return base.StartCoroutine(InGameSerializedSingleton<MineManager>.Instance.setBG(force));
		if (InGameSerializedSingleton<MineManager>.Instance.canFinishSetBG)
		{
			// Launches only when a background is selected and no sounds still need loading for the
			// mine.
			if (InGameSerializedSingleton<MineManager>.Instance.isBGSelected && !ParticlesPlayer.particlePlayer.needLoadSounds(InGameSerializedSingleton<MineManager>.Instance.selectedMineData))
			{
				InGameSerializedSingleton<MineManager>.Instance.setDatasBySelectedMine(this.canHeroic);
				// Booster slots 0, 1 and 2 map to the three setBoosters arguments in table order:
				// fire, magnet, shield.
				FunSingleton<Miner>.Instance.setBoosters(this.boosterSelects[0].data.selected, this.boosterSelects[1].data.selected, this.boosterSelects[2].data.selected);
				FunSingleton<GameController>.Instance.PrepareStart(false);
				// The screen is hidden and the temporary booster data cleared before StartGame
				// runs.
				this.Hide();
				ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.notVisible);
				for (int i = 0; i < this.boosterSelects.Length; i++)
				{
					this.boosterSelects[i].clearTemporaryData();
				}
				// The first StartGame argument is true only for a normal, non-heroic run of mine
				// index 0.
				FunSingleton<GameController>.Instance.StartGame(!this.canHeroic && InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == 0, true, false);
			}
			else if (!force)
			{
				DialogGui.Instance.showTextAndOneButtons(Language.Get("DOWNLOAD CONTENT"), false, Language.Get("content_downloaded_start_dig"), Language.Get("DOWNLOAD"), true, new Action<object>(this.digAnyway), this, true, 0f, false, false, -1);
			}
		}
		yield break;
	}

	/// <summary>
	/// Hides the screen, then opens a subscreen matching the suggestion from foundNeededItem. Null
	/// and equipment open the inventory, and a recipe opens crafting. Any other type only hides.
	/// </summary>
	private void goToEquipment(object o)
	{
		this.Hide();
		if (o == null || o is InventoryItemEquipment || o is EquipmentItemData)
		{
			ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory);
		}
		else if (o is InventoryItemRecipe)
		{
			// Crafting tab argument: -1 when the recipe is not yet known, 6 for special recipes,
			// else the result's category index. Example: a known recipe whose result is category 2
			// opens crafting with 2.
			int num = -1;
			InventoryItemRecipe inventoryItemRecipe = o as InventoryItemRecipe;
			if (inventoryItemRecipe.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_KNOWN)
			{
				if (inventoryItemRecipe is InventoryItemSpecialRecipe)
				{
					num = 6;
				}
				else
				{
					num = (int)inventoryItemRecipe.result.Category;
				}
			}
			ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting, new object[]
			{
				num
			});
		}
	}

	/// <summary>
	/// Pays to lift the heroic lock; the unlockAndPay result is not used. updateHeroicLocked reads
	/// the lock state again, so the button shows whether the payment worked.
	/// </summary>
	private void unlockLockedHeroic(object item)
	{
		InGameSerializedSingleton<MineManager>.Instance.unlockAndPay(InGameSerializedSingleton<MineManager>.Instance.selectedMineData, true);
		this.updateHeroicLocked();
	}

	/// <summary>
	/// Checks run in a fixed order and the first failure shows its dialog and returns. The order
	/// is: expired event mine, heroic stars, heroic timed lock, forced pickaxe, strictly required
	/// skill, crystals, coins, energy, then optional skill. Only the optional-skill dialog offers
	/// to dig anyway; reaching the end starts digging.
	/// </summary>
	private void startDig(GameObject go)
	{
		// Only an object tagged "Magic" starts a heroic run.
		this.canHeroic = (go.tag == "Magic");
		DataForMine selectedMineData = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
		// Mine indices below -99990 are checked against SpecialOfferManager; if it no longer
		// accepts the index, the player is told and the screen closes.
		if (selectedMineData.mineIndex < -99990 && !InGameSerializedSingleton<SpecialOfferManager>.Instance.isMineValid(selectedMineData.mineIndex))
		{
			DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("event_expired"), Language.Get("OK"), false, delegate(object o)
			{
				this.Hide();
			}, null, false, 0f, false, false, -1);
			return;
		}
		// Heroic runs need at least 4 stars on the mine.
		if (this.canHeroic && InGameSerializedSingleton<MineManager>.Instance.starsForMine(selectedMineData.name) < 4f)
		{
			DialogGui.Instance.showGainDialog(Language.Get("heroic_need_stars_title"), Language.Get("heroic_need_stars"), Language.Get("OK"), "menu-map-star", null, null, null, true, false);
			return;
		}
		if (this.canHeroic && !InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(selectedMineData, this.canHeroic))
		{
			// The countdown target is now plus the remaining lock time; the dialog's pay action
			// goes to unlockLockedHeroic with the cost from unlockCost.
			DateTime minUnlockTime = DateTime.Now.Add(InGameSerializedSingleton<MineManager>.Instance.getLockTime(selectedMineData));
			int num = InGameSerializedSingleton<MineManager>.Instance.unlockCost(selectedMineData, this.canHeroic);
			DialogGui.Instance.showWithMineAndCounterDialog(Language.Get("Mine_lock_title"), Language.Get("Mine_lock_time"), Language.Get("wait_button_text"), minUnlockTime, null, null, new Action<object>(this.unlockLockedHeroic), null, MinemapSetter.mineSpriteNames[(int)selectedMineData.mineType], "menu-map-lock-blue", num, 0);
			return;
		}
		if (this.forcePickaxeNeed)
		{
			DialogGui.Instance.showTextAndOneButtons(Language.Get("warning"), false, Language.Get("pickaxe_need_dialog"), Language.Get("goto_equip"), true, new Action<object>(this.goToEquipment), null, true, 0f, false, false, -1);
			return;
		}
		// haveEnought is false only for a required HEALTH or MAGIC limit set in ShowStarted. The
		// dialog passes no dig-anyway action, so the player can only go to the equipment screen.
		// Any other skill type returns without a dialog.
		if (!this.haveEnought)
		{
			if (selectedMineData.skillLimit != DataForMine.SkillNeeded.HEALTH)
			{
				if (selectedMineData.skillLimit == DataForMine.SkillNeeded.MAGIC)
				{
					DialogGui.Instance.showNotSkill(selectedMineData.skillLimit, AttributeManager.Instance.digMagic, selectedMineData.skillValue, new Action<object>(this.goToEquipment), null, BoosterSelectScreen.foundNeededItem(DataForMine.SkillNeeded.MAGIC), true);
				}
			}
			else
			{
				DialogGui.Instance.showNotSkill(selectedMineData.skillLimit, AttributeManager.Instance.digHealth, selectedMineData.skillValue, new Action<object>(this.goToEquipment), null, BoosterSelectScreen.foundNeededItem(DataForMine.SkillNeeded.HEALTH), true);
			}
			return;
		}
		// Negative balances block the start; a balance of zero passes.
		if (SpecialInvetory.Instance.DiamondsCount < 0)
		{
			DialogGui.Instance.showNotEnought(DialogGui.notEnoughtType.Crystals, new Action<object>(ScreenGuiContainer.Instance.getCrystals), null, null);
			return;
		}
		if (SpecialInvetory.Instance.CoinsCount < 0)
		{
			DialogGui.Instance.showNotEnought(DialogGui.notEnoughtType.Coins, new Action<object>(ScreenGuiContainer.Instance.getCoins), null, null);
			return;
		}
		if (!EnergyManagerWithBatteries.Instance.canStart())
		{
			BigDialog.instance.showRefill();
			return;
		}
		// An optional skill limit only warns. Example: MAGIC 15 needed with digMagic 12 shows the
		// dialog, and its second action lets the player dig anyway through digAnyway.
		if (!selectedMineData.required && selectedMineData.skillLimit != DataForMine.SkillNeeded.NOTHING)
		{
			if (selectedMineData.skillLimit != DataForMine.SkillNeeded.HEALTH)
			{
				if (selectedMineData.skillLimit == DataForMine.SkillNeeded.MAGIC && AttributeManager.Instance.digMagic < selectedMineData.skillValue)
				{
					DialogGui.Instance.showNotSkill(selectedMineData.skillLimit, AttributeManager.Instance.digMagic, selectedMineData.skillValue, new Action<object>(this.goToEquipment), new Action<object>(this.digAnyway), BoosterSelectScreen.foundNeededItem(DataForMine.SkillNeeded.MAGIC), false);
					return;
				}
			}
			else if (AttributeManager.Instance.digHealth < selectedMineData.skillValue)
			{
				DialogGui.Instance.showNotSkill(selectedMineData.skillLimit, AttributeManager.Instance.digHealth, selectedMineData.skillValue, new Action<object>(this.goToEquipment), new Action<object>(this.digAnyway), BoosterSelectScreen.foundNeededItem(DataForMine.SkillNeeded.HEALTH), false);
				return;
			}
		}
		this.digAnyway(null);
	}

	private void socialDataChanged()
	{
		this.ldbTable.UpdateContent();
	}

	/// <summary>
	/// obj is the booster index passed by showBoosterUnlocked in ShowStarted. The matching slot is
	/// selected and its unlock flag cleared so the announcement is not repeated. A non-int argument
	/// skips that part but still runs the pickaxe check.
	/// </summary>
	private void boosterUnlockedCallback(object obj)
	{
		if (obj is int)
		{
			int num = (int)obj;
			this.boosterSelects[num].click(base.gameObject);
			switch (num)
			{
			case 0:
				InGameSerializedSingleton<TutorialProgressManager>.Instance.isFireUnlocked = false;
				break;
			case 1:
				InGameSerializedSingleton<TutorialProgressManager>.Instance.isMagnetUnlocked = false;
				break;
			case 2:
				InGameSerializedSingleton<TutorialProgressManager>.Instance.isShieldUnlocked = false;
				break;
			}
		}
		// Past the second mine, a missing pickaxe or one with myHealth below 1 brings up the
		// warning and uploadLevel call.
		if (InGameSerializedSingleton<MineManager>.Instance.getMineNum(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex) > 2)
		{
			EquipmentItemData equippedItem = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
			if (equippedItem == null || equippedItem.myHealth < 1)
			{
				DialogGui.Instance.showTextAndOneButtons(Language.Get("warning"), false, Language.Get("tutorial_21"), Language.Get("OK"), false, null, null, false, 0f, false, false, -1);
				EgameStart.uploadLevel("10021");
			}
		}
	}

	public override void ShowStarted()
	{
		DataForMine selectedMineData = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
		// The -381 x threshold tells which tab layout is currently applied, so the 360-unit shift
		// happens once per layout change. Example: an ingredient tab at -561 is shifted to -201.
		// On the next show -201 is above -381, so it is not shifted again.
		if (selectedMineData.allowedIngredient.Count > 0)
		{
			this.ingredientTab.gameObject.SetActive(true);
			this.tabButonContainer.DefaultTab = this.ingredientTab;
			this.tabGuiSwitch.DefaultGui = this.ingredientGui;
			if (this.ingredientTab.transform.localPosition.x < -381f)
			{
				for (int i = 0; i < this.tabButonContainer.Tabs.Length; i++)
				{
					Vector3 localPosition = this.tabButonContainer.Tabs[i].transform.localPosition;
					localPosition.x += 360f;
					this.tabButonContainer.Tabs[i].transform.localPosition = localPosition;
				}
			}
		}
		else
		{
			this.ingredientTab.gameObject.SetActive(false);
			this.tabButonContainer.DefaultTab = this.descriptionTab;
			this.tabGuiSwitch.DefaultGui = this.descriptionGui;
			if (this.ingredientTab.transform.localPosition.x > -381f)
			{
				for (int j = 0; j < this.tabButonContainer.Tabs.Length; j++)
				{
					Vector3 localPosition2 = this.tabButonContainer.Tabs[j].transform.localPosition;
					localPosition2.x -= 360f;
					this.tabButonContainer.Tabs[j].transform.localPosition = localPosition2;
				}
			}
		}
		// Cleared first, then set again below only if a countdown is shown.
		this.canUpdate = false;
		FunSingleton<GameController>.Instance.setMenu("Booster select", false);
		// Only the first pending unlock is announced per show, in order fire, magnet, shield. Only
		// its "new" marker is shown.
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isFireUnlocked)
		{
			DialogGui.Instance.showBoosterUnlocked(Language.Get("booster_unlocked_fire_title"), Language.Get("booster_unlocked_fire_description"), new Action<object>(this.boosterUnlockedCallback), 0);
			for (int k = 0; k < this.newHovers.Length; k++)
			{
				this.newHovers[k].SetActive(k == 0);
			}
		}
		else if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isMagnetUnlocked)
		{
			DialogGui.Instance.showBoosterUnlocked(Language.Get("booster_unlocked_magnet_title"), Language.Get("booster_unlocked_magnet_description"), new Action<object>(this.boosterUnlockedCallback), 1);
			for (int l = 0; l < this.newHovers.Length; l++)
			{
				this.newHovers[l].SetActive(l == 1);
			}
		}
		else if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isShieldUnlocked)
		{
			DialogGui.Instance.showBoosterUnlocked(Language.Get("booster_unlocked_shield_title"), Language.Get("booster_unlocked_shield_description"), new Action<object>(this.boosterUnlockedCallback), 2);
			for (int m = 0; m < this.newHovers.Length; m++)
			{
				this.newHovers[m].SetActive(m == 2);
			}
		}
		else
		{
			for (int n = 0; n < this.newHovers.Length; n++)
			{
				this.newHovers[n].SetActive(false);
			}
		}
		// These subscriptions are paired with the removals in HideStarted.
		FunSingleton<LeaderboardControler>.Instance.startReloading += this.ldbShowStart;
		FunSingleton<LeaderboardControler>.Instance.reloadComplete += this.lddLoadComplete;
		InGameSerializedSingleton<OnlineFeatures>.Instance.dataLoadedChange += this.socialDataChanged;
		Vector3 localPosition3 = base.transform.localPosition;
		localPosition3.x = 0f;
		localPosition3.y = 0f;
		base.transform.localPosition = localPosition3;
		base.ShowStarted();
		ScreenGuiContainer.Instance.MainScreenInstance.checkBlickLetsDig(false);
		// Every show starts with all boosters deselected and their hover and coin display
		// refreshed.
		for (int num = 0; num < this.boosterSelects.Length; num++)
		{
			this.boosterSelects[num].data.selected = false;
			this.boosterSelects[num].updateHower();
			this.boosterSelects[num].changeCoins(true);
		}
		// Runs before the skill comparisons below read digMagic and digHealth from
		// AttributeManager.
		AttributeManager.Instance.setMinerAttributesForStartGame();
		this.mineQuest.preset();
		ScoreManager.Instance.presetForSelected();
		this.haveEnought = true;
		string text = Language.Get("DIG");
		// Only strictly required limits can clear haveEnought. Example: MAGIC 15 required with
		// digMagic 12 sets it false and the label shows TOO_LOW_SKILL with the skill name and 12.
		if (selectedMineData.required && selectedMineData.skillLimit != DataForMine.SkillNeeded.NOTHING)
		{
			if (selectedMineData.skillLimit != DataForMine.SkillNeeded.HEALTH)
			{
				if (selectedMineData.skillLimit == DataForMine.SkillNeeded.MAGIC)
				{
					this.haveEnought = (AttributeManager.Instance.digMagic >= selectedMineData.skillValue);
					if (!this.haveEnought)
					{
						text = string.Format(Language.Get("TOO_LOW_SKILL"), Language.Get("MAGIC"), AttributeManager.Instance.digMagic);
					}
				}
			}
			else
			{
				this.haveEnought = (AttributeManager.Instance.digHealth >= selectedMineData.skillValue);
				if (!this.haveEnought)
				{
					text = string.Format(Language.Get("TOO_LOW_SKILL"), Language.Get("HEALTH"), AttributeManager.Instance.digHealth);
				}
			}
		}
		// The icon shows for any non-Basic mine; its sprite is set only for Speed and UpUpUp, so
		// other types keep the previous sprite.
		this.specialIco.gameObject.SetActive(selectedMineData.mineSpecial != DataForMine.MineType.Basic);
		switch (selectedMineData.mineSpecial)
		{
		case DataForMine.MineType.Speed:
			this.specialIco.spriteName = MineItem.speedIcoName;
			break;
		case DataForMine.MineType.UpUpUp:
			this.specialIco.spriteName = MineItem.upupupIcoName;
			break;
		}
		this.specialIco.MakePixelPerfect();
		this.descriptionText.text = InGameSerializedSingleton<SpecialOfferManager>.Instance.getMineDesc(selectedMineData.mineIndex);
		// The label position is copied here and written back below. The red states centre it at x
		// 0, and for a normal button alignButtonTexts sets x again afterwards.
		Vector3 localPosition4 = this.buttonText.cachedTransform.localPosition;
		if (this.haveEnought)
		{
			this.buttonSprite.color = Color.white;
			this.buttonSprite.spriteName = DialogGui.bigButtonSpriteName;
			this.buttonText.color = Color.black;
			this.buttonText.effectStyle = UILabel.Effect.None;
			this.buttonText.cachedTransform.localScale = BoosterSelectScreen.textOnButtonSize;
		}
		else
		{
			localPosition4.x = 0f;
			this.buttonSprite.color = DialogGui.red;
			this.buttonSprite.spriteName = DialogGui.bigButtonSpriteNameNoColor;
			this.buttonText.color = Color.white;
			this.buttonText.effectStyle = UILabel.Effect.Shadow;
			this.buttonText.effectDistance = new Vector2(2f, 2f);
			this.buttonText.cachedTransform.localScale = DialogGui.recipeTextSize;
		}
		// flag marks a missing or broken pickaxe past mine 2. The warning dialog appears only past
		// mine 5 and when no dialog is already open. A Speed mine also turns the dig button red
		// and sets forcePickaxeNeed.
		bool flag = false;
		this.forcePickaxeNeed = false;
		if (InGameSerializedSingleton<MineManager>.Instance.getMineNum(selectedMineData.mineIndex) > 2)
		{
			EquipmentItemData equippedItem = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
			if (equippedItem == null || equippedItem.myHealth < 1)
			{
				if (InGameSerializedSingleton<MineManager>.Instance.getMineNum(selectedMineData.mineIndex) > 5 && !DialogGui.Instance.IsShowed)
				{
					DialogGui.Instance.showTextAndOneButtons(Language.Get("warning"), false, Language.Get("tutorial_21"), Language.Get("OK"), false, null, null, false, 0f, false, false, -1);
				}
				flag = true;
				if (selectedMineData.mineSpecial == DataForMine.MineType.Speed)
				{
					this.forcePickaxeNeed = true;
					localPosition4.x = 0f;
					this.buttonSprite.color = DialogGui.red;
					this.buttonSprite.spriteName = DialogGui.bigButtonSpriteNameNoColor;
					this.buttonText.color = Color.white;
					this.buttonText.effectStyle = UILabel.Effect.Shadow;
					this.buttonText.effectDistance = new Vector2(2f, 2f);
					this.buttonText.cachedTransform.localScale = DialogGui.recipeTextSize;
					text = Language.Get("pickaxe_need");
				}
			}
		}
		this.buttonText.cachedTransform.localPosition = localPosition4;
		this.buttonText.text = text;
		// The flask shows only on a normal dig button.
		this.flaskGo.SetActive(this.haveEnought && !this.forcePickaxeNeed);
		// A missing pickaxe makes the hide-button background pulse: a 0.5 s alpha tween from 1 to
		// 0, ping-ponging.
		if (flag)
		{
			this.hideButtonBgTween = TweenAlpha.Begin(this.hideButtonBG, 0.5f, 0f, 0f);
			this.hideButtonBgTween.from = 1f;
			this.hideButtonBgTween.alpha = 1f;
			this.hideButtonBgTween.style = UITweener.Style.PingPong;
		}
		else if (this.hideButtonBgTween != null)
		{
			this.hideButtonBgTween.setBeforStartAndDisable();
		}
		this.checkMagic();
		Vector3 localPosition5 = this.StartDigButton.transform.localPosition;
		// The heroic button appears only if MineManager allows it and the dig button is normal. It
		// has three looks: grey lock under 4 stars, battery icon when unlocked, and grey lock with
		// a running countdown while temporarily locked. The dig button moves to x -290 beside it,
		// or back to 0 when it is hidden.
		if (InGameSerializedSingleton<MineManager>.Instance.canShowHeroic(selectedMineData) && this.haveEnought && !this.forcePickaxeNeed)
		{
			if (InGameSerializedSingleton<MineManager>.Instance.starsForMine(selectedMineData.name) < 4f)
			{
				this.heroicButtonSprite.spriteName = DialogGui.bigButtonSpriteNameNoColor;
				this.heroicButtonSprite.color = ClanNameInserter.lightGrey;
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.heroicButtonIco, "menu-map-lock-blue", 1f);
				this.heroicLockTimeObject.SetActive(false);
			}
			else if (InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(selectedMineData, true))
			{
				this.heroicButtonSprite.spriteName = DialogGui.bigButtonSpriteName;
				this.heroicButtonSprite.color = Color.white;
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.heroicButtonIco, "menu-energy-battery-big", 1f);
				this.heroicLockTimeObject.SetActive(false);
				if (!InGameSerializedSingleton<MineManager>.Instance.anyheroicPlayed && this.haveEnought && !this.forcePickaxeNeed)
				{
					// The first time any heroic run is available, an attention effect is added
					// under the heroic button. Its base size is the button scale plus (20,14) and
					// its maximum size is that base plus (200,200).
					object obj = FunSingleton<GuiManager>.Instance.buttonAttentionerPrefab.InstantiateAsChildAtLocal(new Vector3(0f, 3f, -3f), Quaternion.identity, this.playHeroicButton.transform);
					this.attentioner = ((obj is ButtonAttentioner) ? ((ButtonAttentioner)obj) : null);
					this.attentioner.baseSize = this.heroicButtonSprite.cachedTransform.localScale + new Vector3(20f, 14f, 0f);
					this.attentioner.maxSize = this.attentioner.baseSize + new Vector3(200f, 200f, 0f);
				}
			}
			else
			{
				this.heroicButtonSprite.spriteName = DialogGui.bigButtonSpriteNameNoColor;
				this.heroicButtonSprite.color = ClanNameInserter.lightGrey;
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.heroicButtonIco, "menu-map-lock-blue", 1f);
				this.heroicLockTimeObject.SetActive(true);
				this.canUpdate = true;
				this.updateHeroicLocked();
			}
			this.playHeroicButton.SetActive(true);
			localPosition5.x = -290f;
		}
		else
		{
			this.playHeroicButton.SetActive(false);
			localPosition5.x = 0f;
		}
		if (this.haveEnought && !this.forcePickaxeNeed)
		{
			this.alignButtonTexts();
		}
		this.StartDigButton.transform.localPosition = localPosition5;
		this.canDigContent.SetActive(true);
		this.needWaitContent.SetActive(false);
		this.mineQuest.goldMineText.cachedTransform.localScale = DialogGui.smallTextSize;
		// A per-time lock swaps the dig panel for the wait panel and starts the countdown. It also
		// centres the unlock price text and crystal icon around 0. Example: text scale 30 ×
		// relative width 4 = 120, plus icon 40 and 30 gives 190; half is 95, so the text sits at
		// -95 and the icon at 95.
		if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime && !InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(selectedMineData, false))
		{
			this.canDigContent.SetActive(false);
			this.needWaitContent.SetActive(true);
			this.canUpdate = true;
			this.updateTimeButtons();
			this.unlockButtonText.text = string.Format(Language.Get("unlock_now"), InGameSerializedSingleton<MineManager>.Instance.unlockCost(selectedMineData, false));
			float num2 = Mathf.Ceil((this.unlockButtonText.cachedTransform.localScale.x * this.unlockButtonText.relativeSize.x + this.crystalIco.localScale.x + 30f) * 0.5f);
			Vector3 localPosition6 = this.unlockButtonText.cachedTransform.localPosition;
			localPosition6.x = -num2;
			this.unlockButtonText.cachedTransform.localPosition = localPosition6;
			localPosition6 = this.crystalIco.localPosition;
			localPosition6.x = num2;
			this.crystalIco.localPosition = localPosition6;
			this.mineQuest.goldMineText.cachedTransform.localScale = DialogGui.baseTextSize;
		}
	}

	/// <summary>
	/// Both start labels get one shared scale so they match. a is the wider relative width, and the
	/// scale shrinks to floor(280 / a) only when a × 130 exceeds 280. Example: a = 2.5 gives 325,
	/// so the scale becomes 112.
	/// </summary>
	private void alignButtonTexts()
	{
		float a = Mathf.Max(this.heroicButtonText.relativeSize.x, this.buttonText.relativeSize.x);
		Vector3 vector = BoosterSelectScreen.textOnButtonSize;
		float num = a * BoosterSelectScreen.textOnButtonSize.x;
		if (num > 280f)
		{
			vector.y = (vector.x = Mathf.Floor(280f / a));
		}
		this.buttonText.cachedTransform.localScale = vector;
		// Each label is shifted by a quarter of its unused width. Example: relative width 2.0 at
		// scale 112 uses 224, leaving 56, so x = round(60 - 14) = 46. A label filling all 280 sits
		// at 60.
		num = 280f - this.buttonText.relativeSize.x * vector.x;
		Vector3 localPosition = this.buttonText.cachedTransform.localPosition;
		localPosition.x = Mathf.Round(60f - num * 0.25f);
		this.buttonText.cachedTransform.localPosition = localPosition;
		this.heroicButtonText.cachedTransform.localScale = vector;
		num = 280f - this.heroicButtonText.relativeSize.x * vector.x;
		localPosition = this.heroicButtonText.cachedTransform.localPosition;
		localPosition.x = Mathf.Round(60f - num * 0.25f);
		this.heroicButtonText.cachedTransform.localPosition = localPosition;
	}

	/// <summary>
	/// Called each frame for level-limited mines, after a heroic unlock payment and when the locked
	/// heroic state is first shown. Once the lock ends it restores the active look and stops
	/// updates.
	/// </summary>
	private void updateHeroicLocked()
	{
		DataForMine selectedMineData = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
		if (InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(selectedMineData, true))
		{
			this.canUpdate = false;
			this.heroicButtonSprite.spriteName = DialogGui.bigButtonSpriteName;
			this.heroicButtonSprite.color = Color.white;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.heroicButtonIco, "menu-energy-battery-big", 1f);
			this.heroicLockTimeObject.SetActive(false);
		}
		else
		{
			TimeSpan lockTime = InGameSerializedSingleton<MineManager>.Instance.getLockTime(selectedMineData);
			// Uses the Hours and Minutes components of the remaining time. Example: 1 h 5 min 30 s
			// shows hours 1 and minutes 5 with the localised symbols.
			if (lockTime.TotalHours >= 1.0)
			{
				this.heroicLockTime.text = string.Format("{0:##0}{1} {2:##0}{3}", new object[]
				{
					lockTime.Hours,
					Language.Get("hour_symbol"),
					lockTime.Minutes,
					Language.Get("minutes_symbol")
				});
			}
			else if (lockTime.TotalMinutes >= 1.0)
			{
				this.heroicLockTime.text = string.Format("{0:##0}{1} {2:##0}{3}", new object[]
				{
					lockTime.Minutes,
					Language.Get("minutes_symbol"),
					lockTime.Seconds,
					Language.Get("seconds_symbol")
				});
			}
			else
			{
				// Under a minute the seconds are rounded up, so 12.3 s shows as 13.
				this.heroicLockTime.text = string.Format("{0:##0}{1}", Mathf.Ceil((float)lockTime.TotalSeconds), Language.Get("seconds_symbol"));
			}
		}
	}

	/// <summary>
	/// Drives the wait panel for per-time locks. When the lock has ended it restores the dig panel
	/// and the small quest text and stops updates.
	/// </summary>
	private void updateTimeButtons()
	{
		DataForMine selectedMineData = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
		if (InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(selectedMineData, false))
		{
			this.canUpdate = false;
			this.canDigContent.SetActive(true);
			this.needWaitContent.SetActive(false);
			this.mineQuest.goldMineText.cachedTransform.localScale = DialogGui.smallTextSize;
		}
		else
		{
			TimeSpan lockTime = InGameSerializedSingleton<MineManager>.Instance.getLockTime(selectedMineData);
			StringBuilder stringBuilder = new StringBuilder();
			if (lockTime.TotalHours >= 1.0)
			{
				// Hours come from the whole TotalHours, so 26 h 5 min shows 26 and 5. Each part
				// ends with a space, and seconds appear only under an hour. Example: 2 min 7 s
				// builds "2", minutes symbol, " 7", seconds symbol, then a trailing space.
				stringBuilder.Append(((int)lockTime.TotalHours).ToString("####0"));
				stringBuilder.Append(Language.Get("hour_symbol"));
				stringBuilder.Append(" ");
				stringBuilder.Append(lockTime.Minutes.ToString("####0"));
				stringBuilder.Append(Language.Get("minutes_symbol"));
				stringBuilder.Append(" ");
			}
			else
			{
				if (lockTime.TotalMinutes >= 1.0)
				{
					stringBuilder.Append(lockTime.Minutes.ToString("####0"));
					stringBuilder.Append(Language.Get("minutes_symbol"));
					stringBuilder.Append(" ");
				}
				stringBuilder.Append(lockTime.Seconds.ToString("####0"));
				stringBuilder.Append(Language.Get("seconds_symbol"));
				stringBuilder.Append(" ");
			}
			this.timeLabel.text = string.Format(Language.Get("wait_button_text"), stringBuilder);
		}
	}

	/// <summary>
	/// Returns the first suggestion that would raise the given skill, as EquipmentItemData or
	/// InventoryItemRecipe, matching the type checks in goToEquipment. HEALTH compares
	/// HealthModifier and every other skill MagicModifier. array holds the best modifier known per
	/// category, so each later stage suggests only items that beat everything recorded before it.
	/// Returns null when nothing qualifies.
	/// </summary>
	public static object foundNeededItem(DataForMine.SkillNeeded skill)
	{
		int currentLevel = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
		int[] array = new int[6];
		// Stage one: per category, owned equipment not on the market and allowed at the current
		// level that beats the equipped item. The first category with such an item returns it at
		// once.
		for (int i = 0; i < 6; i++)
		{
			EquipmentItemData equippedItem = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)i);
			List<EquipmentItemData> equipmentInCategory = EquipmentInventory.Instance.GetEquipmentInCategory((EquipmentInventory.CATEGORIES)i);
			EquipmentItemData equipmentItemData = null;
			int num = 0;
			if (equippedItem != null)
			{
				num = ((skill != DataForMine.SkillNeeded.HEALTH) ? equippedItem.MagicModifier : equippedItem.HealthModifier);
			}
			array[i] = num;
			for (int j = 0; j < equipmentInCategory.Count; j++)
			{
				if (equipmentInCategory[j].LevelLimit <= currentLevel && equipmentInCategory[j].onMarket != EquipmentItemData.MarketState.OnMarket)
				{
					int num2 = (skill != DataForMine.SkillNeeded.HEALTH) ? equipmentInCategory[j].MagicModifier : equipmentInCategory[j].HealthModifier;
					if (num2 > num)
					{
						num = num2;
						equipmentItemData = equipmentInCategory[j];
					}
				}
			}
			if (equipmentItemData != null)
			{
				return equipmentItemData;
			}
		}
		// Finished experiments only raise the per-category bests; they are never returned.
		for (int k = 0; k < 3; k++)
		{
			ExperimentProgressManager.ExperimentData experimentData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(k);
			if (experimentData != null && !experimentData.isExperiment)
			{
				InventoryItemRecipe recipe = experimentData.recipe;
				if (recipe.result.LevelLimit <= currentLevel)
				{
					if (array[(int)recipe.result.Category] < ((skill != DataForMine.SkillNeeded.HEALTH) ? recipe.result.MagicModifier : recipe.result.HealthModifier))
					{
						array[(int)recipe.result.Category] = ((skill != DataForMine.SkillNeeded.HEALTH) ? recipe.result.MagicModifier : recipe.result.HealthModifier);
					}
				}
			}
		}
		List<string> allOwnedItems = InventoryOfRecipes.Instance.GetAllOwnedItems();
		InventoryItemRecipe[] array2 = new InventoryItemRecipe[6];
		// A later owned recipe replaces an earlier one in its category only if it beats the best
		// already raised by the earlier one. The lowest category index with a candidate is
		// returned.
		for (int l = 0; l < allOwnedItems.Count; l++)
		{
			InventoryItemRecipe recipeByName = ResourcesManager.Instance.getRecipeByName(allOwnedItems[l]);
			if (recipeByName.result.LevelLimit <= currentLevel)
			{
				if (array[(int)recipeByName.result.Category] < ((skill != DataForMine.SkillNeeded.HEALTH) ? recipeByName.result.MagicModifier : recipeByName.result.HealthModifier))
				{
					array2[(int)recipeByName.result.Category] = recipeByName;
					array[(int)recipeByName.result.Category] = ((skill != DataForMine.SkillNeeded.HEALTH) ? recipeByName.result.MagicModifier : recipeByName.result.HealthModifier);
				}
			}
		}
		for (int m = 0; m < array2.Length; m++)
		{
			if (array2[m] != null)
			{
				return array2[m];
			}
		}
		// Running experiments also only raise the bests, so a recipe suggestion must beat what is
		// already being brewed.
		for (int n = 0; n < 3; n++)
		{
			ExperimentProgressManager.ExperimentData experimentData2 = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(n);
			if (experimentData2 != null && experimentData2.isExperiment)
			{
				InventoryItemRecipe recipe2 = experimentData2.recipe;
				if (recipe2.result.LevelLimit <= currentLevel)
				{
					if (array[(int)recipe2.result.Category] < ((skill != DataForMine.SkillNeeded.HEALTH) ? recipe2.result.MagicModifier : recipe2.result.HealthModifier))
					{
						array[(int)recipe2.result.Category] = ((skill != DataForMine.SkillNeeded.HEALTH) ? recipe2.result.MagicModifier : recipe2.result.HealthModifier);
					}
				}
			}
		}
		foreach (InventoryItemRecipe current in ResourcesManager.Instance.recipes.Values)
		{
			if (!(current is InventoryItemSpecialRecipe))
			{
				if (current.result.LevelLimit <= currentLevel)
				{
					if (array[(int)current.result.Category] < ((skill != DataForMine.SkillNeeded.HEALTH) ? current.result.MagicModifier : current.result.HealthModifier))
					{
						// Last stage: a non-special recipe not yet owned whose two ingredients are
						// both held, taken in the order of the recipes dictionary.
						if (InventoryOfItems.Instance.GetAmount(current.item1.name) > 0 && InventoryOfItems.Instance.GetAmount(current.item2.name) > 0 && !allOwnedItems.Contains(current.name))
						{
							return current;
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Shows at most one hint per call to a player weak in magic. It is skipped when a dialog is
	/// open, magic lasts over 3, the mine background is bg2 or later, or the mine already has a
	/// star. Priority: better equipment, then an owned recipe to craft, then an experiment whose
	/// ingredients are held.
	/// </summary>
	private void checkMagic()
	{
		if (DialogGui.Instance.IsShowed || AttributeManager.Instance.getMagicDuration(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.baseMagicDuration) > 3f)
		{
			return;
		}
		if (InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineBGType >= DataForMine.MineBG.bg2)
		{
			return;
		}
		if (InGameSerializedSingleton<MineManager>.Instance.starsForActualMine < 1f)
		{
			int currentLevel = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
			int[] array = new int[6];
			EquipmentItemData[] array2 = new EquipmentItemData[6];
			int[] array3 = new int[6];
			EquipmentItemData equipmentItemData = null;
			// Per category, array3 holds the best magic value (equipped or owned) and array2 the
			// owned item giving it, or null if the equipped item is best.
			for (int j = 0; j < 6; j++)
			{
				EquipmentItemData equippedItem = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)j);
				List<EquipmentItemData> equipmentInCategory = EquipmentInventory.Instance.GetEquipmentInCategory((EquipmentInventory.CATEGORIES)j);
				equipmentItemData = null;
				int num = 0;
				if (equippedItem != null)
				{
					num = equippedItem.MagicModifier;
				}
				array[j] = num;
				for (int k = 0; k < equipmentInCategory.Count; k++)
				{
					if (equipmentInCategory[k].LevelLimit <= currentLevel && equipmentInCategory[k].onMarket != EquipmentItemData.MarketState.OnMarket)
					{
						int magicModifier = equipmentInCategory[k].MagicModifier;
						if (magicModifier > num)
						{
							num = magicModifier;
							equipmentItemData = equipmentInCategory[k];
						}
					}
				}
				array2[j] = equipmentItemData;
				array3[j] = num;
				array[j] = num;
			}
			equipmentItemData = null;
			int num2 = 0;
			// Takes the category with the highest value. If that value comes from the equipped
			// item, array2 is null there and no equipment hint follows.
			for (int l = 0; l < 6; l++)
			{
				if (array3[l] > num2)
				{
					num2 = array3[l];
					equipmentItemData = array2[l];
				}
			}
			if (equipmentItemData != null)
			{
				// The same item found on consecutive calls counts up, so it is shown on counts 0
				// and 1 and then left out until a different item is found. Example: calls 1 and 2
				// show it; on call 3 the count is 2 and the recipe hints are tried.
				if (this.lastShowedEquipment != equipmentItemData)
				{
					this.equipmentCounter = 0;
				}
				else
				{
					this.equipmentCounter++;
				}
				if (this.equipmentCounter < 2)
				{
					this.lastShowedEquipment = equipmentItemData;
					DialogGui.Instance.showStruglingtypeOne(Language.Get("hint_gear_title"), Language.Get("hint_superdrill_longer_text"), string.Format(Language.Get("hint_gear_equip"), equipmentItemData.IngameName), Language.Get("hint_increase_magic"), Language.Get("OK"), equipmentItemData.SpriteName, EquipmentInventory.spriteScale[(int)equipmentItemData.Category] * 1.5f, null, null);
					return;
				}
			}
			for (int m = 0; m < 3; m++)
			{
				ExperimentProgressManager.ExperimentData experimentData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(m);
				if (experimentData != null && !experimentData.isExperiment)
				{
					InventoryItemRecipe recipe = experimentData.recipe;
					if (recipe.result.LevelLimit <= currentLevel)
					{
						if (array[(int)recipe.result.Category] < recipe.result.MagicModifier)
						{
							array[(int)recipe.result.Category] = recipe.result.MagicModifier;
						}
					}
				}
			}
			List<string> allOwnedItems = InventoryOfRecipes.Instance.GetAllOwnedItems();
			// Crafting hints run while fewer than 3 have been shown or more recipes are owned than
			// at the last hint.
			if (this.recipeCraftedHint < 3 || this.ownedRecipesCount < allOwnedItems.Count)
			{
				InventoryItemRecipe[] array4 = new InventoryItemRecipe[6];
				int[] array5 = new int[6];
				for (int n = 0; n < array5.Length; n++)
				{
					array5[n] = 0;
				}
				// array5 adds up how much each category's best improves. Example: best 5, recipe A
				// with 8 adds 3 and makes 8 the best; recipe B with 10 adds 2 more, so the gain is
				// 5 and B is the candidate.
				for (int num3 = 0; num3 < allOwnedItems.Count; num3++)
				{
					InventoryItemRecipe recipeByName = ResourcesManager.Instance.getRecipeByName(allOwnedItems[num3]);
					if (recipeByName.result.LevelLimit <= currentLevel)
					{
						if (array[(int)recipeByName.result.Category] < recipeByName.result.MagicModifier)
						{
							array4[(int)recipeByName.result.Category] = recipeByName;
							array5[(int)recipeByName.result.Category] += recipeByName.result.MagicModifier - array[(int)recipeByName.result.Category];
							array[(int)recipeByName.result.Category] = recipeByName.result.MagicModifier;
						}
					}
				}
				// Orders categories by falling gain, each time taking the largest and marking it
				// int.MinValue. Equal gains keep the lower index first.
				int[] array6 = new int[6];
				for (int num4 = 0; num4 < array6.Length; num4++)
				{
					int num5 = -1;
					int num6 = -1;
					for (int num7 = 0; num7 < array5.Length; num7++)
					{
						if (array5[num7] > num6)
						{
							num5 = num7;
							num6 = array5[num7];
						}
					}
					array6[num4] = num5;
					array5[num5] = int.MinValue;
				}
				for (int num8 = 0; num8 < array4.Length; num8++)
				{
					int num9 = array6[num8];
					if (array4[num9] != null)
					{
						// A category is skipped if its best recipe was the last one hinted for it.
						// A new candidate while the owned count changed restarts the count of 3.
						bool flag2 = true;
						if (this.lastShowedBetterRecipeCrafting[num9] != null)
						{
							if (this.lastShowedBetterRecipeCrafting[num9] == array4[num9])
							{
								flag2 = false;
							}
							else if (this.ownedRecipesCount != allOwnedItems.Count)
							{
								this.recipeCraftedHint = 0;
							}
						}
						else if (this.ownedRecipesCount != allOwnedItems.Count)
						{
							this.recipeCraftedHint = 0;
						}
						if (flag2 && this.recipeCraftedHint < 3)
						{
							this.recipeCraftedHint++;
							this.lastShowedBetterRecipeCrafting[num9] = array4[num9];
							this.ownedRecipesCount = allOwnedItems.Count;
							DialogGui.Instance.showStruglingtypeOne(Language.Get("hint_gear_title"), Language.Get("hint_superdrill_longer_text"), string.Format(Language.Get("hint_gear_craft"), Language.Get(array4[num9].result.IngameName)), Language.Get("hint_increase_magic"), Language.Get("OK"), array4[num9].result.SpriteName, EquipmentInventory.spriteScale[(int)array4[num9].result.Category] * 1.5f, null, null);
							return;
						}
					}
				}
			}
			// Running experiments raise the bests before the experiment hint is chosen.
			for (int num10 = 0; num10 < 3; num10++)
			{
				ExperimentProgressManager.ExperimentData experimentData2 = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(num10);
				if (experimentData2 != null && experimentData2.isExperiment)
				{
					InventoryItemRecipe recipe2 = experimentData2.recipe;
					if (recipe2.result.LevelLimit <= currentLevel)
					{
						if (array[(int)recipe2.result.Category] < recipe2.result.MagicModifier)
						{
							array[(int)recipe2.result.Category] = recipe2.result.MagicModifier;
						}
					}
				}
			}
			foreach (InventoryItemRecipe current in ResourcesManager.Instance.recipes.Values)
			{
				if (!(current is InventoryItemSpecialRecipe))
				{
					if (current.result.LevelLimit <= currentLevel)
					{
						if (array[(int)current.result.Category] < current.result.MagicModifier)
						{
							if ((InventoryOfItems.Instance.GetAmount(current.item1.name) > 0 && InventoryOfItems.Instance.GetAmount(current.item2.name) > 0) && !allOwnedItems.Contains(current.name))
							{
								// The same experiment hint is not shown twice in a row, but the
								// method still returns so no later recipe is considered.
								if (this.lastShowedExperiment != current)
								{
									this.lastShowedExperiment = current;
									DialogGui.Instance.showStruglingTwo(Language.Get("hint_gear_title"), Language.Get("hint_superdrill_longer_text"), string.Format(Language.Get("hint_gear_magic_experiment"), Language.Get(current.item1.IngameName), Language.Get(current.item2.IngameName)), current.item1.SpriteName, current.item2.SpriteName, Language.Get("OK"), null, null);
								}
								return;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The label reads "connecting" and shows only when the reload reports failure.
	/// </summary>
	private void ldbShowStart(bool ok)
	{
		this.connectionLabel.text = "connecting";
		this.connectionLabel.gameObject.SetActive(!ok);
	}

	private void lddLoadComplete(bool ok)
	{
		this.connectionLabel.text = "db_failed";
		// The label stays only if it was already visible and the load also failed; a successful
		// load refreshes the table if it is showing.
		this.connectionLabel.gameObject.SetActive(this.connectionLabel.gameObject.activeSelf && !ok);
		if (ok && this.ldbTable.IsShowed)
		{
			this.ldbTable.UpdateContent();
		}
	}

	/// <summary>
	/// Finds the slot by internal booster name, for example "shield" gives slot 2. Unknown names
	/// are logged and fall back to slot 0, so they credit the first booster.
	/// </summary>
	public void addFreeBooster(string boosterName, int count)
	{
		int num = 0;
		num = BoosterSelectScreen.boosteNames.FindIndex((string obj) => obj == boosterName);
		if (num == -1)
		{
			Debug.LogError(string.Format("booster name {0} not found - adding", boosterName));
			num = 0;
		}
		this.boosterSelects[num].addFreeUse(count);
	}

	/// <summary>
	/// Same lookup as addFreeBooster: unknown names log an error and return the display name at
	/// index 0.
	/// </summary>
	public string getIngameNameForBooster(string boosterName)
	{
		int num = 0;
		num = BoosterSelectScreen.boosteNames.FindIndex((string obj) => obj == boosterName);
		if (num == -1)
		{
			Debug.LogError(string.Format("booster name {0} not found - getSprite", boosterName));
			num = 0;
		}
		return BoosterSelectScreen.ingameNames[num];
	}

	/// <summary>
	/// Same lookup again: unknown names log an error and return the sprite at index 0.
	/// </summary>
	public string getSpriteNameForBooster(string boosterName)
	{
		int num = 0;
		num = BoosterSelectScreen.boosteNames.FindIndex((string obj) => obj == boosterName);
		if (num == -1)
		{
			Debug.LogError(string.Format("booster name {0} not found - getSprite", boosterName));
			num = 0;
		}
		return BoosterSelectScreen.boosterSprites[num];
	}

	/// <summary>
	/// Works only while a countdown is shown. Level-limited mines refresh the heroic lock and all
	/// other mines the timed lock, so the choice comes from mineLimitedType, not from which panel
	/// set canUpdate.
	/// </summary>
	private void Update()
	{
		if (!this.canUpdate)
		{
			return;
		}
		if (InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineLimitedType == DataForMine.MineLimitType.Level)
		{
			this.updateHeroicLocked();
		}
		else
		{
			this.updateTimeButtons();
		}
	}

	/// <summary>
	/// The IDialog members hand back the component's own transform and game object.
	/// </summary>
	Transform IDialog.transform
	{
		get
		{
			return base.transform;
		}
	}

	GameObject IDialog.gameObject
	{
		get
		{
			return base.gameObject;
		}
	}
}
