/*
 * Decides which pooled row widget to build, and what size and offset it gets, for each item of a
 * mixed clan-invite table list. The item's runtime type picks the branch: a clan info becomes the
 * standard row, a string becomes a localized header, a clan member becomes a member row with a
 * button, a float pair becomes a section background and an int becomes the shared "more friends"
 * button. CreateGuiFromContent, getDimsForItem and getOffset test the types in matching order, so
 * adding an item kind means updating each of them.
 */
using UnityEngine;

public class ClanInviteInstantier : GuiInstantier
{
	public ClanInfoGui member;
	public TableItemButton moreFriends;
	public ClanInviteDialog clanInvite;
	public InviteTableSectionBackground sectionBackground;

	protected override IGuiContainable CreateContainableInstance()
	{
		return member.PoolInstantiate() as ClanInfoGui;
	}

	/// <summary>
	/// Anything other than the five handled types yields null.
	/// </summary>
	public override Gui CreateGuiFromContent(object content)
	{
		if (content is ClanManager.ClanInfo)
		{
			// The base path builds the row through CreateContainableInstance, which pools from the
			// member prefab.
			return base.CreateGuiFromContent(content);
		}
		if (content is string)
		{
			UITableHeader uITableHeader = FunSingleton<GuiManager>.Instance.UITableHeaderPrefab.PoolInstantiate() as UITableHeader;
			uITableHeader.UILabel_Header.lineWidth = 1100;
			uITableHeader.UILabel_Header.lineSpacig = 0;
			uITableHeader.SetHeaderText(Language.Get(content as string), UIWidget.Pivot.Center);
			return uITableHeader;
		}
		if (content is ClanManager.ClanMember)
		{
			ClanMemberWithButton clanMemberWithButton = FunSingleton<GuiManager>.Instance.clanMemberWithButtonPrefab.PoolInstantiate() as ClanMemberWithButton;
			clanMemberWithButton.preset(content as ClanManager.ClanMember, 2, -1);
			return clanMemberWithButton;
		}
		// The second float of the pair is the background height, which getDimsForItem reads back
		// as Value2.
		if (content is Tuple<float, float>)
		{
			InviteTableSectionBackground inviteTableSectionBackground = sectionBackground.PoolInstantiate() as InviteTableSectionBackground;
			inviteTableSectionBackground.LoadFromContent(content);
			return inviteTableSectionBackground;
		}
		if (content is int)
		{
			// The int's value is ignored and the one scene button is reused rather than pooled, so
			// every int item returns the same object.
			moreFriends.onButtonClick = showPlayersToInvite;
			moreFriends.gameObject.SetActive(true);
			return moreFriends;
		}
		return null;
	}

	private void showPlayersToInvite()
	{
		clanInvite.Show();
	}

	public override Vector2 getDimsForItem(object item)
	{
		if (item is ClanManager.ClanInfo)
		{
			ClanManager.ClanInfo clanInfo = item as ClanManager.ClanInfo;
			int count = clanInfo.members.Count;
			Vector3 size = member.Area.Size;
			// Height depends on member count, message and dump data, and width on dump data, so
			// clan rows are not uniform.
			size.y = member.getSizeY(count, clanInfo.message, clanInfo.dumpData);
			size.x = member.getSizeX(clanInfo.dumpData);
			return size;
		}
		if (item is string)
		{
			return FunSingleton<GuiManager>.Instance.UITableHeaderPrefab.getMySize();
		}
		if (item is ClanManager.ClanMember)
		{
			return FunSingleton<GuiManager>.Instance.clanMemberWithButtonPrefab.getMySize();
		}
		if (item is Tuple<float, float>)
		{
			Vector3 mySize = sectionBackground.getMySize();
			mySize.y = (item as Tuple<float, float>).Value2;
			return mySize;
		}
		if (item is int)
		{
			return moreFriends.getMySize();
		}
		return member.Area.Size;
	}

	public override Vector3 getOffset(object item)
	{
		if (item is string)
		{
			string text = item as string;
			// These header keys are compared raw, before localization, so offsets follow the key
			// and not the translated text.
			if (text == "NO_INVITED" || text == "NO_INVITATION_ASK")
			{
				return new Vector3(0f, -150f, 0f);
			}
			if (text == "clan_restriction")
			{
				return new Vector3(0f, -35f, 0f);
			}
			if (text == "clan_restriction2")
			{
				return new Vector3(0f, -15f, 0f);
			}
		}
		else
		{
			// A char item gets an upward shift of 30; CreateGuiFromContent builds nothing for it.
			if (item is char)
			{
				return new Vector3(0f, 30f, 0f);
			}
			if (item is ClanManager.ClanMember)
			{
				return new Vector3(0f, -15f, 0f);
			}
		}
		return base.getOffset(item);
	}
}
