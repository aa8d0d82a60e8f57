/*
 * Holds the player's clan state and talks to the game server for everything clan-related:
 * creating, joining, leaving, kicking, inviting, searching, leaderboards and shared quest results.
 * Every server call follows the same pattern. A WWWForm is filled and each value is also fed to
 * OnlineFeatures.appendHash. OnlineFeatures.sendStarter then sends it with a numeric request code,
 * a success callback and a failure callback that receives an integer code. Persistent state lives
 * in one ClanData object that the singleton base serializes through SerializedObject and writes
 * with Save(). Most queries are throttled by per-request DateTime timers and in-progress flags,
 * and results reach the UI through the public Action events.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Contains, saves clan and its members data.
/// </summary>
public class ClanManager : InGameSerializedSingleton<ClanManager>
{

	public const int maxPlayersInClan = 60;
	public const int firstClanReward = 3;
	public const int maxPlayerNameLenght = 20;
	public const int maxClanNameLenght = 15;
	/// <summary>
	/// Normal wait, in minutes, before a throttled query may be sent again after a successful or
	/// started request.
	/// </summary>
	private const int clanInfoDelay = 5;//minutes
	/// <summary>
	/// Shorter wait, in minutes, applied to most timers after a failed request, so a retry happens
	/// sooner than after success.
	/// </summary>
	private const int clanInfoNotLoadDelay = 1;// minute

	/// <summary>
	/// Placeholder shown when no name is known; ClanMember.getName also treats a cached value equal
	/// to this as "not yet resolved".
	/// </summary>
	public static string noName = "...";

	public GameObject waitingOwerlay;
	public AudioClip enterClanSound;
	public ClanDetails clandetail;
	public List<ClanInfo> invitations = new List<ClanInfo> ();
	public List<ClanMember> returnedClanAsk = new List<ClanManager.ClanMember> ();
	public List<ClanMember> clanAsks = new List<ClanManager.ClanMember> ();
	public List<ClanMember> friendsToInvite = new List<ClanManager.ClanMember> ();
	public List<ClanInfo> clanInfoList = new List<ClanInfo> ();
	public List<ClanInfo> sampleClanInfo = new List<ClanInfo> ();
	public List<ClanLeaderboardData> clanLeaderboards = new List<ClanLeaderboardData> ();
	public List<ClanLeaderboardData> lastClanLDB = new List<ClanLeaderboardData> ();
	public List<RewardLDBData> rewardDatas = new List<RewardLDBData> ();

	/// <summary>
	/// Linear search of the loaded leaderboard for the player's own clan id; returns null when not
	/// in the loaded list or before any leaderboard load.
	/// </summary>
	public ClanLeaderboardData getMyClanLDBObject {
		get {
			for (int i = 0; i < clanLeaderboards.Count; i++) {
				if (getClanID == clanLeaderboards [i].clanId) {
					return clanLeaderboards [i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Pending leaderboard crystals kept in saved data; the setter saves only when the value
	/// actually changes, so repeated writes of the same value cost nothing.
	/// </summary>
	public int ldbReward {
		get {
			return clanData.crystalToGainLeaderboard;
		}
		set {
			if (value != clanData.crystalToGainLeaderboard) {
				clanData.crystalToGainLeaderboard = value;
				Save ();
			}
		}
	}

	/// <summary>
	/// Single tuple reused by every missionReward read, so a caller holding the returned object
	/// sees it overwritten by the next read.
	/// </summary>
	Tuple<int, int> _missionRewardCache = new Tuple<int, int> ();

	/// <summary>
	/// Pending mission rewards as (coins, crystals). Assigning a new crystal count while one was
	/// already pending sets anyCompleteAll3quests. For example, pending 5 set to 0 sets the flag,
	/// but 0 set to 5 does not. Saves only when either value changes.
	/// </summary>
	public Tuple<int, int> missionReward {
		get {
			_missionRewardCache.Value1 = clanData.coinToGainMission;
			_missionRewardCache.Value2 = clanData.crystalToGainMission;
			return _missionRewardCache;
		}
		set {
			if (clanData.crystalToGainMission > 0 && value.Value2 != clanData.crystalToGainMission) {
				clanData.anyCompleteAll3quests = true;
			}
			if (value.Value1 != clanData.coinToGainMission || value.Value2 != clanData.crystalToGainMission) {
				clanData.coinToGainMission = value.Value1;
				clanData.crystalToGainMission = value.Value2;
				Save ();
			}
		}
	}

	public bool anyCompleteAll3Quests {
		get {
			return clanData.anyCompleteAll3quests;
		}
	}


	/// <summary>
	/// Reward tiers parsed from the leaderboard response as (label, reward) pairs, in the order
	/// p1/r1, p2/r2 and so on.
	/// </summary>
	public List<Tuple<string, int>> ldbRewards = new List<Tuple<string, int>> ();
	/// <summary>
	/// UTC time of the next leaderboard reset; while it lies in the past, the leaderboard and
	/// reward queries ignore their own timers.
	/// </summary>
	public DateTime ldbResetIn = DateTime.MinValue;

	public System.Action<bool> invitationsChanged;
	public System.Action<bool> playingFriendsChanged;

	public bool firstTimeClanShowed = false;

	public System.Action<string,bool> clanInfoListChanged;
	public System.Action onClanDataChanged;
	public System.Action memberNameUpdated;
	public System.Action clanJoinFailedByClanMembers;

	public System.Action<bool> onClanLeaderboardDataLoaded;
	public System.Action onLastClanLeaderboardDataLoaded;
	public System.Action onRewardDataLoaded;

	public System.Action<bool> clanSampleChanged;

	/// <summary>
	/// The setter keeps the saved reset time and the runtime ldbResetIn in step but does not save;
	/// callers call Save() themselves.
	/// </summary>
	public DateTime savedLDBReset {
		get {
			return clanData.lastReset;
		}
		set {
			clanData.lastReset = value;
			ldbResetIn = value;
		}
	}

	#region social data
	/// <summary>
	/// One bit per connected social network, at bit position (int)network. Zero means no network,
	/// and then friend and sample queries do nothing.
	/// </summary>
	public int socialDataMask = 0;

	/// <summary>
	/// Sets the bit for the network; lists are refreshed only if the bit was newly set. For
	/// example, with network value 2 and mask 1, newBit is 4 and the mask becomes 5, which triggers
	/// a refresh. Calling it again changes nothing.
	/// </summary>
	public void updateSocialDataMask(OnlineFeatures.SocialNetworks network){
		int newBit = 1 << (int)network;
		bool resetLists = (socialDataMask & newBit) == 0;
		socialDataMask |= newBit;
		if(resetLists){
			tryGetPlayingFriends (false);
			getClanSample (false);
		}
	}

	/// <summary>
	/// Clears the network's bit and refreshes lists only if it was set. The queries also see the
	/// changed mask and force a new request.
	/// </summary>
	public void unregisterSocialDataMask(OnlineFeatures.SocialNetworks network){
		int newBit = 1 << (int)network;
		bool resetLists = (socialDataMask & newBit) != 0;
		socialDataMask &= ~newBit;
		if (resetLists) {
			tryGetPlayingFriends (false);
			getClanSample (false);
		}
	}

	/// <summary>
	/// Clearing cachedName makes the next getName call ask OnlineFeatures again for members that
	/// carry a social platform id longer than one character.
	/// </summary>
	public void gcPlayerUpdated(){
		for (int i = 0; i < clanData.members.Count; i++) {
			if(clanData.members[i].spId!=null && clanData.members[i].spId.Length > 1){
				clanData.members [i].cachedName = string.Empty;
			}
		}
		if(memberNameUpdated!=null){
			memberNameUpdated ();
		}
	}

	/// <summary>
	/// Same as gcPlayerUpdated but for members that have an fbId, then notifies listeners so
	/// displayed names can be redrawn.
	/// </summary>
	public void fbPlayerUpdated(){
		for (int i = 0; i < clanData.members.Count; i++) {
			if(clanData.members[i].fbId!=null && clanData.members[i].fbId.Length > 1){
				clanData.members [i].cachedName = string.Empty;
			}
		}
		if(memberNameUpdated!=null){
			memberNameUpdated ();
		}
	}

	#endregion

	/// <summary>
	/// One player as returned by the server, used for own clan members, invitation senders, friends
	/// to invite and sample or search clan members.
	/// </summary>
	[Serializable]
	public class ClanMember:IComparable{
		public long id;
		public long klanId;
		public string fbId;
		public string gcId;
		public string gpgsId;

		public string _name;
		public bool dataSet;
		/// <summary>
		/// magic, health, level and xp are all set to -1 together by fromJSON when any of them is
		/// missing or unparsable.
		/// </summary>
		public int magic;
		public int health;
		public int level;
		public int xp;
		/// <summary>
		/// State value whose meaning depends on the list the member is in. fromJSON sets -1, -2 or
		/// -100. Sample members are shifted by +1000 and browsed members by +950, and invite calls
		/// set 0 or 1.
		/// </summary>
		public int dumpState;
		/// <summary>
		/// Equipment attached after parsing by tryGetClanDetails from the "items2" list, matched by
		/// owner id.
		/// </summary>
		public SerializableList<EquipmentItemData> items;
		public Settings.CharakterType charakter;


		public string cachedName;

		public ClanMember(){
			// Capacity 6 matches the six equipment categories that updateMyDetails sends.
			items = new SerializableList<EquipmentItemData> (6);
		}

		public string spId {
			get{ return gpgsId; }
		}

		/// <summary>
		/// Resolves the display name lazily. A cached value that is null, empty or noName is
		/// refreshed from OnlineFeatures, passing whether this member is in the player's own clan.
		/// If that still yields nothing, the server-sent _name is used, and noName as a last
		/// resort.
		/// </summary>
		public string getName{
			get{ 
				if (cachedName == null || cachedName == String.Empty || cachedName == ClanManager.noName) {
					cachedName = OnlineFeatures.Instance.getNameForPlayer(fbId, spId, ClanManager.Instance.inClan && ClanManager.Instance.getClanID == klanId);					
				}
				if(cachedName == null || cachedName == String.Empty || cachedName == ClanManager.noName){
					if(_name != null && _name.Length > 0){
						return _name;
					}
					return ClanManager.noName;
				}
				return cachedName;
			}
		}


		/// <summary>
		/// Creates a new ClanMember object from parsed JSON
		/// </summary>
		/// <returns>Null if id section of data is missing, otherwise parsed object.</returns>
		/// <param name="data">Parsed JSON.</param>
		public static ClanMember createFormParsedJSON(Dictionary<string,object> data){
			ClanMember parsed = new ClanMember ();
			return fromJSON (data, parsed);			
		}

		/// <summary>
		/// Creates the form parsed JSON.
		/// </summary>
		/// <returns>The form parsed JSON.</returns>
		/// <param name="data">Data.</param>
		/// <param name="parsed">Parsed.</param>
		protected static ClanMember fromJSON(Dictionary<string,object> data, ClanMember ret){
			// Id is required: a missing, non-string or unparsable Id makes the whole parse return
			// null. All numeric fields arrive as strings and are parsed with TryParse.
			if(data.ContainsKey("Id") && data["Id"] is string){
				if(!long.TryParse(data["Id"] as string, out ret.id)){
					return null;
				}
			}else{
				return null;
			}
			if(data.ContainsKey("fbId") && data["fbId"] is string){
				ret.fbId = data["fbId"] as string;
			}
			if(data.ContainsKey("gcId") && data["gcId"] is string){
				ret.gcId = data["gcId"] as string;
			}
			if(data.ContainsKey("gpgsId") && data["gpgsId"] is string){
				ret.gpgsId = data["gpgsId"] as string;
			}
			// Tracks whether magic, health, xp and level all parsed. One failure resets all four
			// to -1 at the end, so for example a missing "xp" also discards a valid "magic".
			bool areDataSet = true;
			if(data.ContainsKey("magic") && data["magic"] is string){
				if(!int.TryParse(data["magic"] as string, out ret.magic)){
					areDataSet = false;
				}
			}else{
				areDataSet = false;
			}
			if(data.ContainsKey("health") && data["health"] is string){
				if(!int.TryParse(data["health"] as string, out ret.health)){
					areDataSet = false;
				}
			}else{
				areDataSet = false;
			}
			if(data.ContainsKey("xp") && data["xp"] is string){
				if(!int.TryParse(data["xp"] as string, out ret.xp)){
					areDataSet = false;
				}
			}else{
				areDataSet = false;
			}
			// A missing or unparsable "charakter" falls back to 0 before the cast, so the enum's
			// zero value is the default.
			int charInt = 0;
			if(!data.ContainsKey("charakter") || !(data["charakter"] is string) || !int.TryParse(data["charakter"] as string, out charInt)){
				charInt = 0;
			}
			ret.charakter = (Settings.CharakterType)charInt;
			if(data.ContainsKey("name") && data["name"] is string){
				ret._name = data["name"] as string;
			}else{
				ret._name = string.Empty;
			}
			if(data.ContainsKey("level") && data["level"] is string){
				if(!int.TryParse(data["level"] as string, out ret.level)){
					areDataSet = false;
				}
			}else{
				areDataSet = false;
			}
			// klanId becomes -1 when absent or unparsable; inviteFriendToClan uses klanId >= 0 to
			// count invited players that already belong to a clan.
			if(data.ContainsKey("klan") && data["klan"] is string){
				if(!long.TryParse(data["klan"] as string, out ret.klanId)){
					ret.klanId = -1;
				}
			}else{
				ret.klanId = -1;
			}
			// dumpState rules: -1 by default, the parsed "state" if it is a non-empty integer
			// string, -2 if "state" is present but not an integer. When there is no "state",
			// "canPoke" equal to the exact string "True" gives -100.
			ret.dumpState = -1;
			if(data.ContainsKey("state") && data["state"] is string){
				string stateType = data["state"] as string;
				if(stateType.Length > 0 && int.TryParse(stateType, out ret.dumpState)){
					// done
				}else{
					ret.dumpState = -2;
				}
			}else if(data.ContainsKey("canPoke") && data["canPoke"] is string && (data["canPoke"] as string) == "True"){
				ret.dumpState = -100;
			}
			if(!areDataSet){
				ret.magic = -1;
				ret.health = -1;
				ret.level = -1;
				ret.xp = -1;
			}
			return ret;
		}

		public string GetSocialPlatformId(){
			return gpgsId;
		}

		#region IComparable implementation

		/// <summary>
		/// Compares the other member's level with this one, so sorting puts higher levels first.
		/// For example, levels 3 and 7 sort as 7, 3. Any non-member argument returns -1.
		/// </summary>
		public int CompareTo (object obj)
		{
			if(obj is ClanMember){
				return (obj as ClanMember).level.CompareTo (level);
			}
			return -1;
		}
		#endregion

		public override string ToString ()
		{
			return string.Format ("[ClanMember] {0} - {1} | {2} ({3}) FB: {4}", id, magic, health, dumpState, fbId);
		}

	}


	/// <summary>
	/// Clans data containing serializable data.
	/// </summary>
	public class ClanData{
		public bool inClan;
		public long clanId;
		public string myName;
		public string clanName;
		public string message;
		public long xp;
		public int level;
		public long nextXP;
		public long founder;
		public SerializableList<ClanMember> members;
		/// <summary>
		/// Saved copy of the leaderboard reset time; ldbResetIn is the runtime copy.
		/// </summary>
		public DateTime lastReset;
		/// <summary>
		/// Reset time of the finished leaderboard the player has already seen; canLastLDBShow
		/// compares against it, and MinValue means "nothing recorded".
		/// </summary>
		public DateTime lastLDBSeeDate;
		public ClanQuests.QuestDataToSync questToSync;
		/// <summary>
		/// Reset time of the last quest result already handled. setNotInClan and the join paths set
		/// it to MaxValue, so the first quest result after entering a clan is recorded without
		/// being offered for display.
		/// </summary>
		public DateTime lastShowMission;
		/// <summary>
		/// Becomes true on the first clan ever entered and stays true; while false, creating or
		/// joining grants firstClanReward crystals.
		/// </summary>
		public bool anyInClan;
		/// <summary>
		/// The three pending reward fields accumulate server results until claimed; they are read
		/// and written through ldbReward and missionReward.
		/// </summary>
		public int crystalToGainLeaderboard;
		public int coinToGainMission;
		public int crystalToGainMission;
		public bool anyCompleteAll3quests;
		/// <summary>
		/// Set to 1 on create and 2 on join; the next successful tryGetClanDetails calls
		/// sendFlurryJoinClan, which resets it to 0.
		/// </summary>
		public int sendFlurryJoin;


		public ClanData(){
			sendFlurryJoin = 0;
			inClan = false;
			members = new SerializableList<ClanMember> ();
			lastReset = DateTime.MinValue;
			lastLDBSeeDate = DateTime.MinValue;
			questToSync = new ClanQuests.QuestDataToSync ();
			lastShowMission = DateTime.MinValue;
			crystalToGainLeaderboard = 0;
			coinToGainMission = 0;
			crystalToGainMission = 0;
			anyCompleteAll3quests = false;
		}

		/// <summary>
		/// Counts clan members other than the player whom OnlineFeatures reports as a friend by fb
		/// or gc id; computed on each read.
		/// </summary>
		public int friends{
			get{
				int ret = 0;
				for(int i=0; i<members.Count; i++){
					if(members[i].id != OnlineFeatures.Instance.dataObject.myId && OnlineFeatures.Instance.isFriend(members[i].fbId, members[i].gcId)){
						ret ++;
					}
				}
				return ret;
			}
		}
	}

	/// <summary>
	/// Clan leaderboard data needed for LDB displaying.
	/// </summary>
	public class ClanLeaderboardData{
		public long clanId;
		public long xp;
		public string name;
		public int level;
		public int members;
		public int count;
		public int reward;

		public ClanLeaderboardData(){}

		/// <summary>
		/// klan, xp, Name, level and members are required and must be strings; any failure returns
		/// null so the caller skips the entry. "order" and "reward" are optional.
		/// </summary>
		public static ClanLeaderboardData fromJson(Dictionary<string, object> dic){
			ClanLeaderboardData ret = new ClanManager.ClanLeaderboardData ();
			if(!dic.ContainsKey("klan") || !(dic["klan"] is string)|| !long.TryParse(dic["klan"] as string, out ret.clanId)){
				return null;
			}
			if(!dic.ContainsKey("xp") || !(dic["xp"] is string)|| !long.TryParse(dic["xp"] as string, out ret.xp)){
				return null;
			}
			if(!dic.ContainsKey("Name") || !(dic["Name"] is string)){
				return null;
			}
			ret.name = (dic["Name"] as string);
			if(!dic.ContainsKey("level") || !(dic["level"] is string)|| !int.TryParse(dic["level"] as string, out ret.level)){
				return null;
			}
			if(!dic.ContainsKey("members") || !(dic["members"] is string)|| !int.TryParse(dic["members"] as string, out ret.members)){
				return null;
			}
			// A failed parse of "order" leaves count at 0; getClanLeaderboardData overwrites count
			// with the list position anyway.
			if(dic.ContainsKey("order") && dic["order"] is string){
				if(!int.TryParse(dic["order"] as string, out ret.count)){
				}
			}
			// Reward defaults to 0 when missing or unparsable.
			if(!dic.ContainsKey("reward") || !(dic["reward"] is string) || !int.TryParse(dic["reward"] as string, out ret.reward)){
				ret.reward = 0;
			}
			return ret;
		}
	}

	/// <summary>
	/// Data for showing clan leadboard reward when player not in clan.
	/// </summary>
	public class RewardLDBData{
		public int order;
		public int reward;
		public DateTime dateGained;

		public RewardLDBData(){}

		/// <summary>
		/// Unlike the other parsers, position and reward must arrive as JSON numbers (long), not
		/// strings. The "gained" date is parsed and converted to local time, and any missing or
		/// wrong field returns null.
		/// </summary>
		public static RewardLDBData fromJSON(Dictionary<string, object> dic){

			DateTime dateGained;
			if(!dic.ContainsKey("position") || !(dic["position"] is long)||!dic.ContainsKey("reward") || !(dic["reward"] is long) || !dic.ContainsKey("gained") || !(dic["gained"] is string) || !DateTime.TryParse(dic["gained"] as string, out dateGained)){
				return null;
			}

			return new RewardLDBData () {
				order = (int)(long)dic ["position"],
				reward = (int)(long)dic ["reward"],
				dateGained = dateGained.ToLocalTime()
			};
		}
	}

	/// <summary>
	/// Clans data that serialized and deserialized
	/// </summary>
	ClanData clanData;

	/// <summary>
	/// Created on first access through clanQuestsData, with a reference back to this manager.
	/// </summary>
	ClanQuests _questData;

	/// <summary>
	/// Clan info for searching screen
	/// </summary>
	[Serializable]
	public class ClanInfo{
		public long clanId;
		public string clanName;
		public string message;
		public int memberCount;
		public long xp;
		public int level;
		public long founder;
		public List<ClanMember> members;
		/// <summary>
		/// Marker set by the code that filled the list: 100 for sample clans, 10 for invitations,
		/// plus 200 for search results. A sample clan may also get +1 when a sample member has
		/// dumpState 0.
		/// </summary>
		public int dumpData = 0;

		public ClanInfo(){
			members = new List<ClanManager.ClanMember> ();
			dumpData = 0;
		}

		/// <summary>
		/// Id, memberCount, Xp and level are required strings and any failure returns null. Name
		/// and Message stay null when absent, and founder becomes -1.
		/// </summary>
		static public ClanInfo parseFromJson(Dictionary<string,object> dict){
			ClanInfo ret = new ClanInfo ();
			if(dict.ContainsKey("Id") && dict["Id"] is string){
				if(!long.TryParse(dict["Id"] as string, out ret.clanId)){
					return null;
				}
			}else{
				return null;
			}
			if(dict.ContainsKey("memberCount") && dict["memberCount"] is string){
				if(!int.TryParse(dict["memberCount"] as string, out ret.memberCount)){
					return null;
				}
			}else{
				return null;
			}
			if(dict.ContainsKey("Xp") && dict["Xp"] is string){
				if(!long.TryParse(dict["Xp"] as string, out ret.xp)){
					return null;
				}
			}else{
				return null;
			}
			if(dict.ContainsKey("level") && dict["level"] is string){
				if(!int.TryParse(dict["level"] as string, out ret.level)){
					return null;
				}
			}else{
				return null;
			}
			if(dict.ContainsKey("Name") && dict["Name"] is string){
				ret.clanName = dict["Name"] as string;
			}
			if(dict.ContainsKey("Message") && dict["Message"] is string){
				ret.message = dict["Message"] as string;
			}
			if(!dict.ContainsKey("founder") || !(dict["founder"] is string) || !long.TryParse(dict["founder"] as string, out ret.founder)){
				ret.founder = -1L;
			}
			return ret;
		}

		#region override function

		/// <summary>
		/// Compares every value field except the members list, so two infos with different member
		/// lists still count as equal.
		/// </summary>
		public override bool Equals (object obj)
		{
			if(obj is ClanInfo){
				ClanInfo info = obj as ClanInfo;
				return clanId == info.clanId &&
					clanName == info.clanName &&
						dumpData == info.dumpData &&
							founder == info.founder &&
							level == info.level &&
							xp == info.xp &&
							memberCount == info.memberCount &&
							message == info.message;
			}
			return base.Equals (obj);
		}

		public override string ToString(){
			return string.Format ("[ClanInfo] {0}, {1}, {2}, {3}, {4}, {5} ({6}), {7}", clanId, clanName, founder, message, memberCount, level, xp, dumpData);
		}

		/// <summary>
		/// Value comparison matching Equals: the same reference or both null is equal, exactly one
		/// null is unequal, otherwise all value fields except members must match. Callers compare
		/// with (ClanInfo)null, which takes the null branch.
		/// </summary>
		public static bool operator ==(ClanInfo a, ClanInfo b){
			if(ReferenceEquals(a, b)){
				return true;
			}
			if(((object)a) == null || (object)b == null){
				return false;
			}
			return a.clanId == b.clanId &&
				a.clanName == b.clanName &&
				a.dumpData == b.dumpData &&
					a.founder == b.founder &&
					a.level == b.level &&
					a.xp == b.xp &&
					a.memberCount == b.memberCount &&
					a.message == b.message;
		}

		public static bool operator !=(ClanInfo a, ClanInfo b){
			if(ReferenceEquals(a, b)){
				return false;
			}
			if(((object)a) == null || (object)b == null){
				return true;
			}
			return a.clanId != b.clanId ||
				a.clanName != b.clanName ||
				a.dumpData != b.dumpData ||
					a.founder != b.founder ||
					a.level != b.level ||
					a.xp != b.xp ||
					a.memberCount != b.memberCount ||
					a.message != b.message;
		}
		#endregion
	}

	public int getClanLevel{
		get{
			return clanData.level;
		}
	}

	public long getClanXP{
		get{
			return clanData.xp;
		}
	}

	public long getClanNextXP{
		get{
			return clanData.nextXP;
		}
	}

	public long getClanID{
		get{
			return clanData.clanId;
		}
	}

	public bool inClan{
		get{
			return clanData.inClan;
		}
	}

	public long founder{
		get{
			return clanData.founder;
		}
	}

	public List<ClanMember> clanMembers{
		get{
			return clanData.members;
		}
	}

	public ClanData savedData{
		get{
			return clanData;
		}
	}

	/// <summary>
	/// Lazy creation means quest data exists only after the first access; the load and result
	/// methods below always go through this property.
	/// </summary>
	public ClanQuests clanQuestsData{
		get{
			if(_questData == null){
				_questData = new ClanQuests(this);
			}
			return _questData;
		}
	}

	#region awake/clan details

	/// <summary>
	/// A quest sync left marked as in progress by a previous session cannot still be running after
	/// restart, so it is marked as synchronized.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (clanData.questToSync.syncState == ScoreManager.SynchronizeState.inProgress) {
			clanData.questToSync.syncState = ScoreManager.SynchronizeState.synchronized;
		}
	}

	/// <summary>
	/// Remove the clan detail refresh timer.
	/// To get clan details call tryGetClanDetails().
	/// </summary>
	public void removeClanDetailTimer(){
		// Setting the timers to MinValue lets the next details, leaderboard and quest calls send
		// immediately.
		lastClanInfo = DateTime.MinValue;
		clanLDBTimer = DateTime.MinValue;
		nextClanQuestCheck = DateTime.MinValue;
	}

	private DateTime lastClanInfo = DateTime.MinValue;
	bool updatingClanDetails = false;

	/// <summary>
	/// Downloads and update clan details.
	/// If the function tried to execute before the update time has passed (5 minutes).
	/// Not executing the query.
	/// </summary>
	/// <returns><c>true</c>, if get clan details started, <c>false</c> otherwise (update timeout).</returns>
	public bool tryGetClanDetails(){
		// Runs only while in a clan and after the timer has passed. If a request is already
		// running it reports true without sending another. The timer is pushed 5 minutes ahead
		// before sending, so calls during the wait return false.
		if(clanData.inClan && lastClanInfo < DateTime.UtcNow){
			if(updatingClanDetails){
				return true;
			}
			updatingClanDetails = true;
			lastClanInfo = DateTime.UtcNow.AddMinutes(clanInfoDelay);
			System.Text.StringBuilder secret = new System.Text.StringBuilder();
			// The request carries only a random number, which is also fed to appendHash.
			string rndCode = UnityEngine.Random.Range(9654, 84621).ToString();

			WWWForm form = new WWWForm();
			form.AddField("rn", rndCode);
			OnlineFeatures.appendHash(secret, rndCode);				

			OnlineFeatures.Instance.sendStarter( 
				16,
				form, 
				secret, 
				(string s, object o) => 
				{
					object dId = Json.decode(s);
					if (dId != null && dId is Dictionary<string,object>) 
					{
						Dictionary<string, object> dIc = dId as Dictionary<string, object>;
						if (dIc.ContainsKey("items") && dIc["items"] is List<object>) {
							List<object> datas = dIc["items"] as List<object>;
							// The member list is rebuilt only when the response contains "items";
							// an own entry is not stored as a member.
							clanData.members.Clear();
							for (int i = 0; i < datas.Count; i++) 
							{
								if (datas[i] is Dictionary<string, object>) 
								{
									ClanMember member = ClanMember.createFormParsedJSON(datas[i] as Dictionary<string,object>);
									if (member != null) 
									{
										// The player's own entry is skipped but supplies the saved
										// name, which is updated when the server sends a different
										// non-empty name.
										if(member.id != OnlineFeatures.Instance.dataObject.myId){
											// Reading getName here fills cachedName at load time.
											var name = member.getName;
											clanData.members.Add (member);
										}else{
											if(Instance.savedData.myName != member._name && member._name.Length > 0){
												Instance.savedData.myName = member._name;
											}
										}
									}else{
										Debug.LogError(string.Format("NULL FOR {0}", i));
									}
								}
							}
						}
						// Equipment entries name their owner by "ownerId". Entries whose owner is
						// missing or unparsable are skipped, and a parsed item is added to every
						// member with that id.
						if (dIc.ContainsKey("items2") && dIc["items2"] is List<object>) {
							List<object> datas = dIc["items2"] as List<object>;
							for (int i = 0; i < datas.Count; i++) 
							{

								if (datas[i] is Dictionary<string, object>) 
								{
									var dItem = datas[i] as Dictionary<string, object>;
									var parseItem = EquipmentItemData.createFromJson(dItem, false, false);
									long memberId = 0;
									if (dItem.ContainsKey("ownerId") && dItem["ownerId"] is string ) {
										if(!long.TryParse(dItem["ownerId"] as string, out memberId)){
											Debug.LogError("owner error - parse");
											continue;
										}
									}else{
										Debug.LogError("owner error - missing");
										continue;
									}
									if (parseItem != null) {
										for (int j = 0; j < clanData.members.Count; j++) {
											if(clanData.members[j].id == memberId){
												clanData.members[j].items.Add(parseItem);
											}
										}
									}
								}
							}
						}
						if(dIc.ContainsKey("clanName") && dIc["clanName"] is string){
							clanData.clanName = dIc["clanName"] as string;
						}
						if(dIc.ContainsKey("clanMessage") && dIc["clanMessage"] is string){
							clanData.message = dIc["clanMessage"] as string;
						}else{
							clanData.message = string.Empty;
						}
						// Clan xp, level and next-level xp default to 0 when absent; clanXp, level
						// and nextLevelXP must be JSON numbers, not strings.
						if(dIc.ContainsKey("clanXp") && dIc["clanXp"] is long){
							clanData.xp = (long)dIc["clanXp"];
						}else{
							clanData.xp = 0;
						}
						if(dIc.ContainsKey("level") && dIc["level"] is long){
							clanData.level = (int)(long)dIc["level"];
						}else{
							clanData.level = 0;
						}
						if(dIc.ContainsKey("nextLevelXP") && dIc["nextLevelXP"] is long){
							clanData.nextXP = (long)dIc["nextLevelXP"];
						}else{
							clanData.nextXP = 0;
						}
						// A missing founder only logs an error and keeps the previous founder
						// value.
						if(dIc.ContainsKey("founderId") && dIc["founderId"] is long){
							clanData.founder = (long)dIc["founderId"];
						}else{
							Debug.LogError("NO FOUNDER!!!");
						}
						// A pending join or create marker is handled once the clan details are
						// loaded, which resets it.
						if(clanData.sendFlurryJoin > 0){
							sendFlurryJoinClan();
						}
						// Saves before clearing the busy flag and notifying, so listeners read
						// saved state.
						Save ();
						updatingClanDetails = false;
						MineManager.Instance.updateFriendsData();
						if(onClanDataChanged!=null){
							onClanDataChanged ();
						}
					}else{
						updatingClanDetails = false;
					}
				}, (string s, int i, object o) => 
					{
						updatingClanDetails = false;
						// Failure code 2 puts the player out of the clan. Any other failure
						// retries after 1 minute instead of 5.
						if(i == 2){
							setNotInClan(false);
						}else{
							lastClanInfo = DateTime.UtcNow.AddMinutes(clanInfoNotLoadDelay);
						} 
						MineManager.Instance.updateFriendsData();
					}, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The member id goes both into the form and, as the state object, to the failure callback so
	/// it can find the member.
	/// </summary>
	public void tryPoke(long id){
		string idstr = id.ToString();
		System.Text.StringBuilder secret = new System.Text.StringBuilder();

		WWWForm form = new WWWForm();				
		form.AddField("poked", idstr);					
		OnlineFeatures.appendHash(secret, idstr);

		OnlineFeatures.Instance.sendStarter( 
			40,
			form, 
			secret,
			(string s, object o) => 
			{
				if(onClanDataChanged!=null){
					onClanDataChanged ();
				}
			} ,
			(string s, int n, object o) => 
			{
				// On any failure other than code 2, the member with the passed id gets dumpState
				// -100. Setting idpoked to -1 ends the loop after the first match.
				if(n != 2){
					long idpoked = -1;
					if(o is long){
						idpoked = (long)o;
					}
					for (int i = 0; i < clanData.members.Count && idpoked > 0; i++) {
						if(clanData.members[i].id == idpoked){
							idpoked = -1;
							clanData.members[i].dumpState = -100;
						}
					}
					if(onClanDataChanged!=null){
						onClanDataChanged ();
					}
				}
			}
			, id);
	}

	#endregion

	#region clan manage, my clan

	public string getClanName{
		get{
			return clanData.clanName;
		}
	}

	/// <summary>
	/// Removes the player from clan.
	/// After successful request: setNotInClan();
	/// </summary>
	public void leaveClan(){
		// When offline or not in a clan nothing is sent, but listeners are still notified so the
		// UI can refresh.
		if(!OnlineFeatures.Instance.isOnline || !clanData.inClan){
			if(onClanDataChanged!=null){
				onClanDataChanged ();
			}
			return;
		}

		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = UnityEngine.Random.Range(568456, 6548940).ToString();
		loginForm.AddField("myName", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);	

		waitingOwerlay.SetActive(true);
		OnlineFeatures.Instance.sendStarter( 
			17,
			loginForm, 
			secretBuilder,
			(string s, object o) => {				
				waitingOwerlay.SetActive(false);
				setNotInClan(true);
			} ,
			(string s, int i, object o) => {
				waitingOwerlay.SetActive(false);
				// Code 2 is also treated as having left. Code 3 only logs, and other codes show a
				// connection dialog while the player stays in the clan.
				if(i == 2){
					setNotInClan(true);
				}else if (i == 3){
					Debug.LogError("CLAN LEAVE: WTF! - permission error (3)");
				}else{
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						Language.Get("LEAVE_FAIL_CONNECTION"),
						Language.Get("OK"), false, null);
				}
			}, null);
	}

	/// <summary>
	/// Marks the player out of the clan and saves. Clan id, name and members are kept in saved data
	/// but ignored while inClan is false.
	/// </summary>
	public void setNotInClan(bool leave = false){		
		// MaxValue makes getQuestResults record the next reset time without offering it for
		// display, because no reset time is greater.
		clanData.lastShowMission = DateTime.MaxValue;
		clanData.lastLDBSeeDate = DateTime.MinValue;//Clear save
		// Clearing the friend timer and list lets the next tryGetPlayingFriends send at once.
		getAllPlayingFriends = DateTime.MinValue;
		friendsToInvite.Clear ();
		clanData.inClan = false;
		Save ();
		sendFlurryLeaveClan(false);
		if(onClanDataChanged!=null){
			onClanDataChanged ();
		}
	}

	/// <summary>
	/// Sends the id to remove; success, code 2 and code 3 all reset the details timer and reload
	/// members so the list shows the server's view.
	/// </summary>
	public void kickClan(long id){
		if(!OnlineFeatures.Instance.isOnline || !clanData.inClan){
			if(onClanDataChanged!=null){
				onClanDataChanged ();
			}
			return;
		}

		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = id.ToString();
		loginForm.AddField("uId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);	
		OnlineFeatures.Instance.sendStarter( 
			18,
			loginForm, 
			secretBuilder,
			(string s, object o) => {				
				lastClanInfo = DateTime.MinValue;
				tryGetClanDetails();
			} ,
			(string s, int i, object o) => {
				if(i == 2){
					lastClanInfo = DateTime.MinValue;
					tryGetClanDetails();
				}else if(i == 3){					
					Debug.LogError("CLAN KICK: WTF! - permission error (3)");
					// Code 3 also shows a dialog before reloading, so the list is refreshed even
					// when the kick is refused.
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						Language.Get("FOUNDER_CAN_KICK"),
						Language.Get("OK"), false, null);
					lastClanInfo = DateTime.MinValue;
					tryGetClanDetails();
				}else{
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						Language.Get("KICK_FAIL_CONNECTION"),
						Language.Get("OK"), false, null);
				}
			}, null);
	}
	public void sendFlurryLeaveClan(bool inClan){
	}

	/// <summary>
	/// Only resets the join marker, so tryGetClanDetails stops calling this method after its first
	/// successful load.
	/// </summary>
	public void sendFlurryJoinClan(){
		clanData.sendFlurryJoin = 0;
	}

	/// <summary>
	/// Name lengths are counted in characters: a clan name over 15 or a player name over 20 shows a
	/// dialog and returns false. Otherwise it returns true once the request is sent, before the
	/// server answers.
	/// </summary>
	public bool tryCreateClan(string clanName, string playerName){
		if(clanName.Length > maxClanNameLenght) {
			DialogGui.Instance.showTextAndOneButtons
				(
					Language.Get("OOPS"), 
					false, 
					Language.Get("long_clan_name"),
					Language.Get("OK"), false, null);
			return false;
		}
		if(playerName.Length > maxPlayerNameLenght){
			DialogGui.Instance.showTextAndOneButtons
				(
					Language.Get("OOPS"), 
					false, 
					Language.Get("long_your_name"),
					Language.Get("OK"), false, null);
			return false;
		}
		// The overlay is hidden at the end of both callbacks, including a success whose response
		// has no "klanId".
		waitingOwerlay.SetActive(true);
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		loginForm.AddField("name", clanName);					
		OnlineFeatures.appendHash(secretBuilder, clanName);

		loginForm.AddField("myName", playerName);					
		OnlineFeatures.appendHash(secretBuilder, playerName);
				
		loginForm.AddField("message", Language.Get("clan_description_default"));					
		OnlineFeatures.appendHash(secretBuilder, Language.Get("clan_description_default"));

		OnlineFeatures.Instance.sendStarter(
			11,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				object dId = Json.decode(s);
				if (dId != null && dId is Dictionary<string,object>) 
				{														
					Dictionary<string, object> dIc = dId as Dictionary<string, object>;
					if (dIc.ContainsKey("klanId") && dIc["klanId"] is long) 
					{
						if(clanData.inClan){
							sendFlurryLeaveClan(true);
						}
						clanData.sendFlurryJoin = 1;
						clanData.clanId = (long)dIc["klanId"];
						clanData.lastShowMission = DateTime.MaxValue;
						clanData.lastLDBSeeDate = DateTime.MinValue;//Clear save
						clanData.inClan = true;
						ParticlesPlayer.particlePlayer.playSound(Instance.enterClanSound, 1.0f);

						// The one-time reward is granted only when anyInClan was still false, so
						// leaving and re-creating does not pay again.
						if(!clanData.anyInClan){
							SpecialInvetory.Instance.Add(
							SpecialInvetory.Instance.DiamondItem, 
							ClanManager.firstClanReward, true);
							DialogGui.Instance.showGainDialog 
							(
								Language.Get("your_reward"), 
								string.Format(Language.Get ("you_got_crystals"), ClanManager.firstClanReward),
								Language.Get("OK"), 
								SpecialInvetory.Instance.DiamondItem, 
								null
							);
						}
						clanData.anyInClan = true;
						firstTimeClanShowed = true;
						// The clan name comes from the state object, the clanName passed to
						// sendStarter, not from the response.
						clanData.clanName = (string)o;
						clanData.message = string.Empty;
						// The creator is recorded as founder locally, before any details load
						// confirms it.
						clanData.founder = OnlineFeatures.Instance.dataObject.myId;

						if(clanData.members!=null){
							clanData.members.Clear ();
						}else{
							clanData.members = new SerializableList<ClanMember> ();
						}

						DateTime last_reset;
						// If the response has a parsable "lastReset", it becomes the seen date, so
						// a finished leaderboard from before creation is not offered.
						if(dIc.ContainsKey("lastReset") && dIc["lastReset"] is string && DateTime.TryParse(dIc["lastReset"] as string, out last_reset)){
							clanData.lastLDBSeeDate = last_reset;
						}
						Save();
						FunSingleton<TrophyManager>.Instance.checkTrophy(44);
						ScoreManager.Instance.clearSyncScore();
						// Runs after inClan and clanId are set and saved, because updateMyDetails
						// sends nothing unless inClan is true.
						updateMyDetails();
						// Clearing the timer makes the next tryGetClanDetails fetch the new clan
						// at once.
						lastClanInfo = DateTime.MinValue;

						if(onClanDataChanged!=null){
							onClanDataChanged ();
						}
					}
				}
				waitingOwerlay.SetActive(false);
			} ,
			(string s, int i, object o) => 
			{
				// Codes 102 and 103 show dialogs about the clan and player name; any other code
				// shows a generic failure dialog. Every failure is logged.
				if(i == 102){
					DialogGui.Instance.showTextAndOneButtons
						(
							Language.Get("OOPS"), 
							false, 
							Language.Get("wrong_clan_name"),
							Language.Get("OK"), false, null);
				}else if(i == 103){
					DialogGui.Instance.showTextAndOneButtons
						(
							Language.Get("OOPS"), 
							false, 
							Language.Get("wrong_your_name"),
							Language.Get("OK"), false, null);
				}else{
					DialogGui.Instance.showTextAndOneButtons
						(
							Language.Get("OOPS"), 
							false, 
							Language.Get("create_clan_failed"),
							Language.Get("OK"), false, null);
				}
				Debug.LogError ("CREATE CLAN FAILED: " + s);
				waitingOwerlay.SetActive (false);
			}, clanName);
		return true;
	}

	#endregion

	#region clan sample

	/// <summary>
	/// Throttle for getClanSample; pushed 5 minutes ahead on send and set to 1 minute ahead on
	/// failure.
	/// </summary>
	DateTime clanSampleLastAsk = DateTime.MinValue;
	/// <summary>
	/// Social mask used for the last sample request; a different current mask forces a new request.
	/// </summary>
	int lastSocialMaskForClanSample = 0;
	public bool calnSampleInProgress = false;

	/// <summary>
	/// Gets the clan sample.
	/// </summary>
	/// <param name="force">If set to <c>true</c> force.</param>
	public void getClanSample(bool force = false){
		// Without any connected social network no sample is requested.
		if(socialDataMask == 0){
			return;
		}
		// A change in connected networks overrides the throttle, because the friend ids sent with
		// the request differ.
		if(socialDataMask != lastSocialMaskForClanSample){
			force = true;
		}
		if (clanSampleLastAsk < DateTime.UtcNow || force) {
			if(!calnSampleInProgress){
				lastSocialMaskForClanSample = socialDataMask;
				WWWForm loginForm = new WWWForm();
				System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
				string to_add = UnityEngine.Random.Range(584697, 6458751).ToString();
				loginForm.AddField("clanIds", to_add);					
				OnlineFeatures.appendHash(secretBuilder, to_add);
				System.Text.StringBuilder fbBuilder = new System.Text.StringBuilder();
				// Friend ids are added only when getFbFriends reports it filled the builder;
				// platform friends are always offered through addSocialPlatformFriends.
				if(OnlineFeatures.Instance.getFbFriends(true, fbBuilder)){
					loginForm.AddField("fbId", fbBuilder.ToString());			
					OnlineFeatures.appendHash(secretBuilder, fbBuilder.ToString());	
				}

				OnlineFeatures.Instance.addSocialPlatformFriends(true, loginForm, secretBuilder);
				// The flag and timer are set before sending, so calls while the request runs do
				// nothing.
				calnSampleInProgress = true;
				clanSampleLastAsk = DateTime.UtcNow.AddMinutes(clanInfoDelay);
				OnlineFeatures.Instance.sendStarter(
					23,
					loginForm, 
					secretBuilder,
					(string s, object o) => 
					{
						object dId = Json.decode(s);
						if (dId != null && dId is Dictionary<string,object>) 
						{														
							Dictionary<string, object> dIc = dId as Dictionary<string, object>;
							// Cleared only when the response decodes to a dictionary; an
							// unreadable success keeps the previous sample.
							sampleClanInfo.Clear();
							if (dIc.ContainsKey("data")) {
								if(dIc["data"] is List<object>){
									List<object> clans = dIc ["data"] as List<object>;
									for (int i = 0; i < clans.Count; i++) {
										if (clans [i] is Dictionary<string, object>) {
											ClanInfo member = ClanInfo.parseFromJson (clans [i] as Dictionary<string, object>);
											if (member != (ClanInfo)null) {
												sampleClanInfo.Add (member);	
											}
										}
									}
								}
								// Members are attached to the first clan with the same id; members
								// whose clan is not in the list are dropped.
								if(dIc.ContainsKey("members") && dIc["members"] is List<object>){
									List<object> members = dIc ["members"] as List<object>;
									for (int i = 0; i < members.Count; i++) {
										if (members [i] is Dictionary<string, object>) {
											ClanMember member = ClanMember.createFormParsedJSON (members [i] as Dictionary<string, object>);
											if (member != null) {
												for (int j = 0; j < sampleClanInfo.Count; j++) {
													if(sampleClanInfo[j].clanId==member.klanId){
														var name = member.getName;
														sampleClanInfo[j].members.Add(member);
														break;
													}
												}
											}
										}
									}
								}
							}
							if(dIc.ContainsKey("sampleClans")){
								List<object> clansSample = dIc["sampleClans"] as List<object>;
								for (int i = 0; i < clansSample.Count; i++) {
									if (clansSample [i] is Dictionary<string, object>) {
										ClanInfo member = ClanInfo.parseFromJson (clansSample [i] as Dictionary<string, object>);
										if (member != (ClanInfo)null) {
											// Clans from "sampleClans" are marked 100 to tell them
											// apart from the "data" clans, which keep 0.
											member.dumpData = 100;
											sampleClanInfo.Add (member);	
										}
									}
								}
								if(dIc.ContainsKey("sampleMembers")){
									List<object> members = dIc ["sampleMembers"] as List<object>;
									for (int i = 0; i < members.Count; i++) {
										if (members [i] is Dictionary<string, object>) {
											ClanMember member = ClanMember.createFormParsedJSON (members [i] as Dictionary<string, object>);
											if (member != null) {
												for (int j = 0; j < sampleClanInfo.Count; j++) {
													if(sampleClanInfo[j].clanId==member.klanId){
														// The %10 check lets a clan get +1 only once. For
														// example, 100 becomes 101 on the first member with
														// dumpState 0, and 101 % 10 is 1, so later matches
														// leave it.
														if(member.dumpState == 0 && sampleClanInfo[j].dumpData%10==0){
															sampleClanInfo[j].dumpData+=1;
														}
														// Shifting by 1000 keeps sample members' states
														// apart from unshifted values; a parsed 0 becomes
														// 1000 and the -1 default becomes 999.
														member.dumpState+= 1000;
														var name = member.getName;
														sampleClanInfo[j].members.Add(member);
														break;
													}
												}
											}
										}
									}
								}
							}
						}
						calnSampleInProgress = false;
						if(clanSampleChanged!=null){
							clanSampleChanged(true);
						}
					},
					(string s, int i, object o) => 
					{
						calnSampleInProgress = false;
						// After a failure the next attempt is allowed in 1 minute.
						clanSampleLastAsk = DateTime.UtcNow.AddMinutes(clanInfoNotLoadDelay);
						if(clanSampleChanged!=null){
							clanSampleChanged(false);
						}
					}, null);
			}
		}
	}
	#endregion

	#region clan browse

	/// <summary>
	/// Search clans by the clanName.
	/// Result will be stored in variable: clanInfoList
	/// </summary>
	/// <param name="clanName">Clan name.</param>
	bool searching = false;
	/// <summary>
	/// Ignores calls while a search runs and empty or null names. Results replace clanInfoList only
	/// when the response has a "data" key, and the searched name comes back to listeners as the
	/// state object.
	/// </summary>
	public void trySearchClans(string clanName){
		if(searching){
			return;
		}
		if(clanName != null && clanName.Length > 0){
			WWWForm loginForm = new WWWForm();
			System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
			loginForm.AddField("name", clanName);					
			OnlineFeatures.appendHash(secretBuilder, clanName);
			searching = true;
			OnlineFeatures.Instance.sendStarter(
				13,
				loginForm, 
				secretBuilder,
				(string s, object o) => 
				{
					object dId = Json.decode(s);
					if (dId != null && dId is Dictionary<string,object>) 
					{														
						Dictionary<string, object> dIc = dId as Dictionary<string, object>;
						if (dIc.ContainsKey("data")) {
							clanInfoList.Clear();
							if(dIc["data"] is List<object>){
								List<object> clans = dIc ["data"] as List<object>;
								for (int i = 0; i < clans.Count; i++) {
									if (clans [i] is Dictionary<string, object>) {
										ClanInfo member = ClanInfo.parseFromJson (clans [i] as Dictionary<string, object>);
										if (member != (ClanInfo)null) {
											// Parsed clans start at dumpData 0, so search results
											// normally end at 200; a negative value is reset to
											// 200 rather than shifted.
											if(member.dumpData < 0){
												member.dumpData = 200;
											}else{
												member.dumpData+=200;
											}
											clanInfoList.Add (member);	
										}
									}
								}
							}
						}
					}
					searching = false;
					if(clanInfoListChanged !=null){
						clanInfoListChanged(o as string, true);
					}
				} ,
				(string s, int n, object o) => 
				{
					searching = false;
					if(clanInfoListChanged !=null){
						clanInfoListChanged(o as string, false);
					}
				}, clanName);
		}
	}

	/// <summary>
	/// Loads the member list of a clan found by search. Members are stored only into the matching
	/// entry of clanInfoList, so clans outside the search results get nothing. The callback always
	/// runs.
	/// </summary>
	public void getClanMembers(long clanId, Action<bool, long> callback){
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = clanId.ToString();
		loginForm.AddField("clanId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);
		OnlineFeatures.Instance.sendStarter(
			34,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				var cId = -1L;
				object dId = Json.decode(s);
				if (dId != null && dId is Dictionary<string,object>) 
				{														
					Dictionary<string, object> dIc = dId as Dictionary<string, object>;
					if (dIc.ContainsKey("clanId") && dIc["clanId"] is long) {
						cId = (long)dIc["clanId"];
						if(dIc.ContainsKey("data") && dIc["data"] is List<object>){
							// The response's clanId, not the requested one, selects the entry to
							// fill.
							ClanInfo member = clanInfoList.Find((ClanInfo c) => c.clanId==cId);
							if(member!=(ClanInfo)null){
								member.members.Clear();
								List<object> datas = dIc ["data"] as List<object>;
								for (int i = 0; i < datas.Count; i++) 
								{

									if (datas[i] is Dictionary<string, object>) 
									{
										ClanMember amember = ClanMember.createFormParsedJSON(datas[i] as Dictionary<string,object>);
										if (amember != null) 
										{
											var name = amember.getName;
											// Browse members are shifted by 950, so a parsed state
											// of 0 becomes 950.
											amember.dumpState+=950;
																						
											member.members.Add(amember);
											
										}
									}
								}
							}
						}
					}
				}

				// On success the callback gets -1 when the response lacked a numeric clanId, even
				// though the request succeeded.
				if(callback!=null)callback(true, cId);
			} ,
			(string s, int i, object o) => 
			{
				// On failure the requested clan id comes back from the state object.
				long idpoked = -1;
				if(o is long){
					idpoked = (long)o;
				}
				if(callback!=null)callback(false, idpoked);
			}, clanId);
	}

	#endregion
	
	#region achievement / remind


	/// <summary>
	/// Time of the last friend request, not the next allowed time; the 5-minute delay is added when
	/// checking.
	/// </summary>
	DateTime getAllPlayingFriends = DateTime.MinValue;

	DateTime getAllInvitationsTime = DateTime.MinValue;

	/// <summary>
	/// Social mask used for the last friend request; a change forces a new one.
	/// </summary>
	int lastSocialMaskForPlatingFriends = 0;

	public bool playingFriendsAskInProgress = false, playingFriendsError = false, invitationAskInProgress = false, invitationsError = false;
	/// <summary> 
	/// playing friends.
	/// </summary>
	public bool tryGetPlayingFriends(bool force = false){
		// Returns true when no network is connected or a request is running or sent, and false
		// only when held back by the timer.
		if(socialDataMask == 0){
			return true;
		}
		if(lastSocialMaskForPlatingFriends != socialDataMask){
			force = true;
		}
		if (!force) {
			// Unforced calls wait 5 minutes from the last request time.
			if (getAllPlayingFriends.AddMinutes(clanInfoDelay) > DateTime.UtcNow) {
				return false;
			}
		}
		if(playingFriendsAskInProgress){
			return true;
		}
		lastSocialMaskForPlatingFriends = socialDataMask;
		getAllPlayingFriends = DateTime.UtcNow;
		playingFriendsAskInProgress = true;
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = UnityEngine.Random.Range(56847, 1523547).ToString();
		loginForm.AddField("clanId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);
		System.Text.StringBuilder fbBuilder = new System.Text.StringBuilder();
		if(OnlineFeatures.Instance.getFbFriends(true, fbBuilder)){
			loginForm.AddField("fbId", fbBuilder.ToString());				
			OnlineFeatures.appendHash(secretBuilder, fbBuilder.ToString());	
		}
		
		OnlineFeatures.Instance.addSocialPlatformFriends(true, loginForm, secretBuilder);
		
		OnlineFeatures.Instance.sendStarter(
			44,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				friendsToInvite.Clear();
				// Results are discarded if the player is no longer in a clan when the answer
				// arrives; this is reported as an error.
				if(!inClan){
					playingFriendsError = true;
					playingFriendsAskInProgress = false;
					if(playingFriendsChanged!=null)playingFriendsChanged(false);
					return;
				}
				object dId = Json.decode(s);
				if (dId != null && dId is Dictionary<string,object>) {					
					Dictionary<string, object> dIc = dId as Dictionary<string, object>;
					if (dIc.ContainsKey("data") && dIc["data"] is List<object>) {
						List<object> datas = dIc ["data"] as List<object>;
						for (int i = 0; i < datas.Count; i++) {
							if (datas [i] is Dictionary<string, object>) {
								ClanMember member = ClanMember.createFormParsedJSON (datas [i] as Dictionary<string, object>);
								if (member != null) {
									friendsToInvite.Add (member);
								}
							}
						}
					}
				}
				// An empty list backdates the request time by 4 minutes, so with the 5-minute
				// delay the next unforced request is allowed after 1 minute.
				if (friendsToInvite.Count < 1) {
					getAllPlayingFriends = DateTime.UtcNow.AddMinutes (-4);
				}
				playingFriendsError = false;
				playingFriendsAskInProgress = false;
				if(playingFriendsChanged!=null)playingFriendsChanged(true);
			} ,
			(string s, int n, object o) => 
			{
				// Failures also backdate by 4 minutes, giving a retry after about 1 minute.
				getAllPlayingFriends = DateTime.UtcNow.AddMinutes(-4);
				playingFriendsError = true;
				playingFriendsAskInProgress = false;
				if(playingFriendsChanged!=null)playingFriendsChanged(false);
			}, null);
		return true;
	}

	public void removeInvitationTimer(){
		getAllInvitationsTime = DateTime.MinValue;
	}

	/// <summary>
	/// Throttled like the friend request: 5 minutes from the last request unless forced, and never
	/// two at once. Any success replaces all three invitation lists.
	/// </summary>
	public void invitationsCheck(bool force = false){
		if (!force) {
			if (getAllInvitationsTime.AddMinutes(clanInfoDelay) > DateTime.UtcNow) {
				return;
			}
		}
		if(invitationAskInProgress){
			return;
		}
		getAllInvitationsTime = DateTime.UtcNow;
		invitationAskInProgress = true;
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = UnityEngine.Random.Range(56847, 1523547).ToString();
		loginForm.AddField("clanId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);
		OnlineFeatures.Instance.sendStarter(
			41,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				// The lists are cleared before decoding, so an unreadable success empties them.
				invitations.Clear();
				returnedClanAsk.Clear ();
				clanAsks.Clear ();
				object dId = Json.decode(s);
				if (dId != null && dId is Dictionary<string,object>) 
				{					
					Dictionary<string, object> dIc = dId as Dictionary<string, object>;
					// A "clan" value means the server has the player in that clan. A different id,
					// or not being in a clan locally, adopts it and loads its details, which is
					// how an accepted request or invitation reaches this client.
					if(dIc.ContainsKey("clan") && dIc["clan"] is long){
						var id = (long)dIc["clan"];
						if(inClan){
							if(clanData.clanId != id){
								clanData.clanId = id;
								lastClanInfo = DateTime.MinValue;
								tryGetClanDetails();
							}
						}else{
							// Entering a clan this way sets anyInClan without granting the
							// first-clan crystals that create and join pay.
							clanData.inClan = true;
							clanData.anyInClan = true;
							clanData.clanId = id;
							lastClanInfo = DateTime.MinValue;
							tryGetClanDetails();
							FunSingleton<TrophyManager>.Instance.checkTrophy(44);
						}
					}
					if (dIc.ContainsKey ("data") && dIc["data"] is List<object>) {
						List<object> datas = dIc ["data"] as List<object>;
						for (int i = 0; i < datas.Count; i++) {
							if (datas [i] is Dictionary<string, object>) {
								ClanInfo member = ClanInfo.parseFromJson (datas [i] as Dictionary<string, object>);
								if (member != (ClanInfo)null) {
									// Invitations are marked 10 to tell them apart from sample and
									// search entries.
									member.dumpData = 10;
									invitations.Add (member);
								}
							}
						}
					}
					// Members in "data2" are attached to the first invitation with the same clan
					// id; those with no matching invitation are dropped.
					if (dIc.ContainsKey ("data2") && dIc["data2"] is List<object>) {
						List<object> datas = dIc ["data2"] as List<object>;
						for (int i = 0; i < datas.Count; i++) {
							if (datas [i] is Dictionary<string, object>) {
								ClanMember member = ClanMember.createFormParsedJSON (datas [i] as Dictionary<string, object>);
								if (member != null) {
									for (int j = 0; j < invitations.Count; j++) {
										if (invitations [j].clanId == member.klanId) {
											invitations [j].members.Add (member);
											break;
										}
									}
								}
							}
						}
					}
					// "data3" fills returnedClanAsk and "data4" fills clanAsks, the list that
					// inviteFriendToClan and denyAskForInvitation trim.
					if (dIc.ContainsKey ("data3") && dIc["data3"] is List<object>) {
						List<object> datas = dIc ["data3"] as List<object>;
						for (int i = 0; i < datas.Count; i++) {
							if (datas [i] is Dictionary<string, object>) {
								ClanMember member = ClanMember.createFormParsedJSON (datas [i] as Dictionary<string, object>);
								if (member != null) {
									returnedClanAsk.Add (member);
								}
							}
						}
					}
					if (dIc.ContainsKey ("data4") && dIc["data4"] is List<object>) {
						List<object> datas = dIc ["data4"] as List<object>;
						for (int i = 0; i < datas.Count; i++) {
							if (datas [i] is Dictionary<string, object>) {
								ClanMember member = ClanMember.createFormParsedJSON (datas [i] as Dictionary<string, object>);
								if (member != null) {
									clanAsks.Add (member);
								}
							}
						}
					}
				}
				invitationsError = false;
				invitationAskInProgress = false;
				if(invitationsChanged!=null)invitationsChanged(true);
			} ,
			(string s, int n, object o) => 
			{
				// A failure backdates the request time by 4 minutes, allowing a retry after about
				// 1 minute.
				getAllInvitationsTime = DateTime.UtcNow.AddMinutes(-4);
				invitationsError = true;
				invitationAskInProgress = false;
				if(invitationsChanged!=null)invitationsChanged(false);
			}, null);
	}

	public void denyInvitation(long userId){
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = userId.ToString();
		loginForm.AddField("userId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);
		OnlineFeatures.Instance.sendStarter(
			42,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				// Removes the denied user from every invitation, then drops any invitation left
				// without members. This also drops invitations that never listed a member.
				for (int i = invitations.Count-1 ; i >=0; i--) {
					for (int j = invitations[i].members.Count-1 ; j >=0; j--) {
						if(invitations[i].members[j].id==userId){
							invitations [i].members.RemoveAt (j);
						}
					}
					if(invitations[i].members.Count == 0){
						invitations.RemoveAt (i);
					}
				}
				// The sample is reloaded at once by clearing its timer and forcing.
				clanSampleLastAsk =DateTime.MinValue;
				getClanSample(true);
				if(invitationsChanged!=null)invitationsChanged(true);
			} ,
			(string s, int i, object o) => 
			{
				DialogGui.Instance.showTextAndOneButtons
				(
					Language.Get("OOPS"), 
					false, 
					Language.Get("db_failed"),
					Language.Get("OK"), false, null);
			}, null);
	}

	/// <summary>
	/// Count successful invites; the second counts only invited players whose klanId was 0 or more.
	/// resetInviteCounters sets both to 0.
	/// </summary>
	int invitedFriendsToClan = 0;
	int invitedFriendsInClanToClan = 0;

	public void resetInviteCounters(){
		invitedFriendsToClan = 0;
		invitedFriendsInClanToClan = 0;
	}

	public void trySendFlurryInvite(){
	}

	/// <summary>
	/// Resends an invitation.
	/// </summary>
	/// <param name="userId">ClanMember ID to invitate</param>
	/// <param name="inviteCallback">Invite callback.</param>
	public void remindClanInvitation(long userId, Action<bool> inviteCallback)
	{
		// Keeps the overlay up until the server answers. On success the friend's dumpState becomes
		// 1. On failure code 2 the player is put out of the clan without calling the callback.
		waitingOwerlay.SetActive(true);
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();

		string to_add = userId.ToString();
		loginForm.AddField("invitedId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);	
		OnlineFeatures.Instance.sendStarter( 
			33, 
			loginForm, 
			secretBuilder,
			//function on success
			(string s, object o) => { 
				waitingOwerlay.SetActive(false);				
				int idx = friendsToInvite.FindIndex((ClanManager.ClanMember m) => m.id==userId);	
				if(idx>=0 && idx < friendsToInvite.Count){
					friendsToInvite[idx].dumpState = 1;
				}
				if(inviteCallback!=null)
					inviteCallback (true);
			},
			//function on failed
			(string s, int n, object o) => { 
				waitingOwerlay.SetActive(false);
				if(n == 2){
					setNotInClan();
				}else{
					if(inviteCallback!=null)
						inviteCallback (false);
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						Language.Get("db_failed"),
						Language.Get("OK"), false, null);
				}
			}, null);
	}

	public void inviteFriendToClan(long userId, Action<bool> inviteCallback)
	{
		// On success the user leaves clanAsks, the friend's dumpState becomes 0 and the invite
		// counters rise.
		waitingOwerlay.SetActive(true);
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();

		string to_add = userId.ToString();
		loginForm.AddField("invitedId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);	
		OnlineFeatures.Instance.sendStarter( 
			29, 
			loginForm, 
			secretBuilder,
			//function on success
			(string s, object o) => { 
				waitingOwerlay.SetActive(false);
				removeFromAskList(userId);				
				int idx = friendsToInvite.FindIndex((ClanManager.ClanMember m) => m.id==userId);	
				if(idx>=0 && idx < friendsToInvite.Count){
					friendsToInvite[idx].dumpState = 0;
					invitedFriendsToClan++;
					if(friendsToInvite[idx].klanId >= 0){
						invitedFriendsInClanToClan++;
					}
				}
				if(inviteCallback!=null)
					inviteCallback (true);
			},
			//function on failed
			(string s, int n, object o) => { 
				waitingOwerlay.SetActive(false);
				if(n == 2){
					setNotInClan();
				}else if(n > 1 && n < 7){
					removeFromAskList(userId);					
					int idx = friendsToInvite.FindIndex((ClanManager.ClanMember m) => m.id==userId);	
					if(idx>=0 && idx < friendsToInvite.Count){
						friendsToInvite[idx].dumpState = 0;
					}
					if(inviteCallback!=null)
						inviteCallback (true);
				}else{
					if(inviteCallback!=null)
						inviteCallback (false);
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						Language.Get("db_failed"),
						Language.Get("OK"), false, null);
				}
			}, null);
	}

	/// <summary>
	/// On success the user is removed from clanAsks; on failure the list is unchanged and a dialog
	/// is shown.
	/// </summary>
	public void denyAskForInvitation(long userId){
		waitingOwerlay.SetActive(true);
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		string to_add = userId.ToString();
		loginForm.AddField("userId", to_add);					
		OnlineFeatures.appendHash(secretBuilder, to_add);
		OnlineFeatures.Instance.sendStarter(
			43,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				waitingOwerlay.SetActive (false);
				removeFromAskList(userId);
			} ,
			(string s, int i, object o) => 
			{
				waitingOwerlay.SetActive (false);
				DialogGui.Instance.showTextAndOneButtons
				(
					Language.Get("OOPS"), 
					false, 
					Language.Get("db_failed"),
					Language.Get("OK"), false, null);
			}, null);
	}

	#endregion

	#region clan data set

	/// <summary>
	/// The message is passed as the state object and stored from it on success; the response body
	/// is not read.
	/// </summary>
	public void changeClanMessage(string newMessage, Action<bool> callback){
		waitingOwerlay.SetActive(true);
		WWWForm loginForm = new WWWForm();
		System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
		loginForm.AddField("message", newMessage);					
		OnlineFeatures.appendHash(secretBuilder, newMessage);
		OnlineFeatures.Instance.sendStarter(
			12,
			loginForm, 
			secretBuilder,
			(string s, object o) => 
			{
				waitingOwerlay.SetActive(false);
				if(o is string){
					clanData.message = o as string;
				}
				if(onClanDataChanged!=null){
					onClanDataChanged ();
				}
				if(callback!=null){
					callback(true);
				}
			} ,
			(string s, int n, object o) => 
			{
				waitingOwerlay.SetActive (false);
				// Code 2 shows the too-long dialog with 150 inserted; other codes show the generic
				// failure dialog. The callback gets false in both cases.
				if(n == 2){
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						string.Format(Language.Get("clan_message_long"), 150),
						Language.Get("OK"), true, null);
				}else{
					DialogGui.Instance.showTextAndOneButtons
					(
						Language.Get("OOPS"), 
						false, 
						Language.Get("db_failed"),
						Language.Get("OK"), false, null);
				}
				if(callback!=null){
					callback(false);
				}
			}, newMessage);
	}
	#endregion

	#region state save/team member state

	/// <summary>
	/// Sends current data to clan.
	/// </summary>
	public void updateMyDetails(){
		// Sends nothing when offline or not in a clan; create and join call it only after setting
		// inClan.
		if(OnlineFeatures.Instance.isOnline && inClan){
			WWWForm loginForm = new WWWForm();
			System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();

			// Recomputes the miner attributes first, so digHealth and digMagic reflect the current
			// equipment.
			AttributeManager.Instance.setMinerAttributesForStartGame();
			string to_add = AttributeManager.Instance.digHealth.ToString();
			loginForm.AddField("myHealth", to_add);					
			OnlineFeatures.appendHash(secretBuilder, to_add);
			to_add = AttributeManager.Instance.digMagic.ToString();
			loginForm.AddField("myMagic", to_add);					
			OnlineFeatures.appendHash(secretBuilder, to_add);
			to_add = LevelManager.Instance.CurrentLevel.ToString();
			loginForm.AddField("myLevel", to_add);					
			OnlineFeatures.appendHash(secretBuilder, to_add);
			to_add = LevelManager.Instance.experiences.ToString();
			loginForm.AddField("myXp", to_add);					
			OnlineFeatures.appendHash(secretBuilder, to_add);
			// Categories 0 to 5 are cast to EquipmentInventory.CATEGORIES; empty slots add no
			// fields. Field names end with the category digit, for example "baseItem3" and
			// "quality3".
			for (int i = 0; i < 6; i++) {
				EquipmentItemData item = EquipmentInventory.Instance.GetEquippedItem( (EquipmentInventory.CATEGORIES) i );
				if(item!=null){
					string catstr = i.ToString();
					to_add = item.name;
					loginForm.AddField("baseItem"+catstr, to_add);					
					OnlineFeatures.appendHash(secretBuilder, to_add);
					// Invariant culture keeps a '.' decimal separator whatever the device locale.
					to_add = item.myQuality.ToString(System.Globalization.CultureInfo.InvariantCulture);
					loginForm.AddField("quality"+catstr, to_add);					
					OnlineFeatures.appendHash(secretBuilder, to_add);
					if(item.effects!=null){
						for (int e = 0; e < item.effects.Length; e++) {
							to_add = item.effects[e].ToString();
							OnlineFeatures.appendHash(secretBuilder, to_add);
							// Effect fields are numbered from 1 with the category last. For
							// example, the first effect of category 2 is "eff12" and its subvalue
							// "eff1p2". A null subvalue adds no field.
							loginForm.AddField("eff"+(e+1).ToString()+catstr, to_add);					
							if(item.effectsSubvalues[e] != null){
								to_add = item.effectsSubvalues[e].ToString();
								OnlineFeatures.appendHash(secretBuilder, to_add);
								loginForm.AddField("eff"+(e+1).ToString()+"p"+catstr, to_add);					
							}
						}
					}
				}
			}

			OnlineFeatures.Instance.sendStarter(
				15,
				loginForm, 
				secretBuilder,
				(string s, object o) => 
				{				

				} ,
				(string s, int n, object o) => 
				{
					// Code 102 while in a clan puts the player out of the clan.
					if(n == 102 && clanData.inClan){
						setNotInClan();
					}
				}, null);
		}
	}

	/// <summary>
	/// Removes every entry with the id, then notifies even if nothing was removed.
	/// </summary>
	private void removeFromAskList(long userId){
		for (int i = clanAsks.Count-1; i >= 0; i--) {
			if(clanAsks[i].id==userId){
				clanAsks.RemoveAt(i);
			}
		}
		if(invitationsChanged!=null){
			invitationsChanged (true);
		}
	}

	public void askForInvitation(long userId, Action<bool, long> callback){
		// Sends nothing and never calls the callback when offline. The callback is invoked without
		// a null check, so a caller must pass one.
		if (OnlineFeatures.Instance.isOnline) {
			waitingOwerlay.SetActive(true);
			WWWForm loginForm = new WWWForm ();
			System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder ();
			string to_add = userId.ToString ();
			loginForm.AddField ("toAskId", to_add);					
			OnlineFeatures.appendHash (secretBuilder, to_add);
			to_add = OnlineFeatures.Instance.myName;
			loginForm.AddField ("myName", to_add);					
			OnlineFeatures.appendHash (secretBuilder, to_add);
			OnlineFeatures.Instance.sendStarter (
				21,
				loginForm, 
				secretBuilder,
				(string s, object o) => {
					waitingOwerlay.SetActive (false);
					callback(true, userId);
				} ,
				(string s, int n, object o) => {
					waitingOwerlay.SetActive (false);
					// Failure code 7 is reported to the callback as success.
					callback(n == 7, userId);
				}, null);
		}
	}

	public bool tryJoinClan(Tuple<long, string> clanToJoin){
		// A name over 20 characters returns false at once, without a dialog. Otherwise true is
		// returned, meaning only that the name fit.
		if(clanToJoin.Value2.Length > maxPlayerNameLenght){
			return false;
		}
		if(OnlineFeatures.Instance.isOnline){
			waitingOwerlay.SetActive(true);
			WWWForm loginForm = new WWWForm();
			System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
			string to_add = clanToJoin.Value1.ToString();
			loginForm.AddField("clanID", to_add);					
			OnlineFeatures.appendHash(secretBuilder, to_add);	
			loginForm.AddField("myName", clanToJoin.Value2);					
			OnlineFeatures.appendHash(secretBuilder, clanToJoin.Value2);	
			OnlineFeatures.Instance.sendStarter( 
				14, 
				loginForm, 
				secretBuilder,
				//function on success
				(string s, object o) => {
					waitingOwerlay.SetActive(false);

					object dId = Json.decode(s);
					if (dId != null && dId is Dictionary<string,object>) 
					{	
						Dictionary<string, object> dIc = dId as Dictionary<string, object>;
						if(dIc.ContainsKey("klanId") && dIc["klanId"] is long ){
							if(clanData.inClan){
								sendFlurryLeaveClan(true);
							}
							clanData.sendFlurryJoin = 2;
							clanData.lastShowMission = DateTime.MaxValue;
							clanData.lastLDBSeeDate = DateTime.MinValue;//Clear save
							clanData.clanId = (long)dIc["klanId"];
							clanData.inClan = true;
							ParticlesPlayer.particlePlayer.playSound(Instance.enterClanSound, 1.0f);
							clanData.myName = clanToJoin.Value2;
							if(!clanData.anyInClan){
								SpecialInvetory.Instance.Add(
								SpecialInvetory.Instance.DiamondItem, 
								ClanManager.firstClanReward, true);
								DialogGui.Instance.showGainDialog 
								(
									Language.Get("your_reward"), 
									string.Format(Language.Get ("you_got_crystals"), ClanManager.firstClanReward),
									Language.Get("OK"), 
									SpecialInvetory.Instance.DiamondItem, 
									null
								);
							}
							clanData.anyInClan = true;
							// The clan name is taken from the state object only when it is a
							// three-value tuple; otherwise it stays empty until the details load
							// fills it.
							if(o is Tuple<long, string, string>){
								clanData.clanName = (o as Tuple<long, string, string>).Value2;
							}else{
								clanData.clanName = string.Empty;
							}
							clanData.message = string.Empty;
							// Founder is 0 until tryGetClanDetails reads "founderId".
							clanData.founder = 0;

							if(clanData.members!=null){
								clanData.members.Clear ();
							}else{
								clanData.members = new SerializableList<ClanMember> ();
							}

							DateTime last_reset;
							if(dIc.ContainsKey("lastReset") && dIc["lastReset"] is string && DateTime.TryParse(dIc["lastReset"] as string, out last_reset)){
								clanData.lastLDBSeeDate = last_reset;
							}

							Save();
							// Must follow Save() with inClan and clanId set, because the update is
							// sent only while in a clan.
							updateMyDetails();//send local, need clan id
							lastClanInfo = DateTime.MinValue;
							FunSingleton<TrophyManager>.Instance.checkTrophy(44);
							ScoreManager.Instance.clearSyncScore();
							if(onClanDataChanged!=null){
								onClanDataChanged ();
							}
							// Invitations from the clan just joined are removed, walking backwards
							// so RemoveAt does not skip entries.
							for (int i = invitations.Count-1; i>=0; i-- ) {
								if(invitations[i].clanId==clanData.clanId){
									invitations.RemoveAt(i);
								}
							}
							if(invitationsChanged!=null){
								invitationsChanged(true);
							}
						}
					}
				},
				(string s, int n, object o) => 
				{
					Debug.LogError("join clan error "+n+": "+s);
					waitingOwerlay.SetActive(false);
					// Code 14 shows the full-clan dialog and raises clanJoinFailedByClanMembers;
					// other codes show a generic join error.
					if(n == 14){
						DialogGui.Instance.showTextAndOneButtons
						(
							Language.Get("OOPS"), 
							false,
							Language.Get("clan_full"),
							Language.Get("OK"), false, null);
						if(clanJoinFailedByClanMembers!=null){
							clanJoinFailedByClanMembers ();
						}
					}else{
						DialogGui.Instance.showTextAndOneButtons
						(
							Language.Get("OOPS"), 
							false,
							Language.Get("JOIN_CLAN_ERROR"),
							Language.Get("OK"), false, null);
					}
				}, clanToJoin);
		}
		return true;
	}
	#endregion

	#region LDB

	/// <summary>
	/// Check the last clan LDB reward.
	/// </summary>
	public void checkLastClanLDBReward(){
		// Runs when the reward timer has passed or the leaderboard reset time is in the past, and
		// only in a clan. While ldbResetIn lies in the past, every call sends a request.
		if(clanLDBRewardTimer < DateTime.UtcNow || ldbResetIn < DateTime.UtcNow){
			if(inClan){
				clanLDBRewardTimer = DateTime.UtcNow.AddMinutes(clanInfoDelay);
				WWWForm loginForm = new WWWForm();
				System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
				string to_add = UnityEngine.Random.Range(45681,897641).ToString();
				loginForm.AddField("ldbCode", to_add);					
				OnlineFeatures.appendHash(secretBuilder, to_add);	
				OnlineFeatures.Instance.sendStarter( 
					22, 
					loginForm, 
					secretBuilder,
					//function on success
					(string s, object o) => { 
						object dId = Json.decode(s);
						if (dId != null && dId is Dictionary<string,object>) {
							Dictionary<string, object> dIc = dId as Dictionary<string, object>;
							int reward_count = 0;
							if(dIc.ContainsKey("rewardData") && dIc["rewardData"] is List<object>){
								rewardDatas.Clear();
								List<object> ms = dIc["rewardData"] as List<object>;
								for (int i = 0; i < ms.Count; i++) {
									if(ms[i] is Dictionary<string, object>){
										RewardLDBData d = RewardLDBData.fromJSON(ms[i] as Dictionary<string, object>);
										if(d!=null){
											rewardDatas.Add(d);
											// Sums all reward entries. For example, entries of 5
											// and 10 add 15 pending crystals. The list is replaced
											// only when "rewardData" is a list.
											reward_count+=d.reward;
										}
									}
								}
							}
							// The same response also carries the finished leaderboard, handed over
							// to loadedLastClanLDB.
							loadedLastClanLDB(dIc);
							if(reward_count > 0){
								clanData.crystalToGainLeaderboard += reward_count;	
								Save();
							}
						}
					}, (string s, int n, object o) => { 
						if(n == 2 && clanData.inClan){
							setNotInClan();
						}
						// After any failure, and after code 2 has put the player out, the next try
						// waits 1 minute.
						clanLDBRewardTimer = DateTime.UtcNow.AddMinutes(clanInfoNotLoadDelay);
					}, null);
			}
		}
	}

	/// <summary>
	/// Can the last LDB show.
	/// </summary>
	/// <returns><c>true</c>, if last LDB show was caned, <c>false</c> otherwise.</returns>
	public bool canLastLDBShow(){
		// True only when a reset time was loaded, differs from the saved seen date, and the
		// finished leaderboard has entries.
		return lastLDBLastResetTime != clanData.lastLDBSeeDate && lastLDBLastResetTime > DateTime.MinValue && lastClanLDB.Count > 0;
	}

	/// <summary>
	/// Sets the lest session when the LDB reset data was shown to clanData.
	/// </summary>
	public void clanLastLdbShowed(){
		// Records the reset as seen without saving; setLastLDBSaw does the same and saves.
		if (lastLDBLastResetTime > DateTime.MinValue) {
			clanData.lastLDBSeeDate = lastLDBLastResetTime;
		}
	}

	/// <summary>
	/// Sets the last ldb showed time to clanData.
	/// Saves clanManager.
	/// </summary>
	public void setLastLDBSaw(){
		if (lastLDBLastResetTime > DateTime.MinValue) {
			clanData.lastLDBSeeDate = lastLDBLastResetTime;
		}
		Save();
	}

	/// <summary>
	/// Saves this instance.
	/// </summary>
	public void saveImediately(){
		Save ();
	}

	#region Last Clan LDB

	/// <summary>
	/// Replaces lastClanLDB only when "data" is a list. Entries that fail to parse are skipped.
	/// </summary>
	public void loadedLastClanLDB (Dictionary<string, object> dat){
		if(dat.ContainsKey("data") && dat["data"] is List<object>){
			lastClanLDB.Clear();
			List<object> ms = dat["data"] as List<object>;
			for (int i = 0; i < ms.Count; i++) {
				if(ms[i] is Dictionary<string, object>){
					ClanLeaderboardData d = ClanLeaderboardData.fromJson(ms[i] as Dictionary<string, object>);
					if(d!=null){
						lastClanLDB.Add(d);
					}
				}
			}
		}
		DateTime lastLDBReset;
		if(dat.ContainsKey("lastReset") && dat["lastReset"] is string && DateTime.TryParse(dat["lastReset"] as string, out lastLDBReset)){
			lastLDBLastResetTime = lastLDBReset;
			// With no seen date recorded, the first loaded reset counts as seen, so a finished
			// leaderboard is not offered on first load.
			if(clanData.lastLDBSeeDate == DateTime.MinValue){
				clanData.lastLDBSeeDate = lastLDBReset;
			}
		}
		// Listeners are notified only when the finished leaderboard has entries.
		if(lastClanLDB.Count == 0){
			return;
		}
		if(onLastClanLeaderboardDataLoaded!=null)onLastClanLeaderboardDataLoaded();
	}

	public DateTime lastLDBLastResetTime = DateTime.MinValue;

	#endregion

	#region Clan LDB

	/// <summary>
	/// Throttles for the reward query and the leaderboard query; removeClanDetailTimer resets only
	/// the leaderboard one.
	/// </summary>
	DateTime clanLDBRewardTimer = DateTime.MinValue;
	DateTime clanLDBTimer = DateTime.MinValue;

	public bool clanLDBloadInProgres = false;

	/// <summary>
	/// Get clan LDB data if it is time to get it.
	/// </summary>
	public void getClanLeaderboardData(){
		// Runs when its timer has passed or the reset time is in the past, but never twice at
		// once. The timer is pushed 5 minutes ahead before sending.
		if(clanLDBTimer < DateTime.UtcNow || ldbResetIn < DateTime.UtcNow){
			if(!clanLDBloadInProgres){
				clanLDBTimer = DateTime.UtcNow.AddMinutes(clanInfoDelay);
				WWWForm loginForm = new WWWForm ();
				System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder ();
				string to_add = UnityEngine.Random.Range (45681, 897641).ToString ();
				loginForm.AddField ("ldbCode", to_add);					
				OnlineFeatures.appendHash (secretBuilder, to_add);	
				clanLDBloadInProgres = true;
				OnlineFeatures.Instance.sendStarter (
					20, 
					loginForm, 
					secretBuilder,
					//function on success
					(string s, object o) => { 
					clanLDBloadInProgres = false;
						object dId = Json.decode(s);
						if (dId != null && dId is Dictionary<string,object>) {
							Dictionary<string, object> dIc = dId as Dictionary<string, object>;							
							if(dIc.ContainsKey("data") && dIc["data"] is List<object>){
								clanLeaderboards.Clear();
								List<object> ms = dIc["data"] as List<object>;
								for (int i = 0; i < ms.Count; i++) {
									if(ms[i] is Dictionary<string, object>){
										ClanLeaderboardData d = ClanLeaderboardData.fromJson(ms[i] as Dictionary<string, object>);
										if(d!=null){
											// count is the 1-based position in the response.
											// Skipped entries leave gaps, so the third raw entry
											// gets 3 even if the second failed to parse.
											d.count = i+1;
											clanLeaderboards.Add(d);
										}
									}
								}
							}
							ldbRewards.Clear();
							int counter = 1;
							bool working = true;
							// Reads p1/r1, p2/r2 and so on until a pair is missing or an r value
							// is not a number. For example, p1, r1, p2 and r2 present with p3
							// absent gives two tiers.
							while(working){
								string lastName = counter.ToString();
								if(dIc.ContainsKey("p"+lastName) && dIc.ContainsKey("r"+lastName)){
									string secretString = string.Empty;
									int r = 0;
									// A numeric p value is used as a language key (its digits),
									// while any other value is shown as it is.
									if(dIc["p"+lastName] is long){
										secretString = Language.Get(dIc["p"+lastName].ToString());
									}else{
										secretString = dIc["p"+lastName].ToString();
									}
									if(dIc["r"+lastName] is long){
										r = (int)(long)dIc["r"+lastName];
									}else{
										working = false;
									}
									if(working)
										ldbRewards.Add(
								               	new Tuple<string, int>(
													secretString, 
													r
													)
								               );
								}else{
									working = false;
								}
								counter++;
							}

							// "resetAfter" counts seconds from now. For example, 3600 sets the
							// reset one hour ahead in both the saved and the runtime copy.
							if(dIc.ContainsKey("resetAfter") && dIc["resetAfter"] is double){
								double new_val = (double)dIc["resetAfter"];		

								savedLDBReset = DateTime.UtcNow.AddSeconds(new_val);
								Save();
							}
						}
						if(onClanLeaderboardDataLoaded!=null){
							onClanLeaderboardDataLoaded(true);
						}
					}, (string s, int n, object o) => { 
					clanLDBloadInProgres = false;
						Debug.LogError("clan ldb error "+n+": "+s);	
						clanLDBTimer = DateTime.UtcNow.AddMinutes(clanInfoNotLoadDelay);
						if(onClanLeaderboardDataLoaded!=null){
							onClanLeaderboardDataLoaded(false);
						}
					}, null);
			}
		}
	}

	#endregion

	#region serialize
	public override Type SerializeType{
		get{
			return typeof(ClanData);
		}
	}

	/// <summary>
	/// A null value from loading is replaced with a fresh ClanData, so clanData is never left null
	/// by deserialization.
	/// </summary>
	public override object SerializedObject{
		get {
			return clanData;
		}
		set {
			if(value!=null){
				clanData = value as ClanData;
			}else{
				clanData = EmptySerializedObject as ClanData;
			}
		}
	}

	/// <summary>
	/// Returns a new ClanData on every read; assigning to it has no effect.
	/// </summary>
	public override object EmptySerializedObject{
		get {
			return new ClanData();
		}
		set {
		}
	}


	#endregion
	#endregion

	#region clan quests

	DateTime nextClanQuestCheck = DateTime.MinValue;
	DateTime nextQuestResultCheck = DateTime.MinValue;
	public bool loadQuestInProgress = false;
	public bool loadQuestResultProgress = false;
	public int lastQuestCrystals = 0;

	/// <summary>
	/// Successes the clan quest (donwload).
	/// </summary>
	/// <param name="succes">If set to <c>true</c> succes.</param>
	public void clanQuestLoadSucces(bool succes){
		// After a quest load, the next check is allowed in 5 minutes on success and 1 minute on
		// failure.
		nextClanQuestCheck = DateTime.UtcNow.AddMinutes(succes?5:1);
	}

	public bool loadClanQuestData(){
		// Runs when its timer has passed, or when the quest reset time is known and already past,
		// and no load is running. Returns true when a request is sent.
		if(nextClanQuestCheck < DateTime.UtcNow || clanQuestsData.resetIn > DateTime.MinValue && clanQuestsData.resetIn < DateTime.UtcNow){
			if(!loadQuestInProgress){
				loadQuestInProgress = true;
				nextClanQuestCheck = DateTime.UtcNow.AddMinutes(clanInfoDelay);
				WWWForm loginForm = new WWWForm();
				System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
				string to_add = UnityEngine.Random.Range(45681,897641).ToString();
				loginForm.AddField("questId", to_add);					
				OnlineFeatures.appendHash(secretBuilder, to_add);	
				OnlineFeatures.Instance.sendStarter( 
					31, 
					loginForm, 
					secretBuilder,
					//function on success
					(string s, object o) => {
						// Success and failure both go to loadMissions. The success path passes 1
						// as the code argument, and loadMissions is itself the failure callback.
						clanQuestsData.loadMissions (s, 1, o);
					}, clanQuestsData.loadMissions, null);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Setting this flag also copies the last downloaded reset time into saved data and marks a
	/// save due; saveIfNeeded writes it later.
	/// </summary>
	public bool lastClanQuestToShow{
		get{
			return haveClanquestToShow;
		}
		set{
			haveClanquestToShow = value;
			clanData.lastShowMission = lastClanQuestDownloadedReset;
			needSave = true;
		}
	}
	protected bool haveClanquestToShow = false;
	protected DateTime lastClanQuestDownloadedReset = DateTime.MinValue;

	bool needSave = false;

	/// <summary>
	/// Saves only after lastClanQuestToShow was set, then clears the flag.
	/// </summary>
	public void saveIfNeeded(){
		if(needSave){
			needSave = false;
			Save();
		}
	}

	/// <summary>
	/// Runs on the same timing rules as loadClanQuestData, but only in a clan. It adds members'
	/// quest rewards to the pending totals and decides whether a finished quest result should be
	/// shown.
	/// </summary>
	public void getQuestResults(){
		if(nextQuestResultCheck < DateTime.UtcNow || clanQuestsData.resetIn > DateTime.MinValue && clanQuestsData.resetIn < DateTime.UtcNow){
			if(!loadQuestResultProgress && inClan){
				loadQuestResultProgress = true;
				nextQuestResultCheck = DateTime.UtcNow.AddMinutes(clanInfoDelay);
				WWWForm loginForm = new WWWForm();
				System.Text.StringBuilder secretBuilder = new System.Text.StringBuilder();
				string to_add = UnityEngine.Random.Range(45681,897641).ToString();
				loginForm.AddField("questId", to_add);					
				OnlineFeatures.appendHash(secretBuilder, to_add);	
				OnlineFeatures.Instance.sendStarter( 
					32, 
					loginForm, 
					secretBuilder,
					//function on success
					(string s, object o) => {
						loadQuestResultProgress = false;

						object dId = Json.decode(s);
						if (dId != null && dId is Dictionary<string,object>) {
							Dictionary<string, object> dIc = dId as Dictionary<string, object>;	


							clanQuestsData.setLastMissions(dIc);

							lastQuestCrystals = 0;
							if(dIc.ContainsKey("crystals") && dIc["crystals"] is long){
								lastQuestCrystals = (int)(long)dIc["crystals"];
							}
							bool save = false;
							int memberWithAllCompletedMissions = 0;

							if(dIc.ContainsKey("data") && dIc["data"] is List<object>){
								int coin_reward = 0;
								int crystal_reward = 0;
								List<object> members = dIc ["data"] as List<object>;
								for (int i = 0; i < members.Count; i++) {

									if (members [i] is Dictionary<string, object>) {
										var member = members [i] as Dictionary<string, object>;

										int qreward = 0;
										int qcrreward = 0;
										int qq= 0;
										// A member counts only if completedQuests, questRewards
										// and questRewardCrystals all parse. Then the quest count,
										// coins and crystals are summed over members.
										if (member.ContainsKey("completedQuests") && member["completedQuests"] is string && int.TryParse( member["completedQuests"] as string, out qq) && member.ContainsKey("questRewards") && member["questRewards"] is string && int.TryParse( member["questRewards"] as string, out qreward)
											&& member.ContainsKey("questRewardCrystals") && member["questRewardCrystals"] is string && int.TryParse( member["questRewardCrystals"] as string, out qcrreward)) {
											memberWithAllCompletedMissions+= qq;
											coin_reward += qreward;
											crystal_reward += qcrreward;
										}
									}
								}
								// Rewards are added to the pending totals, so they accumulate
								// across calls until claimed through missionReward.
								if(crystal_reward > 0 || coin_reward > 0){
									clanData.crystalToGainMission += crystal_reward;
									clanData.coinToGainMission += coin_reward;
									save = true;
								}
							}

							DateTime last_reset = DateTime.MinValue;
							// The reset time is parsed with invariant culture, independent of
							// device settings.
							if(dIc.ContainsKey("resetTime") && dIc["resetTime"] is string && DateTime.TryParse(dIc["resetTime"] as string, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out last_reset)){
								// Only a reset newer than the last handled one is considered, and
								// only with more than one member (lastMembers > 1).
								if(last_reset > clanData.lastShowMission){
									haveClanquestToShow =  clanQuestsData.lastMembers > 1 && memberWithAllCompletedMissions >=0;
								}
								// A result to show keeps its reset time until lastClanQuestToShow
								// is set. Otherwise the reset is recorded as handled at once,
								// which is what happens after the MaxValue set by setNotInClan.
								if(haveClanquestToShow){
									lastClanQuestDownloadedReset = last_reset;
								}else{
									clanData.lastShowMission = last_reset;
								}
								save = true;
							}
							if(save){
								Save();
							}
						}
					}, (string s, int n, object o) => {
					nextQuestResultCheck = DateTime.UtcNow.AddMinutes(clanInfoNotLoadDelay);
						loadQuestResultProgress = false;
					}, null);
			}
		}
	}

	#endregion
}
