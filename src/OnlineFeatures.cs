/*
 * Connects the game to a backend HTTP server and to Facebook and a platform social network (Game
 * Center or Play Games Services), and keeps the player's persistent online state in OnlineData.
 * Most server requests follow one path: build a WWWForm, pass each value through appendHash to
 * grow a value-plus-secret StringBuilder, then run sendToDBco as a coroutine. sendToDBco adds
 * myId, an MD5 of those pieces and the protocol version, posts the form, and routes the reply to
 * an ok or error callback. Awake rewrites the static secret and restores the server id. Start
 * creates the Facebook holder and social platform only when their allow flags are set. Timestamp
 * fields throttle repeated gift, friend and market requests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Prime31;
using System.Linq;

/// <summary>
/// OnlineFeatures singleton.
/// </summary>
public class OnlineFeatures : InGameSerializedSingleton<OnlineFeatures>
{

    /// <summary>
    /// Pairs a Facebook id with a social platform id for the same player; fbIdNum keeps the numeric
    /// form of fbId so it can be compared with numeric Facebook user ids in getAllNotUsedData.
    /// </summary>
    public class NetworkIdHolder
    {
        public string fbId;
        public string socialPlatformId;
        public long fbIdNum;

        public NetworkIdHolder(string fb, string sp)
        {
            fbId = fb;
            socialPlatformId = sp;
            // long.TryParse leaves fbIdNum at 0 when fb is null or not numeric, so a pair built
            // with fb "abc" has fbIdNum 0.
            long.TryParse(fb, out fbIdNum);
        }
    }

    /// <summary>
    /// An id string tagged with the network it came from; the friend-list builders in this class
    /// read only idString.
    /// </summary>
    public class FriendId
    {
        public string idString;
        public SocialNetworks network;

        public FriendId(string id, SocialNetworks n)
        {
            idString = id;
            network = n;
        }
    }

    /// <summary>
    /// Only failed is acted on here: isOnline returns false whenever onlineAvailable is failed,
    /// whatever the connection state.
    /// </summary>
    public enum OnlineFeturesAvailable
    {
        noCheck = 0,
        passed = 1,
        failed = 2,
    }

    public static class ActionType
    {
        public const int REQ_4_UNLOCK = 28;
    }

    /// <summary>
    /// These values key both OnlineData.myIds and socialNetworkFieldName; updateIds maps the same
    /// three values to the same field names with its own switch.
    /// </summary>
    public enum SocialNetworks
    {
        facebook = 0,
        gamecenter = 1,
        playgameservices = 2,
    }

    /// <summary>
    /// Gives the form and JSON field name for each network's id. askForId,
    /// addSocialPlatformFriends, askForScores, checkGifts and getDataForDict index it with
    /// socialPlatform.GetSocialNetwork(), so a new SocialNetworks value without an entry here makes
    /// those indexers throw KeyNotFoundException.
    /// </summary>
    public Dictionary<SocialNetworks, string> socialNetworkFieldName = new Dictionary<SocialNetworks, string>()
    {
        { SocialNetworks.facebook, "fbId" },
        { SocialNetworks.gamecenter, "gcId" },
        { SocialNetworks.playgameservices, "gpgsId" }
    };

    /// <summary>
    /// Sent as the "version" field with every request that goes through sendToDBco;
    /// validateInappRoutine does not send it.
    /// </summary>
    public const int myVersion = 3;
    public OnlineFeturesAvailable onlineAvailable = OnlineFeturesAvailable.noCheck;
    public bool allowFacebook = false;
    public bool allowSocialPlatform = false;
    /// <summary>
    /// Number of diamonds AddFbReward grants, and the number formatted into its dialog text.
    /// </summary>
    public const int rewardFBlogin = 15;
    /// <summary>
    /// Five minutes: the minimum interval between checkMyMarketItems requests and the flood window
    /// after a getFriendsAcceptInvite request.
    /// </summary>
    public static TimeSpan myItemsCheckRate = new TimeSpan(0, 5, 0);
    /// <summary>
    /// Read once during type initialization, so a later change to GAME_SERVER_URL has no effect.
    /// adress and validateAdress append to it directly, so the value needs its trailing slash.
    /// </summary>
    public static readonly string serverAdress = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8642/";
    /// <summary>
    /// Ends in "interface?" so callers form the request URL by appending "action=" and an action
    /// number, e.g. adress + "action=" + 8.
    /// </summary>
    public static readonly string adress = serverAdress + "interface?";
    public static readonly string validateAdress = serverAdress + "validation";
    /// <summary>
    /// Appended after every value by appendHash. Awake transforms the current value in place, so
    /// hashes use the transformed string. Because the field is static, each run of Awake applies
    /// the transform again to whatever value the field holds at that moment.
    /// </summary>
    public static string sec = "SECRET_SALT_PLACEHOLDER";

    /// <summary>
    /// Null until the SerializedObject setter assigns it. Most members here dereference it without
    /// a check, so they rely on that assignment having happened first.
    /// </summary>
    private OnlineData onlineData = null;

    /// <summary>
    /// Created in Start only when allowFacebook is true, and null otherwise; Facebook-related
    /// members check for null before using it.
    /// </summary>
    private FacebookHolder fbHolder;
    /// <summary>
    /// Created in Start only when allowSocialPlatform is true. loginToGC, getFacebookUserData-style
    /// direct calls and several null checks depend on this.
    /// </summary>
    public SocialPlatform socialPlatform;
    private bool fbFlurrySending;
    /// <summary>
    /// Stays at -1 until Start records Time.time.
    /// </summary>
    public float startTime = -1f;
    /// <summary>
    /// Raised by onSocialDataLoaded.
    /// </summary>
    public Action dataLoadedChange;
    public Action someFBchanged;
    public Action someSocialSitechanged;
    /// <summary>
    /// When false, isFBonline and isOnline report false whatever the real connection state;
    /// canLoadLDB and myName do not consult it.
    /// </summary>
    public bool useOnline = true;


    /// <summary>
    /// The persisted state, exchanged with the serialization base through SerializedObject. The
    /// constructor's defaults describe a player with no server id, no social ids and no accepted
    /// friends; EmptySerializedObject uses them.
    /// </summary>
    public class OnlineData
    {

        /// <summary>
        /// Server-assigned player id, meaningful only when isSet is true; sendToDBco and
        /// validateInappRoutine send it as "myId".
        /// </summary>
        public long myId;

        /// <summary>
        /// Set once a server id is known, either from askForId's reply or from GameSaver in Awake;
        /// askForId and updateIds branch on it.
        /// </summary>
        public bool isSet;
        /// <summary>
        /// Last known id on each network, written by setSocialId and read by askForId and
        /// updateIds.
        /// </summary>
        public SerializableDictionary<SocialNetworks, string> myIds;
        public int reminLevelLastShowed;

        public bool fbFlurrySended;
        /// <summary>
        /// Backing value for anyFBconnect.
        /// </summary>
        public bool anyFbConnect;
        public bool anyGamecenter;
        /// <summary>
        /// Set by appendFriendList and getFriendsAcceptInvite when a friend counts as having
        /// accepted an invitation; never cleared in this class.
        /// </summary>
        public bool anyFriendAcceptInvitation;
        /// <summary>
        /// Bit flags. Bit 0 (value 1) marks the Facebook login reward as granted, read by
        /// AddFbReward and gainedFBreward.
        /// </summary>
        public int rewardAdded;
        /// <summary>
        /// Facebook ids of accepted friends already spent by acceptFriendsToUnlock, or added by
        /// appendFriendList before any invite was sent. The methods here move an id between this
        /// list and FbUnusedIds rather than keep it in both.
        /// </summary>
        public SerializableList<long> FbUsedIds;
        /// <summary>
        /// Facebook ids of friends that accepted an invitation and can still be spent by
        /// acceptFriendsToUnlock; exposed live through acceptedFriendsIds.
        /// </summary>
        public SerializableList<long> FbUnusedIds;
        /// <summary>
        /// Backing value for the one-way anyFbInvite flag.
        /// </summary>
        public bool anyFbInvite;
        public OnlineData()
        {
            isSet = false;
            rewardAdded = 0;
            reminLevelLastShowed = 0;
            myIds = new SerializableDictionary<SocialNetworks, string>();
            fbFlurrySended = anyFbConnect = false;
            anyFriendAcceptInvitation = false;
            FbUnusedIds = new SerializableList<long>();
            FbUsedIds = new SerializableList<long>();
            anyFbInvite = false;

            anyGamecenter = false;
        }

    }


    /// <summary>
    /// One-way flag. The setter only ever turns it on and saves on that first transition; assigning
    /// false, or true again, does nothing.
    /// </summary>
    public bool anyFbInvite
    {
        get
        {
            return onlineData.anyFbInvite;
        }
        set
        {
            if (value && onlineData.anyFbInvite == false)
            {
                onlineData.anyFbInvite = true;
                Save();
            }
        }
    }

    /// <summary>
    /// Records Facebook friend ids not seen before. A new id goes to FbUnusedIds, counting as an
    /// accepted invitation, if the player has ever sent an invite; otherwise it goes to FbUsedIds,
    /// which acceptFriendsToUnlock does not draw from. Save, acceptedFriendsUpdated and the trophy
    /// check run once, and only when at least one id was new. For example, with anyFbInvite true
    /// and ids [5, 7] where 7 is already used, only 5 joins FbUnusedIds.
    /// </summary>
    public void appendFriendList(List<long> ids)
    {
        bool any = false;
        for (int i = 0; i < ids.Count; i++)
        {
            // Skips ids already in either list. This also makes a duplicate inside ids harmless,
            // because the first copy is added before the second is checked.
            if (!(onlineData.FbUsedIds.Contains(ids[i]) || onlineData.FbUnusedIds.Contains(ids[i])))
            {
                if (anyFbInvite)
                {
                    onlineData.FbUnusedIds.Add(ids[i]);
                    onlineData.anyFriendAcceptInvitation = true;
                }
                else
                {
                    onlineData.FbUsedIds.Add(ids[i]);
                }
                any = true;
            }
        }
        if (any)
        {
            Save();
            if (acceptedFriendsUpdated != null)
            {
                acceptedFriendsUpdated();
            }

            FunSingleton<TrophyManager>.Instance.checkTrophy(Trophy.FBfriendsInvite);
        }
    }

    /// <summary>
    /// Spends num accepted friends and saves. It returns false without changing anything when fewer
    /// than num are unused. Each id in forced that is unused is moved first, and every such id is
    /// moved even if that exceeds num. Any remaining count is then taken from the front of
    /// FbUnusedIds. For example, unused [1, 2, 3], forced [2] and num 2 move 2 and then 1, leaving
    /// unused [3].
    /// </summary>
    public bool acceptFriendsToUnlock(List<long> forced, int num)
    {
        if (onlineData.FbUnusedIds.Count < num)
        {
            return false;
        }
        int n = 0;
        for (int i = 0; i < forced.Count; i++)
        {
            if (onlineData.FbUnusedIds.Contains(forced[i]) && !onlineData.FbUsedIds.Contains(forced[i]))
            {
                n++;
                onlineData.FbUnusedIds.Remove(forced[i]);
                onlineData.FbUsedIds.Add(forced[i]);
            }
        }
        // Pops from the front each pass. An id found already in FbUsedIds is dropped from the
        // unused list without counting toward num.
        while (n < num)
        {
            long l = onlineData.FbUnusedIds[0];
            onlineData.FbUnusedIds.RemoveAt(0);
            if (!onlineData.FbUsedIds.Contains(l))
            {
                onlineData.FbUsedIds.Add(l);
                n++;
            }
        }
        Save();
        return true;
    }


    /// <summary>
    /// The setter saves only when the value changes, but the FacebookLogin trophy check runs on
    /// every assignment of true.
    /// </summary>
    public bool anyFBconnect
    {
        get
        {
            return onlineData.anyFbConnect;
        }

        set
        {
            if (onlineData.anyFbConnect != value)
            {
                onlineData.anyFbConnect = value;
                Save();
            }
            if (value)
            {
                FunSingleton<TrophyManager>.Instance.checkTrophy(Trophy.FacebookLogin);
            }
        }
    }

    /// <summary>
    /// Signs in only when the platform is Game Center. Expects socialPlatform to have been created
    /// in Start, since it is called without a null check.
    /// </summary>
    public void loginToGC()
    {
        if (socialPlatform.GetSocialNetwork() == SocialNetworks.gamecenter)
        {
            socialPlatform.SignIn();
        }
    }

    /// <summary>
    /// Runs base.Awake first, then rewrites the secret with four passes. Each pass shifts one
    /// character by an amount derived from the pass index i and a running counter n, and then
    /// advances n modulo the string length. The first pass (n 0, i 0) raises the character at index
    /// 1 by 2 and sets n to 3. The second pass therefore touches index 5 mod length and lowers it
    /// by 5.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        char[] c = sec.ToCharArray();
        int n = 0;
        for (int i = 0; i < 4; i++)
        {
            int index = (n + i + 1) % c.Length;
            c[index] = (char)(c[index] - (ushort)n * 2 + 2 - i);
            n = (n * 5 + i * 2 + 3) % c.Length;
        }
        sec = new string(c);

        // Adopts the id GameSaver reports only when the loaded data has none, so an id already in
        // onlineData wins. onlineData must be non-null by this point.
        long _id;
        if (GameSaver.haveOnlineId(out _id) && !onlineData.isSet)
        {
            onlineData.isSet = true;
            onlineData.myId = _id;
        }
    }

    /// <summary>
    /// Creates the Facebook holder and social platform according to the allow flags, initialises
    /// notifications (cancelling pending local ones) and Flurry, and records startTime. The allow
    /// flags are read only here, so changing them after Start neither creates nor removes a
    /// connection.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (allowFacebook)
        {
            fbHolder = new FacebookHolder(this);
        }

        if (allowSocialPlatform)
        {
            socialPlatform = SocialPlatform.Init(this);
            // This subscription pairs with the unsubscribe in OnDestroy, which happens before the
            // platform is destroyed.
            socialPlatform.onPlayerScoreRetrieved += onPlayerScoreRetrieved;
            SaveManager.Instance.PlatformInit();
        }

        NotificationsManager.Instance.Init();
        NotificationsManager.Instance.cancelLocalNotifications();

        FunSingleton<_FlurryManager>.Instance.InitFlurry();
        startTime = Time.time;
    }

    /// <summary>
    /// Releases the Facebook events, the score handler and the platform, then the notifications
    /// manager; each connection is touched only if Start created it.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (fbHolder != null)
        {
            fbHolder.dieEvents();
        }
        if (socialPlatform != null)
        {
            socialPlatform.onPlayerScoreRetrieved -= onPlayerScoreRetrieved;
            socialPlatform.Destroy();
        }

        NotificationsManager.Instance.Release();
    }

    /// <summary>
    /// Exposes the live OnlineData instance. Changes made through it skip the Save calls that this
    /// class's setters make.
    /// </summary>
    public OnlineData dataObject
    {
        get
        {
            return onlineData;
        }
    }

    /// <summary>
    /// Saves only when the stored level actually changes.
    /// </summary>
    public int remindLastShowedLevel
    {
        get
        {
            return onlineData.reminLevelLastShowed;
        }
        set
        {
            if (onlineData.reminLevelLastShowed != value)
            {
                onlineData.reminLevelLastShowed = value;
                Save();
            }
        }
    }

    /// <summary>
    /// Uses the Facebook name only once the holder is online and has loaded some data. It falls
    /// back to the platform name when the platform is online, and otherwise returns an empty
    /// string.
    /// </summary>
    public string myName
    {
        get
        {
            if (fbHolder != null && fbHolder.isOnline && fbHolder.isSomeLoaded)
            {
                return fbHolder.meData.name;
            }
            else
            {
                if (socialPlatform != null && socialPlatform.IsOnline())
                {
                    return socialPlatform.GetMyName();
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Tells the serialization base which type to deserialize the saved object into.
    /// </summary>
    public override Type SerializeType
    {
        get
        {
            return typeof(OnlineData);
        }
    }

    /// <summary>
    /// A null assignment is replaced by a fresh default OnlineData, so onlineData is non-null after
    /// any assignment through this setter.
    /// </summary>
    public override object SerializedObject
    {
        get
        {
            return onlineData;
        }
        set
        {
            if (value == null)
            {
                onlineData = (OnlineData)EmptySerializedObject;
            }
            else
            {
                onlineData = (OnlineData)value;
            }
        }
    }

    /// <summary>
    /// Builds a new default instance on every read; the setter ignores any assigned value.
    /// </summary>
    public override object EmptySerializedObject
    {
        get
        {
            return new OnlineData();
        }
        set
        {

        }
    }

    /// <summary>
    /// Asks Facebook first and the social platform only if Facebook did not match; an empty id
    /// skips its network. Returns false when neither connection exists.
    /// </summary>
    public bool isFriend(string fbId, string socialPlatformId)
    {
        bool isFriend = false;

        if (fbHolder != null)
        {
            if (!string.IsNullOrEmpty(fbId))
            {
                isFriend |= fbHolder.isFriend(fbId);
            }
        }

        if (!isFriend && socialPlatform != null)
        {
            if (!string.IsNullOrEmpty(socialPlatformId))
            {
                isFriend |= socialPlatform.IsFriend(socialPlatformId);
            }
        }

        return isFriend;
    }

    public void trySendFbFlurry(string meId)
    {
    }

    /// <summary>
    /// Grants the Facebook login reward at most once, tracked by bit 0 of rewardAdded. The flag is
    /// set and saved before the diamonds are added and the dialog is shown. Returns true only on
    /// the call that granted the reward, and false on every later call.
    /// </summary>
    public bool AddFbReward()
    {
        if ((onlineData.rewardAdded & 1) == 0)
        {
            onlineData.rewardAdded |= 1;
            Save();
            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, rewardFBlogin, true);
            DialogGui.Instance.showGainDialog(Language.Get("hurray"), string.Format(Language.Get("facebook_login_success_reward"), rewardFBlogin),
                Language.Get("OK"), SpecialInvetory.Instance.DiamondItem, null, null, Language.Get("facebook_login_success"), false, false);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Polls the server for gifts (action 49) at most once per five minutes, and only once the
    /// tutorial allows equipment; force resets the timestamp so the time check passes. The hashed
    /// field is a random number in [256, 795). Each returned entry becomes an EquipmentItemData,
    /// and the sender's name is resolved through getNameForPlayer. Items with a base item and
    /// acceptable effects go to addGift, all others to addNoGift.
    /// </summary>
    public void checkGifts(bool force = false)
    {
        if (force)
        {
            lastGiftChecked = DateTime.MinValue;
        }
        if (lastGiftChecked.AddMinutes(5.0) > DateTime.UtcNow || !InGameSerializedSingleton<TutorialProgressManager>.Instance.equipmentAllowed)
        {
            return;
        }
        // Set before the request is sent, so repeated calls are also throttled while the request
        // is in flight.
        lastGiftChecked = DateTime.UtcNow;
        WWWForm wf = new WWWForm();
        StringBuilder toHash = new StringBuilder();
        string forAppend = UnityEngine.Random.Range(256, 795).ToString();
        wf.AddField("lastGift", forAppend);
        appendHash(toHash, forAppend);
        sendStarter(49, wf, toHash, (string s, object o) =>
        {
            lastGiftChecked = DateTime.UtcNow;
            // Key under which the reply carries the sender's id on the current platform, taken
            // from socialNetworkFieldName.
            string snField = socialPlatform != null ? socialNetworkFieldName[socialPlatform.GetSocialNetwork()] : string.Empty;
            var k0 = Json.decode(s);
            if (k0 != null && k0 is Dictionary<string, object>)
            {
                Dictionary<string, object> Kontener = k0 as Dictionary<string, object>;
                if (Kontener.ContainsKey("data") && Kontener["data"] is List<object>)
                {
                    List<object> lista = Kontener["data"] as List<object>;
                    for (int i = 0; i < lista.Count; i++)
                    {
                        if (lista[i] is Dictionary<string, object>)
                        {
                            var slownik = lista[i] as Dictionary<string, object>;
                            var eq = EquipmentItemData.createFromJson(slownik, true, true);
                            if (eq != null)
                            {
                                string fbId = string.Empty;
                                string spId = string.Empty;
                                if (slownik.ContainsKey("fbId") && slownik["fbId"] is string)
                                {
                                    fbId = slownik["fbId"] as string;
                                }
                                if (slownik.ContainsKey(snField) && slownik[snField] is string)
                                {
                                    spId = slownik[snField] as string;
                                }

                                string nam = getNameForPlayer(fbId, spId, false);
                                // When neither network knows the sender and the player is in a
                                // clan, the name is matched by fbId or spId against clan members.
                                // The loop does not stop early, so the last matching member's name
                                // is used.
                                if (nam == ClanManager.noName && InGameSerializedSingleton<ClanManager>.Instance.inClan)
                                {
                                    var members = InGameSerializedSingleton<ClanManager>.Instance.clanMembers;
                                    for (int _it = 0; _it < members.Count; _it++)
                                    {
                                        if (members[_it].fbId == fbId && !string.IsNullOrEmpty(fbId) ||
                                            members[_it].spId == spId && !string.IsNullOrEmpty(spId))
                                        {
                                            nam = members[_it].getName;
                                        }
                                    }
                                }

                                if (eq.baseItem != null && eq.haveOKeffects)
                                {
                                    EquipmentInventory.Instance.addGift(eq, nam);
                                }
                                else
                                {
                                    EquipmentInventory.Instance.addNoGift(eq, nam);
                                }
                            }
                        }
                    }
                }
            }

        }, (string s, int n, object o) =>
        {
            // Backdating by three minutes under the five-minute gate lets a retry through two
            // minutes after a failure: a failure at time t sets t minus 3 minutes, so calls pass
            // from t plus 2 minutes.
            lastGiftChecked = DateTime.UtcNow.AddMinutes(-3.0);
        });
    }

    /// <summary>
    /// Blocks overlapping getFriendsToGift requests; cleared by both reply paths.
    /// </summary>
    public bool friendsToGiftAskInProgress = false;
    /// <summary>
    /// Reports whether the last finished getFriendsToGift request failed.
    /// </summary>
    public bool friendsToGiftError = false;
    public List<ClanManager.ClanMember> friendsToGift = new List<ClanManager.ClanMember>();
    /// <summary>
    /// Raised after each finished request with true on success and false on failure.
    /// </summary>
    public Action<bool> friendsToGiftChanged = null;
    DateTime lastFriendRefredsh = DateTime.MinValue;
    /// <summary>
    /// Returns true only when a request (action 47) was started. It refuses while one is in flight
    /// and, unless force is set, within five minutes of the last refresh. The request sends the
    /// real Facebook friend ids and real platform friend ids. On success friendsToGift is replaced
    /// by the clan members parsed from the reply.
    /// </summary>
    public bool getFriendsToGift(bool force)
    {
        if (friendsToGiftAskInProgress || (!force && lastFriendRefredsh.AddMinutes(5.0) > DateTime.UtcNow))
        {
            return false;
        }
        friendsToGiftAskInProgress = true;
        lastFriendRefredsh = DateTime.UtcNow;

        WWWForm wf = new WWWForm();
        StringBuilder toHash = new StringBuilder();
        {
            // adding friends
            StringBuilder sb = new StringBuilder();
            // Facebook ids go in one comma-separated field without quotes;
            // addSocialPlatformFriends then adds its own field and hash piece after this one.
            if (InGameSerializedSingleton<OnlineFeatures>.Instance.getFbFriends(true, sb))
            {
                wf.AddField("fbId", sb.ToString());
                appendHash(toHash, sb.ToString());
            }
            InGameSerializedSingleton<OnlineFeatures>.Instance.addSocialPlatformFriends(true, wf, toHash);
        }

        sendStarter(47, wf, toHash, (string s, object o) =>
        {
            // Cleared before parsing, so a reply that does not parse leaves the list empty but is
            // still reported as success.
            friendsToGift.Clear();
            var k0 = Json.decode(s);
            if (k0 != null && k0 is Dictionary<string, object>)
            {
                Dictionary<string, object> Kontener = k0 as Dictionary<string, object>;
                if (Kontener.ContainsKey("data") && Kontener["data"] is List<object>)
                {
                    List<object> lista = Kontener["data"] as List<object>;
                    for (int i = 0; i < lista.Count; i++)
                    {
                        if (lista[i] is Dictionary<string, object>)
                        {
                            var member = ClanManager.ClanMember.createFormParsedJSON(lista[i] as Dictionary<string, object>);
                            if (member != null)
                            {
                                friendsToGift.Add(member);
                            }
                        }
                    }
                }
            }
            friendsToGiftAskInProgress = false;
            friendsToGiftError = false;
            if (friendsToGiftChanged != null)
                friendsToGiftChanged(true);
        }, (string s, int n, object o) =>
        {
            // Backdated by four minutes so, under the five-minute gate, a non-forced retry is
            // allowed one minute after a failure.
            lastFriendRefredsh = DateTime.UtcNow.AddMinutes(-4.0);
            friendsToGiftAskInProgress = false;
            friendsToGiftError = true;
            if (friendsToGiftChanged != null)
                friendsToGiftChanged(false);
        });
        return true;
    }

    /// <summary>
    /// Resetting lastMyCheck clears the throttle, so the next checkMyMarketItems call (made right
    /// away when sendQuerry is true) sends at once if online.
    /// </summary>
    public void checkInventory(bool sendQuerry)
    {
        lastMyCheck = DateTime.MinValue;
        if (sendQuerry)
        {
            checkMyMarketItems();
        }
    }

    public bool isFBonline
    {
        get
        {
            // Needs useOnline, a Facebook holder and an online session; commonOpengraphAction and
            // trySendMission rely on this.
            return (useOnline && fbHolder != null && fbHolder.isOnline);
        }
    }

    public bool gainedFBreward
    {
        get
        {
            // Reads bit 0 of rewardAdded, the bit AddFbReward sets.
            return (onlineData.rewardAdded & 1) > 0;
        }
    }

    /// <summary>
    /// A failed availability check overrides everything. Otherwise the result needs useOnline and
    /// at least one of the two connections online.
    /// </summary>
    public bool isOnline
    {
        get
        {
            if (onlineAvailable == OnlineFeturesAvailable.failed)
            {
                return false;
            }
            else
            {
                return (useOnline && (fbHolder != null && fbHolder.isOnline || socialPlatform != null && socialPlatform.IsOnline()));
            }
        }
    }

    /// <summary>
    /// True when Facebook is online with some data loaded, or when the platform is online;
    /// useOnline and onlineAvailable are not consulted.
    /// </summary>
    public bool canLoadLDB
    {
        get
        {
            if (fbHolder != null && fbHolder.isOnline && fbHolder.isSomeLoaded)
            {
                return true;
            }
            else
            {
                if (socialPlatform != null && socialPlatform.IsOnline())
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void onSocialDataLoaded()
    {
        if (dataLoadedChange != null)
        {
            dataLoadedChange();
        }
    }

    /// <summary>
    /// Networks whose id changed and still needs to reach the server. updateIds sends and swaps it
    /// out, updateIdsFail puts failed entries back, and askForId clears it because its own request
    /// carries the current ids.
    /// </summary>
    Dictionary<SocialNetworks, bool> idChange = new Dictionary<SocialNetworks, bool>();

    /// <summary>
    /// Does nothing when the stored id already equals id. Otherwise it stores the id and flags the
    /// network in idChange. If a server id already exists, askForId returns true and updateIds
    /// sends the change. If not, askForId starts fetching an id and returns false, so updateIds is
    /// skipped. For example, a new Game Center id with isSet true sends action 3 with a gcId field.
    /// </summary>
    public void setSocialId(SocialNetworks socialNetwork, string id)
    {
        if (!(onlineData.myIds.ContainsKey(socialNetwork) && onlineData.myIds[socialNetwork] == id))
        {
            if (onlineData.myIds.ContainsKey(socialNetwork))
            {
                onlineData.myIds[socialNetwork] = id;
            }
            else
            {
                onlineData.myIds.Add(socialNetwork, id);
            }

            if (idChange.ContainsKey(socialNetwork))
            {
                idChange[socialNetwork] = true;
            }
            else
            {
                idChange.Add(socialNetwork, true);
            }

            if (askForId())
            {
                updateIds();
            }
        }
    }

    /// <summary>
    /// Logs out only when a Facebook holder exists and is online; otherwise nothing happens.
    /// </summary>
    public void tryLogoutFB(GameObject go)
    {
        if (fbHolder != null && fbHolder.isOnline)
        {
            fbHolder.logout();
        }
    }

    /// <summary>
    /// Starts a login only when a Facebook holder exists and is not yet online.
    /// </summary>
    public void tryLoginFB(GameObject go)
    {
        if (fbHolder != null && fbHolder.isOnline == false)
        {
            fbHolder.login();
        }
    }

    public bool canShowLogoutButton()
    {
        return fbHolder != null && fbHolder.isOnline;
    }

    public bool canShowLoginButton()
    {
        return fbHolder != null && !fbHolder.isOnline;
    }

    /// <summary>
    /// The Play Games buttons apply only when the platform is Play Games Services; a Game Center
    /// platform gets neither button from these checks.
    /// </summary>
    public bool canShowGpgsLoginButton()
    {
        return socialPlatform != null && socialPlatform.GetSocialNetwork() == SocialNetworks.playgameservices && !socialPlatform.IsOnline();
    }

    public bool canShowGpgsLogoutButton()
    {
        return socialPlatform != null && socialPlatform.GetSocialNetwork() == SocialNetworks.playgameservices && socialPlatform.IsOnline();
    }

    /// <summary>
    /// Unlike the button checks, this and tryLoginGPGS do not test the network type or online state
    /// before calling the platform.
    /// </summary>
    public void tryLogoutGpgs(GameObject go)
    {
        if (socialPlatform != null)
        {
            socialPlatform.SignOut();
        }
    }

    public void tryLoginGPGS(GameObject go)
    {
        if (socialPlatform != null)
        {
            socialPlatform.SignIn();
        }
    }


    /// <summary>
    /// This function adds string to build, and the secret is appended after it.
    /// </summary>
    /// <param name="build">input string builder</param>
    /// <param name="append">string whose first 20 chars will be added to builder to create HASH</param>
    public static void appendHash(StringBuilder build, string append)
    {
        // Values longer than 20 characters contribute only their first 20, so a 25-character id
        // list adds characters 0 to 19 to the hash while the form field still carries the whole
        // string. The hash input is value1 + sec + value2 + sec and so on, so the order of
        // appendHash calls determines the hash that is sent.
        if (append.Length > 20)
        {
            build.Append(append.Substring(0, 20));
        }
        else
        {
            build.Append(append);
        }
        build.Append(sec);
    }


    /// <summary>
    /// Generates MD5 from str.
    /// </summary>
    /// <returns>The md5 string.</returns>
    /// <param name="str">string from which you need hash.</param>
    public static string genHash(string str)
    {
        // Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two lowercase hex
        // digits, giving a 32-character string. For example, the byte 10 becomes "0a".
        byte[] bask = System.Text.Encoding.UTF8.GetBytes(str);
        System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] bs = x.ComputeHash(bask);
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        foreach (byte b in bs)
        {
            s.Append(b.ToString("x2"));
        }
        return s.ToString();
    }

    /// <summary>
    /// Requests action 8 with the item id as the only hashed value. Success is reported as code 1.
    /// Failure passes on sendToDBco's code: -1 for a transport error, or the number the server put
    /// before " - ". guId travels as checkObject and comes back as o.
    /// </summary>
    public void buyItem(string guId, Action<int, object> callback)
    {
        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();
        wf.AddField("itemId", guId);
        appendHash(toHash, guId);
        StartCoroutine(
            sendToDBco(adress + "action=" + 8, wf, toHash, (string s, object o) =>
            {
                callback(1, o);
            },
            (string s, int num, object o) =>
            {
                callback(num, o);
            }, guId)
        );
    }

    /// <summary>
    /// Sends action 48. Fields and hash pieces are added in this order: baseName, quality, each
    /// effect with its optional params, toId, durability, timeZone. Quality is formatted with
    /// InvariantCulture, so the text does not depend on the device locale. Effects are numbered
    /// from 1, giving effect1 and effect1params. effectsSubvalues must be at least as long as
    /// effects. The time zone is only the whole hours of the local UTC offset, so an offset of
    /// +5:30 sends "5".
    /// </summary>
    public void giftItem(EquipmentItemData eq, long friendId, Action<int, string, object> callback)
    {
        WWWForm wf = new WWWForm();
        StringBuilder toHash = new StringBuilder();
        string forHash = eq.baseItem.name;
        appendHash(toHash, forHash);
        wf.AddField("baseName", forHash);
        forHash = eq.myQuality.ToString(CultureInfo.InvariantCulture);
        appendHash(toHash, forHash);
        wf.AddField("quality", forHash);
        if (eq.effects != null)
        {
            for (int i = 0; i < eq.effects.Length; i++)
            {
                forHash = eq.effects[i].ToString();
                appendHash(toHash, forHash);
                wf.AddField("effect" + (i + 1).ToString(), forHash);
                // dodawanie efektow opcjonalnych

                if (eq.effectsSubvalues[i] != null)
                {
                    // An effect's params field is sent and hashed only when its subvalue is
                    // non-null, so the hash includes exactly the fields that are sent.
                    forHash = eq.effectsSubvalues[i].ToString();
                    appendHash(toHash, forHash);
                    wf.AddField("effect" + (i + 1).ToString() + "params", forHash);
                }
            }
        }

        forHash = friendId.ToString();
        appendHash(toHash, forHash);
        wf.AddField("toId", forHash);

        forHash = eq.Durability.ToString();
        appendHash(toHash, forHash);
        wf.AddField("durability", forHash);

        forHash = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours.ToString();
        appendHash(toHash, forHash);
        wf.AddField("timeZone", forHash);

        StartCoroutine(
            sendToDBco(adress + "action=" + 48, wf, toHash, (string s, object o) =>
            {
                callback(1, s, o);
            },
            (string s, int n, object o) =>
            {
                callback(n, s, o);
            }, eq)
        );
    }

    /// <summary>
    /// Sends action 7. The order is baseName, quality, cost, itemType (the category as its integer
    /// value), then effects as in giftItem; no recipient, durability or time zone is sent.
    /// </summary>
    public void sellItem(EquipmentItemData eq, int cost, Action<int, string, object> callback)
    {
        WWWForm wf = new WWWForm();
        StringBuilder toHash = new StringBuilder();
        string forHash = eq.baseItem.name;
        appendHash(toHash, forHash);
        wf.AddField("baseName", forHash);
        forHash = eq.myQuality.ToString(CultureInfo.InvariantCulture);
        appendHash(toHash, forHash);
        wf.AddField("quality", forHash);

        forHash = cost.ToString();
        appendHash(toHash, forHash);
        wf.AddField("cost", forHash);

        forHash = ((int)eq.Category).ToString();
        appendHash(toHash, forHash);
        wf.AddField("itemType", forHash);
        if (eq.effects != null)
        {
            for (int i = 0; i < eq.effects.Length; i++)
            {
                forHash = eq.effects[i].ToString();
                appendHash(toHash, forHash);
                wf.AddField("effect" + (i + 1).ToString(), forHash);
                // dodawanie efektow opcjonalnych

                if (eq.effectsSubvalues[i] != null)
                {
                    forHash = eq.effectsSubvalues[i].ToString();
                    appendHash(toHash, forHash);
                    wf.AddField("effect" + (i + 1).ToString() + "params", forHash);
                }
            }
        }
        StartCoroutine(
            sendToDBco(adress + "action=" + 7, wf, toHash, (string s, object o) =>
            {
                callback(1, s, o);
            },
            (string s, int n, object o) =>
            {
                callback(n, s, o);
            }, eq)
        );
    }

    /// <summary>
    /// Acts only once a server id exists; until then flagged changes stay in idChange. It sends
    /// every flagged network's id plus the chosen character and language as action 3. idChange is
    /// replaced by a fresh dictionary before sending, and the old one travels as checkObject so
    /// updateIdsFail can re-flag those networks. The success callback does nothing.
    /// </summary>
    public void updateIds()
    {
        if (dataObject.isSet)
        {
            WWWForm wf = new WWWForm();
            StringBuilder toHash = new StringBuilder();
            string forAppend;

            foreach (var kvpair in idChange)
            {
                if (kvpair.Value)
                {
                    // A flagged network always has an entry in myIds, because setSocialId stores
                    // the id before flagging the network.
                    forAppend = dataObject.myIds[kvpair.Key];
                    string field;
                    switch (kvpair.Key)
                    {
                        case SocialNetworks.facebook:
                            field = "fbId";
                            break;
                        case SocialNetworks.gamecenter:
                            field = "gcId";
                            break;
                        case SocialNetworks.playgameservices:
                            field = "gpgsId";
                            break;
                        default:
                            // An unknown network value still gets a field and a hash piece, under
                            // "abcError", and the error is logged.
                            field = "abcError";
                            Debug.LogError("NOT KNOW SOCIAL NETWORK " + kvpair.Key.ToString());
                            break;
                    }
                    wf.AddField(field, forAppend);
                    appendHash(toHash, forAppend);
                }
            }
            forAppend = ((int)Settings.Instance.minerChoosen).ToString();
            appendHash(toHash, forAppend);
            wf.AddField("charakter", forAppend);
            forAppend = Language.getLanguageToUse().ToString();
            appendHash(toHash, forAppend);
            wf.AddField("myLang", forAppend);
            Dictionary<SocialNetworks, bool> forCheck = idChange;
            idChange = new Dictionary<SocialNetworks, bool>();

            StartCoroutine(
                sendToDBco(adress + "action=" + 3, wf, toHash, (string s, object obj) => { },
                updateIdsFail, forCheck)
            );
        }
    }
    /// <summary>
    /// Merges a failed batch back into idChange, so the next updateIds resends those networks
    /// together with any that changed in the meantime.
    /// </summary>
    void updateIdsFail(string message, int num, object o)
    {
        if (o is Dictionary<SocialNetworks, bool>)
        {
            Dictionary<SocialNetworks, bool> kvs = o as Dictionary<SocialNetworks, bool>;
            foreach (var kvpair in kvs)
            {
                if (kvpair.Value)
                {
                    if (idChange.ContainsKey(kvpair.Key))
                    {
                        idChange[kvpair.Key] = true;
                    }
                    else
                    {
                        idChange.Add(kvpair.Key, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when a server id already exists and no request is in flight; in every
    /// other case it returns false, including right after starting a request. The request (action
    /// 1) carries a random value in [154648, 987987654) and the ids of whichever networks are
    /// online with a stored id; if neither is, nothing is sent. It is sent with idAsk true, so no
    /// myId field is added. A reply with a long "id" stores it, marks isSet, updates GameSaver's
    /// check object and saves.
    /// </summary>
    public bool askForId()
    {
        if (askIdInProgress)
        {
            return false;
        }
        if (onlineData.isSet)
        {
            return true;
        }

        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();
        string forAppend = UnityEngine.Random.Range(154648, 987987654).ToString();
        wf.AddField("random", forAppend);
        appendHash(toHash, forAppend);
        bool anyId = false;

        if (fbHolder != null && fbHolder.isOnline && onlineData.myIds.ContainsKey(SocialNetworks.facebook))
        {
            wf.AddField("fbId", onlineData.myIds[SocialNetworks.facebook]);
            appendHash(toHash, onlineData.myIds[SocialNetworks.facebook]);
            anyId = true;
        }

        // The facebook fallback is never used for a lookup, because the next condition requires
        // socialPlatform to be non-null.
        SocialNetworks sTemp = socialPlatform != null ? socialPlatform.GetSocialNetwork() : SocialNetworks.facebook;
        if (socialPlatform != null && socialPlatform.IsOnline() && onlineData.myIds.ContainsKey(sTemp))
        {
            wf.AddField(socialNetworkFieldName[sTemp], onlineData.myIds[sTemp]);
            appendHash(toHash, onlineData.myIds[sTemp]);
            anyId = true;
        }

        if (!anyId) { return false; }

        forAppend = ((int)Settings.Instance.minerChoosen).ToString();
        appendHash(toHash, forAppend);
        wf.AddField("charakter", forAppend);
        forAppend = Language.getLanguageToUse().ToString();
        appendHash(toHash, forAppend);
        wf.AddField("myLang", forAppend);

        // Pending id changes are dropped here, since this request carries the current ids of the
        // online networks.
        idChange.Clear();

        askIdInProgress = true;
        StartCoroutine(
            sendToDBco(adress + "action=" + 1, wf, toHash, (string s, object co) =>
            {
                var k0 = Json.decode(s);
                if (k0 != null && k0 is Dictionary<string, object>)
                {
                    var slownik = (Dictionary<string, object>)k0;
                    // The id is accepted only if Json.decode produced a long; any other reply
                    // leaves isSet unchanged, and askIdInProgress is still cleared below.
                    if (slownik.ContainsKey("id") && slownik["id"] is long)
                    {
                        onlineData.myId = (long)slownik["id"];
                        onlineData.isSet = true;
                        GameSaver.UpdateIcoudCheckObject();
                        Save();
                    }
                }
                askIdInProgress = false;
            },
            (string s, int n, object co) =>
            {
                askIdInProgress = false;
            }, null, true)
        );
        return false;
    }
    /// <summary>
    /// Guards askForId against overlapping requests; both reply paths clear it.
    /// </summary>
    bool askIdInProgress = false;


    /// <summary>
    /// Returns the live FbUnusedIds list, so callers see later changes and any change they make
    /// affects the saved data.
    /// </summary>
    public List<long> acceptedFriendsIds
    {
        get
        {
            return onlineData.FbUnusedIds;
        }
    }

    /// <summary>
    /// Earliest time the next getFriendsAcceptInvite request may be sent.
    /// </summary>
    DateTime getFriendsFloodControl = DateTime.MinValue;
    bool getFriendsAcceptInviteInProgress = false;

    /// <summary>
    /// Asks the Facebook holder to check friends, then requests action 27 with a random hashed
    /// value in [9654, 84621). Each reply row whose "ivitedFB" string parses as a number sets
    /// anyFriendAcceptInvitation and moves that id into FbUnusedIds. An id that was in FbUsedIds
    /// therefore returns to the unused list. Saves only when either list changed.
    /// </summary>
    public void getFriendsAcceptInvite()
    {


        // Both guards are set before sending, so calls during the request or within the flood
        // window return at once.
        if (getFriendsAcceptInviteInProgress || getFriendsFloodControl > DateTime.UtcNow)
        {
            return;
        }

        if (fbHolder != null && fbHolder.isOnline)
        {
            fbHolder.checkFriends();
        }

        string toAppend = UnityEngine.Random.Range(9654, 84621).ToString();
        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();
        wf.AddField("ids", toAppend);
        appendHash(toHash, toAppend);
        getFriendsAcceptInviteInProgress = true;
        // The next request is allowed myItemsCheckRate (five minutes) after this one; a failure
        // shortens this to 20 seconds.
        getFriendsFloodControl = DateTime.UtcNow.Add(myItemsCheckRate);

        sendStarter(27, wf, toHash, (string s, object o) =>
        {
            var k0 = Json.decode(s);
            if (k0 != null && k0 is Dictionary<string, object>)
            {
                Dictionary<string, object> Kontener = k0 as Dictionary<string, object>;
                bool changed = false;
                if (Kontener.ContainsKey("data") && Kontener["data"] is List<object>)
                {
                    List<object> lista = Kontener["data"] as List<object>;
                    for (int i = 0; i < lista.Count; i++)
                    {
                        if (lista[i] is Dictionary<string, object>)
                        {
                            Dictionary<string, object> row;
                            row = lista[i] as Dictionary<string, object>;
                            long fbIvited = 0;
                            if (row.ContainsKey("ivitedFB") && row["ivitedFB"] is string && Int64.TryParse(row["ivitedFB"] as string, out fbIvited))
                            {
                                onlineData.anyFriendAcceptInvitation = true;
                                if (onlineData.FbUsedIds.Contains(fbIvited))
                                {
                                    onlineData.FbUsedIds.Remove(fbIvited);
                                    changed = true;
                                }
                                if (!onlineData.FbUnusedIds.Contains(fbIvited))
                                {
                                    onlineData.FbUnusedIds.Add(fbIvited);
                                    changed = true;
                                }
                            }
                        }
                    }
                }
                if (changed)
                {
                    Save();
                }
            }
            // The event and the trophy check run after every successful reply, even when no id
            // changed.
            getFriendsAcceptInviteInProgress = false;
            if (acceptedFriendsUpdated != null)
            {
                acceptedFriendsUpdated();
            }
            FunSingleton<TrophyManager>.Instance.checkTrophy(Trophy.FBfriendsInvite);
        },
            (string s, int n, object o) =>
            {
                getFriendsFloodControl = DateTime.UtcNow.AddSeconds(20.0);
                getFriendsAcceptInviteInProgress = false;
            });
    }

    /// <summary>
    /// Raised by appendFriendList when new ids were added and after every successful
    /// getFriendsAcceptInvite reply.
    /// </summary>
    public Action acceptedFriendsUpdated = null;

    public bool anyFriendAcceptInvitation
    {
        get
        {
            return onlineData.anyFriendAcceptInvitation;
        }
    }


    /// <summary>
    /// Ask the for items current server has.
    /// </summary>
    /// <param name="myLevel">My level.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="itemStrblds">Item strblds. StringBuild that return item id (no need to encode in JSON list of objects).</param>
    public void askForItems(int myLevel, Action<string> callback, List<StringBuilder> itemStrblds)
    {
        // Calls back with null at once when offline. Otherwise it requests action 6 with myLevel
        // and a fixed allowedEffects value. Success passes the raw reply text, and failure passes
        // null.
        if (isOnline == false)
        {
            callback(null);
            return;
        }
        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();
        string forAppend = myLevel.ToString();
        wf.AddField("myLevel", forAppend);
        appendHash(toHash, forAppend);
        forAppend = 38.ToString();
        wf.AddField("allowedEffects", forAppend);
        appendHash(toHash, forAppend);
        if (itemStrblds != null)
        {
            for (int i = 0; i < itemStrblds.Count; i++)
            {
                forAppend = itemStrblds[i].ToString();
                // Builders with at most one character are skipped, but the field name keeps the
                // list index, so builders ["", "12,14"] produce only denyId1.
                if (forAppend.Length > 1)
                {
                    wf.AddField("denyId" + i, forAppend);
                    appendHash(toHash, forAppend);
                }
            }
        }

        StartCoroutine(
            sendToDBco(adress + "action=" + 6, wf, toHash, (string s, object o) =>
            {
                callback(s);
            },
            (string s, int n, object o) =>
            {
                callback(null);
            })
        );
    }

    /// <summary>
    /// scoreSum is lastScore.score, clamped at zero, plus every unsynced score whatever its age or
    /// sign. The scores field lists only scores gained in the last seven days as "score;time|".
    /// lastScore is sent unclamped. For example, lastScore -5 with unsynced 10 (recent) and 20
    /// (older than seven days) sends scoreSum "30", scores with only the 10 entry, and lastScore
    /// "-5". Both callbacks receive lastScore as the object.
    /// </summary>
    public void synchronizedLastScore(SerializableList<ScoreManager.NotSyncScore> scores, ScoreManager.NotSyncScore lastScore, Action<int, string, object> callback)
    {
        int newSum = lastScore.score;
        if (lastScore.score < 0)
        {
            newSum = 0;
        }

        StringBuilder scoreLongString = new StringBuilder();
        for (int i = 0; i < scores.Count; ++i)
        {
            newSum += scores[i].score;

            if (scores[i].gainedTime.AddDays(7) >= DateTime.UtcNow)
            {
                // The time uses InvariantCulture formatting, so the text does not depend on the
                // device locale.
                scoreLongString.AppendFormat("{0};{1}|", scores[i].score, scores[i].gainedTime.ToString(CultureInfo.InvariantCulture));
            }
        }

        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();

        string forAppend = newSum.ToString();
        wf.AddField("scoreSum", forAppend);
        appendHash(toHash, forAppend);

        forAppend = scoreLongString.ToString();
        wf.AddField("scores", forAppend);
        appendHash(toHash, forAppend);

        forAppend = lastScore.score.ToString();
        wf.AddField("lastScore", forAppend);
        appendHash(toHash, forAppend);

        sendStarter(19, wf, toHash, (string s, object o) =>
        {
            callback(1, s, lastScore);
        },
        (string s, int n, object o) =>
        {
            callback(n, s, lastScore);
        }, lastScore);
    }

    /// <summary>
    /// When offline it reports "9 - not online" with a null object and sends nothing. That text has
    /// the same "code - message" shape that sendToDBco parses. The request is action 5 with score,
    /// mineId and heroic as "1" or "0". Both paths pass a null object, so callers tell them apart
    /// by the text.
    /// </summary>
    public void insetScore(int mineId, int score, bool heroic, Action<string, object> inserted)
    {
        if (!isOnline)
        {
            inserted("9 - not online", null);
            return;
        }
        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();
        string forAppend = score.ToString();
        wf.AddField("score", forAppend);
        appendHash(toHash, forAppend);
        forAppend = mineId.ToString();
        wf.AddField("mineId", forAppend);
        appendHash(toHash, forAppend);
        forAppend = heroic ? "1" : "0";
        wf.AddField("heroic", forAppend);
        appendHash(toHash, forAppend);
        StartCoroutine(
            sendToDBco(adress + "action=" + 5, wf, toHash, inserted,
            (string s, int n, object o) =>
            {
                inserted(s, null);
            })
        );
    }

    /// <summary>
    /// Runs sendToDBco for the given action number; withoutID is passed as idAsk, so true omits the
    /// myId field.
    /// </summary>
    public void sendStarter(int action, WWWForm form, StringBuilder forHash, Action<string, object> okCallback = null, Action<string, int, object> errorCallback = null, object checkObject = null, bool withoutID = false)
    {
        StartCoroutine(sendToDBco(adress + "action=" + action, form, forHash, okCallback, errorCallback, checkObject, withoutID));
    }

    public void validateInapp(WWWForm form, Action<int, string, string, string> callback, string bundle, string transactionIdentifier)
    {

        StartCoroutine(validateInappRoutine(form, callback, bundle, transactionIdentifier));
    }

    /// <summary>
    /// Splits a reply of the form "&lt;code&gt; - &lt;message&gt;". The number before the first '-'
    /// is parsed after trailing spaces are trimmed, and the message after the dash has its leading
    /// spaces skipped. A prefix that is not a number gives -2; a missing dash or a dash at index 0
    /// gives -3. For a negative result or a missing dash, the callback receives the whole text.
    /// Example: "2 - ok" gives code 2 and message "ok".
    /// </summary>
    public void parseValildationResult(string result, Action<int, string, string, string> callback, string bundle, string transactionIdentifier)
    {
        int webResult = 0;
        int split = result.IndexOf('-');
        int length = split - 1;
        // For "12  - x", split is 4 and length starts at 3; the loop trims back to index 1, so
        // "12" is parsed. With no dash, split is -1 and length -2, which leads to -3.
        while (length > 0 && result[length] == ' ') { length--; }
        if (length >= 0)
        {
            if (!Int32.TryParse(result.Substring(0, length + 1), out webResult))
            {
                webResult = -2;
            }
        }
        else
        {
            webResult = -3;
        }

        if (webResult < 0 || split < 0)
        {
            callback(webResult, result, bundle, transactionIdentifier);
        }
        else
        {
            // Moves past the dash and any spaces. If nothing follows, as in "4 -", the message is
            // the empty string.
            split++;
            while (result.Length > split && result[split] == ' ') { split++; }
            if (split < result.Length)
            {
                callback(webResult, result.Substring(split), bundle, transactionIdentifier);
            }
            else
            {
                callback(webResult, string.Empty, bundle, transactionIdentifier);
            }
        }
    }

    /// <summary>
    /// Posts to validateAdress with myId when known, but without the hash and version fields that
    /// sendToDBco adds. A transport error reports -1 with an empty message; any other reply goes
    /// through parseValildationResult.
    /// </summary>
    private IEnumerator validateInappRoutine(WWWForm form, Action<int, string, string, string> callback, string bundle, string transactionIdentifier)
    {
        if (onlineData.isSet)
        {
            form.AddField("myId", onlineData.myId.ToString());
        }

        using (WWW www = new WWW(validateAdress, form))
        {
            yield return www;
            if (www.error != null && www.error.Length > 0)
            {
                callback(-1, string.Empty, bundle, transactionIdentifier);
            }
            else
            {
                parseValildationResult(www.text, callback, bundle, transactionIdentifier);
            }
        }
    }

    /// <summary>
    /// Adds myId unless idAsk is set or no id is known, then the MD5 of forHash and the version.
    /// Unity runs a started coroutine up to its first yield at once, so the hash is fixed when
    /// StartCoroutine is called and later appendHash calls are not included. A transport error
    /// gives code -1 with the error text. A body starting with '{' counts as success. Any other
    /// body is parsed as "code - message", and only code 1 counts as success. For example, "3 - no
    /// funds" calls errorCallback with the full text and 3.
    /// </summary>
    public IEnumerator sendToDBco(string adres, WWWForm form, StringBuilder forHash, Action<string, object> okCallback = null, Action<string, int, object> errorCallback = null, object checkObject = null, bool idAsk = false)
    {
        if (onlineData.isSet && !idAsk)
        {
            form.AddField("myId", onlineData.myId.ToString());
        }
        form.AddField("hash", genHash(forHash.ToString()));
        form.AddField("version", myVersion.ToString());

        using (WWW www = new WWW(adres, form))
        {
            yield return www;
            bool failed = www.error != null && www.error.Length > 0;
            string text = failed ? www.error : www.text;
            int code = failed ? -1 : 1;
            // The parse callback runs synchronously and only captures the code; the text handed on
            // is still the whole body.
            if (!failed && !text.StartsWith("{"))
            {
                parseValildationResult(text, (n, s, b, t) => code = n, null, null);
            }
            if (code == 1)
            {
                // Both callbacks are optional; when one is missing, that outcome is dropped
                // silently.
                if (okCallback != null) okCallback(text, checkObject);
            }
            else if (errorCallback != null)
            {
                errorCallback(text, code, checkObject);
            }
        }
    }

    /// <summary>
    /// Prefers the Facebook image URL when the holder is online with its own data loaded, then the
    /// platform photo when online, and otherwise returns an empty string.
    /// </summary>
    public string getMyFotoPath()
    {
        if (fbHolder != null && fbHolder.isOnline && fbHolder.meData != null)
        {
            return fbHolder.meData.imgURL;
        }
        if (socialPlatform != null && socialPlatform.IsOnline())
        {
            return socialPlatform.GetMyFoto();
        }
        return string.Empty;
    }

    /// <summary>
    /// An id that is empty or not numeric becomes -1 before the search.
    /// </summary>
    public void getFotoPath(string fbId, string socialPlatformId, out string fotoPath)
    {
        long fb = -1;
        if (!Int64.TryParse(fbId, out fb))
        {
            fb = -1;
        }
        getFotoPath(fb, socialPlatformId, out fotoPath);
    }

    /// <summary>
    /// Searches Facebook friends, then Facebook non-friends, then platform friends, then platform
    /// non-friends, and the first match ends the search. A platform match without a profile photo
    /// still ends the search and leaves fotoPath empty; when nothing matches, fotoPath stays empty.
    /// </summary>
    public void getFotoPath(long fbId, string socialPlatformId, out string fotoPath)
    {
        fotoPath = string.Empty;
        if (fbHolder != null)
        {
            if (fbHolder.friendsData != null && fbHolder.friendsData.data != null)
            {
                for (int j = 0; j < fbHolder.friendsData.data.Count; ++j)
                {
                    if (fbId == fbHolder.friendsData.data[j].userId)
                    {
                        fotoPath = fbHolder.friendsData.data[j].imgURL;
                        return;
                    }
                }
            }
            if (fbHolder.noFriends != null)
            {
                for (int j = 0; j < fbHolder.noFriends.Count; ++j)
                {
                    if (fbId == fbHolder.noFriends[j].userId)
                    {
                        fotoPath = fbHolder.noFriends[j].imgURL;
                        return;
                    }
                }
            }
        }
        if (socialPlatform != null)
        {
            if (socialPlatform.friends != null)
            {
                for (int j = 0; j < socialPlatform.friends.Count; ++j)
                {
                    if (socialPlatform.friends[j].playerId == socialPlatformId)
                    {
                        if (socialPlatform.friends[j].HasProfilePhoto())
                        {
                            fotoPath = socialPlatform.friends[j].GetProfilePhotoPath();
                        }
                        return;
                    }
                }
            }
            if (socialPlatform.noFriends != null)
            {
                for (int j = 0; j < socialPlatform.noFriends.Count; ++j)
                {
                    if (socialPlatform.noFriends[j].playerId == socialPlatformId)
                    {
                        if (socialPlatform.noFriends[j].HasProfilePhoto())
                        {
                            fotoPath = socialPlatform.noFriends[j].GetProfilePhotoPath();
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds placeholder leaderboard entries with score -2 for friends, and for clan mates among
    /// non-friends, who are not already on the board. Each Facebook person added also puts their
    /// linked platform id from gcFbIdPairs into usedIds, so the same person is not added again from
    /// the platform lists. usedIds is the caller's list and grows as a result.
    /// </summary>
    public List<LeaderBoardData> getAllNotUsedData(List<long> fbIds, List<string> usedIds)
    {
        List<LeaderBoardData> rt = new List<LeaderBoardData>();

        if (fbHolder != null)
        {
            if (fbHolder.friendsData != null && fbHolder.friendsData.data != null)
            {
                for (int i = 0; i < fbHolder.friendsData.data.Count; ++i)
                {
                    if (!fbIds.Contains(fbHolder.friendsData.data[i].userId))
                    {
                        LeaderBoardData ld = ScriptableObject.CreateInstance<LeaderBoardData>();
                        ld.playerName = fbHolder.friendsData.data[i].name;
                        ld.photoPath = fbHolder.friendsData.data[i].imgURL;
                        ld.score = -2;
                        rt.Add(ld);

                        // gcFbIdPairs is filled by getNameForPlayer, so the link is found only for
                        // players whose two ids were seen together there.
                        NetworkIdHolder nih = gcFbIdPairs.Find(o => o.fbIdNum == fbHolder.friendsData.data[i].userId && o.socialPlatformId != null);

                        if (nih != null)
                        {
                            usedIds.Add(nih.socialPlatformId);
                        }
                    }
                }
            }
            if (fbHolder.noFriends != null)
            {
                for (int i = 0; i < fbHolder.noFriends.Count; ++i)
                {
                    if (fbHolder.noFriends[i].clanMate)
                    {
                        if (!fbIds.Contains(fbHolder.noFriends[i].userId))
                        {
                            LeaderBoardData ld = ScriptableObject.CreateInstance<LeaderBoardData>();
                            ld.playerName = fbHolder.noFriends[i].name;
                            ld.photoPath = fbHolder.noFriends[i].imgURL;
                            ld.score = -2;
                            rt.Add(ld);

                            NetworkIdHolder nih = gcFbIdPairs.Find(o => o.fbIdNum == fbHolder.noFriends[i].userId && o.socialPlatformId != null);

                            if (nih != null)
                            {
                                usedIds.Add(nih.socialPlatformId);
                            }
                        }
                    }
                }
            }
        }
        if (socialPlatform != null)
        {
            if (socialPlatform.friends != null)
            {
                for (int i = 0; i < socialPlatform.friends.Count; i++)
                {
                    if (!usedIds.Contains(socialPlatform.friends[i].playerId))
                    {
                        LeaderBoardData l = ScriptableObject.CreateInstance<LeaderBoardData>();
                        l.playerName = socialPlatform.friends[i].GetDisplayName();
                        if (socialPlatform.friends[i].HasProfilePhoto())
                        {
                            l.photoPath = socialPlatform.friends[i].GetProfilePhotoPath();
                        }
                        else
                        {
                            l.photoPath = string.Empty;
                        }
                        l.score = -2;
                        rt.Add(l);
                    }
                }
            }
            if (socialPlatform.noFriends != null)
            {
                for (int i = 0; i < socialPlatform.noFriends.Count; i++)
                {
                    if (socialPlatform.noFriends[i].clanMate && !usedIds.Contains(socialPlatform.noFriends[i].playerId))
                    {
                        LeaderBoardData l = ScriptableObject.CreateInstance<LeaderBoardData>();
                        l.playerName = socialPlatform.noFriends[i].GetDisplayName();
                        if (socialPlatform.noFriends[i].HasProfilePhoto())
                        {
                            l.photoPath = socialPlatform.noFriends[i].GetProfilePhotoPath();
                        }
                        else
                        {
                            l.photoPath = string.Empty;
                        }
                        l.score = -2;
                        rt.Add(l);
                    }
                }
            }
        }

        return rt;
    }

    /// <summary>
    /// Returns null for the player's own entry, detected when "Id" equals myId. Numeric fields
    /// arrive as strings and keep -1 when missing or unparsable. The name and photo from the reply
    /// are overridden by platform friend data, and then by Facebook data, so Facebook wins when
    /// both know the player.
    /// </summary>
    public MineManager.FriendsMineData getFriendsDataForDict(Dictionary<string, object> playerDict)
    {
        int _selectedMine = -1;
        int _mineIndex = -1;
        int _depth = -1;
        string _name = ClanManager.noName;
        string _fbId = string.Empty;
        string _gcId = string.Empty;
        string _gpgsId = string.Empty;
        string _photoPath = string.Empty;

        long id = -1;
        if (playerDict.ContainsKey("Id") && playerDict["Id"] is string && Int64.TryParse(playerDict["Id"] as string, out id) && id == onlineData.myId)
        {
            return null;
        }

        if (playerDict.ContainsKey("name") && playerDict["name"] is string && (playerDict["name"] as string).Length > 0)
        {
            _name = playerDict["name"] as string;
        }
        if (playerDict.ContainsKey("fbId") && playerDict["fbId"] is string)
        {
            _fbId = playerDict["fbId"] as string;
        }
        if (playerDict.ContainsKey("gcId") && playerDict["gcId"] is string)
        {
            _gcId = playerDict["gcId"] as string;
        }

        if (playerDict.ContainsKey("gpgsId") && playerDict["gpgsId"] is string)
        {
            _gpgsId = playerDict["gpgsId"] as string;
        }

        if (playerDict.ContainsKey("selectedMine") && playerDict["selectedMine"] is string && (playerDict["selectedMine"] as string).Length > 0)
        {
            if (!Int32.TryParse(playerDict["selectedMine"] as string, out _selectedMine))
            {
                _selectedMine = -1;
            }
        }
        if (playerDict.ContainsKey("mineId") && playerDict["mineId"] is string && (playerDict["mineId"] as string).Length > 0 &&
            playerDict.ContainsKey("depth") && playerDict["depth"] is string && (playerDict["depth"] as string).Length > 0)
        {
            // mineId and depth are kept only as a pair: with mineId "3" and depth "x", the first
            // TryParse sets 3 and the reset puts both back to -1.
            if (!(Int32.TryParse(playerDict["mineId"] as string, out _mineIndex) && Int32.TryParse(playerDict["depth"] as string, out _depth)))
            {
                _depth = -1;
                _mineIndex = -1;
            }
        }

        if (socialPlatform != null)
        {
            if (_gcId.Length > 0 || _gpgsId.Length > 0)
            {
                SocialPlatformPlayer player = socialPlatform.GetFriendById( _gcId, _gpgsId);
                if (player != null)
                {
                    if (player.HasProfilePhoto())
                    {
                        _photoPath = player.GetProfilePhotoPath();
                    }
                    if (player.GetDisplayName() != ClanManager.noName)
                    {
                        _name = player.GetDisplayName();
                    }

                }
            }
        }

        // A Facebook name replaces the current one only when it is not noName, and a photo only
        // when its URL is non-empty.
        if (fbHolder != null)
        {
            if (_fbId.Length > 0)
            {
                var fbData = fbHolder.getFBfriendData(_fbId);

                if (fbData != null)
                {
                    if (fbData.name != ClanManager.noName)
                    {
                        _name = fbData.name;
                    }
                    if (fbData.imgURL.Length > 0)
                    {
                        _photoPath = fbData.imgURL;
                    }
                }
            }
        }

        return new MineManager.FriendsMineData(_name, _selectedMine, _mineIndex, _depth, _fbId, _gcId, _photoPath);
    }
    /// <summary>
    /// Expects a "score" key: a missing key throws, while a non-string or non-numeric value gives
    /// -1. isHeroic accepts Boolean.TryParse text such as "True" or "false", and anything else
    /// gives false. The player's own entry returns null. The Facebook lookup is tried first, then
    /// the platform lookup, and null is returned when neither finds the player.
    /// </summary>
    public LeaderBoardData getDataForDict(Dictionary<string, object> playerDict)
    {
        int score = -1;
        if (!int.TryParse(playerDict["score"] as string, out score))
        {
            score = -1;
        }
        bool isHeroic = false;
        if (!playerDict.ContainsKey("isHeroic") || !(playerDict["isHeroic"] is string) || !Boolean.TryParse((string)playerDict["isHeroic"], out isHeroic))
        {
            isHeroic = false;
        }
        long id = -1;
        if (playerDict.ContainsKey("Id") && playerDict["Id"] is string && Int64.TryParse(playerDict["Id"] as string, out id) && id == onlineData.myId)
        {
            return null;
        }

        string snFieldName = socialPlatform != null ? socialNetworkFieldName[socialPlatform.GetSocialNetwork()] : string.Empty;

        if (playerDict.ContainsKey("fbId") && fbHolder != null)
        {
            LeaderBoardData l = fbHolder.getDataById(playerDict["fbId"] as string);
            if (l != null)
            {
                l.score = score;
                l.isHeroic = isHeroic;
                // Copies the platform id from the reply. The name falls back first to the platform
                // name for that id, then to the reply's "name" field.
                if (playerDict.ContainsKey(snFieldName))
                    l.socialNetworkId = playerDict[snFieldName] as string;
                if (l.playerName == ClanManager.noName && socialPlatform != null)
                {
                    l.playerName = socialPlatform.GetNameForId(l.socialNetworkId);
                }
                if (l.playerName == ClanManager.noName && playerDict.ContainsKey("name") && playerDict["name"] is string && (playerDict["name"] as string).Length > 0)
                {
                    l.playerName = playerDict["name"] as string;
                }
                return l;
            }
        }
        if (socialPlatform != null)
        {
            LeaderBoardData l = (socialPlatform.GetLeaderboardDataById(playerDict));
            if (l != null)
            {
                l.score = score;
                l.isHeroic = isHeroic;
                if (l.playerName == ClanManager.noName && playerDict.ContainsKey("name") && playerDict["name"] is string && (playerDict["name"] as string).Length > 0)
                {
                    l.playerName = playerDict["name"] as string;
                }
                return l;
            }
        }
        return null;
    }

    /// <summary>
    /// Calls the holder without a null check, so it needs allowFacebook to have been true in Start.
    /// </summary>
    public LeaderBoardData getFacebookUserData(long id)
    {
        return (fbHolder.getDataById(id));
    }

    /// <summary>
    /// Links between Facebook and platform ids, learned by getNameForPlayer and read by
    /// getAllNotUsedData.
    /// </summary>
    public List<NetworkIdHolder> gcFbIdPairs = new List<NetworkIdHolder>();

    /// <summary>
    /// When both ids are given, the first pair matching either id is overwritten with both, or a
    /// new pair is added. The name comes from Facebook if it knows the id. Otherwise the platform's
    /// answer for spId is returned even if that is noName. With no usable id, the result is noName.
    /// </summary>
    public string getNameForPlayer(string fbId, string spId, bool clanMate)
    {
        if (!string.IsNullOrEmpty(fbId) && !string.IsNullOrEmpty(spId))
        {
            int index = gcFbIdPairs.FindIndex(o => o.fbId == fbId || o.socialPlatformId == spId);
            if (index >= 0)
            {
                gcFbIdPairs[index].fbId = fbId;
                long.TryParse(fbId, out gcFbIdPairs[index].fbIdNum);
                gcFbIdPairs[index].socialPlatformId = spId;
            }
            else
            {
                gcFbIdPairs.Add(new NetworkIdHolder(fbId, spId));
            }
        }
        if (fbHolder != null)
        {
            if (!(String.IsNullOrEmpty(fbId)))
            {
                string result = fbHolder.getNameForId(fbId, clanMate);
                if (result != ClanManager.noName)
                {
                    return result;
                }
            }
        }
        if (socialPlatform != null)
        {
            if (!(String.IsNullOrEmpty(spId)))
            {
                return socialPlatform.GetNameForId(spId, clanMate);
            }
        }

        return ClanManager.noName;
    }

    /// <summary>
    /// Requests action 25. Facebook ids are joined by ", " without quotes, while platform ids are
    /// each wrapped in single quotes, as in 'a1', 'b2'. Platform ids always go under "gcIds" here,
    /// whatever the network, unlike askForScores. A list with no ids adds neither a field nor a
    /// hash piece.
    /// </summary>
    public void askForFriendsProgress(Action<bool, string> callback)
    {
        StringBuilder socialIdsString = null;
        if (fbHolder != null)
        {

            var fbIds = fbHolder.getFriendsIds(false);
            if (fbIds.Count > 0)
            {
                socialIdsString = new StringBuilder();
                for (int i = 0; i < fbIds.Count; i++)
                {
                    if (i != 0)
                    {
                        socialIdsString.Append(", ");
                    }
                    // no need for escaping ' '
                    socialIdsString.Append(fbIds[i].idString);
                }
            }
        }
        StringBuilder socialIdsString2 = null;
        if (socialPlatform != null)
        {
            var gcIds = socialPlatform.GetFriendsIds(false);
            if (gcIds.Count > 0)
            {
                socialIdsString2 = new StringBuilder();
                for (int i = 0; i < gcIds.Count; i++)
                {
                    if (i != 0)
                    {
                        socialIdsString2.Append(", ");
                    }
                    // need for escaping ' for string
                    socialIdsString2.Append("'");
                    socialIdsString2.Append(gcIds[i].idString);
                    socialIdsString2.Append("'");
                }
            }
        }

        StringBuilder toHash = new StringBuilder();
        WWWForm wf = new WWWForm();
        if (socialIdsString != null)
        {
            wf.AddField("fbIds", socialIdsString.ToString());
            appendHash(toHash, socialIdsString.ToString());
        }
        if (socialIdsString2 != null)
        {
            wf.AddField("gcIds", socialIdsString2.ToString());
            appendHash(toHash, socialIdsString2.ToString());
        }

        StartCoroutine(
            sendToDBco(adress + "action=" + 25, wf, toHash, (string s, object o) => {
                callback(true, s);
            },
            (string s, int i, object o) =>
            {
                callback(false, s);
            }));
    }

    /// <summary>
    /// Requests action 4. The mineId comes first, then Facebook ids unquoted under "fbId", then
    /// quoted platform ids under the network's field name, in the same order in the hash. On
    /// failure the callback receives an empty string, with mine.name as the object on both paths.
    /// </summary>
    public void askForScores(DataForMine mine, Action<string, object> callback)
    {
        StringBuilder toHash = new StringBuilder();
        StringBuilder fbIdsString = null;
        if (fbHolder != null)
        {

            var fbIds = fbHolder.getFriendsIds(false);
            if (fbIds.Count > 0)
            {
                fbIdsString = new StringBuilder();
                for (int i = 0; i < fbIds.Count; i++)
                {
                    if (i != 0)
                    {
                        fbIdsString.Append(", ");
                    }
                    fbIdsString.Append(fbIds[i].idString);
                }
            }
        }

        StringBuilder socialPlatformString = null;
        if (socialPlatform != null)
        {
            var spIds = socialPlatform.GetFriendsIds(false);
            if (spIds.Count > 0)
            {
                socialPlatformString = new StringBuilder();
                for (int i = 0; i < spIds.Count; i++)
                {
                    if (i != 0)
                    {
                        socialPlatformString.Append(", ");
                    }
                    socialPlatformString.Append("'");
                    socialPlatformString.Append(spIds[i].idString);
                    socialPlatformString.Append("'");
                }
            }
        }

        WWWForm wf = new WWWForm();
        string forAppend = mine.mineIndex.ToString();
        wf.AddField("mineId", forAppend);
        appendHash(toHash, forAppend);
        if (fbIdsString != null)
        {
            wf.AddField("fbId", fbIdsString.ToString());
            appendHash(toHash, fbIdsString.ToString());
        }
        if (socialPlatformString != null)
        {
            wf.AddField(socialNetworkFieldName[socialPlatform.GetSocialNetwork()], socialPlatformString.ToString());
            appendHash(toHash, socialPlatformString.ToString());
        }

        
        StartCoroutine(
            sendToDBco(adress + "action=" + 4, wf, toHash, callback, (string s, int i, object o) =>
            {
                callback(string.Empty, o);
            }, mine.name));
    }

    /// <summary>
    /// Sends action 24 with the selected mine, the chosen character and the language. The
    /// last-death fields are included only when lastDeathId is zero or more. Both reply paths are
    /// ignored.
    /// </summary>
    public void synchronizeMineState(int mineId, int lastDeathId, int lastDeathDepth)
    {
        WWWForm wf = new WWWForm();
        StringBuilder toHash = new StringBuilder();

        string forAppend = mineId.ToString();
        wf.AddField("selectedMine", forAppend);
        appendHash(toHash, forAppend);

        if (lastDeathId >= 0)
        {
            forAppend = lastDeathId.ToString();
            wf.AddField("lastDeatdMine", forAppend);
            appendHash(toHash, forAppend);

            forAppend = lastDeathDepth.ToString();
            wf.AddField("lastDeathDepth", forAppend);
            appendHash(toHash, forAppend);
        }

        forAppend = ((int)Settings.Instance.minerChoosen).ToString();
        appendHash(toHash, forAppend);
        wf.AddField("charakter", forAppend);
        forAppend = Language.getLanguageToUse().ToString();
        appendHash(toHash, forAppend);
        wf.AddField("myLang", forAppend);

        sendStarter(24, wf, toHash, (string s, object o) => { }, (string s, int n, object o) => { });
    }

    /// <summary>
    /// Time of the last gift poll; checkGifts allows a new poll five minutes after it.
    /// </summary>
    DateTime lastGiftChecked = DateTime.MinValue;

    /// <summary>
    /// Time of the last market check; MinValue lets the next check through at once.
    /// </summary>
    DateTime lastMyCheck = DateTime.MinValue;


    /// <summary>
    /// A reply holding a "data" list is handed to EquipmentInventory, and the next check waits the
    /// full rate. Anything else, including the empty string the error path passes, sets lastMyCheck
    /// so a retry is allowed after 30 seconds. A failure at time t gives t minus 5 minutes plus 30
    /// seconds, so lastMyCheck plus the rate equals t plus 30 seconds.
    /// </summary>
    void myItemsCheckCallback(string s, object ob)
    {
        if (s != string.Empty)
        {
            var k0 = Json.decode(s);
            if (k0 != null && k0 is Dictionary<string, object>)
            {
                Dictionary<string, object> Kontener = k0 as Dictionary<string, object>;
                if (Kontener.ContainsKey("data") && Kontener["data"] is List<object>)
                {
                    EquipmentInventory.Instance.getItemsFromShop(Kontener["data"] as List<object>);
                    lastMyCheck = DateTime.UtcNow;
                    return;
                }
            }
        }
        lastMyCheck = DateTime.UtcNow.Subtract(myItemsCheckRate).AddSeconds(30.0); //wait before retry
    }

    /// <summary>
    /// Sends action 9 with a random hashed value in [2564, 8957) only when the rate has elapsed and
    /// isOnline is true. The timestamp is set before sending, so calls during the request are
    /// throttled too.
    /// </summary>
    public void checkMyMarketItems()
    {
        if (lastMyCheck.Add(myItemsCheckRate) < DateTime.UtcNow && isOnline)
        {
            lastMyCheck = DateTime.UtcNow;

            StringBuilder toHash = new StringBuilder();
            WWWForm wf = new WWWForm();
            string forAppend = UnityEngine.Random.Range(2564, 8957).ToString();
            wf.AddField("d", forAppend);
            appendHash(toHash, forAppend);
            StartCoroutine(
                sendToDBco(adress + "action=" + 9, wf, toHash, myItemsCheckCallback,
                (string s, int n, object o) =>
                {
                    myItemsCheckCallback(string.Empty, null);
                }, null, false)
            );
        }
    }


    /// <summary>
    /// True only when the error text is null or empty and the result is a JsonObject with a string
    /// "id".
    /// </summary>
    public static bool checkOpengraphAction(string arg1, object arg2)
    {
        if (String.IsNullOrEmpty(arg1) && arg2 is JsonObject)
        {
            JsonObject j = arg2 as JsonObject;
            if (j.ContainsKey("id") && j["id"] is string)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forwarded only while Facebook is online, and isFBonline also requires useOnline; otherwise
    /// nothing happens and the callback is never called.
    /// </summary>
    public void commonOpengraphAction(int id, Dictionary<string, object> fbDict, bool isExplicit = false, Action<string, object> callback = null)
    {
        if (fbHolder != null && isFBonline)
        {
            fbHolder.commonOpengraphAction(id, fbDict, isExplicit, callback);
        }
    }
    public void trySendMission(int id, string text)
    {
        if (fbHolder != null && isFBonline)
        {
            fbHolder.sendMission(id, text);
        }
    }
    /// <summary>
    /// Without a Facebook holder the callback gets "error" at once. With one, the achievement is
    /// sent whether or not the holder is online.
    /// </summary>
    public void achiveFB(int id, Action<string, object> cb)

    {
        if (fbHolder != null)
        {
            fbHolder.sendAchievement(id, cb);
        }

        else
        {
            cb("error", null);
        }
    }


    /// <summary>
    /// Appends ", "-joined ids to the caller's builder without clearing it, and returns true only
    /// if at least one id was appended.
    /// </summary>
    public bool getFbFriends(bool onlyReal, StringBuilder fbstr)
    {
        if (fbHolder != null)
        {

            var fbIds = fbHolder.getFriendsIds(onlyReal);
            if (fbIds.Count > 0)
            {
                for (int i = 0; i < fbIds.Count; ++i)
                {
                    if (i != 0)
                    {
                        fbstr.Append(", ");
                    }
                    // no need for ''
                    fbstr.Append(fbIds[i].idString);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds a field and a hash piece only when the platform has at least one id; ids are
    /// single-quoted, as in askForScores.
    /// </summary>
    public bool addSocialPlatformFriends(bool onlyReal, WWWForm form, StringBuilder sb)
    {
        StringBuilder gsbFids = new StringBuilder();
        if (socialPlatform != null)
        {
            var spIds = socialPlatform.GetFriendsIds(onlyReal);
            if (spIds.Count > 0)
            {
                for (int i = 0; i < spIds.Count; ++i)
                {
                    if (i != 0)
                    {
                        gsbFids.Append(", ");
                    }
                    // need for ''
                    gsbFids.Append("'");
                    gsbFids.Append(spIds[i].idString);
                    gsbFids.Append("'");
                }
                form.AddField(socialNetworkFieldName[socialPlatform.GetSocialNetwork()], gsbFids.ToString());
                appendHash(sb, gsbFids.ToString());
                return true;
            }
        }
        return false;
    }

    public bool downloadingDailyRewards
    {
        get
        {
            return getDailyRewardInProgress;
        }
    }

    bool getDailyRewardInProgress = false;

    /// <summary>
    /// Checks the daily rewards.
    /// </summary>
    /// <param name="haveDownloaded">Have downloaded sum of first 3 items of rewards</param>
    /// <param name="result">Result callback.</param>
    public void checkDailyRewards(int haveDownloaded, Action<bool, string> result)
    {
        // Reports success with a null message synchronously, without contacting the server.
        result(true, null);
        return;
    }

    /// <summary>
    /// Opens the Facebook invite flow only when the holder is online, and returns whether it did.
    /// </summary>
    public bool inviteFriends()
    {
        if( fbHolder != null && fbHolder.isOnline)
        {
            fbHolder.inviteFriends();
            return true;
        }
        return false;
    }
    #region socialPlatform

    /// <summary>
    /// Shows the achievements of whichever platform is active, and only while it is online.
    /// </summary>
    public void showGC()
    {
        if (socialPlatform != null && socialPlatform.IsOnline())
        {
            socialPlatform.ShowAchievements();
        }
    }

    /// <summary>
    /// Logs an error instead of reporting when no platform exists.
    /// </summary>
    public void ReportScore(SocialPlatform.Leaderboard leaderboard, long score)
    {
        if (socialPlatform != null)
        {
            socialPlatform.ReportScore(leaderboard, score);
        }
        else
        {
            Debug.LogError("Social platform is null!");
        }
    }

    /// <summary>
    /// Returns the platform's own result, or false with a logged error when no platform exists.
    /// </summary>
    public bool ReportAchievement(int index, float progress)
    {
        if (socialPlatform != null)
        {
            return socialPlatform.ReportAchievement(index, progress);
        }
        else
        {
            Debug.LogError("Social platform is null!");
        }
        return false;
    }

    /// <summary>
    /// True only means the platform was online and the save call was made.
    /// </summary>
    public bool SaveToCloud(string fileName, byte[] data)
    {
        if (socialPlatform != null && socialPlatform.IsOnline())
        {
            socialPlatform.SaveToCloud(fileName, data);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy; forwards each retrieved score to ScoreManager.
    /// </summary>
    void onPlayerScoreRetrieved(SocialPlatform.Leaderboard leaderboard, long score)
    {
        ScoreManager.Instance.OnPlayerScoreRetrieved(leaderboard, score);
    }
    #endregion socialPlatform

    /// <summary>
    /// Writes a debug dump of a decoded JSON list, one line per element with its index, type and
    /// value. Nested dictionaries and lists are written on the following lines with two more spaces
    /// of indent. A null list prints "NULL" at the current indent.
    /// </summary>
    public static void logList(List<object> list, int spaces, StringBuilder strbld)
    {
        string str = new string(' ', spaces);
        if (list == null)
        {
            strbld.Append(str);
            strbld.AppendLine("NULL");
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            strbld.Append(str);
            strbld.Append(i);
            strbld.Append(" : ");
            strbld.Append(list[i].GetType().ToString());
            if (list[i] is Dictionary<string, object>)
            {
                strbld.AppendLine();
                logDict(list[i] as Dictionary<string, object>, spaces + 2, strbld);
            }
            else
            {
                if (list[i] is List<object>)
                {
                    strbld.AppendLine();
                    logList(list[i] as List<object>, spaces + 2, strbld);
                }
                else
                {
                    strbld.Append("  =  ");
                    strbld.AppendLine(list[i].ToString());
                }
            }
        }
    }

    /// <summary>
    /// Same dump as logList for a dictionary, with each key in place of the index; logDict and
    /// logList call each other for nested values.
    /// </summary>
    public static void logDict(Dictionary<string, object> dict, int spaces, StringBuilder strbld)
    {
        string str = new string(' ', spaces);
        if (dict == null)
        {
            strbld.Append(str);
            strbld.AppendLine("NULL");
            return;
        }
        foreach (var kv in dict)
        {
            strbld.Append(str);
            strbld.Append(kv.Key);
            strbld.Append(" : ");
            strbld.Append(kv.Value.GetType().ToString());
            if (kv.Value is Dictionary<string, object>)
            {
                strbld.AppendLine();
                logDict(kv.Value as Dictionary<string, object>, spaces + 2, strbld);
            }
            else
            {
                if (kv.Value is List<object>)
                {
                    strbld.AppendLine();
                    logList(kv.Value as List<object>, spaces + 2, strbld);
                }
                else
                {
                    strbld.Append("  =  ");
                    strbld.AppendLine(kv.Value.ToString());
                }
            }
        }
    }

    static void ww(string s, object obj)
    {

    }
}
