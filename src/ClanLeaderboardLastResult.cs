/*
 * Shows the result of the previous clan leaderboard once: the top three clans, plus the player's
 * clan in a fourth slot if it placed lower. It pays the player's reward, and when the clan was not
 * first it builds a hint naming the XP gap to the clan ranked just above. Closing by button or via
 * DoClose marks the result as seen and returns the pooled rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClanLeaderboardLastResult : MonoBehaviour, IDialog
{
	public GameObject button;

	public UILabel buttonText;

	public GuiCommonInstantier instantier;

	public UILabel hint;

	/// <summary>
	/// Slots 0 to 2 hold the top three rows; slot 3 holds the player's clan when it ranks below
	/// third.
	/// </summary>
	private Vector3[] positions = new Vector3[4]
	{
		new Vector3(0f, 380f),
		new Vector3(0f, 160f),
		new Vector3(0f, -60f),
		new Vector3(0f, -280f)
	};

	private List<Gui> content = new List<Gui>();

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

	private void Awake()
	{
		UIEventListener.Get(button).onClick += buttonClicked;
	}

	public void tryShow()
	{
		if (!InGameSerializedSingleton<ClanManager>.Instance.canLastLDBShow())
		{
			return;
		}
		// Rows from an earlier show go back to the pool first so they don't accumulate.
		freeContent();
		InGameSerializedSingleton<ClanManager>.Instance.clanLastLdbShowed();
		// flag marks the own clan as found, num is its reward and num3 its XP, num2 ends as its
		// index, and num4 and num5 hold the XP and reward of the last clan checked before it was
		// found.
		bool flag = false;
		int num = 0;
		int num2 = -1;
		long num3 = -1L;
		long num4 = -1L;
		int num5 = -1;
		for (int i = 0; i < 3 && i < InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB.Count; i++)
		{
			if (InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[i].clanId == InGameSerializedSingleton<ClanManager>.Instance.getClanID)
			{
				num = InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[i].reward;
				flag = true;
				num2 = i;
				num3 = InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[i].xp;
			}
			Gui gui = instantier.CreateGuiFromContent(InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[i]);
			content.Add(gui);
			gui.transform.parent = base.transform;
			gui.transform.localScale = Vector3.one;
			gui.transform.localPosition = positions[i];
			// Because flag is set before this check, the row holding the own clan leaves num4 and
			// num5 at the clan just above it, e.g. own clan at index 1 keeps the first clan's
			// values and num2 = 1.
			if (!flag)
			{
				num4 = InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[i].xp;
				num5 = InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[i].reward;
				num2 = i;
			}
		}
		if (!flag)
		{
			// With the own clan outside the top three, num2 becomes 3, the third-placed clan's
			// rank.
			num2++;
		}
		for (int n = 3; n < InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB.Count && !flag; n++)
		{
			if (InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[n].clanId == InGameSerializedSingleton<ClanManager>.Instance.getClanID)
			{
				flag = true;
				Gui gui2 = instantier.CreateGuiFromContent(InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[n]);
				content.Add(gui2);
				gui2.transform.parent = base.transform;
				gui2.transform.localScale = Vector3.one;
				gui2.transform.localPosition = positions[3];
				num = InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[n].reward;
				num3 = InGameSerializedSingleton<ClanManager>.Instance.lastClanLDB[n].xp;
			}
		}
		int ldbReward = InGameSerializedSingleton<ClanManager>.Instance.ldbReward;
		// The reward is paid only when the stored ldbReward still covers it, and that amount is
		// deducted so the same reward is not granted twice.
		if (ldbReward >= num)
		{
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, num, true);
			InGameSerializedSingleton<ClanManager>.Instance.ldbReward = ldbReward - num;
		}
		// num2 equals the 1-based rank of the clan directly above, so a first-place clan (index 0)
		// gets no hint.
		if (num2 != 0)
		{
			string text;
			long num6 = num4 - num3;
			if (num6 >= 1000000000)
			{
				long num7 = Mathf.RoundToInt((float)num6 / 1000f);
				if (num7 >= 1000000000)
				{
					num7 = Mathf.RoundToInt((float)num7 / 1000f);
					text = string.Format(Language.usedCultureInfo, Language.Get("m"), num7);
				}
				else
				{
					text = string.Format(Language.usedCultureInfo, Language.Get("k"), num7);
				}
			}
			else
			{
				text = num6.ToString("N0", Language.usedCultureInfo);
			}
			hint.text = string.Format(Language.Get("last_clan_xp"), text, num2, num5);
		}
		else
		{
			hint.text = string.Empty;
		}
		// A positive reward selects the "won" button text.
		if (num > 0)
		{
			buttonText.text = "clan_mission_ok_won";
		}
		else
		{
			buttonText.text = "clan_mission_ok";
		}
		base.gameObject.SetActive(true);
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
	}

	public void DoClose()
	{
		// Closing from outside runs the same path as the button, so the result is still marked
		// seen and rows are freed.
		buttonClicked(null);
	}

	private void freeContent()
	{
		for (int i = 0; i < content.Count; i++)
		{
			content[i].PoolDestroy();
		}
		content.Clear();
	}

	private void buttonClicked(GameObject go)
	{
		InGameSerializedSingleton<ClanManager>.Instance.setLastLDBSaw();
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		base.gameObject.SetActive(false);
		freeContent();
	}
}
