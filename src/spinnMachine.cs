/*
 * Runs a slot-machine dialog whose progress lives in a serialized SpinMachineData. A basic or mega
 * spin, started by a button or resumed in Awake, picks one target item and hands it to every
 * SpriteSpinner with rising speeds and spin times. It marks the state so an interrupted spin
 * restarts; button spins also charge crystals and save. Each reel reports through spinnerStopped,
 * and once all have stopped, a win (every reel showing the same item) gets a random count and
 * stays shown until winItemClick adds it to the inventory. checkDate and updateCosts track and
 * draw the run of consecutive days.
 */
using System;

public class spinnMachine : InGameSerializedSingleton<spinnMachine>, IDialog
{
	/// <summary>
	/// Persisted state. state marks a spin in progress so Awake can restart it, and winData holds a
	/// prize not yet collected. lastDate, inRow and inDayInRow count consecutive days and the spins
	/// on the current day. lastUse is the date of the last button spin and lastCost what it took in
	/// crystals.
	/// </summary>
	[Serializable]
	public class SpinMachineData
	{
		public SpinMachineState state;

		public SpinnerItem.SpinnerItemData winData;

		public DateTime lastDate;

		public DateTime lastUse;

		public int inRow;

		public int inDayInRow;

		public int lastCost;

		/// <summary>
		/// Defaults for a fresh save: with lastDate at DateTime.MinValue, the first checkDate finds
		/// today later than the next day and sets inRow to 1. lastCost stays -1 until a button spin
		/// sets it to 5 or 0.
		/// </summary>
		public SpinMachineData()
		{
			state = SpinMachineState.stopped;
			winData = null;
			lastDate = DateTime.MinValue;
			lastUse = DateTime.MinValue;
			inRow = (inDayInRow = 0);
			lastCost = -1;
		}

		public enum SpinMachineState
		{
			stopped = 0,
			basicSpin = 1,
			megaSpin = 2
		}
	}

	private const int basicSpinCost = 5;

	private const int megaspinCost = 5;

	public const int spuerspinRewardNum = 5;

	public UnityEngine.Vector3 basePosition;

	/// <summary>
	/// Local positions for freeLabel: updateCosts uses freeSuperSpinPos when the super spin is free
	/// and freeSpinPos otherwise.
	/// </summary>
	private static UnityEngine.Vector3 freeSpinPos = new UnityEngine.Vector3(306f, 148f, 0f);

	private static UnityEngine.Vector3 freeSuperSpinPos = new UnityEngine.Vector3(-200f, 148f, 0f);

	public UnityEngine.GameObject hideObject;

	public UnityEngine.GameObject startSpinButton;

	public UnityEngine.GameObject startSpinHelper;

	public UnityEngine.GameObject startMegaSpinButton;

	public UnityEngine.GameObject startMegaSpinHelper;

	public SpriteSpinner[] spinners;

	public UILabel[] titles;

	public UnityEngine.GameObject[] checkers;

	public UnityEngine.GameObject[] frees;

	public UISprite[] boxSprites;

	/// <summary>
	/// Sprite names for the day boxes: updateCosts gives useName to days shown as checked and
	/// unuseName to the rest.
	/// </summary>
	private static string useName = "menu-slotmachine-day-bottombg-dark";

	private static string unuseName = "menu-slotmachine-day-bottombg-blue";

	public UISprite winItem;

	public UnityEngine.Transform winTransform;

	public UILabel winCount;

	public UnityEngine.Transform freeLabel;

	public UnityEngine.GameObject winClick;

	public UnityEngine.GameObject[] starGlows;

	public GlowBlicker[] arrowparticles;

	public UnityEngine.AudioClip winSound;

	public UnityEngine.AudioClip lostSound;

	public GlowBlicker jackpot;

	/// <summary>
	/// Number of reels that reported stopping in the current spin. It is reset to 0 when a spin
	/// starts, and reaching spinners.Length triggers the result.
	/// </summary>
	private int stopped;

