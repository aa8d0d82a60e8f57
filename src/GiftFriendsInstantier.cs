using UnityEngine;

// A gift dialog's row per friend, with its gift button.
public class GiftFriendsInstantier : GuiInstantier
{
    public ClanMemberWithButton member;

    protected override IGuiContainable CreateContainableInstance()
    {
        return member.PoolInstantiate() as ClanMemberWithButton;
    }

    public override Gui CreateGuiFromContent(object content)
    {
        ClanMemberWithButton row = CreateContainableInstance() as ClanMemberWithButton;
        row.preset(content as ClanManager.ClanMember, 4);
        return row;
    }

    public override Vector2 getDimsForItem(object item)
    {
        return member.Area.Size;
    }
}
