/*
 * Shows the player's clan name and, for each label that is set, its level, its XP as current over
 * next, and its message. While shown, the screen refreshes on every clan data change. Show
 * subscribes and Hide unsubscribes, so the two are expected to pair up.
 */
using UnityEngine;

public class ClanInScreen : GuiRoot
{
	public UILabel clanName;
	public UILabel clanLevel;
	public UILabel clanXp;
	public UILabel clanMessage;

	public override void Show()
	{
		InGameSerializedSingleton<ClanManager>.Instance.onClanDataChanged += UpdateContent;
		base.Show();
	}

	public override void Hide()
	{
		InGameSerializedSingleton<ClanManager>.Instance.onClanDataChanged -= UpdateContent;
		base.Hide();
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		ClanManager clans = InGameSerializedSingleton<ClanManager>.Instance;
		// Outside a clan, the labels keep whatever text they had.
		if (!clans.inClan)
		{
			return;
		}
		clanName.text = clans.getClanName;
		if (clanLevel != null)
		{
			clanLevel.text = clans.getClanLevel.ToString();
		}
		if (clanXp != null)
		{
			clanXp.text = clans.getClanXP + "/" + clans.getClanNextXP;
		}
		if (clanMessage != null)
		{
			clanMessage.text = clans.savedData.message ?? string.Empty;
		}
	}
}
