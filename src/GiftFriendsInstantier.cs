// A gift dialog's row per friend, with its gift button.
public class GiftFriendsInstantier : GuiCommonInstantier
{
    public override Gui CreateGuiFromContent(object content)
    {
        ClanMemberWithButton row = CreateContainableInstance() as ClanMemberWithButton;
        row.preset(content as ClanManager.ClanMember, 4);
        return row;
    }
}
