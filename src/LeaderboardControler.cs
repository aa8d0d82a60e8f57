/*
 * Builds per-mine leaderboards and reports which entry the player passes during a dig.
 * LeaderboardControler asks OnlineFeatures for scores and caches them per mine name in onlineLdbs,
 * with the load time in lastLoaded. getDataForSelectedMine copies the cached list, pads short or
 * missing lists with offline or random rows, adds the player's own row, then sorts and numbers the
 * rows. LeaderboardContentHandler passes that list to a table, with a leading null slot when
 * Facebook is offline. Update compares the current depth with the cached scores each frame and
 * tells beatedHolder about an overtaken player. startReloading and reloadComplete tell listeners
 * when a load starts and how it ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardData : ScriptableObject, IComparable
{
    public int num = 0;
    /// <summary>
    /// The player's own row ranks by its previous best (prewScore); every other row ranks by score.
    /// </summary>
    private int scoreToSort { get { return isMe?prewScore:score; } }
    public int score = 0;
	public int prewScore = 0;
    public bool isHeroic = false;
    public string photoPath = string.Empty;
    public string playerName;
    public bool isMe = false;
	public bool isFBfriend = false;
    public long? fbId = null;
    public string socialNetworkId = null;
	
    
    public override string ToString()
    {
        return string.Format("[LeaderBoardData] - score: {0}, name: {1}, gc/gpgs: {2}, fb: {3}", score, playerName, socialNetworkId == null ? null : socialNetworkId, fbId.HasValue ? fbId.Value.ToString() : "NULL");
    }
    
    #region IComparable implementation
    /// <summary>
    /// Sorts in descending order because the other key is compared against this key. For example,
    /// scores 300 and 500 end up as 500, 300. Any argument that is not a LeaderBoardData returns
    /// -1.
    /// </summary>
    public int CompareTo (object obj)
    {
        if (obj is LeaderBoardData)
        {
            LeaderBoardData other = obj as LeaderBoardData;
            if (other != null)
            {
                return other.scoreToSort.CompareTo(this.scoreToSort);
            }
        }
        return -1; 
    }
    #endregion
}
public class LeaderboardContentHandler : GuiContentHandler
{
    public override List<object> GetContentToBeDisplayed ()
    {
        
        List<LeaderBoardData> ldbDatas = FunSingleton<LeaderboardControler>.Instance.getDataForSelectedMine();
        List<object> retGam = new List<object>(ldbDatas.Count);
		if (InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline == false)
		{
			retGam.Add(null); //FB LOGIN button - first in
		
		}
		for (int i=0;i<ldbDatas.Count;i++)
        {
            retGam.Add(ldbDatas[i]);
        }
        return retGam;
    }
}
public class LeaderboardControler : FunSingleton<LeaderboardControler>
{
    public Action<bool> startReloading = null;
    public Action<bool> reloadComplete = null;
    
    [System.Serializable]
    public class OfflineLeaderboarUser
    {
        public string name = string.Empty;
        public string pictureName = null;
        private string pictureUrlInternal = null;
        /// <summary>
        /// Built lazily from streamingAssetsPath and pictureName, then cached. It returns an empty
        /// string while pictureName is empty.
        /// </summary>
        public string pictureUrl
        {
            get
            {
                if (string.IsNullOrEmpty(pictureUrlInternal))
                {
                    if (string.IsNullOrEmpty(pictureName))
                        return string.Empty;
                    pictureUrlInternal = System.IO.Path.Combine(Application.streamingAssetsPath, pictureName);
                }
                return pictureUrlInternal;
            }
        }
    }
    
    
    
    
    
    public BeatInGame beatedHolder;
    
    /// <summary>
    /// Keyed by mine name. A list is cleared and refilled in place on reload, so lists returned by
    /// getOnlyOnlineData see the new rows.
    /// </summary>
    Dictionary<string, List<LeaderBoardData>> onlineLdbs = new Dictionary<string, List<LeaderBoardData>>();
    
    public List<OfflineLeaderboarUser> offlineUsers = new List<OfflineLeaderboarUser>();
    int lastScore;
    
    public float reloadInterval = 15;
    
    /// <summary>
    /// Time of the last finished load per mine. The negative value -1 - reloadInterval marks a
    /// request in flight.
    /// </summary>
    Dictionary<string, float> lastLoaded = new Dictionary<string, float>();
    
    /// <summary>
    /// co carries the mine name the request was made for. The load time is recorded even on
    /// failure, so a failed mine also waits reloadInterval before the next request.
    /// </summary>
    private void scoreCallback (string data, object co)
    {
        bool isSelected = (co as string) == MineManager.Instance.selectedMineName;
        if (lastLoaded.ContainsKey(co as string))
        {
            lastLoaded[co as string] = Time.time; 
        }
        else
        {
            lastLoaded.Add(co as string, Time.time);
        }
        // An empty response counts as a failed load.
        if (data == string.Empty)
        {
            if (isSelected && reloadComplete != null)
                reloadComplete(false);
            return;
        }
        else
        {
            object node = Prime31.Json.decode(data);
            if (node is Dictionary<string, object>)
            {
                Dictionary<string, object> infoJson = node as Dictionary<string, object>;
                if (infoJson.ContainsKey("data") && infoJson["data"] is List<object>)
                {
                    List<object> LeaderArr = infoJson["data"] as List<object>;
                    if (!onlineLdbs.ContainsKey(co as string))
                    {
                        onlineLdbs.Add(co as string, new List<LeaderBoardData>());
                    }
                    List<LeaderBoardData> ldbForMine = onlineLdbs[co as string];
                    ldbForMine.Clear();
                    // These collect every id already present, directly or through the gcFbIdPairs
                    // mapping. getAllNotUsedData gets them and its entries are appended.
                    List<long> addedFBIDs = new List<long>();
                    List<string> addedGCIDs = new List<string>();
                    for (int i = 0; i < LeaderArr.Count; i++)
                    {
                        LeaderBoardData newLaderItem = InGameSerializedSingleton<OnlineFeatures>.Instance.getDataForDict(LeaderArr[i] as Dictionary<string, object>);
                        if (newLaderItem != null)
                        {
                            ldbForMine.Add(newLaderItem);
                            if (newLaderItem.fbId.HasValue)
                            {
                                addedFBIDs.Add(newLaderItem.fbId.Value);
                            }
                            else if (newLaderItem.socialNetworkId != null && newLaderItem.socialNetworkId.Length > 0)
                            {
                                // An entry without a Facebook id may still map to one through its
                                // platform id.
                                OnlineFeatures.NetworkIdHolder foundidholder = InGameSerializedSingleton<OnlineFeatures>.Instance.gcFbIdPairs.Find(o => o.socialPlatformId == newLaderItem.socialNetworkId && o.fbId != null);
                                
                                if (foundidholder != null)
                                {
                                    addedFBIDs.Add(foundidholder.fbIdNum);
                                }
                            }
                            if (newLaderItem.socialNetworkId != null )
                            {
                                addedGCIDs.Add(newLaderItem.socialNetworkId);
                            }
                            else if (newLaderItem.fbId.HasValue)
                            {
                                OnlineFeatures.NetworkIdHolder foundidholder = InGameSerializedSingleton<OnlineFeatures>.Instance.gcFbIdPairs.Find(o => o.fbIdNum == newLaderItem.fbId.Value && o.socialPlatformId != null);
                                
                                if (foundidholder != null)
                                {
                                    addedGCIDs.Add(foundidholder.socialPlatformId);
                                }
                                else
                                {
                                    Debug.Log( "not added GC for not found: "  + newLaderItem.ToString());
                                }
                            }
                            else
                            {
                                Debug.Log("not added GC for " + newLaderItem.ToString());
                            }
                        }
                    }
                    List<LeaderBoardData> notAdded = InGameSerializedSingleton<OnlineFeatures>.Instance.getAllNotUsedData(addedFBIDs, addedGCIDs);
                    ldbForMine.AddRange(notAdded);
                    // Sorts through CompareTo, highest score first.
                    ldbForMine.Sort();
                }
                // Once the JSON decodes to a dictionary, success is reported even without a "data"
                // list. Any other shape falls through to the failure report below.
                if (isSelected && reloadComplete != null)
                    reloadComplete(true);
                return;
            }
        }
        if (isSelected && reloadComplete != null)
            reloadComplete(false);
    }
    
    public List<LeaderBoardData> getOnlyOnlineData()
    {
        DataForMine name = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
        List<LeaderBoardData> ret = null;
        if (onlineLdbs.ContainsKey(name.name))
        {
            return onlineLdbs[name.name];
        }
        return ret;
    }
    
    /// <summary>
    /// Returns a new list each call. With allowLoad it may also start a background load, which
    /// reports through reloadComplete.
    /// </summary>
    public List<LeaderBoardData> getDataForSelectedMine(bool allowLoad = true)
    {
        int score =  ScoreManager.Instance.getHighLdbScore;
        bool isH =  ScoreManager.Instance.getIsheroic;
        DataForMine name = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
        List<LeaderBoardData> retList = null;
        
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
        {
            bool hasData = onlineLdbs.ContainsKey(name.name);
            if (allowLoad)
            {
                if (startReloading != null)
                    startReloading(hasData);
                
                
                // The mine loaded within the last reloadInterval seconds, so no request is sent.
                // For example, with a load at t=100 and an interval of 15, at t=110 the test 100 >
                // 95 skips the request.
                if (lastLoaded.ContainsKey(name.name) && (lastLoaded[name.name] > Time.time - reloadInterval))
                {
                    if (hasData == false)
                    {
                        reloadComplete(false);
                    }
                }
                else if (InGameSerializedSingleton<OnlineFeatures>.Instance.canLoadLDB)
                {
                    bool canLoad = true;
                    if (lastLoaded.ContainsKey(name.name))
                    {
                        // A negative stored time means a request is already out, so canLoad is
                        // false and no second request is sent. The marker also fails the freshness
                        // test above: with an interval of 15 it is -16, and -16 > t - 15 would
                        // need t < -1.
                        canLoad = lastLoaded[name.name] > 0;
                        lastLoaded[name.name] = -1 - reloadInterval; 
                    }
                    else
                    {
                        lastLoaded.Add(name.name, -1 - reloadInterval);
                    }
                    if (canLoad)
                    {
                        InGameSerializedSingleton<OnlineFeatures>.Instance.askForScores(name, scoreCallback);
                    }
                }
            }
            if (hasData)
            {
                retList = new List<LeaderBoardData>(onlineLdbs[name.name]);
            }
            else
            {
                // Online without cached rows, the result is empty, with no padding and no player
                // row.
                return new List<LeaderBoardData>();
            }
        }
        else
        {
            if (startReloading != null)
                startReloading(true);
        }
        // Offline play, or fewer than three online rows, gets padded from the mine's offline table
        // or with random rows.
        if (retList == null || retList.Count < 3)
        {
            if (name.offlineLeaderboard != null && name.offlineLeaderboard.Count > 0)
            {
                if (retList == null)
                    retList = new List<LeaderBoardData>(name.offlineLeaderboard.Count + 1);
                for (int i = 0; i < name.offlineLeaderboard.Count; i++)
                {
                    // newProbability is used as an index into offlineUsers; entries outside that
                    // range are skipped.
                    if (name.offlineLeaderboard[i].newProbability >= 0 && name.offlineLeaderboard[i].newProbability < offlineUsers.Count)
                    {
                        LeaderBoardData kachna = ScriptableObject.CreateInstance<LeaderBoardData>();
                        kachna.playerName = offlineUsers[name.offlineLeaderboard[i].newProbability].name;
                        kachna.photoPath = offlineUsers[name.offlineLeaderboard[i].newProbability].pictureUrl;
                        kachna.score = name.offlineLeaderboard[i].distance;
                        retList.Add(kachna);
                    }
                }
            }
            else
            {
                // The integer Random.Range excludes its maximum, so there are 5 to 14 rows. The
                // first opponenstOver of them beat the player. For example, with score 100 they
                // get 250 to 349, and the rest get 1 to 99.
                int usersCount = UnityEngine.Random.Range(5, 15);
                int opponenstOver = UnityEngine.Random.Range(0, usersCount);
                if (retList == null)
                    retList = new List<LeaderBoardData>(usersCount + 1);
                for (int i = 0; i < usersCount; i++)
                {
                    LeaderBoardData kachna = ScriptableObject.CreateInstance<LeaderBoardData>();
                    kachna.playerName = (i + 1).ToString("'player '0");
                    if (opponenstOver > 0)
                        kachna.score = UnityEngine.Random.Range(score + 150, (score + 75) * 2);
                    else
                        kachna.score = UnityEngine.Random.Range(1, score);
                    opponenstOver--;
                    retList.Add(kachna);
                }
            }
        }
        {
            // The player's row is always added and marked isMe, so it sorts by prewScore.
            LeaderBoardData kachna = ScriptableObject.CreateInstance<LeaderBoardData>();
            kachna.playerName = "我";
            kachna.score = score;
            kachna.isHeroic = isH;
			kachna.prewScore = ScoreManager.Instance.prewMaxLdbScore;
			kachna.photoPath = InGameSerializedSingleton<OnlineFeatures>.Instance.getMyFotoPath();
            kachna.isMe = true;
            retList.Add(kachna);
        }
        retList.Sort();
        // num is the 1-based rank after sorting.
        for (int i = 0; i < retList.Count; i++)
        {
            retList[i].num = i + 1;
        }
        return retList;
    }
    
    
    //BEATED HANDLING
    public int toBeatLimit = 500;
    
    /// <summary>
    /// A flawless start keeps lastScore; any other start resets it so the scan below starts from
    /// zero.
    /// </summary>
    public void OnPrepareStart(bool flawless)
    {
        if (flawless)
            return;
        lastScore = 0;
    }
    
    private void OnGameEnd()
    {
        beatedHolder.setHidden();
    }
    void Update()
    {
        if (FunSingleton<Miner>.Instance.IsAlive)
        {
            DataForMine name = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
            // Time-limited mines measure progress by depth in this dig; other mines use digScore.
            int depth = name.mineLimitedType==DataForMine.MineLimitType.PerTime?Mathf.FloorToInt(InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig):ScoreManager.Instance.digScore;
            if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline && onlineLdbs.ContainsKey(InGameSerializedSingleton<MineManager>.Instance.selectedMineName))
            {
                List<LeaderBoardData> ldbForMine = onlineLdbs[InGameSerializedSingleton<MineManager>.Instance.selectedMineName];
                int willbeBeated = -1;
                int willbeBeatedLittle = -1;
                // Scanning from the end, willbeBeated ends at the lowest index whose score lies in
                // [lastScore, depth); rows with non-positive scores are skipped. For example, with
                // lastScore 480, depth 505 and scores [600, 500, 490], indexes 2 and then 1 match,
                // so 500 is reported.
                for (int i = ldbForMine.Count - 1; i >= 0; i--)
                {
                    
                    if (ldbForMine[i].score <= 0)
                        continue;
                    if (ldbForMine[i].score >= lastScore && ldbForMine[i].score < depth)
                    {
                        willbeBeated = i;
                    }
                    if (willbeBeatedLittle < 0 && ldbForMine[i].score <= depth + toBeatLimit && ldbForMine[i].score >= depth)
                    {
                        willbeBeatedLittle = i;
                    }
                    
                }
                if (willbeBeated >= 0)
                {
                    beatedHolder.setBeated(ldbForMine[willbeBeated].playerName, ldbForMine[willbeBeated].photoPath);
                }
            }
            else
            {
                // Without cached online rows, the mine's offline distances are checked the same
                // way, and names come from offlineUsers.
                List<DataForMine.ChangeOnDistance> ldbForMine = InGameSerializedSingleton<MineManager>.Instance.selectedMineData.offlineLeaderboard;
                int willbeBeated = -1;
                int willbeBeatedLittle = -1;
                for (int i = ldbForMine.Count - 1; i >= 0; i--)
                {
                    
                    if (ldbForMine[i].distance <= 0)
                        continue;
                    if (ldbForMine[i].distance >= lastScore && ldbForMine[i].distance < depth)
                    {
                        willbeBeated = i;
                    }
                    if (willbeBeatedLittle < 0 && ldbForMine[i].distance <= depth + toBeatLimit && ldbForMine[i].distance >= depth)
                    {
                        willbeBeatedLittle = i;
                    }
                }
                
                
                
                if (willbeBeated >= 0 && ldbForMine[willbeBeated].newProbability >= 0 && ldbForMine[willbeBeated].newProbability < offlineUsers.Count)
                {
                    beatedHolder.setBeated(offlineUsers[ldbForMine[willbeBeated].newProbability].name, offlineUsers[ldbForMine[willbeBeated].newProbability].pictureUrl);
                }
            }
            // Remembering this frame's depth means a row is reported in the frame the depth moves
            // past its score.
            lastScore = depth;
        }
    }
}
