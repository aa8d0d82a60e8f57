/*
 * Builds the rows for a clan member list. When the player is in a clan, a refreshed entry for the
 * local player comes first, followed by every entry of ClanManager's member list in its stored
 * order. Outside a clan the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClanMemberContentHandler : GuiContentHandler
{
    private ClanManager.ClanMember me;

    /// <summary>
    /// Reuses one cached member object and overwrites its level, experience, id, equipped items,
    /// stats, name and character on every call.
    /// </summary>
    private void updateMe()
    {
        if(me==null)
        {
            me = new ClanManager.ClanMember();
        }

        me.level = LevelManager.Instance.CurrentLevel;
        me.xp = LevelManager.Instance.experiences;
        me.items.Clear();
        me.id = OnlineFeatures.Instance.dataObject.myId;
        for(int i=0;i<6;++i)
        {
            EquipmentItemData data = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)i);
            if(data!=null)
                me.items.Add(data);
        }

        AttributeManager.Instance.setMinerAttributesForStartGame();
        me.magic = AttributeManager.Instance.digMagic;
        me.health = AttributeManager.Instance.digHealth;
        me.cachedName = Language.Get("ME");

        me.charakter = Settings.Instance.minerChoosen;
    }
    public override List<object> GetContentToBeDisplayed()
    {
        if (ClanManager.Instance.inClan)
        {
            updateMe();
            List<object> list = new List<object>();
            list.Add(me);
            for (int i = 0; i < ClanManager.Instance.clanMembers.Count; ++i)
            {
                list.Add(ClanManager.Instance.clanMembers[i]);
            }
            return list;
        }

        return new List<object>();
    }
}
