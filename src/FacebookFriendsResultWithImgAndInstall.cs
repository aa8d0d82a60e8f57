/*
 * A page of friend results. The `data` list starts empty rather than null, and `paging` holds the
 * paging info.
 */
using Prime31;
using System.Collections.Generic;

public class FacebookFriendsResultWithImgAndInstall : FacebookBaseDTO{
	public FacebookResultsPaging paging;
	public List<FacebookFriendResuldWithImgAndInstall> data = new List<FacebookFriendResuldWithImgAndInstall>();
}
