/*
 * Renders one clan leaderboard row from a ClanLeaderboardData, or a placeholder row for the
 * player's own clan when given null. The loaded data is kept in myData so GetContent and
 * subclasses can read it back.
 */
using UnityEngine;

public class ClanLeaderboardClanGui : Gui, IGuiContainable
{
	public UILabel clanName;

	public UILabel xp;

	public UILabel title;

	public UILabel level;

	public UILabel members;

	public UILabel number;

	public UISprite flag;

	protected ClanManager.ClanLeaderboardData myData;

	/// <summary>
	/// Indices 0 to 2 colour ranks 1 to 3, index 3 colours any other clan and index 4 marks the
	/// player's own clan.
	/// </summary>
	public static Color[] flagColors = new Color[5]
	{
		new Color(1f, 0.85882354f, 0.36862746f),
		new Color(0.94f, 0.94f, 0.94f),
		new Color(0.78039217f, 0.59607846f, 0.35686275f),
		new Color(170f / 255f, 176f / 255f, 182f / 255f),
		new Color(0.1764706f, 0.78039217f, 0.96862745f)
	};

	public object GetContent()
	{
		return myData;
	}

	protected override void Start()
	{
		base.Start();
		// A title wrapping onto more than one line pushes the XP label down by 20 to avoid
		// overlap.
		if (title != null && title.getLineCount() > 1)
		{
			Vector3 localPosition = xp.cachedTransform.localPosition;
			localPosition.y -= 20f;
			xp.cachedTransform.localPosition = localPosition;
		}
	}

	public virtual void LoadFromContent(object content)
	{
		if (content == null)
		{
			// Null content shows the player's own clan with zero XP and no rank; the member count
			// shown is one more than clanMembers.Count.
			flag.color = flagColors[4];
			clanName.text = InGameSerializedSingleton<ClanManager>.Instance.getClanName;
			xp.text = "0";
			level.text = (InGameSerializedSingleton<ClanManager>.Instance.getClanLevel + 1).ToString(Language.Get("clan_levelX"));
			members.text = (InGameSerializedSingleton<ClanManager>.Instance.clanMembers.Count + 1).ToString(Language.Get("membersX"));
			number.text = "-";
			myData = null;
		}
		else if (content is ClanManager.ClanLeaderboardData)
		{
			myData = content as ClanManager.ClanLeaderboardData;
			clanName.text = myData.name;
			long num = myData.xp;
			// XP of a billion or more is divided and shown through the "k" template, e.g.
			// 2,500,000,000 becomes 2500000 with "k"; smaller values get group separators.
			if (num >= 1000000000)
			{
				long num2 = Mathf.RoundToInt((float)num / 1000f);
				if (num2 >= 1000000000)
				{
					num2 = Mathf.RoundToInt((float)num2 / 1000f);
					xp.text = string.Format(Language.usedCultureInfo, Language.Get("m"), num2);
				}
				else
				{
					xp.text = string.Format(Language.usedCultureInfo, Language.Get("k"), num2);
				}
			}
			else
			{
				xp.text = num.ToString("N0", Language.usedCultureInfo);
			}
			level.text = (myData.level + 1).ToString(Language.Get("clan_levelX"));
			members.text = myData.members.ToString(Language.Get("membersX"));
			number.text = myData.count.ToString();
			// Rank 1 maps to flagColors[0], rank 3 to flagColors[2]; ranks 4 and up use index 4
			// for the player's clan and 3 otherwise.
			if (myData.count < 4)
			{
				flag.color = flagColors[myData.count - 1];
			}
			else if (myData.clanId == InGameSerializedSingleton<ClanManager>.Instance.getClanID)
			{
				flag.color = flagColors[4];
			}
			else
			{
				flag.color = flagColors[3];
			}
		}
		else
		{
			Debug.LogError("ClanLeaderboardClanGui - try load wrong content");
			myData = null;
		}
	}

	public void returnToPool()
	{
		MarkAsPoolFree();
	}

	public Vector2 getMySize()
	{
		return Area.Size;
	}

	public void setRolledUp()
	{
	}
}