	/// <summary>
	/// Each reel's result, indexed by spinner id; sized to spinners in Awake and cleared at each
	/// spin start.
	/// </summary>
	private SpinnerItem.SpinnerItemData[] reward;

	public UnityEngine.Transform selectedGlow;

	public UnityEngine.ParticleSystem[] leverParticles;

	/// <summary>
	/// Awake reads this field, so it has to be assigned through SerializedObject before Awake runs;
	/// the setter swaps a null value for a fresh default.
	/// </summary>
	private SpinMachineData stateData;

	public UnityEngine.GameObject superspinFreeItem;

	public UnityEngine.GameObject basicspinFreeItem;

	public UnityEngine.AnimationCurve showCurve;

	public UnityEngine.AnimationCurve hideCurve;

	public UnityEngine.ParticleSystem winParticles;

	/// <summary>
	/// Drop-in tween of the win panel; canClick refuses clicks while it is still enabled.
	/// </summary>
	private TweenPosition winItemTweenPosition;

	public override Type SerializeType => typeof(SpinMachineData);

	public override object SerializedObject
	{
		get
		{
			return stateData;
		}
		set
		{
			// A null load falls back to a new default state, so stateData is not left null.
			if (value == null)
			{
				stateData = (SpinMachineData)EmptySerializedObject;
			}
			else
			{
				stateData = (SpinMachineData)value;
			}
		}
	}

	public override object EmptySerializedObject
	{
		get
		{
			// Returns a new instance on every read; the setter discards assignments.
			return new SpinMachineData();
		}
		set
		{
		}
	}

