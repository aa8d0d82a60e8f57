/*
 * Creates pooled GUI rows for clan lists. String content becomes a localized table header, and
 * other content goes to the base instantiation. Row sizes come from the member or header prefab.
 */
using UnityEngine;

public class ClanMemberInstantier : GuiInstantier
{
    public ClanInfoGui member;
    protected override IGuiContainable CreateContainableInstance()
    {
        ClanInfoGui ret = member.PoolInstantiate() as ClanInfoGui;
        return ret;
    }

    public override Gui CreateGuiFromContent(object content)
    {
        if(content is string)
        {
            UITableHeader ret = GuiManager.Instance.UITableHeaderPrefab.PoolInstantiate() as UITableHeader;
            ret.SetHeaderText(Language.Get(content as string), UIWidget.Pivot.Center);
            return ret;
        }
        return base.CreateGuiFromContent(content);
    }

    public override Vector2 getDimsForItem(object item)
    {
        if(item is ClanManager.ClanInfo)
        { 
            ClanManager.ClanInfo info = item as ClanManager.ClanInfo;
            Vector3 ret = (Vector3)member.Area.Size;

            int count = 0;
            // Member rows are measured with their member count only when dumpData is below 100.
            // Otherwise count stays 0, so the height is computed as if no members were listed.
            if (info.dumpData < 100)
            {
                count = info.members.Count;
            }

            ret.y = member.getSizeY(count,info.message,info.dumpData);
            ret.x = member.getSizeX(info.dumpData);
            return (Vector2)ret;
        }
        else if(item is string)
        {
            return GuiManager.Instance.UITableHeaderPrefab.getMySize();
        }
        else
            return member.Area.Size;
    }
} 
