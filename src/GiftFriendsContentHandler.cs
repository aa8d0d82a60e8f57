using System.Collections.Generic;

// The gift dialog's rows: the friends who play, whom an item can be sent to.
public class GiftFriendsContentHandler : GuiContentHandler
{
    public override List<object> GetContentToBeDisplayed()
    {
        return new List<object>(InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGift);
    }
}
