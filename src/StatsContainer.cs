/*
 * Shows the miner's magic and health totals and previews how an equipment change would alter them.
 * Final item modifiers arrive through statsFromItemChanged or showFinalValue. updateNewValues
 * compares candidate modifiers against them and colours the difference. Values update only between
 * ShowStarted and HideStarted. The help buttons open SkillDescriptionHolder, whose events
 * highlight the matching skill background.
 */
using UnityEngine;

public class StatsContainer : Gui
{
	bool canUpdateStats = false;


	public UILabel[] skillValues; //[0] magic [1] health

	/// <summary>
	/// Both accessors need skillValues to hold at least two labels.
	/// </summary>
	public UILabel magicValue { get { return skillValues[0]; } }
	public UILabel healthValue { get { return skillValues[1]; } }

	public UILabel magicItemBoostNew;
	public UILabel healthItemBoostNew;
	
	public SkillDescriptionHolder descHolder;
	public GameObject magicHelp;
	public GameObject healthHelp;
	public UISprite[] skillBGs;
	
	
	/// <summary>
	/// Stored even while hidden, so a later preview compares against the latest modifiers.
	/// </summary>
	private EquipmentInventory.StatsHolder lastFinalValues;

    public AnimationCurve cUp;
    public AnimationCurve cDown;
    public AnimationCurve stay;
	
	public Color goodColor = Color.green;
	public Color badColor = Color.red;

	protected Color baseBGColor = new Color(165f/255, 165f/255, 165f/255, 145f/255);
	protected Color selectedBGColor = Color.white;
	
	protected override void Awake ()
	{
		base.Awake ();

		EquipmentInventory.Instance.statsFromItemChanged += updateFinalValues;

		
		UIEventListener.Get(magicHelp).onClick += delegate(GameObject o) {
			descHolder.DisplayWithSkill(SkillDescriptionHolder.skillEnum.MAGIC);
		};
		UIEventListener.Get(healthHelp).onClick += delegate(GameObject o) {
			descHolder.DisplayWithSkill(SkillDescriptionHolder.skillEnum.HEALTH);
		};
		
		descHolder.OnHideStarted += resetBGcolor;
		descHolder.onDisplayChanged += setBGColor;


	}


	/// <summary>
	/// Picks the background whose index equals the skill's enum value, so skillBGs must follow the
	/// enum order. It fades to white after a 0.2-second delay only while the holder is showing; the
	/// others fade to base at once.
	/// </summary>
	public void setBGColor(SkillDescriptionHolder.skillEnum skill)
	{
		for (int i = 0; i < skillBGs.Length; i ++)
		{
			TweenColor.Begin(skillBGs[i].gameObject, 0.2f, 
			                                        i == (int) skill ? 
			                                        selectedBGColor : 
			                                        baseBGColor,
			                                        i == (int) skill && descHolder.IsShowed ? 0.2f :0);
		}
	}
	
	public void resetBGcolor()
	{
		for (int i = 0; i < skillBGs.Length; i ++)
		{

			TweenColor.Begin(skillBGs[i].gameObject, 0.2f, 
			                                        baseBGColor,
			                                        0);
		}
	}


	public override void ShowStarted ()
	{
		base.ShowStarted ();

		canUpdateStats = true;
		showFinalValue();
		
		for (int i = 0; i < skillBGs.Length; i ++)
		{
			// Running colour tweens are disabled so they can't overwrite the base colour set here.
			TweenColor tc = skillBGs[i].GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.enabled = false;
			}
			skillBGs[i].color = baseBGColor;
		}
	}

	/// <summary>
	/// A zero is hidden unless zero is true. "+0;-0;0" prints +3, -2 or 0, and the colour compares
	/// against limit: with the default 0, -1 is bad and 2 is good.
	/// </summary>
	private void setValue(UILabel label, int val, bool zero, int limit = 0)
	{
		if (val == 0 && !zero)
		{
			label.gameObject.SetActive(false);
		}
		else
		{
			label.gameObject.SetActive(true);
			label.text = val.ToString("+0;-0;0");
			label.color = val == 0 ? Color.white : (val < limit ? badColor : goodColor);
		}
	}

	/// <summary>
	/// Last-seen item modifiers, magic then health. A change in either triggers the pop tween.
	/// </summary>
	public int[] lastDiffs = new int[]{0,0};
	public void updateNewValues(EquipmentInventory.StatsHolder stats)
	{
		if (!canUpdateStats)
		{
			return;
		}
		int tmpStats;




		{
			// Example: final magic modifier 5 and candidate 8 give a green +3 label and a green
			// magic total.
			tmpStats = stats.magic - lastFinalValues.magic;
			setValue(magicItemBoostNew, tmpStats, false);
			magicValue.color = tmpStats == 0 ? Color.white : (tmpStats < 0 ? badColor : goodColor);
		
		}
		{
			tmpStats = stats.health - lastFinalValues.health;
			setValue(healthItemBoostNew, tmpStats, false);
			healthValue.color = tmpStats == 0 ? Color.white : (tmpStats < 0 ? badColor : goodColor);
		}

		// Only a stat whose candidate modifier differs from the previously seen one gets the scale
		// pop.
		checkFontSize( (stats.magic != lastDiffs[0]),
		               (stats.health != lastDiffs[1]));

		lastDiffs[0] = stats.magic;
		lastDiffs[1] = stats.health;
	}

	private void updateFinalValues(EquipmentInventory.StatsHolder stats)
	{
		lastFinalValues = stats;

		if (!canUpdateStats)
		{
			return;
		}

		// The shown total is the base attribute plus the item modifier.
		magicValue.text = ( AttributeManager.Instance.Magic + stats.magic).ToString();
		magicValue.color = Color.white;
		
		
		healthValue.text = ( AttributeManager.Instance.Health + stats.health).ToString();
		healthValue.color = Color.white;
		lastDiffs[0] = stats.magic;


		lastDiffs[1] = stats.health;


		checkFontSize(false, false);
	}

    void tweenChange(Transform t, Vector3 scale)
    {
        // Targets 1.2 times the current X and Y scale. The stay curve shapes the 0.15-second tween
        // toward that target.
        scale.x *= 1.2f;
        scale.y *= 1.2f;
        TweenScale tweenT = TweenScale.Begin(t.gameObject, 0.15f, scale, 0);
        tweenT.animationCurve = stay;
    }

	private void checkFontSize(bool byTweenM = false, bool byTweenH = false)
	{
        if (byTweenM)
        {
            tweenChange(magicValue.cachedTransform, magicValue.cachedTransform.localScale);
        }

        if (byTweenH)
        {
            tweenChange(healthValue.cachedTransform, healthValue.cachedTransform.localScale);
        }
	}
	
	public void showFinalValue()
	{
		updateFinalValues(EquipmentInventory.Instance.getActualStatsModifiers());
	}


	/// <summary>
	/// Hides both previews and restores the white final totals.
	/// </summary>
	public void hideItemChange()
	{
		magicItemBoostNew.gameObject.SetActive(false);
		healthItemBoostNew.gameObject.SetActive(false);
		
		showFinalValue();
	}



	public override void HideStarted ()
	{
		base.HideStarted ();
		// Stops further updates and closes any open skill description along with the panel.
		canUpdateStats = false;
		descHolder.Hide();
	}
}