	protected override void Awake()
	{
		base.Awake();
		winClick.SetActive(false);
		// One result slot per reel, filled by spinnerStopped.
		reward = new SpinnerItem.SpinnerItemData[spinners.Length];
		UIEventListener uIEventListener = UIEventListener.Get(startSpinButton);
		uIEventListener.onClick += (UIEventListener.VoidDelegate)startBasicSpin;
		// The helper object is hidden while the button is held and shown again on release; the
		// mega button below works the same way.
		uIEventListener.onPress += delegate(UnityEngine.GameObject go, bool b)
		{
			startSpinHelper.SetActive(!b);
		};
		UIEventListener uIEventListener2 = UIEventListener.Get(startMegaSpinButton);
		uIEventListener2.onClick += (UIEventListener.VoidDelegate)startMegaSpin;
		uIEventListener2.onPress += delegate(UnityEngine.GameObject go, bool b)
		{
			startMegaSpinHelper.SetActive(!b);
		};
		UIEventListener.Get(hideObject).onClick += (UIEventListener.VoidDelegate)Hide;
		for (int i = 0; i < spinners.Length; i++)
		{
			reward[i] = null;
			// spinnerStopped indexes reward and starGlows by the spinner's id, so each spinner's
			// id has to match its index in spinners.
			spinners[i].rotateStop = spinnerStopped;
		}
		winTransform.gameObject.SetActive(false);
		// winClick is hidden before collecting; winItemClick shows it again when the inventory
		// refuses the prize, so the player can retry.
		UIEventListener.Get(winClick.gameObject).onClick += delegate
		{
			if (canClick)
			{
				winClick.SetActive(false);
				winItemClick(null);
			}
		};
		// A prize left uncollected from an earlier run is shown straight at its final position,
		// without spinner particles, and put on top of every reel.
		if (stateData.state == SpinMachineData.SpinMachineState.stopped && stateData.winData != null)
		{
			setWinData(false);
			winTransform.localPosition = UnityEngine.Vector3.zero;
			winTransform.gameObject.SetActive(true);
			for (int j = 0; j < spinners.Length; j++)
			{
				spinners[j].setTopSpinner(stateData.winData);
			}
		}
		// A spin cut off midway is restarted. state goes back to stopped first because the start
		// methods return unless stopped. Passing null skips the click checks, the charge and the
		// save, so it is not paid twice, but a new target item is drawn.
		if (stateData.state == SpinMachineData.SpinMachineState.basicSpin)
		{
			stateData.state = SpinMachineData.SpinMachineState.stopped;
			startBasicSpin(null);
		}
		if (stateData.state == SpinMachineData.SpinMachineState.megaSpin)
		{
			stateData.state = SpinMachineData.SpinMachineState.stopped;
			startMegaSpin(null);
		}
		// The dialog starts hidden; Show activates it.
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Slides in from x 2500 to basePosition in 0.25 s, animates the free badges after arrival, and
	/// registers with the dialog manager. Lever particles play only when no spin is running,
	/// matching their stop at spin start.
	/// </summary>
	public void Show()
	{
		startSpinHelper.SetActive(true);
		startMegaSpinHelper.SetActive(true);
		jackpot.startBlick();
		checkDate();
		updateCosts();
		UnityEngine.Vector3 vector = basePosition;
		vector.x = 2500f;
		base.transform.localPosition = vector;
		superspinFreeItem.SetActive(false);
		basicspinFreeItem.SetActive(false);
		TweenPosition.Begin(base.gameObject, 0.25f, basePosition).onFinished += delegate
		{
			if (isFreeSuperspin)
			{
				superspinFreeItem.transform.localScale = UnityEngine.Vector3.one * 0.5f;
				superspinFreeItem.SetActive(true);
				TweenRotation.Begin(superspinFreeItem, 0.8f, new UnityEngine.Vector3(0f, 0f, 120f), new UnityEngine.Vector3(0f, 0f, 1f), 0f).animationCurve = showCurve;
				TweenScale.Begin(superspinFreeItem, 0.42f, UnityEngine.Vector3.one);
			}
			if (isFreeSpinn)
			{
				basicspinFreeItem.transform.localScale = UnityEngine.Vector3.one * 0.5f;
				basicspinFreeItem.SetActive(true);
				TweenRotation.Begin(basicspinFreeItem, 0.8f, new UnityEngine.Vector3(0f, 0f, -120f), new UnityEngine.Vector3(0f, 0f, -1f), 0f).animationCurve = showCurve;
				TweenScale.Begin(basicspinFreeItem, 0.42f, UnityEngine.Vector3.one);
			}
		};
		base.gameObject.SetActive(true);
		if (stateData.state == SpinMachineData.SpinMachineState.stopped)
		{
			for (int i = 0; i < leverParticles.Length; i++)
			{
				leverParticles[i].Play();
			}
		}
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
	}

	public void Hide(UnityEngine.GameObject go)
	{
		// The go argument is ignored: the dialog drops 5000 units below basePosition in 0.3 s and
		// is deactivated when the tween finishes.
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		MinemapSetter.anyPotentialChange();
		UnityEngine.Vector3 vector = basePosition;
		vector.y -= 5000f;
		TweenPosition.Begin(base.gameObject, 0.3f, vector).onFinished += delegate
		{
			base.gameObject.SetActive(false);
		};
	}

	public void DoClose()
	{
		Hide(null);
	}

	private void winItemClick(object go)
	{
		// When the inventory refuses the prize, it stays in winData and winClick is shown again;
		// nothing else changes.
		if (stateData.winData.addToInventory(true))
		{
			// Flying-sprite target: Energy by default, Shop for boosters and items, Coin for
			// coins, Crystals for crystals.
			ScreenGuiContainer.MoverSpriteTarget mst = ScreenGuiContainer.MoverSpriteTarget.Energy;
			if (stateData.winData.rewardType == SpinnerItem.SpinnerItemData.RewardType.booster || stateData.winData.rewardType == SpinnerItem.SpinnerItemData.RewardType.item)
			{
				mst = ScreenGuiContainer.MoverSpriteTarget.Shop;
			}
			if (stateData.winData.rewardType == SpinnerItem.SpinnerItemData.RewardType.coin)
			{
				mst = ScreenGuiContainer.MoverSpriteTarget.Coin;
			}
			if (stateData.winData.rewardType == SpinnerItem.SpinnerItemData.RewardType.crystal)
			{
				mst = ScreenGuiContainer.MoverSpriteTarget.Crystals;
			}
			UnityEngine.Vector3 position = winItem.cachedTransform.position;
			// Number of flying sprites: the count itself, except that coins are scaled down in
			// three bands and items are divided by 3. For 1000 coins, which falls in the 600 to
			// 1199 band, this gives 15 + 400 / 75 = 20 sprites; 1 or 2 items give none.
			int num = stateData.winData.count;
			if (stateData.winData.rewardType == SpinnerItem.SpinnerItemData.RewardType.coin)
			{
				num = ((stateData.winData.count < 600) ? (stateData.winData.count / 40) : ((stateData.winData.count >= 1200) ? (23 + (stateData.winData.count - 1200) / 160) : (15 + (stateData.winData.count - 600) / 75)));
			}
			else if (stateData.winData.rewardType == SpinnerItem.SpinnerItemData.RewardType.item)
			{
				num = stateData.winData.count / 3;
			}
			// Each sprite starts 0.05 s after the previous one.
			for (int i = 0; i < num; i++)
			{
				ScreenGuiContainer.Instance.setSpriteAndMove(stateData.winData.SpriteName, mst, position, stateData.winData.getScale(), scale: true, 0.2f, 0.05f * (float)i);
			}
			for (int j = 0; j < spinners.Length; j++)
			{
				spinners[j].stopBlick();
			}
			winTransform.gameObject.SetActive(false);
			hideCollectButtons();
			// Clearing winData and saving ends the win, so Awake will not show it again.
			stateData.winData = null;
			Save();
		}
		else
		{
			winClick.SetActive(true);
		}
	}

	private void setWinData(bool particles)
	{
		// Fills the win panel from stateData.winData, which must be set, and starts the arrow and
		// reel blinking; particles only affects the reels.
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(winItem, stateData.winData.SpriteName, stateData.winData.getScale());
		winCount.text = stateData.winData.count.ToString("0");
		for (int i = 0; i < arrowparticles.Length; i++)
		{
			arrowparticles[i].startBlick();
		}
		for (int j = 0; j < spinners.Length; j++)
		{
			spinners[j].startBlick(particles);
		}
		winClick.SetActive(true);
	}

	/// <summary>
	/// Clicks are allowed when the win panel has no drop-in tween, when that tween has finished and
	/// is disabled, or when the panel is hidden.
	/// </summary>
	private bool canClick => winItemTweenPosition == null || !winItemTweenPosition.enabled || !winTransform.gameObject.activeSelf;

	/// <summary>
	/// Called by each reel when it stops; the results are only judged once stopped equals
	/// spinners.Length.
	/// </summary>
	private void spinnerStopped(SpinnerItem.SpinnerItemData item, int id)
	{
		starGlows[id].SetActive(false);
		stopped++;
		reward[id] = item;
		if (stopped == spinners.Length)
		{
			updateCosts();
			FunSingleton<ExplanantionMarks>.Instance.mineMapExplanationMark = true;
			bool flag = true;
			int num = 0;
			// Win test: every stored result must be == to the item of the reel that stopped last,
			// and the loop ends at the first mismatch.
			while (num < reward.Length && flag)
			{
				flag = reward[num] == item;
				num++;
			}
			ParticlesPlayer.particlePlayer.playSound(flag ? winSound : lostSound, 1f);
			if (flag)
			{
				stateData.winData = reward[0].copy();
				switch (stateData.winData.rewardType)
				{
				case SpinnerItem.SpinnerItemData.RewardType.coin:
				{
					// Coins scale with the last unlocked mine: the base is 900 + 10 × (mine number
					// + 1), then a random value is drawn from 70% up to just under 130% of it.
					// With mine number 4 the base is 950 and the roll is 665 to 1234, since
					// Random.Range with ints excludes the upper bound.
					int num2 = 900;
					int num4 = 10;
					int num5 = num2 + num4 * (InGameSerializedSingleton<MineManager>.Instance.getMineNum(InGameSerializedSingleton<MineManager>.Instance.lastUnlockedMine.mineIndex) + 1);
					stateData.winData.count = UnityEngine.Random.Range(UnityEngine.Mathf.CeilToInt((float)num5 * 0.7f), UnityEngine.Mathf.CeilToInt((float)num5 * 1.3f));
					break;
				}
				case SpinnerItem.SpinnerItemData.RewardType.booster:
					// Boosters get 1 or 2; crystals below get 5 to 10, both with exclusive upper
					// bounds.
					stateData.winData.count = UnityEngine.Random.Range(1, 3);
					break;
				case SpinnerItem.SpinnerItemData.RewardType.crystal:
					stateData.winData.count = UnityEngine.Random.Range(5, 11);
					break;
				case SpinnerItem.SpinnerItemData.RewardType.item:
				{
					// Ingredients get 1 to 3, tripled for rarity 0 to 3, 6 or 9; other items get
					// 1.
					int num3 = 1;
					if (stateData.winData.data is InventoryItemIngredient)
					{
						num3 = UnityEngine.Random.Range(1, 4);
						if ((stateData.winData.data as InventoryItemIngredient).itemRarity == 0)
						{
							num3 *= 3;
						}
					}
					stateData.winData.count = num3;
					break;
				}
				default:
					stateData.winData.count = 1;
					break;
				}
				setWinData(true);
				// The panel starts 175 units up and tweens down to its resting position.
				winTransform.localPosition = new UnityEngine.Vector3(0f, 175f, 0f);
				winTransform.gameObject.SetActive(true);
				winParticles.Play();
				winItemTweenPosition = TweenPosition.Begin(winTransform.gameObject, 0.4f, UnityEngine.Vector3.zero, 0.9f);
			}
			else
			{
				winTransform.gameObject.SetActive(false);
				stateData.winData = null;
			}
			// Counts finished spins today; checkDate resets it when a new day begins. The spin
			// ends here and is saved, so a restart will not replay it.
			stateData.inDayInRow++;
			stateData.state = SpinMachineData.SpinMachineState.stopped;
			Save();
			for (int i = 0; i < leverParticles.Length; i++)
			{
				leverParticles[i].Play();
			}
		}
		// Runs on every reel stop and undoes the flipped button scale set at spin start.
		startSpinButton.transform.localScale = UnityEngine.Vector3.one;
		startMegaSpinButton.transform.localScale = UnityEngine.Vector3.one;
	}

	private void startMegaSpin(UnityEngine.GameObject go)
	{
		// Refuses while the win panel is still dropping in or a spin runs. A button press (go not
		// null) also needs the previous prize collected and either a free spin or 5 payable
		// crystals; Awake passes null and bypasses those two checks.
		if (!canClick || stateData.state != SpinMachineData.SpinMachineState.stopped || (go != null && (winTransform.gameObject.activeSelf || (!isFreeSuperspin && !SpecialInvetory.Instance.canPayCrystals(5, true, null, null)))))
		{
			return;
		}
		SpinnerItem.presetIngredients(superspin: true);
		stateData.winData = null;
		stateData.state = SpinMachineData.SpinMachineState.megaSpin;
		winTransform.gameObject.SetActive(false);
		stopped = 0;
		// One target for all reels: a mega spin always passes an item drawn with argument 2, while
		// a basic spin gets one on only part of its rolls.
		SpinnerItem.SpinnerItemData spinnerItemData = SpinnerItem.getRandomItem(null, 2);
		float value = UnityEngine.Random.value;
		for (int i = 0; i < spinners.Length; i++)
		{
			reward[i] = null;
			// Reel i spins at 1800 + value × 600 + 300·i, with one shared value, and gets the
			// target after 0.75·(i+1) s. With value 0.5 the first two reels run at 2100 and 2400
			// and get it at 0.75 and 1.5 s, so they settle left to right.
			spinners[i].startSpinn(1800f + value * 600f + (float)i * 300f, 0.75f + (float)i * 0.75f, spinnerItemData);
			starGlows[i].SetActive(true);
		}
		// The pressed button is flipped vertically until spinnerStopped restores it.
		startMegaSpinButton.transform.localScale = new UnityEngine.Vector3(1f, -1f, 1f);
		startSpinButton.transform.localScale = UnityEngine.Vector3.one;
		hideCollectButtons();
		for (int j = 0; j < leverParticles.Length; j++)
		{
			// Lever particles stop and clear for the spin; Show and spinnerStopped play them
			// again.
			leverParticles[j].Stop();
			leverParticles[j].Clear();
		}
		if (go != null)
		{
			TweenRotation.Begin(superspinFreeItem, 0.5f, UnityEngine.Quaternion.Euler(0f, 0f, 179f), 0f).animationCurve = hideCurve;
			TweenScale.Begin(superspinFreeItem, 0.5f, UnityEngine.Vector3.one * 0.3f);
			if (!isFreeSuperspin)
			{
				// A paid spin sets lastCost to 5, adds 5 to the slotmachine-spent counter item,
				// removes 5 crystals and logs the spend.
				stateData.lastCost = 5;
				SpecialInvetory.Instance.Add("slotmachine-spent", 5, false);
				SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, 5, true);
				SpecialInvetory.Instance.logSpendCrystals("superspin", 5);
			}
			else
			{
				stateData.lastCost = 0;
			}
			// Saving with state megaSpin lets Awake resume the spin after an interruption.
			stateData.lastUse = DateTime.Now.Date;
			Save();
		}
	}

