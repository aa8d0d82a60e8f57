/*
 * Wraps the Prime31 plugin for OnlineFeatures: it logs in with read permissions, loads the
 * player's profile and friend list through Graph requests, and keeps them for lookups by id. When
 * a session opens, the profile loads and the social id and reward go to the parent; a coroutine
 * then waits for the parent's data object before asking for friends. Ids that are looked up but
 * are not friends get placeholder entries, filled in by a later request. Changes reach listeners
 * through parent.someFBchanged. The static plugin events hooked in the constructor stay attached
 * until dieEvents removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class FacebookHolder
{
	private const string appLinkUrl = "https://content.example/applink";

	/// <summary>
	/// {0} takes the numeric action id.
	/// </summary>
	private const string openGraphActionPath = "me/app:action_{0}";

	// TrophyManager reads the id back after the last '='.
	private const string achievementUrl = "https://content.example/achievement?id={0}";

	private static readonly string[] readPermissions = new string[] { "public_profile", "user_friends" };

	/// <summary>
	/// Appended to profile and friend requests; the friend request adds ",installed".
	/// </summary>
	private const string pictureFields = "?fields=id,name,picture";

	private OnlineFeatures parent;

	public FacebookMeResultWithImg meData;

	public FacebookFriendsResultWithImgAndInstall friendsData;

	/// <summary>
	/// Placeholders for ids looked up that are not in the friend list.
	/// </summary>
	public List<FacebookFriendResuldWithImgAndInstall> noFriends = new List<FacebookFriendResuldWithImgAndInstall>();

	public FacebookHolder(OnlineFeatures parent)
	{
		this.parent = parent;
		FacebookCommon.init();
		// Each new holder adds another handler to these static events.
		FacebookManager.sessionOpenedEvent += sessionOpened;
		FacebookManager.loginFailedEvent += loginFailed;
	}

	public void dieEvents()
	{
		FacebookManager.sessionOpenedEvent -= sessionOpened;
		FacebookManager.loginFailedEvent -= loginFailed;
	}

	public bool isOnline
	{
		get { return FacebookCommon.isSessionValid(); }
	}

	public bool isSomeLoaded
	{
		get { return meData != null; }
	}

	public void login()
	{
		FacebookCommon.loginWithReadPermissions(readPermissions);
	}

	public void logout()
	{
		FacebookCommon.logout();
		// Local data is dropped and the clan mask unregistered before listeners are told.
		meData = null;
		friendsData = null;
		InGameSerializedSingleton<ClanManager>.Instance.unregisterSocialDataMask(OnlineFeatures.SocialNetworks.facebook);
		changed();
	}

	private void changed()
	{
		if (parent.someFBchanged != null)
		{
			parent.someFBchanged();
		}
	}

	private void loginFailed(string error)
	{
		Debug.Log("Facebook login failed: " + error);
		changed();
	}

	private void sessionOpened()
	{
		parent.anyFBconnect = true;
		// The profile request runs only after a session opens.
		Facebook.instance.get("me" + pictureFields, meLoaded);
	}

	private void meLoaded(string error, object result)
	{
		Dictionary<string, object> dict = result as Dictionary<string, object>;
		// An error or a non-dictionary result leaves the old meData in place; missing fields
		// become empty strings.
		if (error != null || dict == null)
		{
			return;
		}
		meData = new FacebookMeResultWithImg();
		meData.id = text(dict, "id");
		meData.name = text(dict, "name");
		meData.picture = new FacebookMeResultWithImg.mm();
		meData.picture.data = new FacebookMeResultWithImg.mm.ImgData();
		meData.picture.data.url = pictureUrl(dict);
		parent.setSocialId(OnlineFeatures.SocialNetworks.facebook, meData.id);
		parent.AddFbReward();
		InGameSerializedSingleton<ClanManager>.Instance.updateSocialDataMask(OnlineFeatures.SocialNetworks.facebook);
		parent.StartCoroutine(idLoaded());
	}

	// The listeners ask the server, which knows the player by the online id: the friends load once the id is back, and
	// friendsLoaded tells the listeners.
	private IEnumerator idLoaded()
	{
		// Waits one frame at a time. If the session drops, the loop ends and checkFriends still
		// runs.
		while (isOnline && !parent.dataObject.isSet)
		{
			yield return null;
		}
		checkFriends();
	}

	public void checkFriends()
	{
		Facebook.instance.get("me/friends" + pictureFields + ",installed", friendsLoaded);
	}

	private void friendsLoaded(string error, object result)
	{
		Dictionary<string, object> dict = result as Dictionary<string, object>;
		// The result must hold a "data" list; entries that are not dictionaries are skipped.
		if (error != null || dict == null || !(dict.ContainsKey("data") && dict["data"] is List<object>))
		{
			return;
		}
		friendsData = new FacebookFriendsResultWithImgAndInstall();
		List<long> ids = new List<long>();
		foreach (object o in (List<object>)dict["data"])
		{
			Dictionary<string, object> f = o as Dictionary<string, object>;
			if (f != null)
			{
				FacebookFriendResuldWithImgAndInstall friend = player(f, false);
				friendsData.data.Add(friend);
				ids.Add(friend.userId);
			}
		}
		// The collected userIds go to the parent before listeners are told.
		parent.appendFriendList(ids);
		changed();
		parent.onSocialDataLoaded();
	}

	private static FacebookFriendResuldWithImgAndInstall player(Dictionary<string, object> dict, bool clanMate)
	{
		FacebookFriendResuldWithImgAndInstall p = new FacebookFriendResuldWithImgAndInstall(text(dict, "name"), text(dict, "id"), clanMate);
		p.picture.data.url = pictureUrl(dict);
		// An empty picture URL marks the entry as a silhouette.
		p.picture.data.is_silhouette = p.picture.data.url.Length == 0;
		return p;
	}

	private static string text(Dictionary<string, object> dict, string key)
	{
		object value;
		// A missing or null value gives an empty string.
		return dict.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
	}

	private static string pictureUrl(Dictionary<string, object> dict)
	{
		object picture;
		if (dict.TryGetValue("picture", out picture) && picture is Dictionary<string, object>)
		{
			// Follows picture, then data, then url; any missing step gives an empty string.
			Dictionary<string, object> data = (picture as Dictionary<string, object>)["data"] as Dictionary<string, object>;
			if (data != null)
			{
				return text(data, "url");
			}
		}
		return string.Empty;
	}

	public void inviteFriends()
	{
		parent.anyFbInvite = true;
		FacebookCommon.showAppInviteDialog(appLinkUrl);
	}

	public bool isFriend(string id)
	{
		return friendsData != null && friendsData.data.Exists(o => o.id == id);
	}

	public FacebookFriendResuldWithImgAndInstall getFBfriendData(string id)
	{
		FacebookFriendResuldWithImgAndInstall p = null;
		if (friendsData != null)
		{
			p = friendsData.data.Find(o => o.id == id);
		}
		// Friends are searched first, then placeholders.
		return p ?? noFriends.Find(o => o.id == id);
	}

	public LeaderBoardData getDataById(long id)
	{
		return getDataById(id.ToString());
	}

	public LeaderBoardData getDataById(string id)
	{
		FacebookFriendResuldWithImgAndInstall p = getFBfriendData(id);
		if (p == null)
		{
			return null;
		}
		// A new ScriptableObject on each call; an unknown id gives null.
		LeaderBoardData data = ScriptableObject.CreateInstance<LeaderBoardData>();
		data.playerName = p.name;
		data.photoPath = p.imgURL;
		data.fbId = p.userId;
		data.isFBfriend = isFriend(id);
		return data;
	}

	public string getNameForId(string id, bool clanMate)
	{
		FacebookFriendResuldWithImgAndInstall p = getFBfriendData(id);
		if (p == null)
		{
			// The placeholder is stored at once with ClanManager.noName, so repeat lookups do not
			// send another request. The callback fills in the name and picture and then notifies
			// listeners.
			p = new FacebookFriendResuldWithImgAndInstall(ClanManager.noName, id, clanMate);
			noFriends.Add(p);
			Facebook.instance.get(id + pictureFields, delegate(string error, object result)
			{
				Dictionary<string, object> dict = result as Dictionary<string, object>;
				if (error == null && dict != null)
				{
					p.name = text(dict, "name");
					p.picture.data.url = pictureUrl(dict);
					changed();
				}
			});
		}
		// clanMate can only turn true here.
		p.clanMate |= clanMate;
		return p.name;
	}

	public List<OnlineFeatures.FriendId> getFriendsIds(bool onlyReal)
	{
		List<OnlineFeatures.FriendId> ids = new List<OnlineFeatures.FriendId>();
		if (friendsData != null)
		{
			friendsData.data.ForEach(o => ids.Add(new OnlineFeatures.FriendId(o.id, OnlineFeatures.SocialNetworks.facebook)));
		}
		if (!onlyReal)
		{
			// When onlyReal is false, placeholders marked as clan mates are added after real
			// friends.
			noFriends.FindAll(o => o.clanMate).ForEach(o => ids.Add(new OnlineFeatures.FriendId(o.id, OnlineFeatures.SocialNetworks.facebook)));
		}
		return ids;
	}

	public void commonOpengraphAction(int id, Dictionary<string, object> fbDict, bool isExplicit, Action<string, object> callback)
	{
		// A copy, so the caller's dictionary is not changed.
		Dictionary<string, object> parameters = fbDict != null ? new Dictionary<string, object>(fbDict) : new Dictionary<string, object>();
		if (isExplicit)
		{
			parameters["fb:explicitly_shared"] = "true";
		}
		Facebook.instance.post(string.Format(openGraphActionPath, id), parameters, callback);
	}

	public void sendMission(int id, string text)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("message", text);
		// Posts the text as a feed message.
		Facebook.instance.post("me/feed", parameters, null);
	}

	public void sendAchievement(int id, Action<string, object> cb)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// The achievement URL carries the id after its last '='.
		parameters.Add("achievement", string.Format(achievementUrl, id));
		Facebook.instance.post("me/achievements", parameters, cb);
	}
}
