/*
 * Builds the rows for a clan list from either ClanManager's search results or its sample clans,
 * chosen by contentType. In Sample mode a header string goes before the first clan whose dumpData
 * is below 100, and another before the first clan at 100 or more; each header appears once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClansInfoContentHandler : GuiContentHandler
{
	public ContentType contentType;
	
	public enum ContentType
	{
		Search,
		Sample
	}
	
	public override List<object> GetContentToBeDisplayed ()
	{
		List<object> ret = new List<object>();

        List<ClanManager.ClanInfo> data;
        if(contentType == ContentType.Search)
        {
            data = InGameSerializedSingleton<ClanManager>.Instance.clanInfoList;
        }
        else
        {
            data = InGameSerializedSingleton<ClanManager>.Instance.sampleClanInfo;
        }

        // Example: dumpData of 5, 20 and 150 gives CLANS_WITH_FRIENDS, clan, clan,
        // CLANS_NO_FRIENDS, clan.
        bool hasTop = false;
        bool hasNonTop = false;

		for (int i = 0; i < data.Count; i++)
        {
            if (contentType == ContentType.Sample)
            {
                if (data[i].dumpData < 100)
                {
                    if (!hasTop)
                    {
                        hasTop = true;
                        ret.Add("CLANS_WITH_FRIENDS");
                    }
                }
                else
                {
                    if (!hasNonTop)
                    {
                        hasNonTop = true;
                        ret.Add("CLANS_NO_FRIENDS");
                    }
                }
            }

            ret.Add(data[i]);
        }
		
		return ret;
	}
}