	private void startBasicSpin(UnityEngine.GameObject go)
	{
		if (!canClick || stateData.state != SpinMachineData.SpinMachineState.stopped || (go != null && (winTransform.gameObject.activeSelf || (!isFreeSpinn && !SpecialInvetory.Instance.canPayCrystals(5, true, null, null)))))
		{
			return;
		}
		SpinnerItem.presetIngredients(superspin: false);
		stateData.winData = null;
		stateData.state = SpinMachineData.SpinMachineState.basicSpin;
		winTransform.gameObject.SetActive(false);
		stopped = 0;
		SpinnerItem.SpinnerItemData spinnerItemData = null;
		// Target chance is 500 in 1000 for a paid spin and 800 in 1000 when free; otherwise the
		// reels get null.
		if (UnityEngine.Random.Range(0, 1000) < ((!isFreeSpinn) ? 500 : 800))
		{
			spinnerItemData = SpinnerItem.getRandomItem(null, 1);
		}
		float value = UnityEngine.Random.value;
		for (int i = 0; i < spinners.Length; i++)
		{
			reward[i] = null;
			// Basic reels are slower: 1200 + value × 400 + 150·i, with the target due after 0.75 +
			// 0.5·i s.
			spinners[i].startSpinn(1200f + value * 400f + (float)i * 150f, 0.75f + (float)i * 0.5f, spinnerItemData);
			starGlows[i].SetActive(true);
		}
		startSpinButton.transform.localScale = new UnityEngine.Vector3(1f, -1f, 1f);
		startMegaSpinButton.transform.localScale = UnityEngine.Vector3.one;
		hideCollectButtons();
		for (int j = 0; j < leverParticles.Length; j++)
		{
			leverParticles[j].Stop();
			leverParticles[j].Clear();
		}
		if (go != null)
		{
			TweenRotation.Begin(basicspinFreeItem, 0.5f, UnityEngine.Quaternion.Euler(0f, 0f, 179f), 0f).animationCurve = hideCurve;
			TweenScale.Begin(basicspinFreeItem, 0.5f, UnityEngine.Vector3.one * 0.3f);
			if (!isFreeSpinn)
			{
				stateData.lastCost = 5;
				SpecialInvetory.Instance.Add("slotmachine-spent", 5, false);
				SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, 5, true);
				SpecialInvetory.Instance.logSpendCrystals("spin", 5);
			}
			else
			{
				stateData.lastCost = 0;
			}
			stateData.lastUse = DateTime.Now.Date;
			// Saving with state basicSpin lets Awake resume this spin after an interruption.
			Save();
		}
	}

	private void hideCollectButtons()
	{
		for (int i = 0; i < arrowparticles.Length; i++)
		{
			arrowparticles[i].stopBlick();
		}
	}

	/// <summary>
	/// Advances the day run using the local date. If lastDate was yesterday, inRow grows by one;
	/// after any longer gap it restarts at 1; on the same day it is unchanged. Either new-day case
	/// resets inDayInRow, and lastDate then becomes today; nothing is saved here.
	/// </summary>
	public void checkDate()
	{
		DateTime date = DateTime.Now.Date;
		DateTime t = stateData.lastDate.AddDays(1.0);
		if (date == t)
		{
			stateData.inRow++;
			stateData.inDayInRow = 0;
		}
		else if (date > t)
		{
			stateData.inRow = 1;
			stateData.inDayInRow = 0;
		}
		stateData.lastDate = date;
		FunSingleton<ExplanantionMarks>.Instance.mineMapExplanationMark = true;
	}

	/// <summary>
	/// Both always return false, so every button spin goes through the crystal check and costs 5,
	/// and the free badges and freeLabel stay hidden.
	/// </summary>
	public bool isFreeSpinn => false;

	public bool isFreeSuperspin => false;

	private void updateCosts()
	{
		freeLabel.gameObject.SetActive(isFreeSpinn || isFreeSuperspin);
		if (isFreeSuperspin)
		{
			freeLabel.localPosition = freeSuperSpinPos;
		}
		else
		{
			freeLabel.localPosition = freeSpinPos;
		}
		// Each title but the last gets its day number through DAY_X; the last gets titles.Length
		// with a literal plus, so with 5 titles it reads 5+.
		for (int i = 0; i < titles.Length - 1; i++)
		{
			titles[i].text = string.Format(Language.Get("DAY_X"), i + 1);
		}
		titles[titles.Length - 1].text = string.Format(Language.Get("DAY_X"), titles.Length.ToString("0'+'"));
		// num is inRow clamped to 1 to 5 and picks the highlighted day: inRow 7 gives 5 and inRow
		// 0 gives 1.
		int num = stateData.inRow;
		if (num > 5)
		{
			num = 5;
		}
		if (num < 1)
		{
			num = 1;
		}
		for (int j = 0; j < frees.Length; j++)
		{
			// Day j is checked once the run has passed it, except today's day while a spin is
			// free. With inRow 3 and no free spin, days 1 to 3 are checked.
			bool flag = stateData.inRow > j && (j + 1 != num || (!isFreeSpinn && !isFreeSuperspin));
			frees[j].SetActive(!flag);
			checkers[j].SetActive(flag);
			if (j < boxSprites.Length)
			{
				boxSprites[j].spriteName = (flag ? useName : unuseName);
			}
		}
		// checkers needs at least num entries; the glow moves to the parent of the current day's
		// checker.
		UnityEngine.Transform parent = checkers[num - 1].transform.parent;
		selectedGlow.localPosition = parent.localPosition;
	}

	/// <summary>
	/// Explicit IDialog members expose this component's own transform and gameObject.
	/// </summary>
	UnityEngine.Transform IDialog.transform => base.transform;

	UnityEngine.GameObject IDialog.gameObject => base.gameObject;
}
