/*
 * Runs the tutorial overlay: a sliding hint box with optional item sprites, a swiping hand
 * (HandMover) and a tapping hand (HandTapper), all driven by coroutines that poll game screens and
 * tutorial state each frame. Outside code calls one of the public entry points. startTutorial
 * picks an in-mine lesson by mine number, showInMenu resumes the crafting walk-through from the
 * saved crafting state, and startFirstEquipment begins the gear lesson. In-mine lessons learn
 * about swipes through swipeRecognized, which sets bits in swipeMask and swipeTutorialMask; the
 * coroutines wait on those bits. The menu lessons form a chain (experiment, speed-up, crafting,
 * speed-up, equip, then the next mine), and each link starts the next with StartCoroutine. A link
 * restarts itself when the player leaves the screen it expects. A one-shot timer in Update
 * (waiting, waitInterval, waitCallback) delays the start of most chains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGameController : MonoBehaviour
{
	/// <summary>
	/// Swiping hand for the in-mine control lessons. It only animates while its allowed flag is
	/// true; updateBasePos and direction aim it.
	/// </summary>
	public HandMover hand;

	public GameObject downSwipeBG;

	public GameObject leftTip;

	public GameObject rightTip;

	public GameObject helpBox;

	/// <summary>
	/// Parent and position of this transform are switched between downAnchor, topAnchor and
	/// centerAnchor by showHintObject.
	/// </summary>
	public Transform helpBoxTransform;

	public GameObject menuHelpBG;

	public UILabel helpBoxText;

	public Transform downAnchor;

	public Transform topAnchor;

	public Transform centerAnchor;

	/// <summary>
	/// Base local Y of the hint box under downAnchor; the yOffset passed to showHintObject is added
	/// to it. topY below plays the same role under topAnchor.
	/// </summary>
	public float downY;

	public float topY;

	/// <summary>
	/// Enabled only while the crafting lesson waits for the first click in the menu, so that click
	/// hits this collider and not the menu behind it.
	/// </summary>
	public BoxCollider menuClickCollider;

	/// <summary>
	/// Pointing hand that taps a UI element. Every lesson calls stopTapping before pointing
	/// elsewhere, and startTapping is also called again on a hand that is already running.
	/// </summary>
	public HandTapper tappingHand;

	public GameObject tappingMsg;

	public TutorialHelperTrigger beforeTrigger;

	public TutorialHelperTrigger afterTrigger;

	/// <summary>
	/// Sprite slots beside the hint text. showHintObject fills the first N and hides the rest, so
	/// the array must hold at least as many slots as the longest sprite list in contenToDescript,
	/// which is three.
	/// </summary>
	public UISprite[] hintSprites;

	/// <summary>
	/// waiting, waitInterval and waitCallback form a one-shot delay serviced by Update. Set
	/// waitInterval and waitCallback, then set waiting to true; the callback runs once after the
	/// interval. Update only ticks while this GameObject is active, so every caller also activates
	/// it.
	/// </summary>
	private bool waiting;

	private float waitInterval;

	/// <summary>
	/// Kept so OnGameEnd can unsubscribe swipeRecognized from the same TapChecker that the lesson
	/// subscribed to.
	/// </summary>
	private TapChecker cachedTapcecker;

	/// <summary>
	/// Stone-line prefab that startTutorial4 places ahead of the miner, so that beforeTrigger fires
	/// on a "stone" collider and the drill hint appears.
	/// </summary>
	public GeneratedObject stoneLine;

	public GeneratorWithCustomConfigs generator;

	/// <summary>
	/// Maps a mine number, as returned by MineManager.getMineNum, to a hint: the text id becomes
	/// the key "tutorial_&lt;id&gt;", and the sprite names are shown beside it. A first sprite of
	/// "#" selects the stacked two-sprite layout in showHintObject. startTutorial treats a mine
	/// that has an entry as one that has a lesson.
	/// </summary>
	private Dictionary<int, DescriptContent> contenToDescript = new Dictionary<int, DescriptContent>
	{
		{
			2,
			new DescriptContent(3, new string[2] { "item-plastic", "item-wood" })
		},
		{
			5,
			new DescriptContent(24, new string[1] { "game-flask-mana" })
		},
		{
			6,
			new DescriptContent(25, new string[1] { "item-chest-wooden" })
		},
		{
			8,
			new DescriptContent(26, new string[1] { "game-mine" })
		},
		{
			10,
			new DescriptContent(27, new string[1] { "game-worm-head" })
		},
		{
			19,
			new DescriptContent(29, new string[1] { "game-dino" })
		},
		{
			17,
			new DescriptContent(30, new string[2] { "game-stoneblock-special-red", "game-bomb-special" })
		},
		{
			15,
			new DescriptContent(31, new string[1] { "game-oil" })
		},
		{
			18,
			new DescriptContent(33, new string[1] { "game-chainsaw" })
		},
		{
			20,
			new DescriptContent(34, new string[2] { "game-ice-left", "game-ice-right" })
		},
		{
			22,
			new DescriptContent(35, new string[1] { "game-spaceship" })
		},
		{
			25,
			new DescriptContent(28, new string[3] { "#", "game-crate", "game-drill-1" })
		},
		{
			26,
			new DescriptContent(36, new string[1] { "game-tutorial-spiders" })
		},
		{
			34,
			new DescriptContent(38, new string[1] { "game-stoneblock-quartz" })
		},
		{
			36,
			new DescriptContent(39, new string[1] { "game-poisoncloud" })
		},
		{
			39,
			new DescriptContent(40, new string[1] { "game-portal" })
		},
		{
			51,
			new DescriptContent(42, new string[1] { "game-root" })
		},
		{
			47,
			new DescriptContent(43, new string[1] { "game-haluc" })
		},
		{
			57,
			new DescriptContent(44, new string[1] { "game-lava" })
		},
		{
			42,
			new DescriptContent(45, new string[1] { "game-sliz" })
		},
		{
			64,
			new DescriptContent(65, new string[1] { "game-robot-head" })
		},
		{
			69,
			new DescriptContent(70, new string[2] { "game-laser-left", "game-laser-rec-right" })
		}
	};

	/// <summary>
	/// True once the drill swipe was performed in this dig. OnGameEnd copies it into
	/// TutorialProgressManager only if the mine was completed, so a failed dig shows the drill
	/// lesson again.
	/// </summary>
	private bool drillTutorialShowed;

	private Action waitCallback;

	/// <summary>
	/// Counts frames spent in step1WaitToTap's wait loop. The field is reset before that loop, so
	/// the "== 1" unfreeze there happens once per run.
	/// </summary>
	private int tutorial1TapCount;

	public AudioClip wrongControlAudio;

	/// <summary>
	/// Count of left or right swipes that touched the top zone at two or more points in mines past
	/// index 3. checkControl waits for two of these before it re-runs the swipe check.
	/// </summary>
	private int wrongSteps;

	/// <summary>
	/// Bit set of swipe directions seen: 1 left, 2 right, 4 down, 8 any other. canFinish requires
	/// bits 1 and 2, so setting the mask to 3 (or -1, all bits) lets the dig end without waiting on
	/// swipes.
	/// </summary>
	private int swipeMask;

	/// <summary>
	/// Same bits as swipeMask, but left and right are only recorded for swipes judged correct by
	/// swipeRecognized. Lessons reset it to 0 and wait for particular bits to appear.
	/// </summary>
	private int swipeTutorialMask;

	public UISprite helpboxBgSprite;

	/// <summary>
	/// Last slide tween of the hint box. Entry points disable it before hiding the box, so a
	/// running slide stops and its onFinished callback does not fire later.
	/// </summary>
	private TweenPosition tp;

	/// <summary>
	/// Public shortcut that drops every other tutorial visual and coroutine and only points the
	/// tapping hand at a world position. localMove is passed through to the hand as its offset, and
	/// the first tap is not simulated.
	/// </summary>
	public void startTapOnPosition(Vector3 globalPosition, Vector3 localMove)
	{
		menuClickCollider.enabled = false;
		if (tp != null)
		{
			tp.enabled = false;
		}
		helpBox.SetActive(false);
		hand.allowed = false;
		hand.hand.SetActive(false);
		// Must come before startTapping, since the hand is driven separately; stopping coroutines
		// here cancels any lesson that could otherwise move the hand again.
		StopAllCoroutines();
		tappingHand.startTapping(globalPosition, localMove, clickFirstTap: false);
		base.gameObject.SetActive(true);
	}

	public void stopHandTapping()
	{
		tappingHand.stopTapping();
	}

	/// <summary>
	/// Entry point from the menu. It reads the saved crafting state and schedules the matching link
	/// of the crafting chain after 0.1 s through the Update timer. When no crafting lesson is
	/// pending and fewer than two mines are finished, it schedules startNextMine instead.
	/// </summary>
	public void showInMenu()
	{
		downSwipeBG.SetActive(false);
		menuClickCollider.enabled = false;
		TutorialProgressManager.CraftingTutorialState craftingTutorialState = InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState;
		// The menu tutorial is switched off entirely once the crafting lesson is either untouched
		// or done and more than two mines are finished. Example: state finished with
		// getFinishedMine 3 hides the object; state finished with getFinishedMine 1 falls through
		// to the startNextMine branch.
		if ((craftingTutorialState == TutorialProgressManager.CraftingTutorialState.notStarted || craftingTutorialState == TutorialProgressManager.CraftingTutorialState.finished) && InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine > 2)
		{
			base.gameObject.SetActive(value: false);
			return;
		}
		if (tp != null)
		{
			tp.enabled = false;
		}
		helpBox.SetActive(value: false);
		hand.allowed = false;
		hand.hand.SetActive(value: false);
		StopAllCoroutines();
		// Each branch resumes the chain at the step matching the saved state, so reopening the
		// menu mid-lesson continues where the player left off. Only this first branch enables
		// menuClickCollider, because it alone waits for a bare click.
		if (craftingTutorialState == TutorialProgressManager.CraftingTutorialState.alreadyStarted)
		{
			waitInterval = 0.1f;
			waiting = true;
			menuClickCollider.enabled = true;
			waitCallback = delegate
			{
				StartCoroutine(waitForClickInMenu());
			};
		}
		else if (craftingTutorialState == TutorialProgressManager.CraftingTutorialState.experimentStarted)
		{
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = delegate
			{
				StartCoroutine(speedUPExperiment());
			};
		}
		else if (craftingTutorialState == TutorialProgressManager.CraftingTutorialState.experimentCollected)
		{
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = delegate
			{
				StartCoroutine(startCrafting());
			};
		}
		else if (craftingTutorialState == TutorialProgressManager.CraftingTutorialState.craftingStarted)
		{
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = delegate
			{
				StartCoroutine(speedUpCrafting());
			};
		}
		else if (craftingTutorialState == TutorialProgressManager.CraftingTutorialState.craftingCollected)
		{
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = delegate
			{
				StartCoroutine(equipGear(showFirstText: true, string.Empty));
			};
		}
		else if (craftingTutorialState == TutorialProgressManager.CraftingTutorialState.prefinish)
		{
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = delegate
			{
				StartCoroutine(prefinishCheck());
			};
		}
		else if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine < 2)
		{
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = delegate
			{
				StartCoroutine(startNextMine());
			};
		}
		base.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Shows the plastic/wood introduction (contenToDescript[2] sprites, key "tutorial_4") over a
	/// dimmed background once the missions panel stops animating. It waits for a fresh click, then
	/// starts the experiment lesson if the crafting state is still alreadyStarted.
	/// </summary>
	private IEnumerator waitForClickInMenu()
	{
		while (ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Missions.animationInProgress)
		{
			yield return null;
		}
		// -250 is passed to DialogBG.showForZ as its Z; hide() below removes it again after the
		// click.
		DialogBG.instance.showForZ(-250f);
		showHintObject(Language.Get("tutorial_4"), BoxPos.Center, menuBG: false, contenToDescript[2].sprites);
		EgameStart.uploadLevel("10004");
		// GetMouseButtonDown is true only on the frame of a press, so the first loop skips a press
		// that is still on its down frame and the second waits for a new one.
		while (Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		DialogBG.instance.hide();
		menuClickCollider.enabled = false;
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState == TutorialProgressManager.CraftingTutorialState.alreadyStarted)
		{
			StartCoroutine(startFirstExperiment());
		}
		else
		{
			hideHintObject(null);
		}
	}

	/// <summary>
	/// Guides the player to the crafting subscreen, then to its general (experiment) screen, then
	/// through putting plastic and wood into the two ingredient slots and pressing the try-it
	/// button. It polls until TutorialProgressManager reports experimentStarted, then hands over to
	/// speedUPExperiment. Leaving an expected screen re-enables the button that leads back to it
	/// and restarts this coroutine after 0.5 s.
	/// </summary>
	private IEnumerator startFirstExperiment()
	{
		while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
		{
			yield return null;
		}
		// Two extra frames after the booster screen closes give the subscreens a chance to settle
		// their IsShowed flags before they are read.
		yield return null;
		yield return null;
		// Navigation hints are skipped when the general screen is already open, so a restart from
		// within that screen goes straight to the ingredient step.
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.GeneralScreen.IsShowed)
		{
			showHintObject(Language.Get("tutorial_5"), BoxPos.Center, menuBG: true, null);
			EgameStart.uploadLevel("10005");
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
			{
				tappingHand.startTapping(InGameSerializedSingleton<TutorialProgressManager>.Instance.crafting.transform.position, new Vector3(25f, 20f, 0f), clickFirstTap: false);
			}
			// While waiting for the crafting subscreen, a booster screen or the mine gate dialog
			// can open on top. The booster case hides everything and restarts; the gate case
			// points at the dialog's close button until it closes, then restarts.
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
			{
				if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					StartCoroutine(startFirstExperiment());
					yield break;
				}
				// The gate dialog blocks the menu, so the hand is moved to its X button. The
				// lesson restarts one frame after the dialog closes so it re-reads which screen is
				// open.
				if (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					tappingHand.startTapping(InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.xButton.transform.position, Vector3.zero, clickFirstTap: false);
					while (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
					{
						yield return null;
					}
					tappingHand.stopTapping();
					yield return null;
					StartCoroutine(startFirstExperiment());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.GeneralScreen.IsShowed)
			{
				tappingHand.startTapping(ScreenGuiContainer.Instance.MainScreenInstance.toExperiment.transform.position, new Vector3(-45f, -45f, 0f), clickFirstTap: false);
			}
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.GeneralScreen.IsShowed)
			{
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
					StartCoroutine(startFirstExperiment());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		// The ingredient hint sits 50 units below the center anchor.
		showHintObject(Language.Get("tutorial_6"), BoxPos.Center, menuBG: true, -50f, null);
		EgameStart.uploadLevel("10006");
		// startMask records what the hand currently points at: 4 the plastic item, 5 the wood
		// item, 1 the try-it button, 2 ingredient slot 1, 3 ingredient slot 2, 0 nothing. The hand
		// is only restarted when the target changes or the hand has stopped, not every frame.
		int startMask = 0;
		while (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState != TutorialProgressManager.CraftingTutorialState.experimentStarted)
		{
			string plastIDIngridient = "plastic";
			string woodIDIngridient = "wood";
			ExperimentScreen experiment = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting;
			if (!experiment.showInProgres)
			{
				// With fewer than two items placed, plastic is pointed at first, then wood. An
				// item only counts if it is flagged toUse and its button collider is enabled, that
				// is, it can still be tapped.
				if (experiment.itemsInPosition < 2)
				{
					ExperimentInvetoryItem tmp = experiment.GuiContainer_ExperimentTablesInstance.getItemForName(plastIDIngridient);
					if (tmp != null && tmp.toUse && tmp.ButtonCollider.enabled)
					{
						if (startMask != 4 || !tappingHand.isStarted)
						{
							tappingHand.startTapping(tmp.transform.position, new Vector3(0f, 0f, 0f), clickFirstTap: false);
							startMask = 4;
						}
					}
					else
					{
						tmp = experiment.GuiContainer_ExperimentTablesInstance.getItemForName(woodIDIngridient);
						if (tmp != null && tmp.toUse && tmp.ButtonCollider.enabled)
						{
							if (startMask != 5 || !tappingHand.isStarted)
							{
								tappingHand.startTapping(tmp.transform.position, new Vector3(0f, 0f, 0f), clickFirstTap: false);
								startMask = 5;
							}
						}
						else
						{
							tappingHand.stopTapping();
							startMask = 0;
						}
					}
				}
				else if (experiment.TryItButtonCollider.enabled)
				{
					// The try-it button is only pointed at once its tween has stopped and the
					// tween's target Y is above zero. While it is moving, or tweening down, any
					// hand already running is stopped.
					if (experiment.tryItButtonTween != null && !experiment.tryItButtonTween.enabled && experiment.tryItButtonTween.to.y > 0f)
					{
						if (startMask != 1 || !tappingHand.isStarted)
						{
							tappingHand.startTapping(experiment.TryItButtonBG.transform.position, new Vector3(175f, 20f, 0f), clickFirstTap: false);
							startMask = 1;
						}
					}
					else if (tappingHand.isStarted)
					{
						startMask = 0;
						tappingHand.stopTapping();
					}
				}
				else if (experiment.ingredient1.TypedContent.name != plastIDIngridient && experiment.ingredient1.TypedContent.name != woodIDIngridient)
				{
					// When both items are placed but the try-it button is disabled, an ingredient
					// slot holds something other than plastic or wood. The hand then points at
					// that slot, slot 1 first, then slot 2, so the player can remove the wrong
					// item.
					if (startMask != 2 || !tappingHand.isStarted)
					{
						tappingHand.startTapping(experiment.ingredient1.transform.position, new Vector3(0f, 0f, 0f), clickFirstTap: false);
						startMask = 2;
					}
				}
				else if (experiment.ingredient2.TypedContent.name != plastIDIngridient && experiment.ingredient2.TypedContent.name != woodIDIngridient && (startMask != 3 || !tappingHand.isStarted))
				{
					tappingHand.startTapping(experiment.ingredient2.transform.position, new Vector3(0f, 0f, 0f), clickFirstTap: false);
					startMask = 3;
				}
			}
			// Checked every frame, independent of the branches above. Closing the general screen
			// re-enables whichever button reopens it: the crafting icon if the whole subscreen
			// closed, otherwise the experiment button.
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.GeneralScreen.IsShowed)
			{
				tappingHand.stopTapping();
				startMask = 0;
				hideHintObject(null);
				yield return new WaitForSeconds(0.5f);
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
				}
				else
				{
					InGameSerializedSingleton<TutorialProgressManager>.Instance.experimentButton.enabled = true;
				}
				StartCoroutine(startFirstExperiment());
				yield break;
			}
			yield return null;
		}
		tappingHand.stopTapping();
		StartCoroutine(speedUPExperiment());
	}

	/// <summary>
	/// Second link of the chain. It reopens crafting if needed, finds the slot holding the first
	/// experiment and opens its detail, and points at the collect button while the experiment still
	/// runs (tutorial_7). Once it stops, it points at collect again until the found screen appears
	/// (tutorial_8), then at the found screen's OK button until the state becomes
	/// experimentCollected. Leaving the detail or switching to another slot restarts it.
	/// </summary>
	private IEnumerator speedUPExperiment()
	{
		while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
		{
			yield return null;
		}
		yield return null;
		yield return new WaitForSeconds(0.2f);
		int mySlotID = 0;
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
		{
			tappingHand.startTapping(InGameSerializedSingleton<TutorialProgressManager>.Instance.crafting.transform.position, new Vector3(25f, 20f, 0f), clickFirstTap: false);
			showHintObject(Language.Get("tutorial_missed_7.0"), BoxPos.Center, menuBG: true, 0f, null);
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
			{
				if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					StartCoroutine(speedUPExperiment());
					yield break;
				}
				if (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					tappingHand.startTapping(InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.xButton.transform.position, Vector3.zero, clickFirstTap: false);
					while (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
					{
						yield return null;
					}
					tappingHand.stopTapping();
					yield return null;
					StartCoroutine(speedUPExperiment());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed)
		{
			showHintObject(Language.Get("tutorial_11"), BoxPos.Center, menuBG: true, 0f, null);
			EgameStart.uploadLevel("10011");
			// Searches slots 0 to 2 for the first one with a non-zero state that is flagged
			// isExperiment and isFirst.
			while (mySlotID < 3)
			{
				ExperimentProgressManager.ExperimentData experimentData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(mySlotID);
				if (experimentData.state != 0 && experimentData.isExperiment && experimentData.isFirst)
				{
					break;
				}
				mySlotID++;
			}
			bool tapStarted = false;
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed)
			{
				// The slot is pointed at once, after the crafting screen's show animation has
				// ended, so the hand lands on the slot's final position.
				if (!tapStarted && !ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.showInProgres)
				{
					tappingHand.startTapping(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.CraftingSlotsGui.Slots[mySlotID].transform.position, Vector3.zero, clickFirstTap: false);
					tapStarted = true;
				}
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
					StartCoroutine(speedUPExperiment());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		// From here on the lesson follows whichever slot the detail screen actually shows, which
		// may differ from the slot found above if the player opened another one.
		mySlotID = ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.slotId;
		ExperimentProgressManager.ExperimentData myData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(mySlotID);
		// Falls back to the pickaxe category when no experiment data exists for the slot; the
		// category only feeds the item name inserted into tutorial_9.
		EquipmentInventory.CATEGORIES myCategory = EquipmentInventory.CATEGORIES.PICKAXE;
		if (myData != null)
		{
			myCategory = myData.recipe.result.Category;
		}
		// Skipped when the experiment has already finished, for example on a restart after the
		// player collected it elsewhere.
		if (InGameSerializedSingleton<ExperimentProgressManager>.Instance.stillRun(mySlotID))
		{
			showHintObject(Language.Get("tutorial_7"), BoxPos.Center, menuBG: true, -150f, null);
			EgameStart.uploadLevel("10007");
			tappingHand.startTapping(ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.collectButton.transform.position, new Vector3(75f, 20f, 0f), clickFirstTap: false);
			while (InGameSerializedSingleton<ExperimentProgressManager>.Instance.stillRun(mySlotID))
			{
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed || ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.slotId != mySlotID)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
					}
					StartCoroutine(speedUPExperiment());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		showHintObject(Language.Get("tutorial_8"), BoxPos.Center, menuBG: true, -150f, null);
		EgameStart.uploadLevel("10008");
		tappingHand.startTapping(ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.collectButton.transform.position, new Vector3(100f, 20f, 0f), clickFirstTap: false);
		while (!ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.foundScreen.IsShowed)
		{
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed || ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.slotId != mySlotID)
			{
				tappingHand.stopTapping();
				hideHintObject(null);
				yield return new WaitForSeconds(0.5f);
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
				}
				StartCoroutine(speedUPExperiment());
				yield break;
			}
			yield return null;
		}
		tappingHand.stopTapping();
		bool sh = false;
		showHintObject(string.Format(Language.Get("tutorial_9"), Language.Get(EquipmentSelectionScreen.GetName(myCategory))), BoxPos.Center, menuBG: true, 330f, null);
		EgameStart.uploadLevel("10009");
		// sh makes the OK tap start once, on the first frame the found screen reports its OK
		// button in place.
		while (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState != TutorialProgressManager.CraftingTutorialState.experimentCollected)
		{
			if (!sh && ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.foundScreen.okOnPosition)
			{
				tappingHand.startTapping(ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.foundScreen.okButtonBg.transform.position, new Vector3(100f, 40f, 0f), clickFirstTap: false);
				sh = true;
			}
			yield return null;
		}
		tappingHand.stopTapping();
		StartCoroutine(startCrafting());
	}

	/// <summary>
	/// Third link. It opens crafting and then its recipes list, using the crafting icon and the
	/// unseen-recipes button, and points at the craft button of a craftable recipe until the state
	/// becomes craftingStarted. It then continues with speedUpCrafting, restarting itself when the
	/// recipes list is closed.
	/// </summary>
	private IEnumerator startCrafting()
	{
		while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.IsShowed)
		{
			tappingHand.startTapping(InGameSerializedSingleton<TutorialProgressManager>.Instance.crafting.transform.position, new Vector3(25f, 20f, 0f), clickFirstTap: false);
			showHintObject(Language.Get("tutorial_missed_10.0"), BoxPos.Center, menuBG: true, 200f, null);
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
			{
				if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					StartCoroutine(startCrafting());
					yield break;
				}
				if (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					tappingHand.startTapping(InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.xButton.transform.position, Vector3.zero, clickFirstTap: false);
					while (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
					{
						yield return null;
					}
					tappingHand.stopTapping();
					yield return null;
					StartCoroutine(startCrafting());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
			// Half a second lets the crafting subscreen finish opening before checking which inner
			// screen it landed on.
			yield return new WaitForSeconds(0.5f);
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.IsShowed)
			{
				tappingHand.startTapping(ScreenGuiContainer.Instance.MainScreenInstance.unseenRecipes.transform.position, new Vector3(-45f, -45f, 0f), clickFirstTap: false);
			}
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.IsShowed)
			{
				// The crafting button is enabled here so the player can actually open the recipes
				// list that the hand points to.
				InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingButton.enabled = true;
				while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.IsShowed)
				{
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
					{
						tappingHand.stopTapping();
						hideHintObject(null);
						yield return new WaitForSeconds(0.5f);
						InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
						StartCoroutine(startCrafting());
						yield break;
					}
					yield return null;
				}
			}
			tappingHand.stopTapping();
		}
		showHintObject(Language.Get("tutorial_10"), BoxPos.Down, menuBG: true, 194f, null);
		EgameStart.uploadLevel("10010");
		bool sh = false;
		// The recipe scan runs once per list build, after the list's show animation has finished.
		// sh is cleared when the pooled table empties, which causes a fresh scan the next time it
		// has items.
		while (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState != TutorialProgressManager.CraftingTutorialState.craftingStarted)
		{
			if (!sh && !ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.showInProgres)
			{
				List<IGuiContainable> allItems = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.filter.pooledTable.allItems;
				for (int j = 0; j < allItems.Count; j++)
				{
					// Entries that are not GuiRecipeCraftButton, or whose recipe cannot yet be
					// crafted, are passed over; startTapping is called for every craftable entry
					// found.
					if (allItems[j] != null && allItems[j] is GuiRecipeCraftButton)
					{
						GuiRecipeCraftButton guiRecipeCraftButton = allItems[j] as GuiRecipeCraftButton;
						if (guiRecipeCraftButton.TypedContent.CanBeCrafted())
						{
							tappingHand.startTapping(guiRecipeCraftButton.craftButtonBg.transform.position, Vector3.zero, clickFirstTap: false);
						}
					}
				}
				sh = true;
			}
			if (sh && ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.filter.pooledTable.allItems.Count < 1)
			{
				sh = false;
				tappingHand.stopTapping();
			}
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.Recipes.IsShowed)
			{
				tappingHand.stopTapping();
				hideHintObject(null);
				yield return new WaitForSeconds(0.5f);
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
				}
				else
				{
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingButton.enabled = true;
				}
				StartCoroutine(startCrafting());
				yield break;
			}
			yield return null;
		}
		tappingHand.stopTapping();
		StartCoroutine(speedUpCrafting());
	}

	/// <summary>
	/// Fourth link. It reopens crafting, opens the detail of the first crafting (non-experiment)
	/// slot, and points at the collect button while crafting runs (tutorial_12). After that it
	/// points at collect until the state becomes craftingCollected (tutorial_13), then starts
	/// equipGear with the generic opening text.
	/// </summary>
	private IEnumerator speedUpCrafting()
	{
		while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
		{
			tappingHand.startTapping(InGameSerializedSingleton<TutorialProgressManager>.Instance.crafting.transform.position, new Vector3(25f, 20f, 0f), clickFirstTap: false);
			showHintObject(Language.Get("tutorial_missed_11.0"), BoxPos.Center, menuBG: true, 0f, null);
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
			{
				if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					StartCoroutine(speedUpCrafting());
					yield break;
				}
				if (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					tappingHand.startTapping(InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.xButton.transform.position, Vector3.zero, clickFirstTap: false);
					while (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
					{
						yield return null;
					}
					tappingHand.stopTapping();
					yield return null;
					StartCoroutine(speedUpCrafting());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		// The detail screen may already be open but showing an experiment, so the slot search also
		// runs in that case. The search looks for state != 0, not isExperiment, and isFirst.
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed || ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.CraftingProgressSubscreen.Experiment)
		{
			int slot;
			for (slot = 0; slot < 3; slot++)
			{
				ExperimentProgressManager.ExperimentData experimentData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(slot);
				if (experimentData.state != 0 && !experimentData.isExperiment && experimentData.isFirst)
				{
					break;
				}
			}
			bool tapStarted = false;
			showHintObject(Language.Get("tutorial_11"), BoxPos.Center, menuBG: true, null);
			EgameStart.uploadLevel("10011");
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.IsShowed || ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.SwitchingContainer.ExperimentDetail.CraftingProgressSubscreen.Experiment)
			{
				if (!tapStarted && !ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.showInProgres)
				{
					tappingHand.startTapping(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.CraftingSlotsGui.Slots[slot].transform.position, Vector3.zero, clickFirstTap: false);
					tapStarted = true;
				}
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
					StartCoroutine(speedUpCrafting());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		// As in speedUPExperiment, the slot shown by the detail screen is tracked from here, and a
		// change of slot or a closed detail screen restarts the lesson.
		int mySlotId = ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.slotId;
		if (InGameSerializedSingleton<ExperimentProgressManager>.Instance.stillRun(mySlotId))
		{
			showHintObject(Language.Get("tutorial_12"), BoxPos.Center, menuBG: true, null);
			EgameStart.uploadLevel("10012");
			tappingHand.startTapping(ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.collectButton.transform.position, new Vector3(75f, 20f, 0f), clickFirstTap: false);
			while (InGameSerializedSingleton<ExperimentProgressManager>.Instance.stillRun(mySlotId))
			{
				if (!ExperimentSwitchingContainer.Instance.ExperimentDetail.IsShowed || ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.slotId != mySlotId)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
					}
					StartCoroutine(speedUpCrafting());
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		tappingHand.startTapping(ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.collectButton.transform.position, new Vector3(75f, 20f, 0f), clickFirstTap: false);
		showHintObject(Language.Get("tutorial_13"), BoxPos.Down, menuBG: true, 200f, null);
		EgameStart.uploadLevel("10013");
		while (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState != TutorialProgressManager.CraftingTutorialState.craftingCollected)
		{
			if (!ExperimentSwitchingContainer.Instance.ExperimentDetail.IsShowed || ExperimentSwitchingContainer.Instance.ExperimentDetail.CraftingProgressSubscreen.slotId != mySlotId)
			{
				tappingHand.stopTapping();
				hideHintObject(null);
				yield return new WaitForSeconds(0.5f);
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed)
				{
					InGameSerializedSingleton<TutorialProgressManager>.Instance.craftingIco.enabled = true;
				}
				StartCoroutine(speedUpCrafting());
				yield break;
			}
			yield return null;
		}
		tappingHand.stopTapping();
		StartCoroutine(equipGear(showFirstText: true, string.Empty));
	}

	/// <summary>
	/// Equip lesson. Step 1 opens the inventory and its main equipment screen (tutorial_14, or
	/// tutorial_gear_2 naming gearName when showFirstText is false and a name is given). Step 2
	/// points at the first highlighted equipment slot (tutorial_15). Step 3 asks for an unequipped
	/// item with a skill sum of at least 1 (tutorial_16). Step 4 points at the equip button
	/// (tutorial_17). Each step is skipped when its goal already holds. Failures restart the
	/// coroutine with the same arguments, and the end hands over to prefinishCheck.
	/// </summary>
	private IEnumerator equipGear(bool showFirstText, string gearName)
	{
		while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
		// The selection screen with more than one item already counts as progress past step 1, so
		// step 1 runs only when the inventory is closed, or when neither the main screen nor such
		// a selection screen is showing.
		if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed || (!EquipmentSwitchingContainer.Instance.MainEquipmentScreen.IsShowed && (!EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed || !EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)))
		{
			if (showFirstText || gearName == null || gearName.Length < 1)
			{
				showHintObject(Language.Get("tutorial_14"), BoxPos.Center, menuBG: true, null);
				EgameStart.uploadLevel("10014");
			}
			else
			{
				showHintObject(string.Format(Language.Get("tutorial_gear_2"), gearName), BoxPos.Down, menuBG: true, 194f, null);
			}
			while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed || !EquipmentSwitchingContainer.Instance.MainEquipmentScreen.IsShowed)
			{
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
				{
					tappingHand.startTapping(InGameSerializedSingleton<TutorialProgressManager>.Instance.equipment.transform.position, new Vector3(25f, 20f, 0f), clickFirstTap: false);
					while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
					{
						if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
						{
							tappingHand.stopTapping();
							hideHintObject(null);
							yield return new WaitForSeconds(0.5f);
							StartCoroutine(equipGear(showFirstText, gearName));
							yield break;
						}
						if (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
						{
							tappingHand.stopTapping();
							hideHintObject(null);
							tappingHand.startTapping(InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.xButton.transform.position, Vector3.zero, clickFirstTap: false);
							while (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
							{
								yield return null;
							}
							tappingHand.stopTapping();
							yield return null;
							StartCoroutine(equipGear(showFirstText, gearName));
							yield break;
						}
						yield return null;
					}
					tappingHand.stopTapping();
				}
				// A selection screen showing only one item is a dead end for the lesson, so the
				// hand points at its close button to get back to the main equipment screen.
				if (EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed && !EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)
				{
					tappingHand.startTapping(EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.XbuttonBG.transform.position, Vector3.zero, clickFirstTap: false);
				}
				// If the whole inventory closes here, the equipment icon is re-enabled and the
				// outer loop starts over by pointing at the equipment button again.
				while (!EquipmentSwitchingContainer.Instance.MainEquipmentScreen.IsShowed)
				{
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentIco.enabled = true;
						break;
					}
					yield return null;
				}
				tappingHand.stopTapping();
			}
			tappingHand.stopTapping();
		}
		if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed || !EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)
		{
			showHintObject(Language.Get("tutorial_15"), BoxPos.Down, menuBG: true, 196f, null);
			EgameStart.uploadLevel("10015");
			Transform item = null;
			// Slots are tried in a fixed order (pickaxe, helmet, clothes, magic, ring, lantern),
			// and the first one whose canBlick flag is set is chosen. When none is set, no hand is
			// shown but the lesson still waits.
			if (EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Pickaxe.canBlick)
			{
				item = EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Pickaxe.transform;
			}
			else if (EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Helmet.canBlick)
			{
				item = EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Helmet.transform;
			}
			else if (EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Clothes.canBlick)
			{
				item = EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Clothes.transform;
			}
			else if (EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Magic.canBlick)
			{
				item = EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Magic.transform;
			}
			else if (EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Ring.canBlick)
			{
				item = EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Ring.transform;
			}
			else if (EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Lantern.canBlick)
			{
				item = EquipmentSwitchingContainer.Instance.MainEquipmentScreen.Lantern.transform;
			}
			while (!EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed || !EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)
			{
				// item is cleared after the tap starts, so the hand is placed once, after the main
				// screen's show animation has finished.
				if (item != null && !EquipmentSwitchingContainer.Instance.MainEquipmentScreen.showInProgres)
				{
					tappingHand.startTapping(item.position, Vector3.zero, clickFirstTap: false);
					item = null;
				}
				if (!EquipmentSwitchingContainer.Instance.MainEquipmentScreen.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentIco.enabled = true;
					}
					StartCoroutine(equipGear(showFirstText, gearName));
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		// An item counts as a valid choice only when it is not already equipped and its
		// skillSumWithoutEffects is at least 1. For example, a selected item with skill sum 0
		// keeps this step active.
		if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.haveSelectedunEquipped || EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectedItem.skillSumWithoutEffects < 1)
		{
			showHintObject(string.Format(Language.Get("tutorial_16"), Language.Get(EquipmentSelectionScreen.GetNameSmall(EquipmentSwitchingContainer.Instance.EquipmentSelection.Category))), BoxPos.Down, menuBG: true, 194f, null);
			EgameStart.uploadLevel("10016");
			Transform betterItem = EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.getBetterItem;
			if (betterItem != null)
			{
				tappingHand.startTapping(betterItem.position, Vector3.zero, clickFirstTap: false);
			}
			// Besides being unequipped with positive skill, the selected item must also pass
			// canEquipSelected before the lesson moves on to the equip button.
			while (!EquipmentSwitchingContainer.Instance.EquipmentSelection.haveSelectedunEquipped || !EquipmentSwitchingContainer.Instance.EquipmentSelection.canEquipSelected || EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectedItem.skillSumWithoutEffects < 1)
			{
				if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed || !EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentIco.enabled = true;
					}
					StartCoroutine(equipGear(showFirstText, gearName));
					yield break;
				}
				yield return null;
			}
			tappingHand.stopTapping();
		}
		showHintObject(string.Format(Language.Get("tutorial_17"), Language.Get(EquipmentSelectionScreen.GetNameSmall(EquipmentSwitchingContainer.Instance.EquipmentSelection.Category))), BoxPos.Down, menuBG: true, 194f, null);
		EgameStart.uploadLevel("10017");
		tappingHand.startTapping(EquipmentSwitchingContainer.Instance.EquipmentSelection.EquipButton.transform.position, new Vector3(75f, 20f, 0f), clickFirstTap: false);
		// Casting the crafting state to int compares by its declared order. States ordered after
		// index 2 wait for prefinish to be reached; the others, such as the gear tutorial's run,
		// wait until the selection panel no longer lists more than one item.
		if ((int)InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState > 2)
		{
			while (InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState != TutorialProgressManager.CraftingTutorialState.prefinish)
			{
				if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed || !EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentIco.enabled = true;
					}
					StartCoroutine(equipGear(showFirstText, gearName));
					yield break;
				}
				// If the player changes the selection to an equipped or zero-skill item, the
				// lesson restarts without hiding the hint, so it returns to step 3.
				if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.haveSelectedunEquipped || EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectedItem.skillSumWithoutEffects < 1)
				{
					tappingHand.stopTapping();
					StartCoroutine(equipGear(showFirstText, gearName));
					yield break;
				}
				yield return null;
			}
		}
		else
		{
			while (EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectionPanel.haveMoreThenOneItem)
			{
				if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.IsShowed)
				{
					tappingHand.stopTapping();
					hideHintObject(null);
					yield return new WaitForSeconds(0.5f);
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.IsShowed)
					{
						InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentIco.enabled = true;
					}
					StartCoroutine(equipGear(showFirstText, gearName));
					yield break;
				}
				if (!EquipmentSwitchingContainer.Instance.EquipmentSelection.haveSelectedunEquipped || EquipmentSwitchingContainer.Instance.EquipmentSelection.SelectedItem.skillSumWithoutEffects < 1)
				{
					tappingHand.stopTapping();
					StartCoroutine(equipGear(showFirstText, gearName));
					yield break;
				}
				yield return null;
			}
			hideHintObject(null);
		}
		tappingHand.stopTapping();
		// Clearing waitForQuestFinished and allowing equipment here opens up the normal menu, and
		// setButtonShowed refreshes the bottom bar accordingly.
		InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished = false;
		InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentAllowed = true;
		ScreenGuiContainer.Instance.MainScreenInstance.BottomAnchorGui.setButtonShowed();
		StartCoroutine(prefinishCheck());
	}

	/// <summary>
	/// Runs startNextMine alongside a watch on the pickaxe. When the equipped pickaxe is missing or
	/// broken and the inventory holds a usable replacement, it stops the mine guidance and restarts
	/// equipGear. Replacement means one pickaxe with health above 0, or more than one pickaxe of
	/// any health. The equip lesson therefore comes back each time the pickaxe wears out.
	/// </summary>
	private IEnumerator prefinishCheck()
	{
		// The IEnumerator is kept in a local so StopCoroutine below can end exactly this
		// startNextMine run, which otherwise loops forever.
		IEnumerator findNewForMagic = startNextMine();
		StartCoroutine(findNewForMagic);
		EquipmentItemData pickAxe = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
		// tutorial_18 is only shown when a working pickaxe is equipped at the start; otherwise the
		// watch runs silently.
		if (pickAxe != null && pickAxe.myHealth > 0)
		{
			showHintObject(Language.Get("tutorial_18"), BoxPos.Down, menuBG: true, 194f, null);
			EgameStart.uploadLevel("10018");
		}
		bool isOK = true;
		while (isOK)
		{
			pickAxe = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
			if (pickAxe == null || pickAxe.myHealth < 1)
			{
				List<EquipmentItemData> equipmentInCategory = EquipmentInventory.Instance.GetEquipmentInCategory(EquipmentInventory.CATEGORIES.PICKAXE);
				if (equipmentInCategory != null && ((equipmentInCategory.Count == 1 && equipmentInCategory[0].myHealth > 0) || equipmentInCategory.Count > 1))
				{
					isOK = false;
				}
			}
			yield return null;
		}
		yield return null;
		StopCoroutine(findNewForMagic);
		tappingHand.stopTapping();
		StartCoroutine(equipGear(showFirstText: true, string.Empty));
	}

	/// <summary>
	/// Public entry for the gear lesson. It cancels every running lesson and any pending timer
	/// callback, starts gearTutorial with the given state, and unlocks equipment and its icon so
	/// the player can reach the inventory.
	/// </summary>
	public void startFirstEquipment(int state)
	{
		StopAllCoroutines();
		waiting = false;
		waitCallback = null;
		StartCoroutine(gearTutorial(state));
		InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentAllowed = true;
		InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentIco.enabled = true;
	}

	/// <summary>
	/// state picks how far into the chest sequence the lesson begins. 0 waits for the chest
	/// decision screen and points at its open button. Below 2, it also waits for the item-found
	/// screen and points at its OK button. Any higher state goes straight to equipGear once the
	/// main screen has finished appearing.
	/// </summary>
	private IEnumerator gearTutorial(int state)
	{
		if (state == 0)
		{
			while (!ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.IsShowed)
			{
				yield return null;
			}
			showHintObject(Language.Get("tutorial_gear_1"), BoxPos.Top, menuBG: true, null);
			while (ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.showInProgres)
			{
				yield return null;
			}
			tappingHand.startTapping(ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.UIButtom_Open.transform.position, new Vector3(120f, 15f, 0f), clickFirstTap: false);
			while (ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance.IsShowed)
			{
				yield return null;
			}
		}
		// The name of the megaquest equipment, if any, is passed on so equipGear can show
		// tutorial_gear_2 with it instead of the generic text.
		string gearName = string.Empty;
		EquipmentItemData megaquestEquipment = MissionManager.Instance.getMegaquestEquipment();
		if (megaquestEquipment != null)
		{
			gearName = megaquestEquipment.IngameName;
		}
		tappingHand.stopTapping();
		hideHintObject(null);
		if (state < 2)
		{
			while (!ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.IsShowed || ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.showInProgres)
			{
				yield return null;
			}
			// The OK button is only pointed at 2.5 s after the found screen has fully appeared.
			yield return new WaitForSeconds(2.5f);
			tappingHand.startTapping(ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.okButtonBg.transform.position, new Vector3(150f, 45f, 0f), clickFirstTap: false);
			while (ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.IsShowed)
			{
				yield return null;
			}
		}
		tappingHand.stopTapping();
		while (!ScreenGuiContainer.Instance.MainScreenInstance.IsShowed || ScreenGuiContainer.Instance.MainScreenInstance.showInProgres)
		{
			yield return null;
		}
		StartCoroutine(equipGear(showFirstText: false, gearName));
		yield return null;
	}

	/// <summary>
	/// Endless loop that guides the player from the main menu into the last unlocked mine. It
	/// points at the dig button until the mine map opens, then at that mine on the map and shows
	/// its number, and then at the dig button again. When the booster screen is open for that mine
	/// it points at start-dig, and when open for another mine at hide. Each pass also handles the
	/// missions panel and the gate dialog. It only ends when its owner stops it or
	/// StopAllCoroutines runs.
	/// </summary>
	private IEnumerator startNextMine()
	{
		yield return new WaitForSeconds(0.1f);
		bool selectShowed = false;
		DataForMine lastMine;
		while (true)
		{
			// While the missions panel is updating after a quest, the mine hints are held back so
			// they do not cover it.
			if (InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished && ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Missions.IsShowed)
			{
				if (selectShowed)
				{
					hideHintObject(null);
					selectShowed = false;
				}
				while (ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Missions.isMissionUpdating)
				{
					yield return null;
				}
			}
			if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed)
			{
				if (selectShowed)
				{
					hideHintObject(null);
					selectShowed = false;
				}
				// Waits until the dig button's TweenPosition exists and has stopped moving, so the
				// hand is placed on its resting position. This local tp is separate from the class
				// field.
				TweenPosition tp = ScreenGuiContainer.Instance.MainScreenInstance.DigMoreButton.GetComponent<TweenPosition>();
				while (tp == null || tp.enabled)
				{
					yield return null;
				}
				if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed)
				{
					tappingHand.startTapping(ScreenGuiContainer.Instance.MainScreenInstance.letsDigButtonBg.transform.position, new Vector3(-130f, 45f, 0f), clickFirstTap: false);
					// The hand follows the button's transform, keeping it on the button if the
					// button moves.
					tappingHand.registerTransformToFollow(ScreenGuiContainer.Instance.MainScreenInstance.letsDigButtonBg.transform);
					while (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed)
					{
						yield return null;
					}
				}
			}
			tappingHand.stopTapping();
			while (ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.showInProgres)
			{
				yield return null;
			}
			// The target is the last unlocked mine. getMineNum turns its index into the number
			// shown to the player plus one; for example, a result of 4 displays "5" in
			// tutorial_select_mine.
			lastMine = InGameSerializedSingleton<MineManager>.Instance.lastUnlockedMine;
			int lastMineNum = InGameSerializedSingleton<MineManager>.Instance.getMineNum(lastMine.mineIndex);
			bool checkMine = false;
			if (!ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
			{
				MinemapSetter mineMapSetter = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.StaticSubGuis[0] as MinemapSetter;
				if (!mineMapSetter.animHead)
				{
					// A mine on the map is only pointed at while the map's head marker is not
					// animating. minePositions are local to the MinemapSetter transform, which is
					// why startTappingInLocal is used.
					if (InGameSerializedSingleton<MineManager>.Instance.selectedMineName != lastMine.name)
					{
						Vector3 minePos = MinemapSetter.minePositions[lastMine.mineIndex];
						tappingHand.startTappingInLocal(minePos, mineMapSetter.transform, clickFirstTap: false);
						if (!selectShowed)
						{
							showHintObject(string.Format(Language.Get("tutorial_select_mine"), lastMineNum + 1), BoxPos.Down, menuBG: true, 194f, null);
							selectShowed = true;
						}
					}
					else
					{
						if (selectShowed)
						{
							hideHintObject(null);
							selectShowed = false;
						}
						tappingHand.startTapping(ScreenGuiContainer.Instance.MainScreenInstance.letsDigButtonBg.transform.position, new Vector3(-130f, 45f, 0f), clickFirstTap: false);
						tappingHand.registerTransformToFollow(ScreenGuiContainer.Instance.MainScreenInstance.letsDigButtonBg.transform);
						checkMine = true;
					}
				}
				while (mineMapSetter.animHead)
				{
					yield return null;
				}
				// Stays on this step until the booster screen opens, or until the map closes, the
				// gate dialog opens, or the player moves the selection off the target mine after
				// it was selected (checkMine).
				while (!ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					if (!ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed || (lastMine.name != InGameSerializedSingleton<MineManager>.Instance.selectedMineName && checkMine) || InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
					{
						break;
					}
					yield return null;
				}
			}
			tappingHand.stopTapping();
			// With the target mine selected, the booster screen belongs to it and the hand points
			// at start-dig. With another mine selected, the else branch points at the booster's
			// hide button instead.
			if (ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap.IsShowed && lastMine.name == InGameSerializedSingleton<MineManager>.Instance.selectedMineName)
			{
				if (selectShowed)
				{
					hideHintObject(null);
					selectShowed = false;
				}
				while (ScreenGuiContainer.Instance.BoosterScreen.showInProgres)
				{
					yield return null;
				}
				if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					tappingHand.startTapping(ScreenGuiContainer.Instance.BoosterScreen.StartDigButton.transform.position, new Vector3(100f, 45f, 0f), clickFirstTap: false);
					while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
					{
						yield return null;
					}
				}
				tappingHand.stopTapping();
				yield return null;
			}
			else
			{
				while (ScreenGuiContainer.Instance.BoosterScreen.showInProgres)
				{
					yield return null;
				}
				if (ScreenGuiContainer.Instance.BoosterScreen.IsShowed && lastMine.name != InGameSerializedSingleton<MineManager>.Instance.selectedMineName)
				{
					tappingHand.startTapping(ScreenGuiContainer.Instance.BoosterScreen.hideButton.transform.position, Vector3.zero, clickFirstTap: false);
					while (ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
					{
						yield return null;
					}
				}
			}
			tappingHand.stopTapping();
			if (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
			{
				if (selectShowed)
				{
					hideHintObject(null);
					selectShowed = false;
				}
				tappingHand.startTapping(InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.xButton.transform.position, Vector3.zero, clickFirstTap: false);
				while (InGameSerializedSingleton<MineManager>.Instance.mineGateDialog.gameObject.activeSelf)
				{
					yield return null;
				}
				tappingHand.stopTapping();
			}
		}
	}

	/// <summary>
	/// Entry point at the start of a dig. It resets all visuals, then chooses by mine number: mine
	/// 1 gets the swipe basics, mine 16 the speed hint, and mine 28 the upward hint. Mines listed
	/// in contenToDescript get their item hint. The drill lesson runs when a working pickaxe is
	/// equipped and the drill lesson was never completed, and always on mine 3. When no lesson
	/// applies, only the control re-check from checkControlsStart may keep the object active.
	/// </summary>
	public void startTutorial()
	{
		downSwipeBG.SetActive(value: false);
		beforeTrigger.gameObject.SetActive(value: false);
		beforeTrigger.triggerEnterCallback = null;
		tappingHand.stopTapping();
		menuClickCollider.enabled = false;
		drillTutorialShowed = false;
		// mineNum is the mine's number as ordered by MineManager, not its index; several later
		// checks use mineIndex instead.
		int mineNum = InGameSerializedSingleton<MineManager>.Instance.getMineNum(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex);
		swipeTutorialMask = 0;
		if (tp != null)
		{
			tp.enabled = false;
		}
		helpBox.SetActive(value: false);
		hand.allowed = false;
		hand.hand.SetActive(value: false);
		StopAllCoroutines();
		// flag means "show the drill lesson": a pickaxe with health of at least 1 is equipped and
		// TutorialProgressManager has not recorded the drill lesson as done.
		bool flag = false;
		EquipmentItemData equippedItem = EquipmentInventory.Instance.GetEquippedItem(EquipmentInventory.CATEGORIES.PICKAXE);
		flag = equippedItem != null && equippedItem.myHealth >= 1 && !InGameSerializedSingleton<TutorialProgressManager>.Instance.drillTutorialShowed;
		// Mines whose number the player has already passed get no lesson, unless the drill lesson
		// is still owed.
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine >= mineNum && !flag)
		{
			base.gameObject.SetActive(checkControlsStart());
			return;
		}
		// Mine 0 is left to the branches below. Other mines without a table entry, 16 or 28 get no
		// lesson once the drill lesson is done and flag is false.
		if (mineNum != 0 && !contenToDescript.ContainsKey(mineNum) && InGameSerializedSingleton<TutorialProgressManager>.Instance.drillTutorialShowed && mineNum != 28 && mineNum != 16 && !flag)
		{
			base.gameObject.SetActive(checkControlsStart());
			return;
		}
		if (mineNum == 1)
		{
			startTutorial1();
		}
		else if (mineNum == 16)
		{
			startSpeedTutorial();
		}
		else if (mineNum == 28)
		{
			startUpUpUpTutorial();
		}
		else
		{
			// Mine 3 has no table entry, so it reaches startTutorial4 only through this forced
			// flag.
			if (mineNum == 3)
			{
				flag = true;
			}
			// When a common hint starts without the drill lesson, checkControlsStart also arms the
			// control check. When the drill lesson runs, waitForDrill arms the check itself after
			// the down swipe.
			if (!tryStartCommonTutorial(mineNum) && !flag)
			{
				base.gameObject.SetActive(checkControlsStart());
				return;
			}
			else if (!flag)
			{
				checkControlsStart();
			}
			if (flag)
			{
				startTutorial4();
			}
		}
		base.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Called when a dig ends. It stops every lesson, detaches the swipe handler, hides the overlay
	/// and records the drill lesson as done if it was performed and the mine is now complete.
	/// </summary>
	public void OnGameEnd()
	{
		StopAllCoroutines();
		if (cachedTapcecker != null)
		{
			cachedTapcecker.OnNthSwipe -= swipeRecognized;
		}
		downSwipeBG.SetActive(value: false);
		base.gameObject.SetActive(value: false);
		if (drillTutorialShowed && InGameSerializedSingleton<MineManager>.Instance.isNowComplete)
		{
			InGameSerializedSingleton<TutorialProgressManager>.Instance.drillTutorialShowed = true;
		}
	}

	/// <summary>
	/// Shows the table hint for a listed mine and waits 0.1 s before waitForTapOnStart, which
	/// freezes the miner until the next click. Example: mine 2 maps to id 3, so the text key
	/// becomes "tutorial_3", shown centered with the plastic and wood sprites; every other mine's
	/// hint sits at the bottom. swipeMask 3 lets the dig finish without swipes.
	/// </summary>
	private bool tryStartCommonTutorial(int mineNum)
	{
		if (contenToDescript.ContainsKey(mineNum))
		{
			swipeMask = 3;
			showHintObject(Language.Get(contenToDescript[mineNum].id.ToString("'tutorial_'0")), (mineNum == 2) ? BoxPos.Center : BoxPos.Down, menuBG: false, contenToDescript[mineNum].sprites);
			waitInterval = 0.1f;
			waiting = true;
			waitCallback = waitForTapOnStart;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tells the game whether the dig may end. It is true when the tutorial is inactive; otherwise
	/// both the left (1) and right (2) bits of swipeMask must be set. Example: a mask of 5 (left
	/// and down) gives 5 &amp; 3 = 1, so false.
	/// </summary>
	public bool canFinish
	{
		get
		{
			if (!base.gameObject.activeSelf)
			{
				return true;
			}
			return (swipeMask & 3) == 3;
		}
	}

	/// <summary>
	/// Builds the drill hint by hand: the stone sprite and the drill sprite stacked at x 440 (y -45
	/// and 25), and a narrower 620 text width. The background height follows the same rule as in
	/// showHintObject.
	/// </summary>
	private void showTutorial4content()
	{
		showHintObject(Language.Get("tutorial_23"), BoxPos.Down, menuBG: false, null);
		EgameStart.uploadLevel("10023");
		hintSprites[0].gameObject.SetActive(value: true);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(hintSprites[0], "game-stoneblock 1", 0.5f);
		hintSprites[0].cachedTransform.localPosition = new Vector3(440f, -45f, -1f);
		hintSprites[1].gameObject.SetActive(value: true);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(hintSprites[1], "game-drill-1", 0.75f);
		hintSprites[1].cachedTransform.localPosition = new Vector3(440f, 25f, -1f);
		helpBoxText.lineWidth = 620;
		if (helpBoxText.relativeSize.y > 3f)
		{
			helpboxBgSprite.cachedTransform.localScale = new Vector3(900f, helpBoxText.relativeSize.y * 90f, 1f);
		}
		else
		{
			helpboxBgSprite.cachedTransform.localScale = new Vector3(900f, 260f, 1f);
		}
	}

	/// <summary>
	/// Drill lesson setup. It subscribes to swipes, places the stone line with the custom generator
	/// at map position (-2, 4), passing -2 and 2 to GeneratePrefabAt, and arms beforeTrigger. When
	/// the miner reaches a stone, beforMinerItem shows the hint and starts waitForDrill.
	/// </summary>
	private void startTutorial4()
	{
		cachedTapcecker = FunSingleton<Miner>.Instance.MinerTapChecker;
		cachedTapcecker.OnNthSwipe -= swipeRecognized;
		cachedTapcecker.OnNthSwipe += swipeRecognized;
		generator.helper.setGO(stoneLine);
		generator.GeneratePrefabAt(generator.helper, new MapPosition(-2, 4), -2, 2);
		beforeTrigger.gameObject.SetActive(value: true);
		beforeTrigger.triggerEnterCallback += beforMinerItem;
	}

	/// <summary>
	/// Only colliders tagged "stone" count. The trigger is disarmed and its callback removed first,
	/// so the hint is shown once.
	/// </summary>
	private void beforMinerItem(Collider obj)
	{
		if (obj.tag == "stone")
		{
			beforeTrigger.gameObject.SetActive(value: false);
			beforeTrigger.triggerEnterCallback -= beforMinerItem;
			showTutorial4content();
			showDrillHelp();
		}
	}

	private void showDrillHelp()
	{
		StartCoroutine(waitForDrill());
	}

	/// <summary>
	/// Shows an upward swipe hand 300 units below this transform and freezes the miner's vertical
	/// position. It waits for the down bit (4) from swipeRecognized or forceSwipeRecognized, then
	/// restores the constraints it saved, marks the drill lesson as performed for OnGameEnd, and
	/// arms the control check.
	/// </summary>
	private IEnumerator waitForDrill()
	{
		hand.direction = Vector2.up;
		hand.updateBasePos(base.transform, 0f, -300f, 600f);
		Rigidbody minerRigidbody = FunSingleton<Miner>.Instance.GetComponent<Rigidbody>();
		RigidbodyConstraints beforeConstrains = minerRigidbody.constraints;
		// OR-ing FreezePositionY into the saved constraints keeps every other frozen axis; the
		// saved value is restored unchanged afterwards.
		minerRigidbody.constraints = (beforeConstrains | RigidbodyConstraints.FreezePositionY);
		hand.startInterval = 1f;
		hand.allowed = true;
		swipeMask = 3;
		while ((swipeMask & 4) == 0)
		{
			yield return null;
		}
		minerRigidbody.constraints = beforeConstrains;
		// The hint is hidden and the lesson counted only if the hand was still running or
		// EgameStart's ExchangeInput is set.
		if (hand.allowed || EgameStart.Instance.ExchangeInput)
		{
			hand.allowed = false;
			drillTutorialShowed = true;
			hideHintObject(null);
		}
		checkControlsStart();
	}

	/// <summary>
	/// Speed-up hint with the "speed" sprite, shown centered; after 1 s, waitForTapOnStart waits
	/// for the click that dismisses it. startUpUpUpTutorial below does the same with tutorial_41
	/// and "icon_up".
	/// </summary>
	private void startSpeedTutorial()
	{
		cachedTapcecker = FunSingleton<Miner>.Instance.MinerTapChecker;
		cachedTapcecker.OnNthSwipe -= swipeRecognized;
		cachedTapcecker.OnNthSwipe += swipeRecognized;
		swipeMask = 3;
		showHintObject(Language.Get("tutorial_32"), BoxPos.Center, menuBG: false, new string[1] { "speed" });
		EgameStart.uploadLevel("10032");
		waitInterval = 1f;
		waiting = true;
		waitCallback = waitForTapOnStart;
	}

	private void startUpUpUpTutorial()
	{
		cachedTapcecker = FunSingleton<Miner>.Instance.MinerTapChecker;
		cachedTapcecker.OnNthSwipe -= swipeRecognized;
		cachedTapcecker.OnNthSwipe += swipeRecognized;
		swipeMask = 3;
		showHintObject(Language.Get("tutorial_41"), BoxPos.Center, menuBG: false, new string[1] { "icon_up" });
		waitInterval = 1f;
		waiting = true;
		waitCallback = waitForTapOnStart;
	}

	private void waitForTapOnStart()
	{
		StartCoroutine(waitForTap());
	}

	/// <summary>
	/// Holds the miner in place until the player clicks, so the hint can be read, then hides the
	/// hint and restores the saved constraints. The vertical freeze is skipped for mineIndex 3.
	/// After the click, mineIndex 6 continues with firstmagicCheck.
	/// </summary>
	private IEnumerator waitForTap()
	{
		Rigidbody minerRigidbody = FunSingleton<Miner>.Instance.GetComponent<Rigidbody>();
		RigidbodyConstraints beforeConstrains = minerRigidbody.constraints;
		if (InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex != 3)
		{
			minerRigidbody.constraints = (beforeConstrains | RigidbodyConstraints.FreezePositionY);
		}
		else
		{
			minerRigidbody.constraints = beforeConstrains;
		}
		// A press still on its down frame is skipped, so only a new click dismisses the hint.
		while (Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		hideHintObject(null);
		minerRigidbody.constraints = beforeConstrains;
		if (InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex == 6)
		{
			StartCoroutine(firstmagicCheck());
		}
	}

	/// <summary>
	/// First-mine lesson. Pausing is disabled and the tap checker is deactivated, so no digging
	/// input registers while tappingMsg is shown. After 1 s the timer runs showSwipeHelp, which
	/// re-enables both and teaches left and right swipes.
	/// </summary>
	private void startTutorial1()
	{
		InGameSerializedSingleton<TutorialProgressManager>.Instance.canPause = false;
		cachedTapcecker = FunSingleton<Miner>.Instance.MinerTapChecker;
		cachedTapcecker.OnNthSwipe -= swipeRecognized;
		cachedTapcecker.OnNthSwipe += swipeRecognized;
		cachedTapcecker.Deactivate();
		cachedTapcecker.canTooTop = false;
		EgameStart.uploadLevel("10001");
		tappingMsg.SetActive(value: true);
		waitInterval = 1f;
		waiting = true;
		waitCallback = showSwipeHelp;
	}

	/// <summary>
	/// Depth-driven swipe prompts. The tapping hand is shown at x 320, then -320, then 320 (y 1200
	/// under downAnchor, scale 2) as the dig passes 35, then 68, then the mine's full depth. Each
	/// prompt stops once the matching swipe bit arrives: 2 for the first and third, 1 for the
	/// second.
	/// </summary>
	private IEnumerator step1NotWaitToTap()
	{
		swipeMask |= 3;
		cachedTapcecker.swipeDirs.Clear();
		yield return new WaitForSeconds(0.25f);
		swipeTutorialMask = 0;
		cachedTapcecker.Activate();
		cachedTapcecker.swipeDirs.Clear();
		cachedTapcecker.canTooTop = false;
		int total = InGameSerializedSingleton<MineManager>.Instance.selectedMineData.getMineDepth;
		tappingHand.startTappingInLocal(new Vector3(320f, 1200f, 0f), downAnchor, clickFirstTap: true);
		tappingHand.gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
		while (InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig < 35f)
		{
			// Clearing swipeTutorialMask after stopping makes the next prompt wait for its own
			// swipe rather than one recorded earlier.
			if ((swipeTutorialMask & 2) != 0 && tappingHand.isStarted)
			{
				tappingHand.stopTapping();
				swipeTutorialMask = 0;
			}
			yield return null;
		}
		tappingHand.startTappingInLocal(new Vector3(-320f, 1200f, 0f), downAnchor, clickFirstTap: true);
		tappingHand.gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
		while (InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig < 68f)
		{
			if ((swipeTutorialMask & 1) != 0 && tappingHand.isStarted)
			{
				tappingHand.stopTapping();
				swipeTutorialMask = 0;
			}
			yield return null;
		}
		tappingHand.startTappingInLocal(new Vector3(320f, 1200f, 0f), downAnchor, clickFirstTap: true);
		tappingHand.gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
		while (InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig < (float)total)
		{
			if ((swipeTutorialMask & 2) != 0 && tappingHand.isStarted)
			{
				tappingHand.stopTapping();
				swipeTutorialMask = 0;
			}
			yield return null;
		}
		tappingHand.stopTapping();
	}

	private void showSwipeHelp()
	{
		StartCoroutine(step1WaitToTap());
	}

	/// <summary>
	/// Waits until a gem set is both in use and collected, then shows the magic hint with the flask
	/// sprite (table entry 5). It sets swipeMask to -1, all bits, so canFinish holds, and switches
	/// off EnergyManagerWithBatteries.tutorialImortality. The hint closes 0.1 s after Collected
	/// turns false.
	/// </summary>
	private IEnumerator firstmagicCheck()
	{
		while (!FunSingleton<GemSetManager>.Instance.inUse || !FunSingleton<GemSetManager>.Instance.Collected)
		{
			yield return null;
		}
		hand.allowed = false;
		waiting = false;
		swipeMask = -1;
		showHintObject(Language.Get("tutorial_22"), BoxPos.Down, menuBG: false, contenToDescript[5].sprites);
		EgameStart.uploadLevel("10022");
		EnergyManagerWithBatteries.Instance.tutorialImortality = false;
		while (FunSingleton<GemSetManager>.Instance.Collected)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		hideHintObject(null);
	}

	/// <summary>
	/// Arms the recurring control check. It returns false for time-limited mines, for mines with
	/// index above 5, and once more than 5 mines are finished. It returns true otherwise. When this
	/// object is inactive, the check is deferred through the 0.5 s timer, which only ticks after
	/// the caller activates the object with this return value.
	/// </summary>
	private bool checkControlsStart()
	{
		DataForMine selectedMineData = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
		if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime)
		{
			return false;
		}
		if (selectedMineData.mineIndex > 5)
		{
			return false;
		}
		if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine > 5)
		{
			return false;
		}
		swipeMask = 3;
		cachedTapcecker = FunSingleton<Miner>.Instance.MinerTapChecker;
		cachedTapcecker.OnNthSwipe -= swipeRecognized;
		cachedTapcecker.OnNthSwipe += swipeRecognized;
		if (!base.gameObject.activeSelf)
		{
			waitInterval = 0.5f;
			waiting = true;
			waitCallback = controlCheckStarter;
		}
		else
		{
			StartCoroutine(checkControl(selectedMineData.mineIndex < 2));
		}
		return true;
	}

	private void controlCheckStarter()
	{
		StartCoroutine(checkControl(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex < 2));
	}

	/// <summary>
	/// Re-teaches the controls after repeated bad swipes. It waits for the start timer to finish
	/// and for the hint box to have been hidden at a 0.5 s check. Then it repeatedly waits for two
	/// wrong swipes plus a hit, or two wrong swipes alone when force is set, and then waits for a
	/// correct left and a correct right swipe.
	/// </summary>
	private IEnumerator checkControl(bool force)
	{
		while (waiting)
		{
			yield return null;
		}
		bool anyShowed = true;
		while (anyShowed)
		{
			yield return new WaitForSeconds(0.5f);
			anyShowed = helpBox.activeSelf;
			while (helpBox.activeSelf)
			{
				yield return null;
			}
		}
		wrongSteps = 0;
		while (true)
		{
			// Checked every 0.3 s. Two wrong swipes without a hit are knocked back to one, so a
			// further wrong swipe is needed after the hit. Example: wrongSteps 2, no hit, force
			// false: set to 1, keep waiting.
			while (wrongSteps < 2 || (!EnergyManagerWithBatteries.Instance.anyHitAfterTutorial && !force))
			{
				if (wrongSteps > 1)
				{
					wrongSteps = 1;
				}
				yield return new WaitForSeconds(0.3f);
			}
			swipeTutorialMask = 0;
			hand.updateBasePos(downAnchor, -150f, 230f, 300f);
			hand.direction = Vector2.right;
			hand.startInterval = 1f;
			hand.allowed = true;
			downSwipeBG.SetActive(value: true);
			if ((swipeTutorialMask & 3) < 3)
			{
				if ((swipeTutorialMask & 1) == 0)
				{
					while ((swipeTutorialMask & 1) == 0)
					{
						yield return null;
					}
					// The hand is moved for the right swipe only when that swipe has not happened
					// yet and EgameStart's ExchangeInput is off.
					if ((swipeTutorialMask & 2) == 0 && !EgameStart.Instance.ExchangeInput)
					{
						hand.updateBasePos(downAnchor, 150f, 230f, 300f);
						hand.direction = -Vector2.right;
					}
				}
				while ((swipeTutorialMask & 3) < 3)
				{
					yield return null;
				}
				hand.allowed = false;
				downSwipeBG.SetActive(value: false);
				hideHintObject(null);
			}
			// Both counters are reset so the next round needs two new wrong swipes and a new hit.
			wrongSteps = 0;
			EnergyManagerWithBatteries.Instance.anyHitAfterTutorial = false;
		}
	}

	/// <summary>
	/// Swipe lesson for the first mine. The miner is frozen vertically, the hint is hidden, pausing
	/// is allowed again and the swipe queue is cleared. After 0.25 s the hand is aimed with
	/// rightTip, and the lesson waits for a correct right swipe (bit 2). If no correct left swipe
	/// (bit 1) has been seen yet, it then moves the hand to the other side with leftTip and waits
	/// for it. Finally it reports the tutorial as over.
	/// </summary>
	private IEnumerator step1WaitToTap()
	{
		swipeMask |= 3;
		Rigidbody minerRigidbody = FunSingleton<Miner>.Instance.GetComponent<Rigidbody>();
		RigidbodyConstraints beforeConstrains = minerRigidbody.constraints;
		minerRigidbody.constraints = (beforeConstrains | RigidbodyConstraints.FreezePositionY);
		hideHintObject(null);
		InGameSerializedSingleton<TutorialProgressManager>.Instance.canPause = true;
		// swipeDirs is cleared both before and after the 0.25 s pause, so swipes made before the
		// hand appears are not counted.
		cachedTapcecker.swipeDirs.Clear();
		yield return new WaitForSeconds(0.25f);
		swipeTutorialMask = 0;
		hand.updateBasePos(downAnchor, 150f, 230f, 300f);
		hand.direction = -Vector2.right;
		hand.startInterval = 1f;
		hand.allowed = true;
		downSwipeBG.SetActive(value: true);
		EgameStart.uploadLevel("10001");
		cachedTapcecker.Activate();
		cachedTapcecker.swipeDirs.Clear();
		cachedTapcecker.canTooTop = true;
		rightTip.SetActive(value: true);
		tutorial1TapCount = 0;
		while ((swipeTutorialMask & 2) == 0)
		{
			tutorial1TapCount++;
			// The vertical freeze is lifted on the first frame of this wait loop, once the hand
			// and tip are in place.
			if (tutorial1TapCount == 1)
			{
				minerRigidbody.constraints = beforeConstrains;
				cachedTapcecker.canTooTop = true;
			}
			yield return null;
		}
		if ((swipeTutorialMask & 1) == 0)
		{
			hand.updateBasePos(downAnchor, -150f, 230f, 300f);
			leftTip.SetActive(value: true);
			rightTip.SetActive(value: false);
			hand.direction = Vector2.right;
		}
		while ((swipeTutorialMask & 3) < 3)
		{
			yield return null;
		}
		leftTip.SetActive(value: false);
		hand.allowed = false;
		downSwipeBG.SetActive(value: false);
		hideHintObject(null);
		EgameStart.uploadEvent("Tutorial1Over");
	}

	/// <summary>
	/// Subscribed to TapChecker.OnNthSwipe. The direction comes from the tap checker's swipeDirs
	/// via Peek, not from the InputSession. Left and right swipes are judged by how many of the
	/// three tooTop flags are set. Fewer than two, or any swipe in mines with index 3 or lower,
	/// counts as correct in swipeTutorialMask; otherwise wrongSteps rises. swipeMask records every
	/// swipe regardless.
	/// </summary>
	private void swipeRecognized(InputSession swipe)
	{
		if (cachedTapcecker.swipeDirs.Count <= 0)
		{
			return;
		}
		TapChecker.SwipeMainDirection swipeMainDirection = cachedTapcecker.swipeDirs.Peek();
		if (swipeMainDirection == TapChecker.SwipeMainDirection.LEFT)
		{
			int num = 0;
			if (swipe.tooTopStart)
			{
				num++;
			}
			if (swipe.tooTopRelease)
			{
				num++;
			}
			if (swipe.tooTopDuring)
			{
				num++;
			}
			// Example: a left swipe with tooTopStart and tooTopDuring set (count 2) in mineIndex 5
			// adds 1 to wrongSteps. The same swipe in mineIndex 3 sets bit 1 of swipeTutorialMask.
			// Both cases set bit 1 of swipeMask.
			if (num < 2 || InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex <= 3)
			{
				swipeTutorialMask |= 1;
			}
			else
			{
				wrongSteps++;
			}
			swipeMask |= 1;
		}
		else if (swipeMainDirection == TapChecker.SwipeMainDirection.RIGHT)
		{
			int num2 = 0;
			if (swipe.tooTopStart)
			{
				num2++;
			}
			if (swipe.tooTopRelease)
			{
				num2++;
			}
			if (swipe.tooTopDuring)
			{
				num2++;
			}
			if (num2 < 2 || InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex <= 3)
			{
				swipeTutorialMask |= 2;
			}
			else
			{
				wrongSteps++;
			}
			swipeMask |= 2;
		}
		else if (swipeMainDirection == TapChecker.SwipeMainDirection.DOWN)
		{
			swipeTutorialMask |= 4;
			swipeMask |= 4;
		}
		else
		{
			// Any other direction (the enum value besides LEFT, RIGHT and DOWN) sets bit 8 in both
			// masks.
			swipeTutorialMask |= 8;
			swipeMask |= 8;
		}
	}

	/// <summary>
	/// Lets outside code mark swipe bits as done; for example, mask 4 completes waitForDrill
	/// without a real down swipe.
	/// </summary>
	public void forceSwipeRecognized(int mask)
	{
		swipeTutorialMask |= mask;
		swipeMask |= mask;
	}

	public void showHintObject(string text, BoxPos pos, bool menuBG, string[] spriteNames)
	{
		showHintObject(text, pos, menuBG, 0f, spriteNames);
	}

	/// <summary>
	/// Slides the hint box in from x 5000 to 0 under the anchor chosen by pos, with an optional
	/// dimmed background and up to hintSprites.Length sprites. The box height grows with the text,
	/// with a minimum of 260.
	/// </summary>
	public void showHintObject(string text, BoxPos pos, bool menuBG, float yOffset, string[] spriteNames)
	{
		// A box that is already visible first slides out, and this call is replayed from the hide
		// tween's finish callback, so the new text never swaps in mid-screen.
		if (helpBox.activeSelf)
		{
			hideHintObject(delegate
			{
				showHintObject(text, pos, menuBG, yOffset, spriteNames);
			});
			return;
		}
		menuHelpBG.SetActive(menuBG);
		TweenAlpha.Begin(menuHelpBG, 0.25f, 0.85f, 0f);
		// The sprite count is 0 when the list is null or its first name is empty; otherwise it is
		// the full array length.
		int num = 0;
		if (spriteNames != null && !string.IsNullOrEmpty(spriteNames[0]))
		{
			num = spriteNames.Length;
		}
		// The "#" marker selects the stacked layout: the second name at half scale at (440, -45),
		// the third at 0.75 scale at (440, 25).
		if (num == 3 && spriteNames[0] == "#")
		{
			hintSprites[0].gameObject.SetActive(value: true);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(hintSprites[0], spriteNames[1], 0.5f);
			hintSprites[0].cachedTransform.localPosition = new Vector3(440f, -45f, -1f);
			hintSprites[1].gameObject.SetActive(value: true);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(hintSprites[1], spriteNames[2], 0.75f);
			hintSprites[1].cachedTransform.localPosition = new Vector3(440f, 25f, -1f);
		}
		else
		{
			// Sprites run diagonally from a start that depends on the count, moving 40 right and
			// 60 down each. Example: 2 sprites start at (440, 25), then (480, -35); 1 sprite sits
			// at (460, -5).
			Vector3 localPosition = new Vector3(480 - 20 * num, -35 + 30 * num, -1f);
			for (int i = 0; i < hintSprites.Length; i++)
			{
				hintSprites[i].gameObject.SetActive(i < num);
				if (i < num)
				{
					FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(hintSprites[i], spriteNames[i], 0.75f);
					hintSprites[i].cachedTransform.localPosition = localPosition;
					localPosition.x += 40f;
					localPosition.y -= 60f;
				}
			}
		}
		// The text narrows to 620 when sprites share the box, and uses 780 otherwise; it is set
		// before reading relativeSize below.
		helpBoxText.lineWidth = ((num > 0) ? 620 : 780);
		helpBoxText.text = text;
		Vector3 localPosition2 = helpBoxTransform.localPosition;
		// Starting at x 5000 off-screen makes the tween slide the box in horizontally; only Y
		// comes from the anchor and offset.
		localPosition2.x = 5000f;
		switch (pos)
		{
		case BoxPos.Down:
			localPosition2.y = downY + yOffset;
			helpBoxTransform.parent = downAnchor;
			break;
		case BoxPos.Top:
			localPosition2.y = topY + yOffset;
			helpBoxTransform.parent = topAnchor;
			break;
		case BoxPos.Center:
			localPosition2.y = yOffset;
			helpBoxTransform.parent = centerAnchor;
			break;
		}
		helpBoxTransform.localPosition = localPosition2;
		localPosition2.x = 0f;
		tp = TweenPosition.Begin(helpBox, 0.5f, localPosition2, 0f);
		// relativeSize.y is the label's size in line units. Above 3 lines, the background scales
		// 90 per line (4 lines gives 360); otherwise it stays 260 high.
		if (helpBoxText.relativeSize.y > 3f)
		{
			helpboxBgSprite.cachedTransform.localScale = new Vector3(900f, helpBoxText.relativeSize.y * 90f, 1f);
		}
		else
		{
			helpboxBgSprite.cachedTransform.localScale = new Vector3(900f, 260f, 1f);
		}
		helpBox.SetActive(value: true);
	}

	/// <summary>
	/// Slides the box out to x -5000, fades the dimmed background out, deactivates the box when the
	/// slide finishes and then runs cb.
	/// </summary>
	public void hideHintObject(Action cb)
	{
		TweenAlpha.Begin(menuHelpBG, 0.25f, 0f, 0f);
		Vector3 localPosition = helpBoxTransform.localPosition;
		localPosition.x = -5000f;
		tp = TweenPosition.Begin(helpBox, 0.5f, localPosition, 0f);
		tp.onFinished = delegate
		{
			helpBox.SetActive(value: false);
			if (cb != null)
			{
				cb();
			}
		};
	}

	/// <summary>
	/// Services the one-shot delay. The callback is taken and cleared, and waiting is set false,
	/// before it runs, so the callback may arm a new delay without it being wiped.
	/// </summary>
	private void Update()
	{
		if (waiting)
		{
			waitInterval -= Time.deltaTime;
			if (waitInterval < 0f)
			{
				Action action = waitCallback;
				waitCallback = null;
				waiting = false;
				if (action != null)
				{
					action();
				}
			}
		}
	}

	/// <summary>
	/// Text id and sprite names for one contenToDescript entry; params allows passing sprite names
	/// directly.
	/// </summary>
	public class DescriptContent
	{
		public int id;

		public string[] sprites;

		public DescriptContent(int textId, params string[] toShowSprites)
		{
			id = textId;
			sprites = toShowSprites;
		}
	}

	/// <summary>
	/// Which anchor showHintObject parents the hint box to: downAnchor (plus downY), topAnchor
	/// (plus topY) or centerAnchor (offset only).
	/// </summary>
	public enum BoxPos
	{
		Down,
		Top,
		Center
	}
}
