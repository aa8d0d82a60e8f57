/*
 * Builds one reusable modal dialog and lays it out again for each kind of message. The dialog
 * draws from a fixed pool of labels, sprites, divider lines, holders, four buttons, stars,
 * particles and an experiment slot. Each show method resets the pool through hideAndResetAll,
 * either directly or through another show method it delegates to. It then measures text
 * (relativeSize times localScale) to size the background, shifts the top and bottom elements by
 * half of any growth, stores the Action<object>/object pairs the buttons will invoke, picks the
 * show and hide animation prefabs and calls Show. Click handlers ignore input while showInProgres
 * is set, start Hide and then invoke their stored callback. Lifecycle overrides report open and
 * hide to the dialog manager and the shared DialogBG, and Update drives the countdown used by the
 * mine-unlock variant.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One scene object serves every dialog, so state left by one show method persists into the next
/// unless it is reset or overwritten. hideAndResetAll clears only closeAction and
/// closeCallbackObject among the callback fields. Every other action/object pair keeps the previous
/// dialog's value until the next variant assigns it.
/// </summary>
public class DialogGui : GuiRoot , IDialog
{
	/// <summary>
	/// Its localScale is the dialog's size in UI units. The layouts treat it as centred on the
	/// origin: when the height grows by d, they move top elements up by d/2 and bottom elements
	/// down by d/2.
	/// </summary>
	public Transform dialogBG;
	/// <summary>
	/// Besides the x of the effect line in showItemUpgraded, this 200-unit value also serves as the
	/// row spacing in showRewardDialog, part of the height sum in showItemUpgraded, and a
	/// horizontal offset in the imgType 2 layout of showWithMineDialog.
	/// </summary>
	private const float effectLineX = 200f;

	/// <summary>
	/// Default positions assume the background is baseBgSize (816 x 1060). Variants add half of
	/// their extra height to titlePos and subtract it from bottom positions.
	/// </summary>
	private static Vector3 titlePos = new Vector3(0f, 348f, -10f);
	private static Vector3 mainIcoPos = new Vector3(0f, 10f, -2f);
	private static Vector3 middleTextPos = new Vector3(0f, 35f, -10f);
	private static Vector3 namePos = new Vector3(0f, -290f, -10f);
	private static Vector3 buttonTextPos = new Vector3(0f, 10f, -10f);
	/// <summary>
	/// Top-left anchors for the main text in the one-button layouts. The Big variant starts 70
	/// units further left to use the wider costDialogSize background.
	/// </summary>
	private static Vector3 mainTextPosBig = new Vector3(-320f, 150f, -10f);
	private static Vector3 mainTextPos = new Vector3(-250f, 150f, -10f);
	private static Vector3 askTextPos = new Vector3(0f, 223f, -10f);
	private static Vector3 recipeDiffFull = new Vector3(0, -(225f), 0);
	/// <summary>
	/// Applied cumulatively by setMissingItem: the row position plus recipeItemOffset places the
	/// icon, then recipeItemNameOffset the name, then recipeneedMoreOffset the 'need more' text,
	/// then digButtonOffset the dig button.
	/// </summary>
	private static Vector3 recipeItemOffset = new Vector3(-275f, 130f, -2f);
	private static Vector3 recipeItemNameOffset = new Vector3(170f, 30f, -8f);
	private static Vector3 recipeneedMoreOffset = new Vector3(0f, -65f, 0f);
	private static Vector3 digButtonOffset = new Vector3(90f, -90f, 10f);

	/// <summary>
	/// Label scales. The layouts measure a label's height as localScale.y * relativeSize.y and its
	/// width as localScale.x * relativeSize.x, so changing a scale changes every size computed from
	/// it.
	/// </summary>
	public static Vector3 baseTextSize = new Vector3(80f, 80f, 1f);
	public static Vector3 middleTextSize = new Vector3(70f, 70f, 1f);
	public static Vector3 recipeTextSize = new Vector3(65f, 65f, 1f);
	public static Vector3 smallTextSize = new Vector3(60f, 60f, 1f);
	public static Vector3 bigTextSize = new Vector3(100f, 100f, 1f);
	public static Vector3 realyBigButtonTextSize = new Vector3(120f, 120f, 1f);
	public static Vector3 realyBigTextSize = new Vector3(150f, 150f, 1f);
	public static Vector3 icoTextSize = new Vector3(180f, 180f, 1f);

	/// <summary>
	/// Used by showWithTitleAndCost. The amount label has a Right pivot at x -20 and the icon is
	/// centred at x 83 on the same row, so the number always ends just left of the icon whatever
	/// its length.
	/// </summary>
	public static Vector3 costTextPos = new Vector3(-20f, -(73f + 17f), -10f);
	public static Vector3 costIcoPos = new Vector3(83f, -(73f + 17f), -2f);

	public static Vector3 centerTextPos = new Vector3(0f, 3f, -10f);
	/// <summary>
	/// The small pair sits half of 290 either side of centre (x = ±145). The Big pair sits at ±200
	/// for the 350-wide backgrounds; both pairs are at y -306.
	/// </summary>
	public static Vector3 leftButtonPos = new Vector3(-(290f / 2f), -(306f), 0f);
	public static Vector3 rightButtonPos = new Vector3((290f / 2f), -(306f), 0f);
	public static Vector3 leftButtonPosBig = new Vector3(-(380f / 2f + 10f), -(306f), 0f);
	public static Vector3 rightButtonPosBig = new Vector3((380f / 2f + 10f), -(306f), 0f);

	/// <summary>
	/// topButtonPos is used for the finish button in showNoSlotsAwailable. downButtonPos (y -310)
	/// is where hideAndResetAll parks the down button and where single-button dialogs start from.
	/// </summary>
	public static Vector3 topButtonPos = new Vector3(0f, -120f, 0f);
	public static Vector3 downButtonPos = new Vector3(0f, -(430f - 120f), 0f);

	/// <summary>
	/// Background scales for the buttons. Each is set together with the matching collider size
	/// below, so that the touch area follows the visual size.
	/// </summary>
	public static Vector3 smallButtonSizeBG = new Vector3(250f, 86f, 1f);
	public static Vector3 smallButtonSizeBGBig = new Vector3(350f, 86f, 1f);
	public static Vector3 smallButtonSizeBGFull = new Vector3(350f, 100f, 1f);
	public static Vector3 bigButtonSizeBG = new Vector3(550f, 162f, 1f);
	public static Vector3 bigWideButtonSizeBG = new Vector3(700f, 162f, 1f);
	public static Color darkGray = new Color(0.360f, 0.360f, 0.360f);

	public static Vector3[] buttonPoss = new Vector3[] {new Vector3(0f, (172f / 2f), 0f), new Vector3(0f, -(192f / 2f), 0f), new Vector3(0f, -278f, 0f)};
	/// <summary>
	/// Colliders are set larger than the matching backgrounds. For example, the small pair is 280 x
	/// 120 against a 250 x 86 sprite, so taps slightly outside the drawn button still register.
	/// </summary>
	public static Vector3 smallButtocCollider = new Vector3(290f - 10f, 120f, 1f);
	public static Vector3 smallButtocColliderBig = new Vector3(390f - 10, 120f, 1f);
	public static Vector3 bigButtonCollider = new Vector3(600f, 180f, 1f);
	public static Vector3 wideBigButtonCollider = new Vector3(740f, 180f, 1f);
	/// <summary>
	/// The size that hideAndResetAll restores. Variants that use a different size shift the x
	/// button by half the width difference; for costDialogSize that is (1000 - 816) * 0.5 = 92 to
	/// the right. They shift top and bottom elements by half the height difference.
	/// </summary>
	private static Vector3 baseBgSize = new Vector3(816f, (1060f), 1f);

	/// <summary>
	/// Close button position for a baseBgSize background. Callers add half the width and height
	/// growth so that it stays in the top-right corner.
	/// </summary>
	public static Vector3 baseXbuttonPos = new Vector3(304f, 424f, 0f);

	public static Color lightBlue = new Color(0f, 192f / 255f, 1f);

	public static Color flagBlue = new Color(0f, 225f / 255f, 1f, 179f / 255f);

	//color
	public static Color yellow = new Color(1f, 227f / 255f, 0f);

	public static Color red = new Color(1f, 51f / 255f, 41f / 255f);

	public static Color purplePing = new Color(1f, 0f, 246f / 255f);

	//sprites

	public static string smallButtonSpriteName = "menu-button-small";
	public static string smallButtonWhiteSpriteName = "menu-button-small-white";
	public static string bigButtonSpriteName = "menu-button-yellow";
	public static string bigButtonSpriteNameNoColor = "menu-button";
	public static string magicDustFlaskSpriteName = "menu-magicdust-ico";
	public static string fbIcoName = "menu-fb-logo";

	/// <summary>
	/// Divider scale restored on every reset. Some variants widen it to 700 or to lineSize.x plus
	/// the background's width growth.
	/// </summary>
	private static Vector3 lineSize = new Vector3(666f, 2f, 1f);

	/// <summary>
	/// The starting size for most variants. Those that compute their own height keep only its width
	/// of 1000.
	/// </summary>
	private static Vector3 costDialogSize = new Vector3(1000f, 1060f, 1f);
	private static Vector3 lockPos = new Vector3(-128f, 130f, 0f);
	private static Vector3 minePos = new Vector3(10f, 65f, 0f);
	private static Vector3 downTextPos = new Vector3(0f, -96f, -10f);
	/// <summary>
	/// Bottom button anchor used by the newer layouts, 20 units above downButtonPos; growth is
	/// subtracted from it.
	/// </summary>
	private static Vector3 nDownButtonPos = new Vector3(0f, -290f, 0f);
	/// <summary>
	/// Base size for the row lists (missing ingredients and rewards). The height is adjusted by the
	/// number of rows.
	/// </summary>
	private static Vector3 baseMissingIngredientSize = new Vector3(1000f, 940f, 1f);

	/// <summary>
	/// baseFont is restored on every label during reset. strokeFont is only applied to the item
	/// count label in showWithItemDialog.
	/// </summary>
	public UIFont baseFont;
	public UIFont strokeFont;

	//action and callbacks for big buttons
	public Action<object> closeAction;

	/// <summary>
	/// Each Action&lt;object&gt; field is paired with the object passed to it on click. closeAction
	/// is only consulted by closeButtonClick (the x button), which falls back to baseHideAction
	/// when closeAction is null.
	/// </summary>
	public object closeCallbackObject;

	/// <summary>
	/// Invoked by hideButtonClick, which is reached through the helper area, through DoClose,
	/// through the countdown expiry in Update and, as a fallback, through the x button.
	/// </summary>
	public Action<object> baseHideAction;

	public object baseHideCallbackObject;

	/// <summary>
	/// Invoked with baseDownbuttonObject when downButton is clicked. setDownButton, showNotEnought,
	/// showRewardDialog and others assign it.
	/// </summary>
	public Action<object> baseDownAction;

	public object baseDownbuttonObject;

	/// <summary>
	/// Left and right button callbacks. setMissingItem reuses them for the dig buttons of the first
	/// and second rows.
	/// </summary>
	public Action<object> leftAction;

	public object leftbuttonObject;

	public Action<object> rightAction;

	public object rightbuttonObject;

	/// <summary>
	/// Callback of the fourth button. The one-button layouts use it for their main button, and
	/// setMissingItem uses it for the third ingredient row.
	/// </summary>
	public Action<object> fourthButtonAction;

	public object fourthButtonObject;

	//elements
	public UILabel[] texts;

	/// <summary>
	/// Pooled widgets addressed by index. Each variant gives indices its own roles, so the arrays
	/// must be at least as long as the highest index any variant touches. For example,
	/// showLinesAndOneButton uses sprites up to lines+4 and texts up to lines+nonstar+2, and
	/// showRewardDialog needs rewards.Count+1 lines.
	/// </summary>
	public UISprite[] sprites;

	public UISprite[] lines;

	public UISprite[] holders;

	/// <summary>
	/// Indexed by boosterNum in showBoosterUnlocked, so boosterNum must be 0 to 3. Indices below 3
	/// get a lightBlue title and index 3 a red one.
	/// </summary>
	public static string[] boosterSprites = new string[] {
		"menu-booster-firemagic",
		"menu-booster-magnet",
		"menu-booster-shield",
		"alien-head"
	};

	/// <summary>
	/// Clicks go to closeButtonClick, which prefers closeAction over baseHideAction.
	/// </summary>
	public GameObject xButton;

	/// <summary>
	/// Clicks go to hideButtonClick, which uses baseHideAction only. DoClose acts only while this
	/// or xButton is active.
	/// </summary>
	public GameObject xHelper;

	public StarSetter stars;

	public GameObject downButton;

	public UISprite downButtonBG;

	public UILabel downButtonText;

	public UISprite downButtonIco;

	/// <summary>
	/// Each variant copies these into the base class's _ShowUpActionPrefab and _HideActionPrefab
	/// before Show. showNotEnought assigns only the show prefab, so its hide prefab is whatever was
	/// assigned last.
	/// </summary>
	public ActionBasic hideDownActionPrefab;

	public ActionBasic showScaleActionPrefab;

	public GameObject leftButton;

	public GameObject rightButton;

	public GameObject fourthButton;

	public UILabel leftButtonText;

	public UILabel rightButtonText;

	public UILabel fourthButtonText;

	public UISprite leftButtonBG;

	public UISprite rightButtonBG;

	public UISprite fourthButtonBG;

	/// <summary>
	/// Colliders resized together with their button backgrounds; the left one is named
	/// leftColloder.
	/// </summary>
	public BoxCollider leftColloder;

	public BoxCollider rightCollider;

	public BoxCollider fourthCollider;

	public BoxCollider downButtonCollider;

	//for experiment

	public GameObject experimentPart;

	/// <summary>
	/// Widgets of the experiment slot panel that only showNoSlotsAwailable uses. The panel is
	/// hidden on every reset.
	/// </summary>
	public UILabel experimentparttext;

	public GuiCraftingSlot experimentSlot;

	public ExperimentTimeUpdater experimentTimer;

	public UISprite fourthIco;

	public UISprite fourthCrystal;

	//for srugling
	public ParticleSystem particles;

	/// <summary>
	/// Returns the cached instance and searches the scene with FindObjectOfType only while the
	/// cache is null. When no DialogGui exists it logs a message and returns null, so callers must
	/// tolerate null. Awake and OnDestroy keep the cache in step with the live object.
	/// </summary>
	static public DialogGui Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(DialogGui)) as DialogGui;
			}
			if (_instance == null)
			{
				Debug.Log("error, no dialog gui in scene");
			}
			return _instance;
		}
	}

	private static DialogGui _instance = null;

	/// <summary>
	/// A pooled EffectLine taken only by showItemUpgraded. HideFinished or the next hideAndResetAll
	/// returns it to the pool and clears the field, so it is never released twice.
	/// </summary>
	private EffectLine efLine;

	/// <summary>
	/// Claims the singleton before calling base.Awake. It then registers the six click handlers
	/// with += and, if the dialog is not already shown, deactivates the object until a show method
	/// runs.
	/// </summary>
	protected override void Awake()
	{
		_instance = this;
		base.Awake();
		UIEventListener.Get(xButton).onClick += closeButtonClick;
		UIEventListener.Get(xHelper).onClick += hideButtonClick;
		UIEventListener.Get(downButton).onClick += hideByDownButton;
		UIEventListener.Get(leftButton).onClick += leftClick;
		UIEventListener.Get(rightButton).onClick += rightClick;
		UIEventListener.Get(fourthButton).onClick += fourthClick;
		if (!IsShowed)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reports the dialog as open to the dialog manager only after the base show has finished.
	/// </summary>
	public override void ShowFinished()
	{
		base.ShowFinished();
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
	}

	/// <summary>
	/// Stops the countdown first, so that Update cannot call hideButtonClick again while the dialog
	/// is hiding. It then hides the shared DialogBG and reports the hide before the base hide
	/// begins.
	/// </summary>
	public override void HideStarted()
	{
		countTime = false;
		DialogBG.instance.hide();
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		base.HideStarted();
	}

	public override void HideFinished()
	{
		// Particles are only started by showRepariHint. Stopping and clearing them here keeps them
		// from showing on the next dialog.
		particles.Stop();
		particles.Clear();
		base.HideFinished();
		if (efLine != null)
		{
			efLine.MarkAsPoolFree();
			efLine = null;
		}
	}

	/// <summary>
	/// Closes from code as if the helper area were tapped, invoking baseHideAction. Variants that
	/// hide both close controls, such as showTextAndTwoBIGButtons, cannot be closed this way.
	/// </summary>
	public void DoClose()
	{
		if (xButton.activeSelf || xHelper.activeSelf)
		{
			hideButtonClick(null);
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// All six click handlers follow the same order. They return while a show animation runs, start
	/// Hide and only then invoke their callback. A callback that opens another dialog therefore
	/// calls its show method after Hide has begun, and that method overwrites the action fields.
	/// </summary>
	public void fourthClick(GameObject go)
	{
		if (showInProgres)
		{
			return;
		}
		Hide();
		if (fourthButtonAction != null)
		{
			fourthButtonAction.Invoke(fourthButtonObject);
		}
	}

	public void leftClick(GameObject go)
	{
		if (showInProgres)
		{
			return;
		}
		Hide();
		if (leftAction != null)
		{
			leftAction.Invoke(leftbuttonObject);
		}
	}

	public void rightClick(GameObject go)
	{
		if (showInProgres)
		{
			return;
		}
		Hide();
		if (rightAction != null)
		{
			rightAction.Invoke(rightbuttonObject);
		}
	}

	/// <summary>
	/// Invokes baseHideAction with baseHideCallbackObject. Variants that set it to null make the
	/// helper area close without any callback.
	/// </summary>
	public void hideButtonClick(GameObject go)
	{
		if (showInProgres)
		{
			return;
		}
		Hide();
		if (baseHideAction != null)
		{
			baseHideAction.Invoke(baseHideCallbackObject);
		}
	}

	/// <summary>
	/// closeAction is only assigned by the full showTextAndTwoButtons overload; every reset clears
	/// it. In all other dialogs the x button behaves like the helper area.
	/// </summary>
	public void closeButtonClick(GameObject go)
	{
		if (showInProgres)
		{
			return;
		}
		Hide();
		if (closeAction != null)
		{
			closeAction.Invoke(closeCallbackObject);
		}
		else if (baseHideAction != null)
		{
			baseHideAction.Invoke(baseHideCallbackObject);
		}
	}
    
	/// <summary>
	/// Handler of the down button. For example, showNotEnought routes it to its buttonCallback with
	/// cbParams.
	/// </summary>
	public void hideByDownButton(GameObject go)
	{
		if (showInProgres)
		{
			return;
		}
		Hide();
		if (baseDownAction != null)
		{
			baseDownAction.Invoke(baseDownbuttonObject);
		}
	}

	/// <summary>
	/// Puts every pooled widget back into a hidden default state so the next show method starts
	/// from a known layout. It stops particles, returns the effect line, restores sizes, pivots,
	/// fonts, colours, positions and collider sizes, and clears closeAction. Label texts, sprite
	/// names, button background colours, downButton's tag and the remaining callback fields are
	/// left untouched.
	/// </summary>
	private void hideAndResetAll()
	{
		//hide all effects
		particles.Stop();
		particles.Clear();
		particles.gameObject.SetActive(false);
		if (efLine != null)
		{
			efLine.MarkAsPoolFree();
			efLine = null;
		}
		// Callers that keep this size (for example, the small branch of showTextAndOneButtons)
		// position their elements straight from the default positions.
		dialogBG.localScale = baseBgSize;

		//hide all labels
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].gameObject.SetActive(false);
			texts[i].font = baseFont;
			// Index 0 is treated as the title in every variant: Top pivot with width 500. The
			// other labels get a Center pivot and width 350.
			if (i != 0)
			{
				texts[i].pivot = UIWidget.Pivot.Center;
				texts[i].lineWidth = 350;
				texts[i].lineSpacig = 0; 
			}
			else
			{
				texts[i].pivot = UIWidget.Pivot.Top;
				texts[i].lineWidth = 500; 
				texts[i].lineSpacig = 0;
			}
			texts[i].cachedTransform.localScale = baseTextSize;
			texts[i].color = Color.black;
		}

		//hide all sprites
		for (int i = 0; i < sprites.Length; i++)
		{
			// Setting the colour to Color.white also restores an alpha lowered by
			// sprites[i].alpha, such as the 0.6 boxes in showStruglingTwo.
			sprites[i].gameObject.SetActive(false);
			sprites[i].pivot = UIWidget.Pivot.Center;
			sprites[i].color = Color.white;
			sprites[i].type = UISprite.Type.Simple;
			sprites[i].cachedTransform.localRotation = Quaternion.identity;
		}

		//hide all lines
		for (int i = 0; i < lines.Length; i++)
		{
			// Lines are reset to the default divider scale here; variants set their positions.
			lines[i].cachedTransform.localScale = lineSize;
			lines[i].gameObject.SetActive(false);
		}

		//hide all holders
		for (int i = 0; i < holders.Length; i++)
		{
			holders[i].gameObject.SetActive(false);
		}

		//hide close буттон
		xButton.transform.localPosition = baseXbuttonPos;
		// The x button position is reset before it is hidden, so a variant that only activates it
		// gets the baseBgSize corner.
		xButton.SetActive(false);
		xHelper.SetActive(false);

		//hide stars
		stars.gameObject.SetActive(false);

		//hide down button
		downButton.SetActive(false);
		downButtonIco.gameObject.SetActive(false);
		// Restores the down button's label scale shrunk by showNotSkill or showWithMineDialog. The
		// label's position is set by each variant instead.
		downButtonText.cachedTransform.localScale = baseTextSize;

		//hide left and right buttons
		rightButton.SetActive(false);
		leftButton.SetActive(false);
		fourthButton.SetActive(false);
		
		//setUpButtons
		downButton.transform.localPosition = downButtonPos;
		//big one
		downButtonBG.cachedTransform.localScale = bigButtonSizeBG;
		// The down button defaults to the big size and collider. showNotSkill, showWithMineDialog
		// and others widen it afterwards.
		downButtonCollider.size = bigButtonCollider;

		//small ones
		leftButton.transform.localPosition = leftButtonPos;
		// The left and right buttons return to the small pair layout with centred text and small
		// colliders.
		rightButton.transform.localPosition = rightButtonPos;

		leftButtonBG.cachedTransform.localScale = smallButtonSizeBG;
		leftButtonBG.spriteName = smallButtonSpriteName;
		leftButtonText.cachedTransform.localPosition = centerTextPos;
		leftButtonText.cachedTransform.localScale = baseTextSize;
		leftColloder.size = smallButtocCollider;

		rightButtonBG.cachedTransform.localScale = smallButtonSizeBG;
		rightButtonBG.spriteName = smallButtonSpriteName;
		rightButtonText.cachedTransform.localPosition = centerTextPos;
		rightButtonText.cachedTransform.localScale = baseTextSize;
		rightCollider.size = smallButtocCollider;

		//small ones
		fourthButtonBG.cachedTransform.localScale = smallButtonSizeBG;
		// The fourth button defaults to the white small sprite with black text. The one-button
		// variants enlarge and recolour it.
		fourthButtonBG.spriteName = smallButtonWhiteSpriteName;
		fourthButtonText.cachedTransform.localScale = baseTextSize;
		fourthButtonText.cachedTransform.localPosition = centerTextPos;
		fourthButtonText.color = Color.black;
		fourthCollider.size = smallButtocCollider;
		fourthIco.gameObject.SetActive(false);

		fourthCrystal.gameObject.SetActive(false);

		//hide experiment part
		experimentPart.SetActive(false);

		//setUp default close action
		closeAction = null;
		// Among the callback fields, only the x button's dedicated callback is cleared.
		closeCallbackObject = null;

		// Raises ObjectFreed with this dialog after the reset, when anything is subscribed.
		if (ObjectFreed != null)
		{
			ObjectFreed(this);
		}

	}

	/// <summary>
	/// Turns the left button into a big button with its own position and callback. With isYellow
	/// false it uses the uncoloured sprite, as showNoSlotsAwailable does. The callback may be null,
	/// in which case a click only hides the dialog.
	/// </summary>
	private void setLeftButtonAsBig(string text, object o, Action<object> cb, Vector3 pos, bool isYellow = true)
	{
		leftButtonText.text = text;
		leftButtonText.cachedTransform.localPosition = buttonTextPos;
		leftButtonBG.spriteName = isYellow ? bigButtonSpriteName : bigButtonSpriteNameNoColor;
		leftButtonBG.cachedTransform.localScale = bigButtonSizeBG;
		leftbuttonObject = o;
		leftAction = cb;
		leftColloder.size = bigButtonCollider;
		leftButton.transform.localPosition = pos;
		leftButton.SetActive(true);
	}

	/// <summary>
	/// Same as setLeftButtonAsBig but always uses the yellow sprite.
	/// </summary>
	private void setRightButtonAsBig(string text, object o, Action<object> cb, Vector3 pos)
	{
		rightButtonText.text = text;
		rightButtonText.cachedTransform.localPosition = buttonTextPos;
		rightButtonBG.spriteName = bigButtonSpriteName;
		rightButtonBG.cachedTransform.localScale = bigButtonSizeBG;
		rightbuttonObject = o;
		rightAction = cb;
		rightCollider.size = bigButtonCollider;
		rightButton.transform.localPosition = pos;
		rightButton.SetActive(true);
	}

	private void setDownButton(string text, string icoName, object o, Action<object> cb, Vector3 pos, float icoScale = 1f)
	{
		downButtonText.text = text;
		// With an empty icon name the text is centred at buttonTextPos. The icon stays hidden
		// because of the reset.
		if (icoName == string.Empty)
		{
			downButtonText.cachedTransform.localPosition = buttonTextPos;
		}
		else
		{
			downButtonIco.cachedGameObject.SetActive(true);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(downButtonIco, icoName, icoScale);
			// Centres the text and the icon as one block with a 20-unit gap. Text width d and icon
			// width ic give a total all = d + ic + 20; the text centre goes to -(ic + 20)/2 and
			// the icon centre to (d + 20)/2. For d = 300 and ic = 80: the text spans -200..100,
			// the gap runs to 120, and the icon spans 120..200. The text must be assigned before
			// this measurement.
			float d = downButtonText.relativeSize.x * downButtonText.cachedTransform.localScale.x;
			float ic = downButtonIco.cachedTransform.localScale.x;
			float all = d + ic + 20f;
			float textpos = (d - all) / 2f;
			float icopos = (all - ic) / 2f;

			Vector3 npos = buttonTextPos;
			npos.x = textpos;
			downButtonText.cachedTransform.localPosition = npos;
			npos.x = icopos;
			downButtonIco.cachedTransform.localPosition = npos;
		}
		downButtonBG.color = Color.white;
		downButtonBG.spriteName = bigButtonSpriteName;

		baseDownbuttonObject = o;
		baseDownAction = cb;
		downButton.transform.localPosition = pos;
		downButton.SetActive(true);
	}

	/// <summary>
	/// Tells the player that all slots are busy. It shows the running slot toFinish with its timer,
	/// a left button that only closes, and a down button that passes a NoSlotRecipeContent to
	/// finishAndShowSlot.
	/// </summary>
	public void showNoSlotsAwailable(bool forExperiment, InventoryItemRecipe recipe, int toFinish)
	{
		hideAndResetAll();

		// The data for the occupied slot decides whether the slot is described as an experiment or
		// as crafting in the message. forExperiment decides the wording for the action the player
		// wanted.
		ExperimentProgressManager.ExperimentData exData = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(toFinish);

		// toFinish is zero-based, so the slot number shown is toFinish + 1.
		experimentparttext.text = string.Format(
			Language.Get("finish_slot_x"),
			exData.isExperiment ? Language.Get("experiment_small") : Language.Get("craft_small"),
			(toFinish + 1),
			forExperiment ? Language.Get("experiment_small") : Language.Get("craft_small"));
		// The slot widget and the timer both point at the occupied slot before the panel is
		// activated.
		experimentSlot.myId = toFinish;
		experimentSlot.LoadExperiment(false);
		experimentTimer.slotId = toFinish;
		experimentPart.SetActive(true);

		texts[0].lineWidth = 600;
		texts[0].text = Language.Get("full_slots");
		texts[0].cachedTransform.localPosition = titlePos;
		texts[0].color = lightBlue;
		texts[0].gameObject.SetActive(true);

		baseHideAction = null;
		baseHideCallbackObject = null;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		// The null callback leaves leftClick doing nothing beyond Hide. toFinish is stored as the
		// button object anyway.
		setLeftButtonAsBig(
			string.Format(
				Language.Get("wait_time"),
				"5m 32s"
			),
			toFinish,
			null,
			downButtonPos,
			false
		);

		// The content bundles the occupied slot, the kind of action and the recipe, so
		// finishAndShowSlot receives everything as a single object.
		ExperimentProgressManager.NoSlotRecipeContent content = new ExperimentProgressManager.NoSlotRecipeContent();
		content.inSlot = toFinish;
		content.experiment = forExperiment;
		content.recipe = recipe;

		// The icon scale 0.5 is passed through to LoadUISpriteProportionally for the diamond icon
		// next to the price text.
		setDownButton(
			string.Format(
				Language.Get("finish_for"),
				50
			),
			SpecialInvetory.Instance.DiamondItem,
			content,
			InGameSerializedSingleton<ExperimentProgressManager>.Instance.finishAndShowSlot,
			topButtonPos,
            0.5f
		);

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Reports an item upgrade. holder.Value2 is an effect index (it must be 0 or more), Value3 is
	/// passed to ItemsEffects.getEffectString, and Value1 chooses between the 'added' and 'removed'
	/// wording. When addDurability is positive, an extra row shows the new durability text.
	/// </summary>
	public void showItemUpgraded(Tuple<bool, int, object> holder, int addDurability, string durability)
	{
		hideAndResetAll();

		int elements = 0;

		// A negative effect index logs an error and returns before Show. The pool has already been
		// reset at that point, so the dialog stays hidden.
		if (holder.Value2 >= 0)
		{
			elements = 1;
			// The effect line comes from a pool and is parented here with unit scale. It is
			// released in HideFinished or at the next reset.
			efLine = FunSingleton<GuiManager>.Instance.effectLinePrefab.PoolInstantiate() as EffectLine;
			efLine.transform.parent = transform;
			efLine.transform.localScale = Vector3.one;
			// The ItemsEffects.isPositive entry for the effect index chooses the line's first
			// argument, 1 or 0.
			efLine.setContent(ItemsEffects.isPositive[holder.Value2] ? 1 : 0, ItemsEffects.getEffectString(holder.Value2, holder.Value3));
			efLine.setBlack();
			if (holder.Value1)
			{
				texts[1].text = Language.Get("positive_add");
			}
			else
			{
				texts[1].text = Language.Get("negative_remove");
			}
		}
		else
		{
			Debug.LogError("someting wrong - falied enhance item");
			return;
		}

		if (addDurability > 0)
		{
			elements++;
		}

		// The height is 960 for the effect row alone and 1100 when the durability row is added
		// (140 more).
		float bgSize = 660f + effectLineX + 100f;

		if (elements > 1)
		{
			bgSize += 140f;
		}

		Vector3 vsize = costDialogSize;
		vsize.y = bgSize;
		dialogBG.localScale = vsize;
		// bgAdd is half of the shrink compared with costDialogSize. For 960 it is (1060 - 960) *
		// 0.5 = 50, so the title moves down 50 and the OK button up 50. For 1100 it is -20, which
		// moves them outward instead.
		float bgAdd = (costDialogSize.y - bgSize) * 0.5f;

		Vector3 ps = titlePos;
		ps.y -= bgAdd;
		Vector3 line = ps;

		texts[0].text = Language.Get("upgrade");
		texts[0].gameObject.SetActive(true);
		texts[0].cachedTransform.localPosition = ps;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].color = lightBlue;
		texts[0].lineWidth = 660;

		downButton.gameObject.SetActive(true);
		downButtonText.text = Language.Get("OK");
		downButtonText.cachedTransform.localPosition = buttonTextPos;
		downButtonBG.color = Color.white;
		downButtonBG.spriteName = bigButtonSpriteName;
		// The OK button is configured by hand rather than through setDownButton, and its callback
		// is cleared below, so it only closes.
		ps = nDownButtonPos;
		ps.y += bgAdd;
		downButton.transform.localPosition = ps;

		baseDownAction = null;
		baseDownbuttonObject = null;

		// The content starts 201 below the title, or 191 when there is only the effect row.
		line.y -= 201f;
		if (elements < 2)
		{
			line.y += 10;
		}
		if (addDurability > 0)
		{
			texts[5].text = Language.Get("repaired");
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[4], "menu-equipment-durability-ico", 1f);
			texts[6].text = durability;
			texts[6].color = lightBlue;
			texts[6].pivot = UIWidget.Pivot.Left;
			texts[6].gameObject.SetActive(true);
			texts[5].pivot = UIWidget.Pivot.Left;
			texts[5].gameObject.SetActive(true);
			texts[5].color = Color.black;
			sprites[4].gameObject.SetActive(true);
			sprites[4].pivot = UIWidget.Pivot.Left;
			sprites[4].color = Color.black;

			// The durability row is centred as one block: label, then a 30 gap, icon, a 15 gap and
			// value. Its total width all is the sum of the label width, icon width and value width
			// plus both gaps, and the block starts at -all/2. All three parts use a Left pivot, so
			// each x is a left edge.
			float all = sprites[4].cachedTransform.localScale.x + (texts[5].cachedTransform.localScale.x * texts[5].relativeSize.x) + 15f + (texts[6].cachedTransform.localScale.x * texts[6].relativeSize.x) + 30f;

			line.x = 0;
			line.z = 0;
			// The holder spans the row at x 0 behind the three parts, which are drawn in front at
			// z -10 and 0.
			holders[4].cachedTransform.localPosition = line;
			holders[4].gameObject.SetActive(true);
			line.z = -10;
			line.x = -all / 2f;
			texts[5].cachedTransform.localPosition = line;
			line.x += ((texts[5].cachedTransform.localScale.x * texts[5].relativeSize.x) + 30f);
			line.z = 0f;
			sprites[4].cachedTransform.localPosition = line;
			line.x += sprites[4].cachedTransform.localScale.x + 15f;
			line.z = -10;
			texts[6].cachedTransform.localPosition = line;

			// After a durability row, the rest of the layout moves down by one more row of 140.
			line.y -= 140f;
		}


		texts[1].gameObject.SetActive(true);
		texts[1].color = Color.black;
		texts[1].pivot = UIWidget.Pivot.Center;
		texts[1].lineWidth = 700;
		texts[1].cachedTransform.localScale = middleTextSize;


		line.x = 0;
		line.z = -10;
		texts[1].cachedTransform.localPosition = line;


		// The effect line is placed 140 below the message label at x 200, the value effectLineX.
		line.x = effectLineX;
		line.z = 0;
		line.y -= 140f;
		efLine.transform.localPosition = line;


		// The dividers bracket the effect line, 64 above it and 56 below it.
		line.x = 0;
		line.y += 64f; 
		lines[0].cachedTransform.localPosition = line;
		lines[0].gameObject.SetActive(true);
		line.y -= 120f;
		lines[1].cachedTransform.localPosition = line;
		lines[1].gameObject.SetActive(true);

		xHelper.SetActive(true);

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Shows num stars and nudges the row 20 units left for even counts, keeping its y. The caller
	/// sets y afterwards.
	/// </summary>
	private void setStarAndAlign(int num)
	{
		stars.setStars(num);
		stars.gameObject.SetActive(true);
		Vector3 rs = stars.transform.localPosition;
		// Only the parity of num matters: 4 stars gives x -20 and 3 stars gives x 0.
		if (num % 2 == 0)
		{
			rs.x = -20f;
		}
		else
		{
			rs.x = 0;
		}
		stars.transform.localPosition = rs;
	}


	/// <summary>
	/// Shows an item or booster reward with a large icon, an optional count, an optional name plate
	/// with stars, optional text and an optional wide button. The background height is built from
	/// measured parts. With bothCallback, the helper area also calls callback with toShow;
	/// otherwise it closes without a callback.
	/// </summary>
	public void showWithItemDialog(SpinnerItem.SpinnerItemData toShow, string title, string text, string buttonText, Action<object> callback, bool bothCallback = false)
	{
		hideAndResetAll();

		// The fourth button (when shown) receives toShow with callback either way; this branch
		// only decides about the helper area.
		if (bothCallback)
		{
			baseHideCallbackObject = toShow;
			baseHideAction = callback;
		}
		else
		{
			baseHideCallbackObject = null;
			baseHideAction = null;
		}

		texts[1].pivot = UIWidget.Pivot.Top;
		texts[1].lineWidth = 600;

		// nameAdd stays -63 when there is no name plate, which removes 63 units from the height.
		// With a name, it becomes the rounded-up name height minus 63, and nameSize adds 20.
		float nameSize = 0f;
		float nameAdd = -63f;

		if (toShow.rewardType == SpinnerItem.SpinnerItemData.RewardType.item)
		{
			setStarAndAlign(toShow.data.Rating);
			nameSize = 20f;
			texts[1].text = Language.Get(toShow.data.IngameName);
			texts[1].gameObject.SetActive(true);
			// Only the item and booster reward types fill the name plate; any other type leaves
			// texts[1] hidden, so the plate block below is skipped.
			nameAdd = Mathf.Ceil(texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y) - 63f;
		}

		if (toShow.rewardType == SpinnerItem.SpinnerItemData.RewardType.booster)
		{
			texts[1].text = string.Format("{1} {0}", Language.Get("booster"), Language.Get(toShow.dataName));
			texts[1].gameObject.SetActive(true);
			nameAdd = Mathf.Ceil(texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y) - 63f;
			nameSize = 20f;
		}

		texts[0].text = title;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].lineWidth = 660;
		texts[0].gameObject.SetActive(true);

		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], toShow.SpriteName, toShow.getScale() * 2.5f);
		sprites[0].color = Color.white;
		sprites[0].gameObject.SetActive(true);

		// The count label only appears for counts above 1 and uses the outlined font in white.
		if (toShow.count > 1)
		{
			texts[2].font = strokeFont;
			texts[2].text = toShow.count.ToString("0");
			texts[2].color = Color.white;
			texts[2].pivot = UIWidget.Pivot.Bottom;
			texts[2].gameObject.SetActive(true);
			texts[2].cachedTransform.localScale = realyBigTextSize;
		}

		float mainTextSize = 20f;

		if (!string.IsNullOrEmpty(text))
		{
			texts[3].text = text;
			texts[3].pivot = UIWidget.Pivot.Top;
			texts[3].cachedTransform.localScale = baseTextSize;
			texts[3].lineWidth = 600;
			texts[3].gameObject.SetActive(true);
			// mainTextSize is the rounded-up text height plus 50 when text is given, and a fixed
			// 20 otherwise.
			mainTextSize = Mathf.Ceil(texts[3].cachedTransform.localScale.y * texts[3].relativeSize.y) + 50f;
		}

		float btnAdd = 0f;
		if (!string.IsNullOrEmpty(buttonText))
		{
			fourthButton.SetActive(true);
			fourthButtonText.text = buttonText;
			fourthButtonText.cachedTransform.localPosition = buttonTextPos;
			fourthButtonBG.color = yellow;
			fourthButtonBG.spriteName = bigButtonSpriteName;
			fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
			fourthCollider.size = wideBigButtonCollider;
			fourthButtonAction = callback;
			fourthButtonObject = toShow;
			// btnAdd reserves 180 units for the wide button; without a button nothing is reserved.
			btnAdd = 180f;
		}

		// The icon's height relative to 504 adds to or removes from the height. Example: an icon
		// 504 high, no name, no text and no button gives extend = 0 - 63 + 0 + 20 + 0 = -43, so
		// the background becomes 1017 high and extend2 = floor(-21.5) = -22.
		float titleAdd = sprites[0].cachedTransform.localScale.y - 504f;
		float extend = titleAdd + nameAdd + nameSize + mainTextSize + btnAdd;
		Vector3 scale = costDialogSize;
		scale.y += extend;
		dialogBG.localScale = scale;

		// extend2 shifts the x button and title up, and the button down, by half of the growth.
		// The halves of mainTextSize and btnAdd then centre the middle elements.
		float extend2 = Mathf.Floor(extend * 0.5f);
		mainTextSize = Mathf.Floor(mainTextSize * 0.5f);
		btnAdd *= 0.5f;

		// The x button also moves right by half the width difference between costDialogSize and
		// baseBgSize.
		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.y += extend2;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		titlePosition = titlePos;
		titlePosition.y += extend2;
		texts[0].cachedTransform.localPosition = titlePosition;
		titlePosition.y -= 120f;
		texts[3].cachedTransform.localPosition = titlePosition;

		if (texts[1].gameObject.activeSelf)
		{
			Vector3 namePosition = namePos;
			// The name plate is placed below the icon. It moves with half the name growth, down by
			// half of the icon growth and the text height, and up by half the button allowance, so
			// it stays between the icon and the text.
			namePosition.y += Mathf.Floor((nameSize + nameAdd) * 0.5f) - Mathf.Floor(titleAdd * 0.5f) - mainTextSize + btnAdd;
			texts[1].cachedTransform.localPosition = namePosition;

			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], BigDialog.buttonStrokeOnly, 1f);
			sprites[1].type = UISprite.Type.Sliced;
			namePosition.z = 0;
			// The sliced frame is centred on the name: half of (nameAdd + 63), the name height,
			// below the name's top, since the name uses a Top pivot.
			namePosition.y -= (nameAdd + 63f) * 0.5f;
			sprites[1].cachedTransform.localPosition = namePosition;
			namePosition = bigWideButtonSizeBG;
			// The frame is as wide as the wide button and 70 units taller than the name text.
			namePosition.y = nameAdd + 133f;
			sprites[1].cachedTransform.localScale = namePosition;
			sprites[1].cachedGameObject.SetActive(true);

			namePosition = stars.transform.localPosition;
			// The stars sit under the name plate, below the name and its frame margin.
			namePosition.y = texts[1].cachedTransform.localPosition.y - nameAdd - 78f - Mathf.Floor(nameSize) * 0.5f;
			stars.transform.localPosition = namePosition;
		}

		Vector3 spritePos = mainIcoPos;

		// The icon moves by half of the name growth, down by half of the text height and up by
		// half of the button allowance.
		spritePos.y += Mathf.Floor((nameAdd + nameSize) * 0.5f) - mainTextSize + btnAdd;
		sprites[0].cachedTransform.localPosition = spritePos;

		// The count label goes below the icon's bottom edge (half its height plus 25) and right by
		// a third of its width. At z -4 it is drawn over the icon.
		spritePos.y -= sprites[0].cachedTransform.localScale.y * 0.5f + 25f;
		spritePos.x += Mathf.Round(sprites[0].cachedTransform.localScale.x * 0.33f);
		spritePos.z = -4;
		texts[2].cachedTransform.localPosition = spritePos;

		// The button moves down by half the total growth, matching the x button's upward shift.
		spritePos = nDownButtonPos;
		spritePos.y -= extend2;
		fourthButton.transform.localPosition = spritePos;

		xButton.SetActive(true);
		xHelper.SetActive(true);

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Member names double as Language keys: ToString() gives the title key and ToUpper() gives the
	/// key inserted into 'GET_x'.
	/// </summary>
	public enum notEnoughtType
	{
		Coins,
		Crystals,
		MagicDust
	}

	/// <summary>
	/// Shows a 'not enough' dialog for one resource. buttonCallback receives cbParams from the down
	/// button. hideCallback runs with null when the helper area or the x button is used.
	/// </summary>
	public void showNotEnought(notEnoughtType type, Action<object> buttonCallback, Action<object> hideCallback, object cbParams)
	{

		hideAndResetAll();

		// The x button has no closeAction here (reset clears it), so it also falls back to
		// hideCallback.
		baseHideAction = hideCallback;
		baseHideCallbackObject = null;
		baseDownAction = buttonCallback;
		baseDownbuttonObject = cbParams;

		// The title is the resource name and 'Not_enough' on two lines.
		texts[0].text = string.Format("{0}\n{1}", Language.Get(type.ToString()), Language.Get("Not_enough"));
		texts[0].gameObject.SetActive(true);
		texts[0].cachedTransform.localPosition = titlePos;
		sprites[0].cachedTransform.localPosition = mainIcoPos;

		string iconname = string.Empty;

		if (type == notEnoughtType.Coins)
		{
			iconname = SpecialInvetory.Instance.CoinItem;
		}

		if (type == notEnoughtType.Crystals)
		{
			iconname = SpecialInvetory.Instance.DiamondItem;
		}

		// Magic dust gets an explanatory text. The background grows by that text's height, and
		// every element moves by half of it so the layout stays centred.
		if (type == notEnoughtType.MagicDust)
		{
			iconname = magicDustFlaskSpriteName;

			texts[1].lineWidth = 640;
			texts[1].text = Language.Get("DISENCHANT_HINT_notenough");
			texts[1].gameObject.SetActive(true);
			texts[1].cachedTransform.localPosition = downTextPos;
			// add is the measured height of the hint at its reset scale, baseTextSize.
			float add = texts[1].relativeSize.y * texts[1].cachedTransform.localScale.y;
			
			Vector3 tscale = titlePos, pos;
			Vector3 bgsc = costDialogSize;
			bgsc.y += add;
			dialogBG.localScale = bgsc;
			tscale.y += add * 0.5f;
			texts[0].cachedTransform.localPosition = tscale;

			tscale = mainIcoPos;
			tscale.y += add * 0.5f;
			sprites[0].cachedTransform.localPosition = tscale;

			tscale = downButtonPos;
			tscale.y -= add * 0.5f;
			downButton.transform.localPosition = tscale;

			tscale = downTextPos;
			tscale.y -= add * 0.5f;
			texts[1].cachedTransform.localPosition = tscale;
			pos = baseXbuttonPos;

			// The x button is moved here only for magic dust. For coins and crystals it keeps the
			// baseBgSize corner and the background keeps baseBgSize.
			pos.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
			pos.y += add * 0.5f;
			xButton.transform.localPosition = pos;
		}

		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], iconname, 2f);
		sprites[0].color = Color.white;
		sprites[0].gameObject.SetActive(true);

		Vector3 buttonPos = buttonTextPos;

		downButton.gameObject.SetActive(true);
		// Magic dust offers only an OK button. The other resources offer a button that leads to
		// getting more, through buttonCallback.
		if (type == notEnoughtType.MagicDust)
		{
			downButtonText.text = Language.Get("OK");
		}
		else
		{
			downButtonText.text = string.Format(Language.Get("GET_x"), Language.Get(type.ToString().ToUpper()));
		}		
		downButtonText.cachedTransform.localPosition = buttonPos;

		// The crystals button tints the uncoloured sprite light blue; the others use the yellow
		// sprite untinted.
		if (type == notEnoughtType.Crystals)
		{
			downButtonBG.color = lightBlue;
			downButtonBG.spriteName = bigButtonSpriteNameNoColor;
		}
		else
		{
			downButtonBG.color = Color.white;
			downButtonBG.spriteName = bigButtonSpriteName;
		}

		// Only the show prefab is assigned here.
		_ShowUpActionPrefab = showScaleActionPrefab;
		Show();
	}

	/// <summary>
	/// Shows a fixed single-button notice without a title. changeZ moves the dialog 100 units in z
	/// for this one showing only.
	/// </summary>
	public void showNotInAlpha()
	{
		// Must be set before the show call, because ShowStarted consumes it during Show.
		changeZ = -100f;
		showTextAndOneButtons(
			string.Empty,
			false,
			"NOT IN BETA",
			"OK",
			false,
			null, null, false, 0f, false,
			false, -1
		);
		// Runs after Show() has been called inside showTextAndOneButtons. It changes the text
		// anchor from TopLeft to Top in place.
		texts[1].pivot = UIWidget.Pivot.Top;
	}

	/// <summary>
	/// Shows a title, an image (a reward picture or an emblem with miner heads), optional plain
	/// lines, optional starred lines and one wide button. Heights are summed from measured parts
	/// and elements are placed from the top edge down. The button calls callback with
	/// callbackObject, and the helper area closes without a callback.
	/// </summary>
	public void showLinesAndOneButton(string titleText, string[] textLines, string[] nostarText, string buttonText, Action<object> callback, object callbackObject, bool crystals, bool fbButton, bool rewardImage)
	{
		hideAndResetAll();

		// Null arrays count as zero lines.
		int lines = 0;
		if (textLines != null)
		{
			lines = textLines.Length;
		}

		int nonstar = 0;
		if (nostarText != null)
		{
			nonstar = nostarText.Length;
		}

		// The button callback and object are stored before any layout work.
		fourthButtonAction = callback;
		fourthButtonObject = callbackObject;

		// Closing through the helper area or the x button runs no callback.
		baseHideAction = null;
		baseHideCallbackObject = null;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		// The base height of 364 is added to the button height, the title, the image, every line
		// with its 30 gap, and the final margins.
		float dialogScale = 364 ;

		fourthButton.SetActive(true);
		fourthButtonText.text = buttonText;
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthCollider.size = wideBigButtonCollider;
		fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

		// The fb variant uses the uncoloured sprite with the fb colour, white text and the fb
		// icon. Without the crystal marker the text moves right to make room for the icon.
		if (fbButton)
		{
			fourthButtonBG.spriteName = bigButtonSpriteNameNoColor;
			fourthButtonBG.color = BigDialog.fbColor;
			fourthButtonText.color = Color.white;
			fourthIco.gameObject.SetActive(true);
			fourthIco.spriteName = fbIcoName;
			// With both the fb icon and the crystal marker shown, the text keeps the centred
			// position.
			if (!crystals)
			{
				fourthButtonText.cachedTransform.localPosition = BigDialog.buttonBigFewRight;
			}
		}
		else
		{
			fourthButtonBG.spriteName = bigButtonSpriteName;
			fourthButtonBG.color = Color.white;
			fourthButtonText.color = Color.black;
			fourthIco.gameObject.SetActive(false);
		}

		fourthCrystal.gameObject.SetActive(crystals);
		// The label's width limit shrinks when the button also shows the crystal marker (435) or
		// the fb icon (480); otherwise it is 590.
		float maxTextSize = 590f;
		if (crystals)
		{
			maxTextSize = 435;
		}
		else if (fbButton)
		{
			maxTextSize = 480;
		}
		// scale = floor(limit / relativeSize.x). Example: with a 590 limit, relativeSize.x 7 gives
		// 84, which is not below the default 80, so nothing changes; relativeSize.x 8 gives 73, so
		// the label shrinks. With crystals the computed scale is applied even when it is larger
		// than the current one.
		float buttonTextScale = Mathf.Floor(maxTextSize / fourthButtonText.relativeSize.x);
		if (buttonTextScale < fourthButtonText.cachedTransform.localScale.x || crystals)
		{
			fourthButtonText.cachedTransform.localScale = new Vector3(buttonTextScale, buttonTextScale, 1f);
		}

		// The button's own height is reserved in the total.
		dialogScale += bigWideButtonSizeBG.y;

		texts[0].lineWidth = 660;
		texts[0].text = titleText;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);

		// The title's block height is its measured height plus a 50 margin.
		float tilteSize = texts[0].cachedTransform.localScale.y * texts[0].relativeSize.y + 50f;
		dialogScale += tilteSize;

		float halfHeightOfImage = 0f;

		// halfHeightOfImage actually receives the full image height; the layout later halves it
		// where it is used.
		if (rewardImage)
		{
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "menu-crystalpacks-tons", 1.5f);
			sprites[0].gameObject.SetActive(true);
			halfHeightOfImage = sprites[0].cachedTransform.localScale.y;
			dialogScale += sprites[0].cachedTransform.localScale.y + 50f;
		}
		else
		{
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "menu-clans-emblem", 2f);
			sprites[0].color = flagBlue;
			sprites[0].gameObject.SetActive(true);

			// The decorations use sprites[lines+1] to sprites[lines+4], past the star icons at
			// sprites[1] to sprites[lines]. The first two are mirrored by a 180° rotation about Y.
			int num = lines + 1;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[num], "miner-head"); 
			sprites[num].gameObject.SetActive(true);
			sprites[num].cachedTransform.localRotation = Quaternion.Euler(0,180,0);
			
			num++;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[num], "helmet-basic");
			sprites[num].gameObject.SetActive(true);
			sprites[num].cachedTransform.localRotation = Quaternion.Euler(0,180,5);

			num++;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[num], "miner-head-girl");
			sprites[num].gameObject.SetActive(true);

			num++;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[num], "helmet-lucent");
			sprites[num].gameObject.SetActive(true);
			sprites[num].cachedTransform.localRotation = Quaternion.Euler(0,0,6);

			// The one-letter label over the emblem uses texts[lines+nonstar+2], past the plain
			// lines at texts[lines+1] to texts[lines+nonstar].
			num = lines + nonstar + 2;
			texts[num].lineWidth = 660;
			texts[num].text = "C";
			texts[num].color = Color.white;
			texts[num].cachedTransform.localScale = icoTextSize;
			texts[num].gameObject.SetActive(true);

			halfHeightOfImage = sprites[0].cachedTransform.localScale.y;
			dialogScale += sprites[0].cachedTransform.localScale.y + 50f;
		}

		// linesSizes is indexed 0..lines-1 for starred lines and lines..lines+nonstar-1 for plain
		// lines, matching texts[index+1].
		float[] linesSizes = new float[lines + nonstar];
		int ss = 0;
		int ss2 = 0;
		for (int i = 0; i < lines; i++)
		{
			sprites[i + 1].gameObject.SetActive(true);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[i + 1], "menu-map-star", 1f);
			// ss2 keeps the width of the last star icon loaded. All starred rows use it for their
			// x, so every row gets the same indent.
			ss = Mathf.CeilToInt(sprites[i + 1].cachedTransform.localScale.y);
			ss2 = Mathf.CeilToInt(sprites[i + 1].cachedTransform.localScale.x);
			texts[i + 1].cachedTransform.localScale = smallTextSize;
			// The text width leaves room for the star icon so that each row fits within 660.
			texts[i + 1].lineWidth = 660 - ss2;
			texts[i + 1].pivot = UIWidget.Pivot.Left;
			texts[i + 1].text = textLines[i];
			texts[i + 1].color = Color.black;
			texts[i + 1].gameObject.SetActive(true);

			// A row is as tall as the taller of the star and its text, rounded up.
			linesSizes[i] = Mathf.Ceil(
				Mathf.Max(ss,
					texts[i + 1].relativeSize.y * texts[i + 1].cachedTransform.localScale.y
				)
			);

			dialogScale += linesSizes[i] + 30f;
		}

		for (int i = 0; i < nonstar; i++)
		{
			// Plain lines follow the starred ones in texts and use the wider 680 limit at middle
			// size.
			int firstnonstar = lines + 1 + i;
			texts[firstnonstar].cachedTransform.localScale = middleTextSize;
			texts[firstnonstar].lineWidth = 660 + 20;
			texts[firstnonstar].pivot = UIWidget.Pivot.Left;
			texts[firstnonstar].text = nostarText[i];
			texts[firstnonstar].color = Color.black;
			texts[firstnonstar].gameObject.SetActive(true);
			// The row height goes to linesSizes[lines + i], since firstnonstar - 1 equals lines +
			// i.
			linesSizes[firstnonstar - 1] = Mathf.Ceil(texts[firstnonstar].relativeSize.y * texts[firstnonstar].cachedTransform.localScale.y);

			dialogScale += linesSizes[firstnonstar - 1] + 30f;
		}

		// An extra 30 separates the two groups when both exist.
		if (lines > 0 && nonstar > 0)
		{
			dialogScale += 30f;
		}

		dialogScale += 30f;

		//popScale
		Vector3 popUpScale = costDialogSize;
		popUpScale.y = dialogScale;
		dialogBG.localScale = popUpScale;

		//xPosition
		Vector3 titlePosition = baseXbuttonPos;
		// The x button moves right by 92 (costDialogSize width) and up by half the height
		// difference from 1060.
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		// diff puts the Top-anchored title 182 below the top edge. Example: a 1056-high dialog
		// gives diff = 528 - 182 = 346.
		float diff = popUpScale.y * 0.5f - 182f;
		//tiltlePosition
		titlePosition = Vector3.zero;
		titlePosition.y = diff;
		titlePosition.z = -1f;
		texts[0].cachedTransform.localPosition = titlePosition;
		// The image centre goes below the title by the title block plus half the image height.
		titlePosition.y -= tilteSize + halfHeightOfImage * 0.5f;
		titlePosition.z = 0;

		if (rewardImage)
		{
			sprites[0].cachedTransform.localPosition = titlePosition;
		}
		else
		{
			sprites[0].cachedTransform.localPosition = titlePosition;

			// The decorations are placed around the emblem using fixed offsets from its centre.
			int num = lines + 1;

			titlePosition.x = -185;
			titlePosition.z = -2;
			titlePosition.y -= 22f;
			sprites[num].cachedTransform.localPosition = titlePosition;
			titlePosition.y += 58f;
			num++;

			sprites[num].cachedTransform.localPosition = titlePosition;
			titlePosition.x = 175;
			titlePosition.y -= 71f;
			num++;

			sprites[num].cachedTransform.localPosition = titlePosition;
			titlePosition.x = 165;
			titlePosition.y += 60f;
			num++;
			sprites[num].cachedTransform.localPosition = titlePosition;
			
			titlePosition.y -= 5f;
			titlePosition.x = 0f;
			titlePosition.z = -10f;
			texts[lines + nonstar + 2].cachedTransform.localPosition = titlePosition;

			titlePosition.y -= 20f;

		}
		// The text rows start 50 below the image's bottom edge.
		titlePosition.y -= halfHeightOfImage * 0.5f + 50;

		// Plain lines are laid out first, above the starred lines, although the starred ones were
		// filled first. Each text is Left-anchored at x -340 on its row's centre.
		for (int i = 0; i < nonstar; i++)
		{
			int j = lines + i;
			titlePosition.x = -340;
			titlePosition.z = -1f;
			titlePosition.y -= linesSizes[j] * 0.5f;
			// When starred lines follow, the last plain line moves down 30 more, which opens the
			// gap added at the group boundary.
			if (i + 1 == nonstar && lines > 0)
			{
				titlePosition.y -= 30f;
			}
			texts[j + 1].cachedTransform.localPosition = titlePosition;
			titlePosition.y -= linesSizes[j] * 0.5f + 30f;
		}

		// Starred rows: the star is centred so that its left edge is at x -340, and its text
		// starts 30 units after the star.
		for (int i = 1; i <= lines; i++)
		{
			titlePosition.y -= linesSizes[i - 1] * 0.5f;
			titlePosition.z = 0;
			titlePosition.x = ss2 * 0.5f - 340;
			sprites[i].cachedTransform.localPosition = titlePosition;
			titlePosition.z = -1;
			titlePosition.x = ss2 + 30 - 340;
			texts[i].cachedTransform.localPosition = titlePosition;
			titlePosition.y -= linesSizes[i - 1] * 0.5f + 30f;
		}

		//buttonPosition
		diff = -diff;
		// The button is centred 182 + 81 above the bottom edge, mirroring the title's offset from
		// the top. With diff 346 the button sits at y -265.
		titlePosition.y = diff + bigWideButtonSizeBG.y * 0.5f;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		fourthButton.transform.localPosition = titlePosition;
		
		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Builds a showTextAndOneButtons dialog (big, title and text centred, button required to get
	/// the callback, shrinking allowed). It then restyles the button for fb with the crystal marker
	/// and inserts a reward image between the title and the text. The image's height is added to
	/// the background afterwards.
	/// </summary>
	public void showTextAndOneButtonsFB(string titleText, string mainText, string buttonText, Action<object> callback, object callbackObject)
	{
		showTextAndOneButtons(
			titleText, 
			true, 
			mainText, 
			buttonText,
			true, 
			callback, 
			callbackObject, 
			true,
			0f,
			true,
			true,
			-1
		);
		// These overrides run after Show() has been called inside showTextAndOneButtons.
		fourthButtonBG.spriteName = bigButtonSpriteNameNoColor;
		fourthButtonBG.color = BigDialog.fbColor;
		fourthButtonText.color = Color.white;
		fourthIco.gameObject.SetActive(true);
		fourthIco.spriteName = fbIcoName;
		fourthCrystal.gameObject.SetActive(true);
		// The label always gets floor(435 / relativeSize.x), even when that is larger than its
		// current scale.
		float buttonTextScale = Mathf.Floor(435f / fourthButtonText.relativeSize.x);
		fourthButtonText.cachedTransform.localScale = new Vector3(buttonTextScale, buttonTextScale, 1f);


		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "menu-crystalpacks-tons", 1.5f);
		sprites[0].gameObject.SetActive(true);
		float halfHeightOfImage = sprites[0].cachedTransform.localScale.y;

		float halfAddDialog = halfHeightOfImage * 0.5f;
		
		Vector3 newPosition = Vector3.zero;
		
		// The background grows by the image height. The x button and title move up by half of it,
		// and the button and text move down by half.
		Vector3 bgsc = dialogBG.localScale;
		bgsc.y += halfHeightOfImage;
		dialogBG.localScale = bgsc;
		
		Vector3 xpos = xButton.transform.localPosition;
		xpos.y += halfAddDialog;
		xButton.transform.localPosition = xpos;
		
		Vector3 titlepos = texts[0].cachedTransform.localPosition;
		titlepos.y += halfAddDialog;
		texts[0].cachedTransform.localPosition = titlepos;
		
		Vector3 btnpos = fourthButton.transform.localPosition;
		btnpos.y -= halfAddDialog;
		fourthButton.transform.localPosition = btnpos;
		
		Vector3 mainTextPos = texts[1].cachedTransform.localPosition;
		mainTextPos.y -= halfAddDialog;
		texts[1].cachedTransform.localPosition = mainTextPos;

		// The title is Top-anchored, so its bottom is its y minus its measured height. The text is
		// also Top-anchored, so its y is its top.
		float titleSy = texts[0].cachedTransform.localScale.y * texts[0].relativeSize.y;
		float titileSp = texts[0].cachedTransform.localPosition.y - titleSy;
		float mainTextSp = texts[1].cachedTransform.localPosition.y;

		// The image centre goes halfway between the title's bottom and the text's top.
		newPosition.y = titileSp - (titileSp - mainTextSp) * 0.5f;
		sprites[0].cachedTransform.localPosition = newPosition;
	}

	/// <summary>
	/// A fixed failure notice with a red title and no callback, moved 100 in z for this showing.
	/// </summary>
	public void showPurchaseFailed()
	{
		// Consumed by ShowStarted inside the following show call.
		changeZ = -100f;
		showTextAndOneButtons(
			Language.Get("OOPS"),
			false,
			Language.Get("online_buy_failed"),
			Language.Get("OK"),
			false,
			null, null, false, 0f,
			false,
			false, -1
		);
	}

	/// <summary>
	/// Shows a booster unlock with the booster image on the left and the text to its right, plus an
	/// OK button. callback receives boosterNum from both the OK button and the helper area.
	/// </summary>
	public void showBoosterUnlocked(string titleText, string mainText, Action<object> callback, int boosterNum)
	{
		hideAndResetAll();

		float addY = 0f;
		Vector3 add = Vector3.zero;
		Vector3 mainTextShift = Vector3.zero;

		texts[1].pivot = UIWidget.Pivot.TopLeft;


		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(
			sprites[0],
			boosterSprites[boosterNum],
			1f
		);
		texts[0].lineWidth = 750;
		texts[0].text = titleText;
		// The colour follows the boosterSprites index: the first three are lightBlue, and index 3
		// is red.
		texts[0].color = boosterNum < 3 ? lightBlue : red;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);

		Vector3 eext = Vector3.zero;
		// A title taller than one line height (relativeSize.y > 1) moves the text down 80 and adds
		// 80 to both height terms below.
		if (texts[0].relativeSize.y > 1)
		{
			eext.y = 80;
		}
		// The image uses a TopRight pivot, so startPosX is its right edge: -375 plus its width
		// keeps the left edge at -375.
		float startPosX = -375f + sprites[0].cachedTransform.localScale.x;

		// The text width is what remains of 700 after the image.
		texts[1].lineWidth = 700 - Mathf.FloorToInt(sprites[0].cachedTransform.localScale.x);

		Vector3 newVector = mainTextPosBig + add + mainTextShift - eext;

		// Booster 0 gets 40 more text width. Its text starts 40 further left, and the image moves
		// back 20 below.
		if (boosterNum == 0)
		{
			texts[1].lineWidth += 40;
			startPosX -= 40f;
		}

		texts[1].text = mainText;
		texts[1].gameObject.SetActive(true);


		// Both heights are measured beyond a 250 allowance. The dialog grows by the larger one,
		// and padding (half their difference) vertically centres the shorter element against the
		// taller.
		float mainTextFullHeight = Mathf.Floor(texts[1].relativeSize.y * texts[1].cachedTransform.localScale.y - 250f + eext.y);
		float spriteSize = sprites[0].cachedTransform.localScale.y - 250f + eext.y;

		// Example: text 300 high, image 200, no title extension. The text term is 50 and the image
		// term -50, so padding = 50, addY = 50 and the shift is 25. The text's top goes to 150 +
		// 25 = 175, and the image's top goes 50 lower at 125, which centres the 200-high image
		// beside the 300-high text.
		float padding = (mainTextFullHeight - spriteSize) * 0.5f;

		newVector.x = 0;

		texts[1].cachedTransform.localPosition = newVector;
		// The growth and the half shift are applied to the x button, title and button below.
		addY += Mathf.Max(mainTextFullHeight, spriteSize);
		mainTextShift.y += Mathf.Max(mainTextFullHeight, spriteSize) * 0.5f;

		newVector = mainTextPosBig + add + mainTextShift - eext;

		// When the image is taller, padding is negative, so the text moves down to centre against
		// it. The image then moves back by the same amount below.
		if (padding < 0)
		{
			newVector.y += padding;
		}

		newVector.x = startPosX + 50f;

		texts[1].cachedTransform.localPosition = newVector;

		// Subtracting padding gives the image's top: below the text when the text is taller, and
		// at the unshifted top when the image is taller.
		newVector.y -= padding;

		if (boosterNum == 0)
		{
			startPosX += 20f;
		}

		newVector.x = startPosX;

		// The image pivot is TopRight here; it goes back to Center at the next reset.
		sprites[0].pivot = UIWidget.Pivot.TopRight;
		sprites[0].cachedTransform.localPosition = newVector;
		sprites[0].gameObject.SetActive(true);

		Vector3 titlePosition = baseXbuttonPos + add + mainTextShift;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		xButton.transform.localPosition = titlePosition;


		fourthCollider.size = wideBigButtonCollider;
		fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

		Vector3 popUpScale = costDialogSize;
		popUpScale.y += addY;
		dialogBG.localScale = popUpScale;

		texts[0].cachedTransform.localPosition = titlePos + add + mainTextShift;

		fourthButton.SetActive(true);
		fourthButtonText.text = Language.Get("OK");
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;
		// The button moves down by half the growth while the title and x button move up by the
		// same half.
		fourthButton.transform.localPosition = nDownButtonPos + add - mainTextShift;

		fourthButtonAction = callback;
		fourthButtonObject = boosterNum;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		// The helper area repeats the OK callback, so every way of closing reports the booster.
		baseHideAction = callback;
		baseHideCallbackObject = boosterNum;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Marks the repair explanation as seen. Both the OK button and the helper area route here.
	/// </summary>
	private void repairDialogFinish(object o)
	{
		InGameSerializedSingleton<TutorialProgressManager>.Instance.anyRepairShowed = true;
	}

	/// <summary>
	/// Shows the fixed durability explanation: title, two hint paragraphs and an example item row
	/// with its name, a durability value, a durability icon and particles.
	/// </summary>
	public void showRepariHint()
	{
		hideAndResetAll();

		// Every exit except the x button path runs repairDialogFinish. The x button also reaches
		// it, since closeAction is null and it falls back to baseHideAction.
		fourthButtonAction = repairDialogFinish;
		fourthButtonObject = null;

		baseHideAction = repairDialogFinish;
		baseHideCallbackObject = null;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		// The height is 364 plus the button height, the title, both paragraphs with their margins,
		// and a 160 allowance for the example row.
		float dialogScale = 364;

		fourthButton.SetActive(true);
		fourthButtonText.text = Language.Get("OK");
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;
		fourthCollider.size = wideBigButtonCollider;
		fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

		dialogScale += bigWideButtonSizeBG.y;

		texts[0].lineWidth = 660;
		texts[0].text = Language.Get("durability_explanation_title");
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);

		float tilteSize = texts[0].cachedTransform.localScale.y * texts[0].relativeSize.y + 50;
		dialogScale += tilteSize;

		texts[1].lineWidth = 640;
		texts[1].text = Language.Get("durability_explanation_hint");
		texts[1].color = lightBlue;
		texts[1].cachedTransform.localScale = middleTextSize;
		texts[1].pivot = UIWidget.Pivot.TopLeft;
		texts[1].gameObject.SetActive(true);

		// Each paragraph is Top-left anchored; its measured height plus a margin goes into the
		// total.
		float additionalSize = texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y + 40;
		dialogScale += additionalSize;

		texts[2].lineWidth = 640;
		texts[2].text = Language.Get("durability_explanation_hint2");
		texts[2].color = lightBlue;
		texts[2].cachedTransform.localScale = middleTextSize;
		texts[2].pivot = UIWidget.Pivot.TopLeft;
		texts[2].gameObject.SetActive(true);

		float secondAdd = texts[2].cachedTransform.localScale.y * texts[2].relativeSize.y + 60;
		dialogScale += secondAdd;

		// The row background is a sliced, dark grey box of fixed size 640 x 120.
		FunSingleton<NGUIManager>.Instance.LoadUISprite(sprites[0], "menu-map-infobox");
		sprites[0].cachedTransform.localScale = new Vector3(640f, 120f, 1f);
		sprites[0].color = darkGray;
		sprites[0].type = UISprite.Type.Sliced; 
		sprites[0].gameObject.SetActive(true);

		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], "menu-equipment-durability-ico");
		sprites[1].gameObject.SetActive(true);

		texts[3].lineWidth = 450;
		texts[3].text = Language.Get("helmet-basic");
		texts[3].color = lightBlue;
		texts[3].cachedTransform.localScale = smallTextSize;
		texts[3].pivot = UIWidget.Pivot.Left;
		texts[3].gameObject.SetActive(true);

		// The example value is a fixed label drawn at the right of the row, where the particles
		// also play.
		texts[4].text = "10";
		texts[4].color = Color.white;
		texts[4].cachedTransform.localScale = smallTextSize;
		texts[4].pivot = UIWidget.Pivot.Center;
		texts[4].gameObject.SetActive(true);

		float itemImageAdd = 160f;
		dialogScale += itemImageAdd;


		//popScale
		Vector3 popUpScale = costDialogSize;
		popUpScale.y = dialogScale;
		dialogBG.localScale = popUpScale;

		//xPosition
		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		// The title sits 182 below the top edge, as in the other summed layouts.
		float diff = popUpScale.y * 0.5f - 182f;
		//tiltlePosition
		titlePosition = Vector3.zero;
		titlePosition.y = diff;
		titlePosition.z = -1f;
		texts[0].cachedTransform.localPosition = titlePosition;
		titlePosition.y -= tilteSize;
		titlePosition.x = -320f;
		texts[1].cachedTransform.localPosition = titlePosition;
		// The example row is centred 60 below the first paragraph's bottom.
		titlePosition.y -= additionalSize + 60;
		titlePosition.x = -250f;
		texts[3].cachedTransform.localPosition = titlePosition;
		titlePosition.x = 215f;
		texts[4].cachedTransform.localPosition = titlePosition;
		titlePosition.z = -4;
		// The particles are started and shown only by this variant. HideFinished and the reset
		// stop them again.
		particles.transform.localPosition = titlePosition;
		particles.gameObject.SetActive(true);
		particles.Play();
		titlePosition.z = 0f;
		titlePosition.x = 0;
		sprites[0].cachedTransform.localPosition = titlePosition;
		titlePosition.x = 160;
		sprites[1].cachedTransform.localPosition = titlePosition;


		titlePosition.x = -320f;
		// The second paragraph starts 100 below the row centre (160 - 60).
		titlePosition.y -= itemImageAdd - 60;
		titlePosition.z = -1f;
		texts[2].cachedTransform.localPosition = titlePosition;




		// The button is centred 182 + 81 above the bottom edge.
		diff = -diff;
		titlePosition.y = diff + bigWideButtonSizeBG.y * 0.5f;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		fourthButton.transform.localPosition = titlePosition;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();

	}

	/// <summary>
	/// Shows a hint with a title, text, a divider, a second text and an 'item + item' picture.
	/// callback receives callbackObject from the button, the helper area and the x button.
	/// </summary>
	public void showStruglingTwo(string titleText, string maintext, string itemtext, string itemOneSprite, string itemTwoSprite, string buttonText, Action<object> callback, object callbackObject = null)
	{
		hideAndResetAll();

		fourthButtonAction = callback;
		fourthButtonObject = callbackObject;

		baseHideAction = callback;
		baseHideCallbackObject = callbackObject;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		float dialogScale = 364f;

		fourthButton.SetActive(true);
		fourthButtonText.text = buttonText;
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;
		fourthCollider.size = wideBigButtonCollider;
		fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

		dialogScale += bigWideButtonSizeBG.y;

		texts[0].lineWidth = 660;
		texts[0].text = titleText;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);

		float tilteSize = texts[0].cachedTransform.localScale.y * texts[0].relativeSize.y + 50;
		dialogScale += tilteSize;

		texts[1].lineWidth = 640;
		texts[1].text = maintext;
		texts[1].color = Color.black;
		texts[1].cachedTransform.localScale = middleTextSize;
		texts[1].pivot = UIWidget.Pivot.Top;
		texts[1].gameObject.SetActive(true);


		// bad is the main text height plus 60 of margin.
		float bad = texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y + 60;
		dialogScale += bad;

		Vector3 linesSize = lineSize;
		linesSize.x = 700;
		lines[0].gameObject.SetActive(true);
		lines[0].cachedTransform.localScale = linesSize;

		dialogScale += 50f;

		texts[2].lineWidth = 640;
		texts[2].text = itemtext;
		texts[2].color = lightBlue;
		texts[2].cachedTransform.localScale = smallTextSize;
		texts[2].lineSpacig = 0;
		texts[2].pivot = UIWidget.Pivot.TopLeft;
		texts[2].gameObject.SetActive(true);

		float hintSize = texts[2].cachedTransform.localScale.y * texts[2].relativeSize.y;
		// 370 units are reserved for the picture row under the second text.
		dialogScale += hintSize + 370f;

		// Five sprites: two translucent boxes, a plus sign, and the two items drawn over the
		// boxes.
		for (int i = 0; i < 5; i++)
		{
			sprites[i].gameObject.SetActive(true);
		}

		// The box alpha of 0.6 is undone at the next reset, because the colour is set back to
		// white.
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "menu-item-box-fancy", 1f);
		sprites[0].alpha = 0.6f;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], "menu-item-box-fancy", 1f);
		sprites[1].alpha = 0.6f;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[2], "menu-plus", 1f);
		sprites[2].color = lightBlue;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[3], itemOneSprite, 1f);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[4], itemTwoSprite, 1f);

		//popScale
		Vector3 popUpScale = costDialogSize;
		popUpScale.y = dialogScale;
		dialogBG.localScale = popUpScale;

		//xPosition
		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		float diff = popUpScale.y * 0.5f - 182f;


		//tiltlePosition
		titlePosition = Vector3.zero;
		titlePosition.y = diff;
		titlePosition.z = -1f;
		texts[0].cachedTransform.localPosition = titlePosition;
		titlePosition.y -= tilteSize;
		texts[1].cachedTransform.localPosition = titlePosition;
		titlePosition.y -= bad;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		lines[0].cachedTransform.localPosition = titlePosition;


		titlePosition.y -= 50f;
		titlePosition.x = -320f;
		titlePosition.z = -1f;
		texts[2].cachedTransform.localPosition = titlePosition;
		// The picture row's centre is 190 below the second text's bottom. The plus sign goes at
		// centre, the boxes at ±190, and the items in front of the boxes at z -2.
		titlePosition.y -= hintSize + 190;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		sprites[2].cachedTransform.localPosition = titlePosition;
		titlePosition.x = -190;
		sprites[0].cachedTransform.localPosition = titlePosition;
		titlePosition.x = 190;
		sprites[1].cachedTransform.localPosition = titlePosition;
		titlePosition.z = -2f;
		sprites[4].cachedTransform.localPosition = titlePosition;
		titlePosition.x = -190;
		sprites[3].cachedTransform.localPosition = titlePosition;


		diff = -diff;
		titlePosition.y = diff + bigWideButtonSizeBG.y * 0.5f;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		fourthButton.transform.localPosition = titlePosition;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Shows a hint with a title, text, an item row between two dividers, a bottom text and one
	/// button. callback receives callbackObject from every close path.
	/// </summary>
	public void showStruglingtypeOne(string titleText, string maintext, string itemtext, string downText, string buttonText, string itemSprite, float scale, Action<object> callback, object callbackObject = null)
	{
		// When the text equals either localized hint, a shop flag is raised on EgameStart before
		// the dialog is built.
		if(maintext == Language.Get("HINT_MINE_SKIP") || maintext == Language.Get("hint_strugling_text"))
		{
			EgameStart.Instance.showShopFlag = true;
		}
		hideAndResetAll();

		fourthButtonAction = callback;
		fourthButtonObject = callbackObject;

		baseHideAction = callback;
		baseHideCallbackObject = callbackObject;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		float dialogScale = 364f;

		fourthButton.SetActive(true);
		fourthButtonText.text = buttonText;
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;
		fourthCollider.size = wideBigButtonCollider;
		fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

		dialogScale += bigWideButtonSizeBG.y;

		texts[0].lineWidth = 660;
		texts[0].text = titleText;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);

		float tilteSize = texts[0].cachedTransform.localScale.y * texts[0].relativeSize.y + 50;
		dialogScale += tilteSize;

		texts[1].lineWidth = 640;
		texts[1].text = maintext;
		texts[1].color = Color.black;
		texts[1].cachedTransform.localScale = middleTextSize;
		texts[1].pivot = UIWidget.Pivot.TopLeft;
		texts[1].gameObject.SetActive(true);


		float bad = texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y + 70;
		dialogScale += bad;

		Vector3 linesSize = lineSize;
		linesSize.x = 700;
		lines[0].gameObject.SetActive(true);
		lines[1].gameObject.SetActive(true);
		lines[0].cachedTransform.localScale = linesSize;
		lines[1].cachedTransform.localScale = linesSize;

		dialogScale += 90f;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], itemSprite, scale);
		sprites[0].gameObject.SetActive(true);
		// The row text takes whatever width of 650 the image leaves.
		int itemx = 650 - Mathf.CeilToInt(sprites[0].cachedTransform.localScale.x);
		texts[2].lineWidth = itemx;
		texts[2].text = itemtext;
		texts[2].color = lightBlue;
		texts[2].cachedTransform.localScale = middleTextSize;
		texts[2].pivot = UIWidget.Pivot.Left;
		texts[2].gameObject.SetActive(true);
		// The row is as tall as the taller of the image and its text. halfsize later centres both
		// on the row.
		float halfsize = Mathf.Max(sprites[0].cachedTransform.localScale.y, texts[2].cachedTransform.localScale.y * texts[2].relativeSize.y);
		float hintSize = halfsize + 40;
		dialogScale += hintSize;
		halfsize *= 0.5f;


		texts[3].lineWidth = 640;
		texts[3].text = downText;
		texts[3].color = lightBlue;
		texts[3].cachedTransform.localScale = middleTextSize;
		texts[3].pivot = UIWidget.Pivot.TopLeft;
		texts[3].gameObject.SetActive(true);

		float dscale = texts[3].cachedTransform.localScale.y * texts[3].relativeSize.y + 70;
		dialogScale += dscale;
		

		//popScale
		Vector3 popUpScale = costDialogSize;
		popUpScale.y = dialogScale;
		dialogBG.localScale = popUpScale;

		//xPosition
		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		float diff = popUpScale.y * 0.5f - 182f;


		//tiltlePosition
		titlePosition = Vector3.zero;
		titlePosition.y = diff;
		titlePosition.z = -1f;
		texts[0].cachedTransform.localPosition = titlePosition;
		titlePosition.y -= tilteSize;
		titlePosition.x = -320f;
		texts[1].cachedTransform.localPosition = titlePosition;
		titlePosition.y -= bad;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		lines[0].cachedTransform.localPosition = titlePosition;

		titlePosition.y -= 40f + halfsize;
		// The image's left edge goes to x -350.
		titlePosition.x = -350 + sprites[0].cachedTransform.localScale.x * 0.5f;
		titlePosition.z = -2f;
		sprites[0].cachedTransform.localPosition = titlePosition;

		// The text is Left-anchored at 350 - itemx, so a full-width line ends at x 350.
		titlePosition.x = 350 - itemx;
		titlePosition.z = -1f;
		texts[2].cachedTransform.localPosition = titlePosition;

		titlePosition.y -= 40f + halfsize;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		lines[1].cachedTransform.localPosition = titlePosition;

		titlePosition.y -= 50f;
		titlePosition.x = -320f;
		titlePosition.z = -1f;
		texts[3].cachedTransform.localPosition = titlePosition;

		diff = -diff;
		titlePosition.y = diff + bigWideButtonSizeBG.y * 0.5f;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		fourthButton.transform.localPosition = titlePosition;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();

	}

	/// <summary>
	/// The general one-button dialog: optional title, main text, one button, and growth of the
	/// background by addSizeY plus any text overflow. Several other methods build on it and then
	/// adjust the result.
	/// </summary>
	public void showTextAndOneButtons(string titleText, bool positive, string mainText, string buttonText, bool big = false, Action<object> callback = null, object callbackObject = null, bool mustButtonClick = false, float addSizeY = 0f, bool canSmaller = false, bool mainTextAlignCenter = false, int forceLine1Width = -1)
	{
		// Checked before the reset; it raises the same shop flag as showStruglingtypeOne for the
		// same two hint texts.
		if(mainText == Language.Get("HINT_MINE_SKIP") || mainText == Language.Get("hint_strugling_text"))
		{
			EgameStart.Instance.showShopFlag = true;
		}

		hideAndResetAll();

		// add moves every element up by half of addSizeY, the button included. The added height
		// therefore ends up below the button unless the caller moves it afterwards, as
		// showWithMineDialog does.
		Vector3 add = new Vector3(0, addSizeY * 0.5f, 0);
		Vector3 mainTextShift = Vector3.zero;

		// The text is Top-anchored when centred and TopLeft-anchored otherwise.
		texts[1].pivot = mainTextAlignCenter ? UIWidget.Pivot.Top : UIWidget.Pivot.TopLeft;

		// An empty title leaves texts[0] hidden. Its position is still set at the end.
		Vector3 eext = Vector3.zero;
		if (!string.IsNullOrEmpty(titleText))
		{
			texts[0].lineWidth = 750;
			texts[0].text = titleText;
			texts[0].color = positive ? lightBlue : red;
			texts[0].cachedTransform.localScale = bigTextSize;
			texts[0].gameObject.SetActive(true);
			if (texts[0].relativeSize.y > 1)
			{
				eext.y = 80;
			}
		}

		texts[1].text = mainText;

		float padding = 0;
		// Text overflow is measured only when no width is forced. Callers that force a width
		// (showWithMineDialog) account for the text height themselves, and padding stays 0.
		if (forceLine1Width == -1)
		{
			if (big)
			{
				if (mainTextAlignCenter)
				{
					texts[1].lineWidth = 660;
				}
				else
				{
					texts[1].lineWidth = 640;
				}
			}
			else
			{
				texts[1].lineWidth = 500;
			}
			// padding is the text height beyond 250 plus any title extension. Example: text 400
			// high, one-line title gives 150, so the background grows 150, the text, title and x
			// button move up 75 and the button moves down 75.
			padding = Mathf.Floor(texts[1].relativeSize.y * texts[1].cachedTransform.localScale.y - 250f + eext.y);
		}
		else
		{
			texts[1].lineWidth = forceLine1Width;
		}

		texts[1].gameObject.SetActive(true);

		// Negative padding, which would shrink the dialog, is only applied when canSmaller is set.
		if (padding > 1f || canSmaller)
		{
			addSizeY += padding;
			mainTextShift.y += padding * 0.5f;
		}


		// Big dialogs anchor the text at mainTextPosBig; otherwise at mainTextPos. With centred
		// alignment x becomes 0.
		if (big)
		{
			if (mainTextAlignCenter)
			{
				Vector3 prepos = mainTextPosBig;
				prepos.x = 0;
				texts[1].cachedTransform.localPosition = prepos + add + mainTextShift - eext;
			}
			else
			{
				texts[1].cachedTransform.localPosition = mainTextPosBig + add + mainTextShift - eext;
			}
		}
		else
		{
			if (mainTextAlignCenter)
			{
				Vector3 prepos = mainTextPos;
				prepos.x = 0;
				texts[1].cachedTransform.localPosition = prepos + add + mainTextShift - eext;
			}
			else
			{
				texts[1].cachedTransform.localPosition = mainTextPos + add + mainTextShift - eext;
			}
		}

		// Big dialogs switch to costDialogSize and the wide button, and move the x button 92
		// right.
		if (big)
		{
			dialogBG.localScale = costDialogSize;

			Vector3 titlePosition = baseXbuttonPos + add + mainTextShift;
			titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
			xButton.transform.localPosition = titlePosition;
			
			
			fourthCollider.size = wideBigButtonCollider;
			fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
		}
		else
		{
			// Small dialogs keep the baseBgSize background from the reset and the regular big
			// button.
			Vector3 titlePosition = baseXbuttonPos + add + mainTextShift;
			xButton.transform.localPosition = titlePosition;
			
			
			fourthButtonBG.cachedTransform.localScale = bigButtonSizeBG;
			fourthCollider.size = bigButtonCollider;
		}

		
		// Growth is added to whichever size was chosen above.
		Vector3 popUpScale = dialogBG.localScale;
		popUpScale.y += addSizeY;
		dialogBG.localScale = popUpScale;

		fourthButton.SetActive(true);
		fourthButtonText.text = buttonText;
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;
		// The button moves down by half the text overflow but up by half of addSizeY.
		fourthButton.transform.localPosition = nDownButtonPos + add - mainTextShift;

		fourthButtonAction = callback;
		fourthButtonObject = callbackObject;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		// With mustButtonClick the helper area and the x button close without a callback; only the
		// button delivers callback.
		if (!mustButtonClick)
		{
			baseHideAction = callback;
			baseHideCallbackObject = callbackObject;
		}
		else
		{
			baseHideAction = null;
			baseHideCallbackObject = null;
		}

		// Uses the same shift as the x button, so the title keeps its distance from the top
		// corner.
		texts[0].cachedTransform.localPosition = titlePos + add + mainTextShift;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Builds a two-button question and then turns it into a price prompt: a fixed costDialogSize
	/// background, the question at askTextPos, and a cost row with the amount right-aligned next to
	/// the currency icon.
	/// </summary>
	public void showWithTitleAndCost(string title, string mainText, string buttonLeftText, string buttonRightText, Action<object> leftCallback, object leftCallbacObject, Action<object> rightCallback, object rightCallbackObject, int cost, string spriteName)
	{
		showTextAndTwoButtons(
			title,
			mainText,
			buttonLeftText,
			buttonRightText,
			leftCallback,
			leftCallbacObject,
			rightCallback,
			rightCallbackObject,
			null, null
		);

		// This replaces any growth that showTextAndTwoButtons computed for a long text or title.
		dialogBG.localScale = costDialogSize;

		//make costline
		texts[1].pivot = UIWidget.Pivot.Top;
		texts[1].lineWidth = 750;
		texts[1].cachedTransform.localPosition = askTextPos;

		// texts[2] is reused as the amount label; showTextAndTwoButtons leaves it hidden.
		texts[2].text = cost.ToString();
		texts[2].pivot = UIWidget.Pivot.Right;

		texts[2].cachedTransform.localPosition = costTextPos;
		texts[2].gameObject.SetActive(true);

		// The holder spans the cost row at x 0 behind the amount and icon.
		Vector3 bound = costTextPos;
		bound.x = 0;
		bound.z = 0;
		holders[0].cachedTransform.localPosition = bound;
		holders[0].gameObject.SetActive(true);

		//order holder
		sprites[1].cachedTransform.localPosition = costIcoPos;
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], spriteName, 0.75f);
		sprites[1].color = Color.white;
		sprites[1].gameObject.SetActive(true);

		// Both button labels are set to the small size after the base layout, which may have
		// shrunk them to fit.
		leftButtonText.cachedTransform.localScale = smallTextSize;
		rightButtonText.cachedTransform.localScale = smallTextSize;
	}


	/// <summary>
	/// Shows the mine dialog with a button label that counts down to unlockTime. The countdown
	/// starts only after the dialog has been built; Update refreshes the label and closes the
	/// dialog when the time arrives.
	/// </summary>
	public void showWithMineAndCounterDialog(string title, string message, string preTimeText, DateTime unlockTime,
		Action<object> buttonCallback, object buttonCbObject, Action<object> unlockCallback, object unlockObject, string mineSpriteName, string lockSpriteName, int unlockCost = -1, int imgType = 0)
	{
		timePattern = preTimeText;
		unlockAt = unlockTime;
		showWithMineDialog(title, message, getTimeString, buttonCallback, buttonCbObject, unlockCallback, unlockObject, mineSpriteName, lockSpriteName, unlockCost, imgType);
		// Set after the show call, because HideStarted clears it and the reset inside does not
		// touch it.
		countTime = true;
	}

	/// <summary>
	/// Formats the time left until unlockAt into the 'wait_button_text' pattern. Examples: 2h 5m
	/// 30s left gives hours and minutes only; 45m 10s gives minutes and seconds; 30s gives seconds
	/// only. Each part is followed by a space.
	/// </summary>
	private string getTimeString
	{
		get
		{
			
			TimeSpan s = unlockAt.Subtract(DateTime.Now);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Hours are shown only above one hour, truncated to a whole number.
			if (s.TotalHours > 1f)
			{
				sb.Append(((int)s.TotalHours).ToString("####0"));
				sb.Append(Language.Get("hour_symbol"));
				sb.Append(" ");
			}
			if (s.TotalMinutes > 1f)
			{
				sb.Append(s.Minutes.ToString("####0"));
				sb.Append(Language.Get("minutes_symbol"));
				sb.Append(" ");
			}
			// Seconds are only shown when less than an hour is left.
			if (s.TotalHours < 1f)
			{
				sb.Append(s.Seconds.ToString("####0"));
				sb.Append(Language.Get("seconds_symbol"));
				sb.Append(" ");
			}

			return string.Format(Language.Get("wait_button_text"), sb.ToString());
		}
	}

	/// <summary>
	/// Shows a mine notice with mine and lock images, or one of three other picture sets chosen by
	/// imgType, plus an optional 'unlock now' down button. It measures the title and message before
	/// delegating to showTextAndOneButtons, and re-applies the title settings after that call's
	/// reset.
	/// </summary>
	public void showWithMineDialog(string title, string message, string okText, Action<object> buttonCallback, object buttonCbObject, Action<object> unlockCallback, object unlockObject, string mineSpriteName, string lockSpriteName, int unlockCost = -1, int imgType = 0)
	{
		// Reserves 90 for the unlock button when there is a positive price.
		Vector3 add = new Vector3(0, unlockCost > 0 ? 90f : 0f, 0);

		bool good = imgType == 0 ;

		texts[1].pivot = UIWidget.Pivot.Top;
		texts[1].lineWidth = 750;
		texts[1].text = message;

		float extend = 0;
		// Each message line beyond the first adds about 40. Example: relativeSize.y 3 gives
		// round(2.2 * 40) = 88.
		if (texts[1].relativeSize.y > 1)
		{
			extend += Mathf.Round((texts[1].relativeSize.y - 0.8f) * 40f);
		}

		add.y += extend;

		if (good)
		{
			add.y += 20f;
			texts[0].cachedTransform.localScale = bigTextSize;
			texts[0].lineSpacig = 0;
		}
		else
		{
			texts[0].cachedTransform.localScale = realyBigTextSize;
			texts[0].lineSpacig = 0;
		}

		texts[0].lineWidth = 750;
		texts[0].text = title;

		// Each extra title line adds half of lineHeight, rounded up. The title text set here
		// survives the reset, because hideAndResetAll does not clear label text.
		int ccount = texts[0].getLineCount() - 1;
		float additionAdd = 0f;
		if (ccount > 0)
		{
			additionAdd += Mathf.Ceil(ccount * texts[0].lineHeight * 0.5f);
		}
		
		// addSizeY is twice the combined offset, so its half shift equals add.y + additionAdd.
		// Forcing texts[1].lineWidth makes showTextAndOneButtons skip its own overflow growth.
		showTextAndOneButtons(
			string.Empty,
			true,
			message,
			okText,
			true,
			buttonCallback, buttonCbObject, false, (add.y + additionAdd) * 2f, false,
			false,
			texts[1].lineWidth
		);
		
		// From here on add excludes the title's extra lines, so images and text sit lower by that
		// amount.
		add.y -= additionAdd;

		
		texts[0].color = lightBlue;
		texts[0].lineWidth = 750;
		texts[0].gameObject.SetActive(true);

		// Labels longer than four characters use the uncoloured sprite; short ones keep the yellow
		// one.
		if (okText.Length > 4)
			fourthButtonBG.spriteName = bigButtonSpriteNameNoColor;

		if (good)
		{
			texts[0].cachedTransform.localScale = bigTextSize;
			texts[0].lineSpacig = 0;
			sprites[0].cachedTransform.localPosition = minePos + add;
			sprites[1].cachedTransform.localPosition = lockPos + add;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], mineSpriteName);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], lockSpriteName);
			sprites[0].gameObject.SetActive(true);
			sprites[1].gameObject.SetActive(true);
		}
		else
		{
			texts[0].cachedTransform.localScale = realyBigTextSize;
			texts[0].lineSpacig = 0;
			// imgType 1 pairs the mine image with the socha image to its left. 2 surrounds it with
			// four rotated diamonds. Any value other than 0, 1 or 2 shows a miner head with a
			// helmet.
			if (imgType == 1)
			{
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], mineSpriteName);
				sprites[0].gameObject.SetActive(true);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], "socha", 0.25f);
				sprites[1].gameObject.SetActive(true);
				
				Vector3 npos = minePos + add;
				npos.x += 120;
				sprites[0].cachedTransform.localPosition = npos;
				npos.x -= 266;
				npos.y -= 11;
				sprites[1].cachedTransform.localPosition = npos;
			}
			else if (imgType == 2)
			{
				// The four diamonds sit at two sizes and different tilts, placed in pairs at the
				// left and right of the mine image.
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], mineSpriteName);
				sprites[0].gameObject.SetActive(true);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], SpecialInvetory.Instance.DiamondItem, 0.75f);
				sprites[1].gameObject.SetActive(true);
				sprites[1].cachedTransform.localRotation = Quaternion.Euler(0, 0, 15);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[2], SpecialInvetory.Instance.DiamondItem, 0.5f);
				sprites[2].gameObject.SetActive(true);
				sprites[2].cachedTransform.localRotation = Quaternion.Euler(0, 0, 35);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[3], SpecialInvetory.Instance.DiamondItem, 0.5f); 
				sprites[3].gameObject.SetActive(true); 
				sprites[3].cachedTransform.localRotation = Quaternion.Euler(0, 0, -25);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[4], SpecialInvetory.Instance.DiamondItem, 0.75f);
				sprites[4].gameObject.SetActive(true);
				sprites[4].cachedTransform.localRotation = Quaternion.Euler(0, 0, -20);

				Vector3 npos = minePos + add;
				sprites[0].cachedTransform.localPosition = npos;
				npos.z -= 2;
				npos.x -= effectLineX;
				npos.y -= 50;
				sprites[1].cachedTransform.localPosition = npos;
				npos.y += 110;
				sprites[2].cachedTransform.localPosition = npos;
				npos.x += 330;
				sprites[3].cachedTransform.localPosition = npos;
				npos.x += 50;
				npos.y-= 110;
				sprites[4].cachedTransform.localPosition = npos;
			}
			else
			{
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], mineSpriteName);
				sprites[0].gameObject.SetActive(true);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], "miner-head");
				sprites[1].gameObject.SetActive(true);
				sprites[1].cachedTransform.localRotation = Quaternion.Euler(0, 180, 0);
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[2], "helmet-basic");
				sprites[2].gameObject.SetActive(true);
				sprites[2].cachedTransform.localRotation = Quaternion.Euler(0, 180, 5);

				Vector3 npos = minePos + add;
				npos.x += 120;
				sprites[0].cachedTransform.localPosition = npos;
				npos.z -= 2;
				npos.x -= 270;
				npos.y -= 20;
				sprites[1].cachedTransform.localPosition = npos;
				npos.y += 58;
				sprites[2].cachedTransform.localPosition = npos;
			}
		}

		// The message moves below the images, shifted by the same add.
		texts[1].pivot = UIWidget.Pivot.Top;
		texts[1].cachedTransform.localPosition = downTextPos + add;

		// The helper area calls the same callback as the main button.
		baseHideAction = buttonCallback;
		baseHideCallbackObject = buttonCbObject;

		// The unlock button gets the diamond price label and a wide background. Its callback is
		// assigned after setDownButton, which first stored null.
		if (unlockCost > 0)
		{
			downButtonText.cachedTransform.localScale = smallTextSize;
			
			// The extra title height is subtracted twice for the button's position only, then
			// restored.
			add.y += additionAdd * 2;
			setDownButton(
				string.Format(Language.Get("unlock_now"), unlockCost),
				SpecialInvetory.Instance.DiamondItem,
				null, null,
				nDownButtonPos - add,
				1.0f
			);
			add.y -= additionAdd * 2;
			downButtonCollider.size = wideBigButtonCollider;
			downButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

			baseDownAction = unlockCallback;
			baseDownbuttonObject = unlockObject;
		}

		// The main button ends below the content by twice the message extension.
		add.y -= extend * 2;
		fourthButton.transform.localPosition = nDownButtonPos + add;
	}

	/// <summary>
	/// Shows a gain: three copies of the gained sprite (the middle one larger unless sameSize),
	/// title, message, optional sub-message and one button. callback receives callbackObject from
	/// the button and the helper area. The height is summed from the measured parts, and everything
	/// is shifted by half of it.
	/// </summary>
	public void showGainDialog(string title, string message, string button, string spriteName, Action<object> callback, object callbackObject = null, string submessage = null, bool sameSize = false, bool forceBig = false)
	{
		hideAndResetAll();

		// With a sub-message, sameSize or forceBig the dialog uses the wider costDialogSize
		// layout.
		bool isSubMessage = !string.IsNullOrEmpty(submessage);
		Vector3 add = Vector3.zero;


		float submessageSize = 0f;
		// The sub-message is measured first; its height plus 20 starts the total growth.
		if (isSubMessage)
		{
			texts[2].lineWidth = 750;
			texts[2].text = submessage;
			texts[2].cachedTransform.localScale = baseTextSize;
			texts[2].pivot = UIWidget.Pivot.Center;
			submessageSize = Mathf.Ceil(
				texts[2].cachedTransform.localScale.y
				* texts[2].relativeSize.y
			) + 20;
		}


		texts[0].lineWidth = 750;
		texts[0].text = title;
		texts[0].cachedTransform.localScale = bigTextSize;

		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], spriteName, 1.5f);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], spriteName, 1.5f);
		// With sameSize all three copies use 1.5; otherwise the middle copy is drawn at 2.
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[2], spriteName, sameSize ? 1.5f : 2f);

		// Sprite height beyond 235 counts as growth, or shrinkage for small sprites.
		float titleSize = Mathf.Floor(sprites[0].cachedTransform.localScale.y - 235f);
		submessageSize += titleSize;
        
		int ccount = texts[0].getLineCount() - 1;
		float additionAdd = 0f;
		if (ccount > 0)
		{
			additionAdd += Mathf.Ceil(ccount * texts[0].lineHeight * 0.5f);
		}
		submessageSize += additionAdd;


		texts[1].lineWidth = 700;
		texts[1].pivot = UIWidget.Pivot.Top;
		texts[1].text = message;

		// The message height counts 40 less than measured.
		float messageSize = Mathf.Ceil(texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y) - 40;

		// The message moves up by half of the growth above it and down by half of its own height.
		add.y = submessageSize * 0.5f - messageSize * 0.5f;
		submessageSize += messageSize;
        
		texts[1].cachedTransform.localPosition = downTextPos - add;

		texts[1].gameObject.SetActive(true);

		// From here on add is half of the total growth: the x button and title move up by it and
		// the button down.
		add.y = submessageSize * 0.5f;

		// The wider layout moves the x button right by 92 and uses the wide button; otherwise the
		// background stays baseBgSize with the big button.
		if (isSubMessage || sameSize || forceBig)
		{
			dialogBG.localScale = costDialogSize;

			Vector3 titlePosition = baseXbuttonPos + add;
			titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
			xButton.transform.localPosition = titlePosition;
			fourthCollider.size = wideBigButtonCollider;
			fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
		}
		else
		{
			Vector3 titlePosition = baseXbuttonPos + add;
			xButton.transform.localPosition = titlePosition;
			fourthButtonBG.cachedTransform.localScale = bigButtonSizeBG;
			fourthCollider.size = bigButtonCollider;
		}


		Vector3 popUpScale = dialogBG.localScale;
		popUpScale.y += submessageSize;
		dialogBG.localScale = popUpScale;

		fourthButton.SetActive(true);
		fourthButtonText.text = button;
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;
		fourthButton.transform.localPosition = nDownButtonPos - add;

		
		fourthButtonAction = callback;
		fourthButtonObject = callbackObject;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		
		baseHideAction = callback;
		baseHideCallbackObject = callbackObject;

		// sameSize also selects a red title.
		if (sameSize)
		{
			texts[0].color = red;
		}
		else
		{
			texts[0].color = lightBlue;
		}
		texts[0].cachedTransform.localPosition = titlePos + add;
		texts[0].gameObject.SetActive(true);

		texts[2].gameObject.SetActive(isSubMessage);
		if (isSubMessage)
		{
			texts[2].lineWidth = 750;
			Vector3 lpos = texts[0].cachedTransform.localPosition;
			lpos.y -= 187f;
			texts[2].cachedTransform.localPosition = lpos;
		}
		// The sprite row height rises with the message and a quarter of the sprite growth, and
		// drops with add. The side copies go at ±135 with the larger middle copy at x 0; the z is
		// 0 with sameSize and -2 otherwise.
		Vector3 spos = new Vector3(-135, 45 - add.y + messageSize + titleSize * 0.25f, sameSize ? 0 : -2f);
		sprites[0].cachedTransform.localPosition = spos;

		spos.x = 135;
		sprites[1].cachedTransform.localPosition = spos;

		spos.x = 0f;
		sprites[2].cachedTransform.localPosition = spos;

		sprites[0].gameObject.SetActive(true);
		sprites[1].gameObject.SetActive(true);
		sprites[2].gameObject.SetActive(true);

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Shows a question with two wide buttons stacked vertically. Neither close control is shown
	/// and no hide callback is set, so only the buttons dismiss it; DoClose does nothing.
	/// </summary>
	public void showTextAndTwoBIGButtons(string titleText, string mainText, string buttonLeftText, string buttonRightText, Action<object> leftCallback, object leftCallbacObject, Action<object> rightCallback, object rightCallbackObject)
	{
		hideAndResetAll();

		leftAction = leftCallback;
		leftbuttonObject = leftCallbacObject;

		rightAction = rightCallback;
		rightbuttonObject = rightCallbackObject;

		// Cleared explicitly, because reset leaves the previous dialog's value.
		baseHideAction = null;
		baseHideCallbackObject = null;
		xButton.SetActive(false);
		xHelper.SetActive(false);
		leftButtonBG.spriteName = smallButtonWhiteSpriteName;

		texts[1].lineWidth = 700;
		texts[1].text = mainText;
		texts[1].gameObject.SetActive(true);

		texts[1].pivot = UIWidget.Pivot.Center;
		texts[1].cachedTransform.localScale = middleTextSize;
		// The text is placed 80 above middleTextPos before exVector takes its overflow share, so
		// its position does not depend on length.
		Vector3 exVector = new Vector3(0, 80, 0);
		texts[1].cachedTransform.localPosition = middleTextPos + exVector;
		// Text height beyond 360 is overflow; shorter text adds nothing.
		float extended = texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y - 360f;
		if (extended < 0)
		{
			extended = 0f;
		}

		// Rounding to an even number keeps the half shifts whole. Example: 500 high text gives
		// 140, exVector.y = 80 + 70 = 150, and then 300 total with the second row. The background
		// becomes 1360 high, the title moves up 150, the right button sits at -290 - 150 = -440
		// and the left at -280.
		extended = Mathf.Round(extended * 0.5f) * 2f;

		exVector.y += extended * 0.5f;

		// 160 more for the second button row.
		extended += 160f;

		Vector3 bgExtendor = new Vector3(0, extended, 0);

		dialogBG.localScale = costDialogSize + bgExtendor;

		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		xButton.transform.localPosition = titlePosition + exVector;

		//smallbuttons
		//left
		leftButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
		leftButtonBG.spriteName = bigButtonSpriteNameNoColor;
		leftColloder.size = wideBigButtonCollider;
		// The left button sits one row of 160 above the right one.
		leftButton.transform.localPosition = nDownButtonPos - exVector + new Vector3(0f, 160, 0);

		//right
		rightButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
		rightButtonBG.spriteName = bigButtonSpriteName;
		rightCollider.size = wideBigButtonCollider;
		rightButton.transform.localPosition = nDownButtonPos - exVector;


		texts[0].lineWidth = 750;
		texts[0].text = titleText;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;

		texts[0].cachedTransform.localPosition = titlePos + exVector;
		texts[0].gameObject.SetActive(true);


		leftButtonText.text = buttonLeftText;
		rightButtonText.text = buttonRightText;
		leftButton.SetActive(true);
		rightButton.SetActive(true);

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Shows an image beside text, a number drawn over the image, two buttons side by side and a
	/// grey hint under them. Left, right and hide callbacks are independent. It uses the same
	/// centring math as showBoosterUnlocked with a 300 allowance.
	/// </summary>
	public void showTextAndTwoButtonstWithImageAndHint(string titleText, string mainText, string buttonLeftText, string buttonRightText, string hintText, string imgName, float imgScale, string textInImage, Action<object> leftCallback, object leftCallbacObject, Action<object> rightCallback, object rightCallbackObject, Action<object> hidecallback = null, object hideObject = null)
	{
		hideAndResetAll();

		float addY = 0f;
		Vector3 add = Vector3.zero;
		Vector3 mainTextShift = Vector3.zero;
		
		texts[1].pivot = UIWidget.Pivot.TopLeft;
		
		
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(
			sprites[0],
			imgName,
			imgScale
		);
		texts[0].lineWidth = 750;
		texts[0].text = titleText;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);
		
		Vector3 eext = Vector3.zero;
		if (texts[0].relativeSize.y > 1)
		{
			eext.y = 80;
		}
		// The image has a TopRight pivot, so its left edge stays at -375 whatever its width.
		float startPosX = -375f + sprites[0].cachedTransform.localScale.x;
		
		texts[1].lineWidth = 700 - Mathf.FloorToInt(sprites[0].cachedTransform.localScale.x);
		
		Vector3 newVector = mainTextPosBig + add + mainTextShift - eext;
		texts[1].text = mainText;
		texts[1].gameObject.SetActive(true);

		texts[2].text = hintText;
		texts[2].lineWidth = 700;
		texts[2].color = darkGray;
		texts[2].gameObject.SetActive(true);
		texts[2].cachedTransform.localScale = smallTextSize;
		// The hint's measured height plus 40 is reserved under the buttons.
		float hintScale = texts[2].cachedTransform.localScale.y * texts[2].relativeSize.y + 40;
		
		
		// Both heights are measured beyond 300. The larger one plus the hint sets the growth, and
		// padding centres the shorter element.
		float mainTextFullHeight = Mathf.Floor(texts[1].relativeSize.y * texts[1].cachedTransform.localScale.y - 300f + eext.y);
		float spriteSize = sprites[0].cachedTransform.localScale.y - 300f + eext.y;
		
		float padding = (mainTextFullHeight - spriteSize) * 0.5f;
		
		newVector.x = 0;
		
		texts[1].cachedTransform.localPosition = newVector;
		addY += Mathf.Max(mainTextFullHeight, spriteSize) + hintScale;
		mainTextShift.y += (Mathf.Max(mainTextFullHeight, spriteSize) + hintScale) * 0.5f;
		
		newVector = mainTextPosBig + add + mainTextShift - eext;
		
		if (padding < 0)
		{
			newVector.y += padding;
		}
		
		newVector.x = startPosX + 50f;
		
		texts[1].cachedTransform.localPosition = newVector;
		
		newVector.y -= padding;
		
		newVector.x = startPosX;
		
		sprites[0].pivot = UIWidget.Pivot.TopRight;
		sprites[0].cachedTransform.localPosition = newVector;
		sprites[0].gameObject.SetActive(true);

		// The number label is centred on the image horizontally and placed 30 above its vertical
		// middle.
		texts[3].text = textInImage;
		texts[3].cachedTransform.localScale = realyBigTextSize;
		newVector.x -= sprites[0].cachedTransform.localScale.x * 0.5f;
		newVector.y -= sprites[0].cachedTransform.localScale.y * 0.5f - 30;
		texts[3].cachedTransform.localPosition = newVector;
		texts[3].gameObject.SetActive(true);
		
		Vector3 bgScale = costDialogSize;
		// The background is 50 wider than costDialogSize, so the x button moves right by (1050 -
		// 816) / 2 = 117.
		bgScale.x += 50f;
		bgScale.y += addY;
		dialogBG.localScale = bgScale;
		
		Vector3 titlePosition = baseXbuttonPos + add + mainTextShift;
		titlePosition.x += (bgScale.x - baseBgSize.x) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		texts[0].cachedTransform.localPosition = titlePos + add + mainTextShift;
		
		xButton.SetActive(true);
		xHelper.SetActive(true);
		
		// No defaulting here: a null hidecallback makes the helper area close without a callback.
		baseHideAction = hidecallback;
		baseHideCallbackObject = hideObject;

		//set buttons
		leftButtonText.text = buttonLeftText;
		rightButtonText.text = buttonRightText;
		
		// Both labels share the scale that fits the wider one into 310 (350 - 40). Example:
		// relativeSize.x 5 at scale 80 is 400 wide, so both drop to floor(310 / 5) = 62.
		float textScale = Mathf.Max(leftButtonText.relativeSize.x, rightButtonText.relativeSize.x);
		if (Mathf.Ceil(textScale * leftButtonText.cachedTransform.localScale.x) > smallButtonSizeBGFull.x - 40f)
		{
			textScale = Mathf.Floor((smallButtonSizeBGFull.x - 40) / textScale);
			Vector3 scrr = new Vector3(textScale, textScale, 1f);
			leftButtonText.cachedTransform.localScale = scrr;
			rightButtonText.cachedTransform.localScale = scrr;
		}
		
		leftButtonBG.spriteName = smallButtonWhiteSpriteName;
		leftButton.SetActive(true);
		rightButton.SetActive(true);

		leftAction = leftCallback;
		leftbuttonObject = leftCallbacObject;
		
		rightAction = rightCallback;
		rightbuttonObject = rightCallbackObject;

		// Lowering the shift by the hint height keeps the buttons that far above the bottom,
		// leaving room for the hint below them.
		mainTextShift.y -= hintScale;
		
		//buttons
		leftButtonBG.cachedTransform.localScale = smallButtonSizeBGFull;
		leftColloder.size = smallButtocColliderBig;
		leftButton.transform.localPosition = leftButtonPosBig - mainTextShift;
		
		rightButtonBG.cachedTransform.localScale = smallButtonSizeBGFull;
		rightCollider.size = smallButtocColliderBig;
		rightButton.transform.localPosition = rightButtonPosBig - mainTextShift;

		// The Center-anchored hint goes under the buttons: half its height, 40 of gap and half a
		// button height lower.
		Vector3 hintPosition = leftButton.transform.localPosition;
		hintPosition.x = 0f;
		hintPosition.y -= hintScale * 0.5f + 40 + smallButtonSizeBGBig.y * 0.5f;
		hintPosition.z = -1;
		texts[2].cachedTransform.localPosition = hintPosition;


		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;
		
		Show();
	}

	/// <summary>
	/// The short form with no x-button callback; the helper and x paths use hidecallback, or the
	/// left callback when both hide arguments are null.
	/// </summary>
	public void showTextAndTwoButtons(string titleText, string mainText, string buttonLeftText, string buttonRightText, Action<object> leftCallback, object leftCallbackObject = null, Action<object> rightCallback = null, object rightCallbackObject = null, Action<object> hidecallback = null, object hideObject = null)
	{
		showTextAndTwoButtons(titleText, mainText, buttonLeftText, buttonRightText, leftCallback, leftCallbackObject, rightCallback, rightCallbackObject, hidecallback, hideObject, null, null);
	}

	/// <summary>
	/// Shows a question with two side-by-side buttons. closeCallback, when given, handles the x
	/// button; otherwise both close controls use the hide callback.
	/// </summary>
	public void showTextAndTwoButtons(string titleText, string mainText, string buttonLeftText, string buttonRightText, Action<object> leftCallback, object leftCallbacObject, Action<object> rightCallback, object rightCallbackObject, Action<object> hidecallback, object hideObject, Action<object> closeCallback, object closeObject)
	{
		hideAndResetAll();
		leftAction = leftCallback;
		leftbuttonObject = leftCallbacObject;
		rightAction = rightCallback;
		rightbuttonObject = rightCallbackObject;

		closeAction = closeCallback;
		closeCallbackObject = closeObject;

		// When both hide arguments are null, closing behaves like pressing the left button.
		if (hidecallback == null && hideObject == null)
		{
			baseHideAction = leftCallback;
			baseHideCallbackObject = leftCallbacObject;
		}
		else
		{
			baseHideAction = hidecallback;
			baseHideCallbackObject = hideObject;
		}
		xButton.SetActive(true);
		xHelper.SetActive(true);
		leftButtonBG.spriteName = smallButtonWhiteSpriteName;

		texts[1].lineWidth = 700;
		texts[1].text = mainText;
		texts[1].gameObject.SetActive(true);

		texts[1].pivot = UIWidget.Pivot.Center;
		// The same overflow rule as the BIG variant: height beyond 360, floored at 0 and rounded
		// to even.
		float extended = texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y - 360f;
		if (extended < 0)
		{
			extended = 0f;
		}
		extended = Mathf.Round(extended * 0.5f) * 2f;
		Vector3 bgExtendor = new Vector3(0, extended, 0);
		Vector3 highlightExtraVector = new Vector3(0, extended * 0.5f, 0);

		texts[0].lineWidth = 750;
		texts[0].text = titleText;
		texts[0].lineSpacig = 0;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		// add is the height of the title's extra lines: the measured height divided by the line
		// count, times lines minus one. Example: a 2-line title 200 high gives add 100. With 420
		// of text (60 of overflow) the background grows 160, the title, x button and buttons shift
		// by 80, and the text moves from 35 to -15.
		int ccound = texts[0].getLineCount();
		float add = texts[0].relativeSize.y * texts[0].cachedTransform.localScale.y / ccound * (ccound - 1);

		bgExtendor.y += add;
		highlightExtraVector.y += add * 0.5f;
		
		// Only the text moves down for the title's extra lines; it is not shifted by the text
		// overflow.
		Vector3 tpos = middleTextPos;
		tpos.y -= add * 0.5f;
		texts[1].cachedTransform.localPosition = tpos;

		dialogBG.localScale = costDialogSize + bgExtendor;
		Vector3 titlePosition;


		titlePosition = baseXbuttonPos;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;

		xButton.transform.localPosition = titlePosition + highlightExtraVector;


		//smallbuttons
		//left
		leftButtonBG.cachedTransform.localScale = smallButtonSizeBGBig;
		leftColloder.size = smallButtocColliderBig;
		leftButton.transform.localPosition = leftButtonPosBig - highlightExtraVector;

		//right
		rightButtonBG.cachedTransform.localScale = smallButtonSizeBGBig;
		rightCollider.size = smallButtocColliderBig;
		rightButton.transform.localPosition = rightButtonPosBig - highlightExtraVector;

		texts[0].cachedTransform.localPosition = titlePos + highlightExtraVector;
		texts[0].gameObject.SetActive(true);

		leftButtonText.text = buttonLeftText;
		rightButtonText.text = buttonRightText;

		// Same fit rule as the hint variant: the labels shrink together when the wider one exceeds
		// 310.
		float textScale = Mathf.Max(leftButtonText.relativeSize.x, rightButtonText.relativeSize.x);
		if (Mathf.Ceil(textScale * leftButtonText.cachedTransform.localScale.x) > smallButtonSizeBGBig.x - 40f)
		{
			textScale = Mathf.Floor((smallButtonSizeBGFull.x - 40) / textScale);
			Vector3 scrr = new Vector3(textScale, textScale, 1f);
			leftButtonText.cachedTransform.localScale = scrr;
			rightButtonText.cachedTransform.localScale = scrr;
		}

		leftButton.SetActive(true);
		rightButton.SetActive(true);

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;
		
		Show();
	}

	/// <summary>
	/// Warns that a health or magic skill is below limit, shows the values with an icon, and offers
	/// a left button to change gear or go craft or experiment (changeMenuCallback). Unless
	/// required, a 'dig anyway' down button calls continueAnyway. The type of itemObject decides
	/// which hint section, if any, is shown.
	/// </summary>
	public void showNotSkill(DataForMine.SkillNeeded skillType, int have, int limit, System.Action<object> changeMenuCallback, System.Action<object> continueAnyway, object itemObject, bool required = false)
	{
		hideAndResetAll();
		// Both buttons receive the same itemObject.
		leftAction = changeMenuCallback;
		leftbuttonObject = itemObject;

		baseDownAction = continueAnyway;
		baseDownbuttonObject = itemObject;


		// Non-required warnings are 180 taller to fit the 'dig anyway' button.
		Vector3 popUpScale = costDialogSize;

		if (!required)
		{
			popUpScale.y += 180f;
		}

		// equipCode 0 means no hint section. 1 shows gear to equip or craft, and 2 shows the two
		// recipe ingredients for an experiment.
		int equipCode = 0;
		string actionName = Language.Get("goto_equip");

		InventoryItemEquipment targetEq = null;
		EquipmentItemData targetItem = null;
		InventoryItemRecipe targetRecipe = null;

		// Gear data uses its base equipment for the sprite and category, but its own, unlocalized,
		// name in the hint.
		if (itemObject is EquipmentItemData)
		{
			equipCode = 1;
			targetItem = itemObject as EquipmentItemData;
			targetEq = targetItem.baseItem;
		}

		if (itemObject is InventoryItemEquipment)
		{
			equipCode = 1;
			targetEq = itemObject as InventoryItemEquipment;
		}

		// A known recipe is treated like gear through its result; an unknown one points to
		// experimenting.
		if (itemObject is InventoryItemRecipe)
		{
			targetRecipe = itemObject as InventoryItemRecipe;
			if (targetRecipe.RecipeGameState == InventoryItemRecipe.RECIPE_EXPERIMENTAL_STATE.IS_KNOWN)
			{
				targetEq = targetRecipe.result;
				equipCode = 1;
				actionName = Language.Get("GO_CRAFT");
			}
			else
			{
				actionName = Language.Get("GO_EXPERIMENT");
				equipCode = 2;
			}
		}
		// popUpSize collects the hint section's height. It grows the background and shifts the
		// title and lower parts by half.
		float popUpSize = 0f;
		if (equipCode == 1)
		{
			string head = skillType == DataForMine.SkillNeeded.HEALTH ? Language.Get("hint_increase_health") : Language.Get("hint_increase_magic");
			string hint = string.Format(Language.Get(itemObject is InventoryItemRecipe ? "hint_gear_craft" : "hint_gear_equip"), (targetItem != null ? targetItem.IngameName : Language.Get(targetEq.IngameName)));
			string sprite = targetEq.SpriteName;

			// The image scale comes from the per-category table, enlarged by 1.5.
			float imgScale = EquipmentInventory.spriteScale[((int)targetEq.Category)] * 1.5f;

			Vector3 linesSize = lineSize;
			linesSize.x = 700;
			lines[2].gameObject.SetActive(true);
			lines[3].gameObject.SetActive(true);
			lines[2].cachedTransform.localScale = linesSize;
			lines[3].cachedTransform.localScale = linesSize;

			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], sprite, imgScale);
			sprites[1].gameObject.SetActive(true);
			// The gear row repeats the layout of showStruglingtypeOne: the image left-aligned at
			// -350 and the text ending at 350.
			int hintX = 650 - Mathf.CeilToInt(sprites[1].cachedTransform.localScale.x);
			texts[4].lineWidth = hintX;
			texts[4].text = hint;
			texts[4].color = lightBlue;
			texts[4].cachedTransform.localScale = middleTextSize;
			texts[4].pivot = UIWidget.Pivot.Left;
			texts[4].gameObject.SetActive(true);

			float halfsize = Mathf.Max(sprites[1].cachedTransform.localScale.y, texts[4].cachedTransform.localScale.y * texts[4].relativeSize.y);

			popUpSize = halfsize + 40;

			popUpSize += 90f;

			halfsize *= 0.5f;


			texts[3].lineWidth = 640;
			texts[3].text = head;
			texts[3].color = lightBlue;
			texts[3].cachedTransform.localScale = middleTextSize;
			texts[3].pivot = UIWidget.Pivot.TopLeft;
			texts[3].gameObject.SetActive(true);

			float dscale = texts[3].cachedTransform.localScale.y * texts[3].relativeSize.y + 70;
			popUpSize += dscale;

			// The hint section is anchored to the bottom button position: 290 above it, adjusted
			// by half of popUpSize and by the required/optional offset.
			Vector3 titlePosition = Vector3.zero;
			titlePosition = nDownButtonPos;

			if (required)
			{
				titlePosition.y -= 180f;
			}
			else
			{
				titlePosition.y -= 90f;
			}
			// Half of popUpSize moves the section's top up as the section grows.
			titlePosition.y += popUpSize * 0.5f;
			titlePosition.y += 290f;

			titlePosition.z = 0;
			titlePosition.x = 0;
			lines[2].cachedTransform.localPosition = titlePosition;

			titlePosition.y -= 40f + halfsize;
			titlePosition.x = -350 + sprites[1].cachedTransform.localScale.x * 0.5f;
			titlePosition.z = -2f;
			sprites[1].cachedTransform.localPosition = titlePosition;

			titlePosition.x = 350 - hintX;
			titlePosition.z = -1f;
			texts[4].cachedTransform.localPosition = titlePosition;

			titlePosition.y -= 40f + halfsize;

			titlePosition.z = 0f;
			titlePosition.x = 0f;
			lines[3].cachedTransform.localPosition = titlePosition;

			titlePosition.y -= 50f;
			titlePosition.x = -320f;
			titlePosition.z = -1f;
			texts[3].cachedTransform.localPosition = titlePosition;

		}
		else if (equipCode == 2)
		{
			// The experiment hint names both recipe ingredients, localized.
			string hint = string.Format(
				              Language.Get(skillType == DataForMine.SkillNeeded.HEALTH ? "hint_gear_health_experiment" : "hint_gear_magic_experiment"), Language.Get(targetRecipe.item1.IngameName), Language.Get(targetRecipe.item2.IngameName));

			Vector3 linesSize = lineSize;
			linesSize.x = 700;
			lines[3].gameObject.SetActive(true);
			lines[3].cachedTransform.localScale = linesSize;


			// Reserves 50 above the hint and 370 under it for the picture row, as in
			// showStruglingTwo.
			popUpSize = 50f;

			texts[4].lineWidth = 640;
			texts[4].text = hint;
			texts[4].color = lightBlue;
			texts[4].cachedTransform.localScale = smallTextSize;
			texts[4].lineSpacig = 0;
			texts[4].pivot = UIWidget.Pivot.TopLeft;
			texts[4].gameObject.SetActive(true);

			float hintSize = texts[4].cachedTransform.localScale.y * texts[4].relativeSize.y;
			popUpSize += hintSize + 370f;


			// Uses sprites 1 to 5; sprites[0] is kept for the skill icon.
			for (int i = 1; i < 6; i++)
			{
				sprites[i].gameObject.SetActive(true);
			}

			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[5], "menu-item-box-fancy", 1f);
			sprites[5].alpha = 0.6f;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], "menu-item-box-fancy", 1f);
			sprites[1].alpha = 0.6f;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[2], "menu-plus", 1f);
			sprites[2].color = lightBlue;
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[3], targetRecipe.item1.SpriteName, 1f);
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[4], targetRecipe.item2.SpriteName, 1f);

			Vector3 titlePosition = Vector3.zero;
			titlePosition = nDownButtonPos;

			if (required)
			{
				titlePosition.y -= 180f;
			}
			else
			{
				titlePosition.y -= 90f;
			}

			titlePosition.y += popUpSize * 0.5f;
			titlePosition.y += 290f;

			titlePosition.z = 0;
			titlePosition.x = 0;
			lines[3].cachedTransform.localPosition = titlePosition;

			titlePosition.y -= 50f;
			titlePosition.x = -320f;
			titlePosition.z = -1f;
			texts[4].cachedTransform.localPosition = titlePosition;
			titlePosition.y -= hintSize + 190;
			titlePosition.z = 0f;
			titlePosition.x = 0f;
			sprites[2].cachedTransform.localPosition = titlePosition;
			titlePosition.x = -190;
			sprites[5].cachedTransform.localPosition = titlePosition;
			titlePosition.x = 190;
			sprites[1].cachedTransform.localPosition = titlePosition;
			titlePosition.z = -2f;
			sprites[4].cachedTransform.localPosition = titlePosition;
			titlePosition.x = -190;
			sprites[3].cachedTransform.localPosition = titlePosition;


		}

		// The background grows by the hint section after its layout is done.
		popUpScale.y += popUpSize;

		dialogBG.localScale = popUpScale;
		Vector3 titlePosition2 = titlePos;

		// The title moves up 90 (half of the 180 extra) for non-required warnings, and by half of
		// the hint section.
		if (!required)
		{
			titlePosition2.y += 90f;
		}

		titlePosition2.y += popUpSize * 0.5f;

		//titlePos
		texts[0].text = Language.Get("warning");
		texts[0].color = red;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].cachedTransform.localPosition = titlePosition2;
		texts[0].gameObject.SetActive(true);


		// Required warnings hide the down button. Their position chain starts 180 below the bottom
		// anchor and includes the other half of the hint section.
		if (required)
		{
			titlePosition2 = nDownButtonPos;
			titlePosition2.y -= 180f;
			titlePosition2.y -= popUpSize * 0.5f;
			downButton.SetActive(false);
		}
		else
		{
			// The 'dig anyway' button is wide and uncoloured, with a battery icon at its left and
			// its text 30 to the right.
			downButtonCollider.size = wideBigButtonCollider;
			downButtonBG.spriteName = bigButtonSpriteNameNoColor;
			downButtonBG.color = Color.white;
			downButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;

			downButtonText.text = Language.Get("dig_anyway");


			titlePosition2 = buttonTextPos;
			titlePosition2.x += 30;
			downButtonText.cachedTransform.localPosition = titlePosition2;

			// Labels wider than 440 shrink to floor(440 / relativeSize.x) so they fit beside the
			// icon.
			float fullSize = downButtonText.relativeSize.x * downButtonText.cachedTransform.localScale.x;
			if (Mathf.Ceil(fullSize) > 440)
			{
				downButtonText.cachedTransform.localScale = downButtonText.cachedTransform.localScale = new Vector3(Mathf.Floor(440f / downButtonText.relativeSize.x), Mathf.Floor(440f / downButtonText.relativeSize.x), 1);
			}

			// Placed 90 below the bottom anchor and by half the hint section. Example with hint
			// section p: y = -290 - 90 - p/2 = -380 - p/2.
			titlePosition2 = nDownButtonPos;
			titlePosition2.y -= 90f;
			titlePosition2.y -= popUpSize * 0.5f;
			downButton.transform.localPosition = titlePosition2;

			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(downButtonIco, "menu-energy-battery-big", 1f);
			downButtonIco.cachedTransform.localPosition = new Vector3(-260f, 26.5f, 0f);

			downButtonIco.cachedGameObject.SetActive(true);
			downButton.SetActive(true);
		}




		// The left action button sits 200 above the position reached.
		titlePosition2.y += 200;

		leftButtonBG.spriteName = bigButtonSpriteName;
		leftButtonBG.color = Color.white;
		leftButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
		leftButtonText.text = actionName;
		leftButtonText.cachedTransform.localPosition = buttonTextPos;
		leftButton.transform.localPosition = titlePosition2;
		leftButton.SetActive(true);
		leftColloder.size = wideBigButtonCollider;

		// It then jumps over the hint section and 220 more to reach the skill text row.
		titlePosition2.y += popUpSize;

		titlePosition2.y += 220f;


		texts[2].pivot = UIWidget.Pivot.Left;

		// The format receives the lowercased localized skill name, NGUI hex colour codes for red
		// and lightBlue, and the current and required values.
		texts[2].text = string.Format(
			Language.Get(required ? "lower_skill_required" : "lower_skill"),
			new object[] {
				Language.Get(skillType.ToString()).ToLower(),
				NGUITools.EncodeColor(red),
				have,
				NGUITools.EncodeColor(lightBlue),
				limit}
		);
		texts[2].lineSpacig = 0;
		texts[2].lineWidth = 640;
		texts[2].cachedTransform.localScale = smallTextSize;
		// The Left-anchored text is centred by starting half its width left of 0, measured at
		// smallTextSize.
		titlePosition2.x = -Mathf.Ceil(smallTextSize.x * texts[2].relativeSize.x * 0.5f);
		titlePosition2.z = -10f;
		texts[2].cachedTransform.localPosition = titlePosition2;
		texts[2].gameObject.SetActive(true);
		titlePosition2.x = 0f;
		titlePosition2.y += 140f;
		titlePosition2.z = 0;
		lines[0].cachedTransform.localPosition = titlePosition2;
		lines[0].gameObject.SetActive(true);

		titlePosition2.y += 130f;
		lines[1].cachedTransform.localPosition = titlePosition2;
		lines[1].gameObject.SetActive(true);

		// Shows the current value in red followed by the limit, using NGUI colour markup.
		texts[1].text = string.Format("[{0}]{1}[-] / {2}", NGUITools.EncodeColor(red), have, limit);
		texts[1].pivot = UIWidget.Pivot.Left;

		// The icon and value are centred as one block with a 20 gap. The icon's left edge goes to
		// -(value width + icon width + 20)/2, and the text starts after the icon and gap.
		float allSize = Mathf.Ceil(texts[1].cachedTransform.localScale.x * texts[1].relativeSize.x);

		texts[1].gameObject.SetActive(true);

		titlePosition2.y -= 65f;

		// Only HEALTH and MAGIC have icons; any other skill value leaves sprites[0] hidden.
		switch (skillType)
		{
			case DataForMine.SkillNeeded.HEALTH:
				{
					FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "menu-health-ico", 1f);
					sprites[0].color = red;
					sprites[0].pivot = UIWidget.Pivot.Left;
					Vector3 npos = titlePosition2;
					npos.x = -(allSize + sprites[0].cachedTransform.localScale.x + 20f) * 0.5f;
					sprites[0].cachedTransform.localPosition = npos;
					npos.x += sprites[0].cachedTransform.localScale.x + 20f;
					texts[1].cachedTransform.localPosition = npos;
					sprites[0].gameObject.SetActive(true);
					sprites[0].MakePixelPerfect();
				}
				break;
			case DataForMine.SkillNeeded.MAGIC:
				{
					FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "menu-skill-magic-ico", 1f);
					sprites[0].color = red;
					sprites[0].pivot = UIWidget.Pivot.Left;
					Vector3 npos = titlePosition2;
					npos.x = -(allSize + sprites[0].cachedTransform.localScale.x + 20f) * 0.5f;
					sprites[0].cachedTransform.localPosition = npos;
					npos.x += sprites[0].cachedTransform.localScale.x + 20f;
					texts[1].cachedTransform.localPosition = npos;
					sprites[0].gameObject.SetActive(true);
					sprites[0].MakePixelPerfect();
				}
				break;
		}

		// The x button follows the final size: (1000 - 816)/2 to the right and half the height
		// growth up.
		titlePosition2 = baseXbuttonPos;
		titlePosition2.x += (popUpScale.x - baseBgSize.x) * 0.5f;
		titlePosition2.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition2;
		xButton.SetActive(true);
		xHelper.SetActive(true);

		baseHideAction = null;
		baseHideCallbackObject = null;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// The down-button callback of showMissingIngredients. The object is the down button itself,
	/// whose tag setButtonTag chose, and the recipe comes from usedRecipe.
	/// </summary>
	void showMarket(object o)
	{
		ScreenGuiContainer.Instance.MainScreenInstance.showMarketWithParam(o as GameObject, usedRecipe);
	}

	/// <summary>
	/// Row button callback. A null item opens the crystal offer, an ingredient starts digging for
	/// it, and any other type only logs its type.
	/// </summary>
	void digIngredient(object obj)
	{
		if (obj == null)
		{
			ScreenGuiContainer.Instance.getCrystals(null);
			return;
		}
		if (obj is InventoryItemIngredient)
		{
			InGameSerializedSingleton<MineManager>.Instance.digForIngredients(obj as InventoryItemIngredient);
		}
		else
		{
			Debug.LogError(string.Format("not supported recipe item: {0}", obj.GetType()));

		}
	}

	/// <summary>
	/// Fills missing-ingredient row num (0 to 2) at pos: icon, name, a red 'need more' count and a
	/// dig button. Row 0 uses the left button, row 1 the right and any other the fourth. A null
	/// item is shown as the diamond item with a 'get crystals' button.
	/// </summary>
	void setMissingItem(int num, InventoryItem showIngredient, Vector3 pos, int missing)
	{
		// Offsets are added in sequence, so each element's position is relative to the previous
		// one.
		pos += recipeItemOffset;

		sprites[num].pivot = UIWidget.Pivot.Center;
		sprites[num].cachedTransform.localPosition = pos;
		sprites[num].gameObject.SetActive(true);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(
			sprites[num], showIngredient == null ? SpecialInvetory.Instance.DiamondItem : showIngredient.SpriteName, 1f);
		sprites[num].color = Color.white;

		pos += recipeItemNameOffset;
		// Row num uses texts[1 + 2num] for the name and texts[2 + 2num] for the count: rows 0, 1
		// and 2 take labels 1–2, 3–4 and 5–6.
		texts[1 + num * 2].cachedTransform.localScale = recipeTextSize;
		texts[1 + num * 2].lineWidth = 500;
		texts[1 + num * 2].text = Language.Get(showIngredient == null ? SpecialInvetory.Instance.DiamondItem : showIngredient.IngameName);
		texts[1 + num * 2].pivot = UIWidget.Pivot.BottomLeft;
		pos.y -= 25f;
		texts[1 + num * 2].cachedTransform.localPosition = pos;
		texts[1 + num * 2].gameObject.SetActive(true);
		pos.y += 25f;

		pos += recipeneedMoreOffset;
		texts[2 + num * 2].cachedTransform.localScale = recipeTextSize;
		texts[2 + num * 2].lineWidth = 450;
		texts[2 + num * 2].pivot = UIWidget.Pivot.Left;
		// The localized 'Need_x_more' string is used as the custom numeric format for missing.
		texts[2 + num * 2].text = missing.ToString(Language.Get("Need_x_more"));
		texts[2 + num * 2].color = red;
		texts[2 + num * 2].cachedTransform.localPosition = pos;
		texts[2 + num * 2].gameObject.SetActive(true);

		UISprite bg; UILabel label; BoxCollider bc; Transform t;

		// The chosen button takes showIngredient as its object and digIngredient as its callback,
		// so each row digs for its own item.
		switch (num)
		{
			case 0:
				bg = leftButtonBG;
				label = leftButtonText;
				t = leftButton.transform;
				leftButton.SetActive(true);
				leftbuttonObject = showIngredient;
				leftAction = digIngredient;
				bc = leftColloder;
				break;
			case 1:
				bg = rightButtonBG;
				label = rightButtonText;
				t = rightButton.transform;
				rightButton.SetActive(true);
				rightbuttonObject = showIngredient;
				rightAction = digIngredient;
				bc = rightCollider;
				break;
			default:
				bg = fourthButtonBG;
				label = fourthButtonText;
				t = fourthButton.transform;
				fourthButton.SetActive(true);
				fourthButtonObject = showIngredient;
				fourthButtonAction = digIngredient;
				bc = fourthCollider;
				break;
		}

		bg.spriteName = smallButtonWhiteSpriteName;
		// Crystal rows tint the white button light blue; ingredient rows keep it white.
		bg.color = showIngredient == null ? lightBlue : Color.white;

		if (showIngredient == null)
		{
			label.text = string.Format(Language.Get("GET_x"), Language.Get(notEnoughtType.Crystals.ToString().ToUpper()));
			downButtonText.text = label.text;
		}
		else
		{
			label.text = Language.Get("DIG_FOR_IT");
		}
		label.cachedTransform.localScale = smallTextSize;

		pos += digButtonOffset;

		t.localPosition = pos;

		// The button is at least 250 wide, otherwise label width plus 60. The collider is 100
		// wider than the background.
		pos = bg.cachedTransform.localScale;
		pos.x = Mathf.Max(250, Mathf.Ceil(label.relativeSize.x * label.cachedTransform.localScale.x) + 60);
		bg.cachedTransform.localScale = pos;

		Vector3 cols = bc.size;
		cols.x = pos.x + 100f;
		bc.size = cols;

	}

	/// <summary>
	/// Fills reward row num at pos: the amount, then the icon, as one centred block 100 above pos,
	/// with an optional x2 badge. Row num uses sprites[2num] for the icon, sprites[2num+1] for the
	/// badge and texts[1+num] for the amount.
	/// </summary>
	void setRewardLine(Tuple<string, int> reward, int num, Vector3 pos, bool x2)
	{

		// The row sits 100 above the divider passed in, between it and the divider above.
		pos.y += 100f;

		sprites[num * 2].pivot = UIWidget.Pivot.Right;
		sprites[num * 2].gameObject.SetActive(true);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(
			sprites[num * 2], reward.Value1, 1f);
		sprites[num * 2].color = Color.white;


		texts[1 + num].cachedTransform.localScale = bigTextSize;
		texts[1 + num].lineWidth = 500;
		texts[1 + num].text = reward.Value2.ToString();
		texts[1 + num].pivot = UIWidget.Pivot.Left;

		texts[1 + num].gameObject.SetActive(true);

		// halfsize = ceil(20 + (icon width + text width)/2). The Left-anchored text starts at
		// -halfsize and the Right-anchored icon ends at +halfsize, leaving a 40 gap. Example: icon
		// 100 and text 120 give 130, so the text spans -130..-10 and the icon 30..130.
		float halfsize = Mathf.Ceil(20f + (sprites[num * 2].cachedTransform.localScale.x + texts[1 + num].relativeSize.x * texts[1 + num].cachedTransform.localScale.x) * 0.5f);

		pos.x = -halfsize;
		pos.z = -10;

		texts[1 + num].cachedTransform.localPosition = pos;
		pos.x = halfsize;
		pos.z = -2;
		sprites[num * 2].cachedTransform.localPosition = pos;
		
		// The badge is Left-anchored 50 left of the icon's right edge and stays in front of the
		// icon.
		if (x2)
		{
            
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(
				sprites[num * 2 + 1], "menu-shop-x2", 1f);
			sprites[num * 2 + 1].pivot = UIWidget.Pivot.Left;
			sprites[num * 2 + 1].gameObject.SetActive(true);
			sprites[num * 2 + 1].color = Color.white;
			
			
			pos.x -= 50;
			
			sprites[num * 2 + 1].cachedTransform.localPosition = pos;
			
		}
        
        
	}

	/// <summary>
	/// Tags the down button by the item most needed: 'crystal' for none, the equipment category's
	/// tag for gear, and 'Ingredient' otherwise. showMarket later passes the button itself on.
	/// </summary>
	void setButtonTag(InventoryItem byItem)
	{
		if (byItem == null)
		{
			downButton.tag = "crystal";
			return;
		}
		if (byItem is InventoryItemEquipment)
		{
			downButton.tag = EquipmentSelectionScreen.ConvertToTag((byItem as InventoryItemEquipment).Category);
		}
		else
		{
			downButton.tag = "Ingredient";
		}
	}

	/// <summary>
	/// Lists rewards in 200-unit rows between dividers, with a button and helper area that both
	/// call callback with null. Coin rows get the x2 badge when coinX2 is set and the inventory has
	/// the coin doubler.
	/// </summary>
	public void showRewardDialog(string title, string buttonText, List<Tuple<string, int>> rewards, Action<object> callback, bool coinX2 = true)
	{
		hideAndResetAll();

		// Example with 3 rewards: extendY = 2 * 200 - 30 = 370, so the background is 1000 x 1310.
		// Everything shifts by (1310 - 1060)/2 = 125: the title at 473, the first divider at 323,
		// rows at 123, -77 and -277, and the button at -435.
		float extendY = (rewards.Count - 1) * effectLineX - 30f;

		Vector3 popUpScale = baseMissingIngredientSize;
		popUpScale.y += extendY;
		dialogBG.localScale = popUpScale;

		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (popUpScale.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		// The dividers widen by the full width growth, 184, so they span the wider background.
		titlePosition = lineSize;
		titlePosition.x += popUpScale.x - baseBgSize.x;

		// rewards.Count + 1 dividers are used: one under the title and one under each row.
		for (int i = 0; i <= rewards.Count; i++)
		{
			lines[i].gameObject.SetActive(true);
			lines[i].cachedTransform.localScale = titlePosition;
		}

		titlePosition = titlePos;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		texts[0].lineWidth = 750;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].cachedTransform.localPosition = titlePosition;
		texts[0].text = title;
		texts[0].gameObject.SetActive(true);

		titlePosition.y -= 150f;
		titlePosition.z = 0;
		lines[0].cachedTransform.localPosition = titlePosition;

		for (int i = 0; i < rewards.Count; i++)
		{
			// Each row steps down 200 (effectLineX); its divider goes at the row's base.
			titlePosition.y -= effectLineX;
			lines[i + 1].cachedTransform.localPosition = titlePosition;
			// The badge needs all three: coinX2, a coin reward, and the doubler owned.
			bool doubled = coinX2 && rewards[i].Value1 == SpecialInvetory.Instance.CoinItem && SpecialInvetory.Instance.haveCoinDoubler;
			setRewardLine(rewards[i], i, titlePosition, doubled);
		}

		// The button moves down by half the height change.
		titlePosition = downButtonPos;
		titlePosition.y -= (popUpScale.y - baseBgSize.y) * 0.5f;
		downButton.transform.localPosition = titlePosition;
		downButton.SetActive(true);
		downButtonText.text = buttonText;
		downButtonText.cachedTransform.localPosition = buttonTextPos;
		downButtonBG.color = Color.white;
		downButtonBG.spriteName = bigButtonSpriteName;

		// The button and the helper area both get callback with a null object.
		baseDownAction = callback;
		baseDownbuttonObject = null;

		xButton.SetActive(true);
		xHelper.SetActive(true);

		baseHideAction = callback;
		baseHideCallbackObject = null;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// The fourth-button callback of showImbueHint: opens the inventory screen with the equipment
	/// and marks the imbue hint as seen.
	/// </summary>
	void switchToEquipment(object obj)
	{
		var container = ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer;
		container.SwitchToGui(container.GuiSubscreen_Inventory, new object[] { obj });
		InGameSerializedSingleton<TutorialProgressManager>.Instance.anyImbueShowed = true;
	}

	/// <summary>
	/// Explains imbuing with a picture equation (pickaxe + dust = enhanced pickaxe), a title, a
	/// hint and a 'check gear' button that opens the inventory for forEquipment. Closing otherwise
	/// runs no callback.
	/// </summary>
	public void showImbueHint(EquipmentItemData forEquipment)
	{
		hideAndResetAll();

		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[0], "pickaxe-silver", EquipmentInventory.spriteScale[1] * 1.7f);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[1], "menu-plus", 1f);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[2], magicDustFlaskSpriteName, 2f);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[3], "menu-equals", 1f);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[4], "menu-pickaxe-enhanced", 1f);
		sprites[1].color = lightBlue;
		sprites[3].color = lightBlue;

		// The tallest of the five sprites sets the equation row's height.
		float maxSpriteHeight = 0f;
		for (int i = 0; i < 5; i++)
		{
			sprites[i].gameObject.SetActive(true);
			if (maxSpriteHeight < sprites[i].cachedTransform.localScale.y)
			{
				maxSpriteHeight = sprites[i].cachedTransform.localScale.y;
			}
		}

		// The height is 524 plus the button, the row, the title and the hint.
		float dialogScale = 524f;
		dialogScale += bigWideButtonSizeBG.y;
		dialogScale += maxSpriteHeight;

		texts[0].text = Language.Get("imbue_info_title");
		texts[0].lineWidth = 700;
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].gameObject.SetActive(true);

		float titleSize = Mathf.CeilToInt(texts[0].cachedTransform.localScale.y * texts[0].relativeSize.y);
		dialogScale += titleSize;

		texts[1].lineWidth = 700;
		texts[1].text = Language.Get("imbue_info_hint");
		texts[1].color = purplePing;
		texts[1].cachedTransform.localScale = middleTextSize;
		texts[1].pivot = UIWidget.Pivot.TopLeft;
		texts[1].gameObject.SetActive(true);

		dialogScale += Mathf.CeilToInt(texts[1].cachedTransform.localScale.y * texts[1].relativeSize.y);

		//popScale
		Vector3 popUpScale = costDialogSize;
		popUpScale.y = dialogScale;
		dialogBG.localScale = popUpScale;

		//xPosition
		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (costDialogSize.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		titlePosition = titlePos;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		texts[0].cachedTransform.localPosition = titlePosition;

		// The hint goes below the title, the row and a 120 margin, Top-left at x -350.
		titlePosition.y -= 120f + maxSpriteHeight + titleSize;
		titlePosition.x = -350f;
		texts[1].cachedTransform.localPosition = titlePosition;

		// The row centre sits 60 above the hint plus half the row height. The flask is at 0, the
		// plus at -110, the equals at 110 and the result at 250.
		titlePosition.y += 60f + maxSpriteHeight * 0.5f;
		titlePosition.z = 0f;
		titlePosition.x = 0f;
		sprites[2].cachedTransform.localPosition = titlePosition;
		titlePosition.x -= 110f;
		sprites[1].cachedTransform.localPosition = titlePosition;
		titlePosition.x += 220f;
		sprites[3].cachedTransform.localPosition = titlePosition;
		titlePosition.x += 140f;
		sprites[4].cachedTransform.localPosition = titlePosition;
		// The pickaxe mirrors the result's x to -250, in front at z -2.
		titlePosition.x = -titlePosition.x;
		titlePosition.z = -2f;
		sprites[0].cachedTransform.localPosition = titlePosition;

		fourthButtonText.text = Language.Get("check_gear_button");
		fourthCollider.size = wideBigButtonCollider;
		fourthButtonBG.cachedTransform.localScale = bigWideButtonSizeBG;
		fourthButtonText.cachedTransform.localPosition = buttonTextPos;
		fourthButtonBG.color = Color.white;
		fourthButtonBG.spriteName = bigButtonSpriteName;

		titlePosition = Vector3.zero;
		// The button moves down by half the growth.
		titlePosition.y = (baseBgSize.y - popUpScale.y) * 0.5f;
		fourthButton.transform.localPosition = nDownButtonPos + titlePosition;
		fourthButton.SetActive(true);

		fourthButtonAction = switchToEquipment;
		fourthButtonObject = forEquipment;

		xButton.SetActive(true);
		xHelper.SetActive(true);

		baseHideAction = null;
		baseHideCallbackObject = null;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}

	/// <summary>
	/// Lists the missing ingredients of recipe, one 310-high row each, with dig buttons, and a
	/// market button tagged for the item most missing. usedRecipe is kept for showMarket.
	/// </summary>
	public void showMissingIngredients(InventoryItemRecipe recipe)
	{
		hideAndResetAll();
		usedRecipe = recipe;

		// Slots 0 and 1 hold the recipe's two items; slot 2 is filled only for special recipes,
		// otherwise it stays 0/null.
		int[] ind = new int[3];
		InventoryItem[] items = new InventoryItem[3];

		// missing = required - owned; only positive values become rows.
		ind[0] = recipe.item1Count - recipe.getHaveCount(recipe.item1);
		items[0] = recipe.item1;
		ind[1] = recipe.item2Count - recipe.getHaveCount(recipe.item2);
		items[1] = recipe.item2;
		ind[2] = 0;
		items[2] = null;

		InventoryItemSpecialRecipe sRecipe = null;

		if (recipe is InventoryItemSpecialRecipe)
		{
			sRecipe = recipe as InventoryItemSpecialRecipe;
			ind[2] = sRecipe.item3Count - sRecipe.getHaveCount(sRecipe.item3);
			items[2] = sRecipe.item3;
		}

		int count = 0;
		for (int i = 0; i < ind.Length; i++)
		{
			if (ind[i] > 0)
			{
				count++;
			}
		}

		// The background is sized for the number of rows: 310 per row after the first.
		float extendY = (count - 1) * 310f;

		Vector3 popUpScale = baseMissingIngredientSize;

		popUpScale.y += extendY;
		dialogBG.localScale = popUpScale;

		Vector3 titlePosition = baseXbuttonPos;
		titlePosition.x += (popUpScale.x - baseBgSize.x) * 0.5f;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		xButton.transform.localPosition = titlePosition;

		titlePosition = lineSize;
		titlePosition.x += popUpScale.x - baseBgSize.x;

		// count + 1 dividers: one under the title and one per row.
		for (int i = 0; i <= count; i++)
		{
			lines[i].gameObject.SetActive(true);
			lines[i].cachedTransform.localScale = titlePosition;
		}

		titlePosition = titlePos;
		titlePosition.y += (popUpScale.y - baseBgSize.y) * 0.5f;
		texts[0].lineWidth = 750;
		//titlePos
		texts[0].color = lightBlue;
		texts[0].cachedTransform.localScale = bigTextSize;
		texts[0].cachedTransform.localPosition = titlePosition;
		texts[0].text = Language.Get("Ingredients needed");
		texts[0].gameObject.SetActive(true);


		titlePosition.y -= 120f;
		titlePosition.z = 0;
		lines[0].cachedTransform.localPosition = titlePosition;


		// Starts 50 above the title divider so that the first row lands 260 below it.
		int currnetItem = 0;
		titlePosition.y += 50;
		
		for (int i = 1; i <= count; i++)
		{
			// Skips slots with nothing missing. The loop runs count times and count equals the
			// number of positive slots, so the scan never passes the last positive slot.
			while (ind[currnetItem] < 1)
			{
				currnetItem++;
			}
			
			titlePosition.y -= 310;
			
			lines[i].cachedTransform.localPosition = titlePosition;
			// The row number (i - 1), not the slot number, picks the button: the first missing
			// item gets the left button, the next the right, the third the fourth.
			setMissingItem(i - 1, items[currnetItem], titlePosition, ind[currnetItem]);
			
			currnetItem++;

		}

		titlePosition = downButtonPos;
		titlePosition.y -= (popUpScale.y - baseBgSize.y) * 0.5f;
		downButton.transform.localPosition = titlePosition;
		downButton.SetActive(true);
		downButtonText.text = Language.Get("CHECK_MARKET");
		downButtonText.cachedTransform.localPosition = buttonTextPos;
		downButtonBG.color = Color.white;
		downButtonBG.spriteName = bigButtonSpriteName;

		// The down button passes itself to showMarket so that its tag reaches the market.
		baseDownAction = showMarket;
		baseDownbuttonObject = downButton;

		// Picks the slot with the largest missing count. Ties with slot 0 go to the else branch;
		// for example {3, 3, 0} tags item2. Example: {3, 1, 0} with no special recipe tags item1.
		if (ind[0] > ind[1])
		{
			if (ind[0] > ind[2])
			{
				setButtonTag(recipe.item1);
			}
			else if (items[2] != null)
			{
				setButtonTag(items[2]);
			}
			else
			{
				setButtonTag(sRecipe.item1);
			}
		}
		else
		{
			if (ind[1] > ind[2])
			{
				setButtonTag(recipe.item2);
			}
			else if (items[2] != null)
			{
				setButtonTag(items[2]);
			}
			else
			{
				setButtonTag(sRecipe.item2);
			}
		}

		xButton.SetActive(true);
		xHelper.SetActive(true);

		baseHideAction = null;
		baseHideCallbackObject = null;

		_ShowUpActionPrefab = showScaleActionPrefab;
		_HideActionPrefab = hideDownActionPrefab;

		Show();
	}


	/// <summary>
	/// A one-shot z offset: ShowStarted adds it to the position and resets it to 0, so it affects
	/// only the next show. Callers set it before calling a show method.
	/// </summary>
	float changeZ = 0f;
	/// <summary>
	/// Applies and consumes the pending z offset, then shows the shared DialogBG at the dialog's z
	/// before the base show.
	/// </summary>
	public override void ShowStarted()
	{
		Vector3 zz = transform.localPosition;
		zz.z += changeZ;
		transform.localPosition = zz;
		changeZ = 0f;
		DialogBG.instance.showForZ(transform.localPosition.z);
		base.ShowStarted();
	}

	/// <summary>
	/// Countdown state used by the mine-unlock dialog. countTime is set after that dialog is built
	/// and cleared in HideStarted. usedRecipe is kept for showMarket.
	/// </summary>
	bool countTime = false;
	DateTime unlockAt;
	string timePattern;
	InventoryItemRecipe usedRecipe;
	/// <summary>
	/// While counting, closes through the helper path once unlockAt is reached, otherwise refreshes
	/// the button label every frame. If a show animation is still running, hideButtonClick returns
	/// early and the close is retried on the next frame because countTime stays set.
	/// </summary>
	void Update()
	{
		if (countTime)
		{
			if (unlockAt <= DateTime.Now)
			{
				hideButtonClick(null);
			}
			else
			{
				fourthButtonText.text = getTimeString;
			}
		}
	}

	/// <summary>
	/// Explicit IDialog members return the component's own transform and gameObject.
	/// </summary>
	Transform IDialog.transform
	{
		get { return transform; }
	}

	GameObject IDialog.gameObject
	{
		get { return gameObject; }
	}
}
