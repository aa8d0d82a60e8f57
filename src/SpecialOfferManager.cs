/*
 * Manages four time-limited event mine slots and a one-off promotional offer fetched from the
 * server. checkOffersOnServer posts the last shown offer id and language and reads the first
 * returned entry into a title, message and image. When that entry carries a valid mineEvent, it
 * resets one slot's quest type, reward, limit, expiry and file name, then downloads that mine
 * through loadForMine. Methods taking a game mine index map it to a slot as -1 - (mineIndex +
 * 99990), so -99991..-99994 become slots 0..3. Per-slot totals build up across digs, and
 * checkReward pays diamonds once a limit is met.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Prime31;
using UnityEngine;

public class SpecialOfferManager
	: InGameSerializedSingleton<SpecialOfferManager>
{
	public const int SpecialMines = 4;
	[Serializable]
	public class OfferData
	{
		/// <summary>
		/// Sent to the server as lastShowed, and replaced by the shown offer's id when the player
		/// closes its dialog.
		/// </summary>
		public long lastOfferPerformed;
		public SerializableList<DateTime> useTime;
		public SerializableList<string> fileName;
		public SerializableList<bool> dataLoaded;
		public SerializableList<int> questType;
		public SerializableList<int> rewards;
		public SerializableList<int> limits;
		public SerializableList<int> totalyGained;
		public SerializableList<string> mineName;
		public SerializableList<string> mineDesc;
		
		public OfferData()
		{
			lastOfferPerformed = 5;
			useTime = new SerializableList<DateTime>(){
				DateTime.MinValue,
				DateTime.MinValue,
				DateTime.MinValue,
				DateTime.MinValue
			};
			
			fileName = new SerializableList<string>(){
				String.Empty,
				String.Empty,
				String.Empty,
				String.Empty
			};
			
			dataLoaded = new SerializableList<bool>(){
				false,
				false,
				false,
				false
			};
			
			questType = new SerializableList<int>(){
				0,
				0,
				0,
				0
			};
			
			rewards = new SerializableList<int>(){
				0,
				0,
				0,
				0
			};
			
			// The int.MaxValue default keeps checkReward from paying before the server sets a real
			// limit.
			limits = new SerializableList<int>(){
				int.MaxValue,
				int.MaxValue,
				int.MaxValue,
				int.MaxValue
			};
			
			totalyGained = new SerializableList<int>(){
				0,
				0,
				0,
				0
			};
			
			mineName = new SerializableList<string>(){
				String.Empty,
				String.Empty,
				String.Empty,
				String.Empty
			};
			
			mineDesc = new SerializableList<string>(){
				String.Empty,
				String.Empty,
				String.Empty,
				String.Empty
			};
		}
		
		/// <summary>
		/// Pads each list to SpecialMines entries so loaded data with shorter lists can still be
		/// indexed by every slot. Lists already long enough are untouched.
		/// </summary>
		public void checkLimits()
		{
			while (useTime.Count < SpecialMines) {
				useTime.Add(DateTime.MinValue);
			}
			
			while(fileName.Count < SpecialMines) {
				fileName.Add(string.Empty);
			}
			
			while(dataLoaded.Count < SpecialMines) {
				dataLoaded.Add(false);
			}
			
			while(questType.Count < SpecialMines) {
				questType.Add(0);
			}
			
			while(rewards.Count < SpecialMines) {
				rewards.Add(0);
			}
			
			while(limits.Count < SpecialMines) {
				limits.Add(int.MinValue);
			}
			
			while(totalyGained.Count < SpecialMines) {
				totalyGained.Add(0);
			}
			
			while(mineName.Count < SpecialMines) {
				mineName.Add(string.Empty);
			}
			
			while(mineDesc.Count < SpecialMines) {
				mineDesc.Add(string.Empty);
			}
		}
	}
	
	private OfferData myData;
	/// <summary>
	/// Set once an offer with a parsable Id is read. It blocks further server checks until
	/// tryDisplay's dialog is closed or a request fails.
	/// </summary>
	private bool haveDownloadedNewOffer;
	private DateTime lastLoadTime = DateTime.MinValue;
	private string title = String.Empty;
	private string message = String.Empty;
	private string imgName = String.Empty;
	
	private bool textureLoaded = false; // is help in order to not double load image
	private Texture2D textureToShow = null; // already loaded image
	
	private long offerNum = int.MinValue; // uniq ID but low risk of error number
	
	public Action anyDataLoaded;
	public Action specialMineChanged;
	
	public List<DataForMine> specialOfferMines;
	/// <summary>
	/// Runtime-only per-slot flags: whether the DataForMine was filled this session, and whether a
	/// download is running. They are not saved, so each session refills mine data on first request.
	/// </summary>
	private List<bool> specialOfferMinesLoaded;
	private List<bool> startLoadidgMine;
	
	public static string baseWebImagePath = OnlineFeatures.serverAdress + "content/images/";
	public static string baseWebMinepath = OnlineFeatures.serverAdress + "content/mines/";
	
	public SpecialOfferManager() {
		specialOfferMinesLoaded = new List<bool>();
		specialOfferMinesLoaded.Add(false);
		specialOfferMinesLoaded.Add(false);
		specialOfferMinesLoaded.Add(false);
		specialOfferMinesLoaded.Add(false);
		
		startLoadidgMine = new List<bool>();
		startLoadidgMine.Add(false);
		startLoadidgMine.Add(false);
		startLoadidgMine.Add(false);
		startLoadidgMine.Add(false);
	}
	
	/// <summary>
	/// Takes a slot index. Returns null for a bad index, an expired slot or an empty file name. For
	/// a live slot not yet filled this session, it either starts a single download (guarded by
	/// startLoadidgMine) and returns null, or, if the file was downloaded before, fills
	/// specialOfferMines[index] through MineSerializedSetter.loadAndUse and caches the success. A
	/// failed load returns null and is tried again on the next call.
	/// </summary>
	public DataForMine getSpecialMineFor(int index) {
		if (index < 0 || index >= SpecialMines) {
			return null;
		}
		
		if (myData.useTime[index] > DateTime.UtcNow && !string.IsNullOrEmpty(myData.fileName[index])) {
			if (!specialOfferMinesLoaded[index]) {
				if (!myData.dataLoaded[index]) {
					if (!startLoadidgMine[index]) {
						StartCoroutine(loadForMine(index));
					}
					return null;
				}
				
				if (!MineSerializedSetter.loadAndUse (myData.fileName[index], specialOfferMines[index])) {
					return null;
				}
				specialOfferMinesLoaded[index] = true;
			}
			return specialOfferMines[index];
		}
		return null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Creates the EventMines folder under persistentDataPath. checkLimits then needs myData to
		// have been set by base.Awake.
		string folder = string.Format("{0}/EventMines/", Application.persistentDataPath);
		Directory.CreateDirectory(folder);
		myData.checkLimits();
	}
	
	/// <summary>
	/// Downloads a slot's mine text from baseWebMinepath plus its file name. On error only the
	/// in-progress flag is cleared, so getSpecialMineFor can try again. On success the text goes to
	/// MineSerializedSetter.saveAndUse, the slot is marked loaded and specialMineChanged fires.
	/// </summary>
	IEnumerator loadForMine(int index) {
		specialOfferMinesLoaded[index] = false;
		startLoadidgMine[index] = true;
		yield return null;
		
		string path = baseWebMinepath + myData.fileName[index];
		WWW www = new WWW(path);
		yield return www;
		
		if( www.error !=  null && www.error.Length > 0) {
			// chyba při stahování
			startLoadidgMine[index] = false;
		} else {
			string txt = www.text;
			MineSerializedSetter.saveAndUse(txt, myData.fileName[index], specialOfferMines[index]);
			specialOfferMinesLoaded[index] = true;
			myData.dataLoaded[index] = true;
			startLoadidgMine[index] = false;
			
			if (specialMineChanged != null) {
				specialMineChanged();
			}
		}
	}
	
	/// <summary>
	/// Runs only when the slot machine is unlocked, no offer is pending, and at least five minutes
	/// have passed since the last attempt. The hash builder receives each posted value in the order
	/// it is added to the form.
	/// </summary>
	public void checkOffersOnServer() {
		if(!TutorialProgressManager.Instance.isSlotmachineAllowed) {
			return;
		}
		
		if (haveDownloadedNewOffer) {
			return;
		}
		
		if (lastLoadTime.AddMinutes(5) > DateTime.UtcNow) {
			return;
		}
		lastLoadTime = DateTime.UtcNow;
		
		WWWForm form = new WWWForm();
		StringBuilder hashString = new StringBuilder();
		string thisSend = myData.lastOfferPerformed.ToString();
		form.AddField("lastShowed", thisSend);
		OnlineFeatures.appendHash(hashString, thisSend);
		
		thisSend = Language.CurrentLanguage().ToString();
		form.AddField("useLang", thisSend);
		OnlineFeatures.appendHash(hashString, thisSend);
		
		// Success handler. It first stops every coroutine on this object, so pending mine and
		// image downloads are dropped and their flags reset to match. Only data[0] is read, and
		// its other fields are applied only if its Id parses as a long.
		OnlineFeatures.Instance.sendStarter(
		50,
		form,
		hashString,
		(s, o) => {
			StopAllCoroutines();
			for (int k = 0; k < startLoadidgMine.Count; k++) {
				startLoadidgMine[k] = false;
			}
			textureLoaded = false;
			Destroy(textureToShow);
			textureToShow = null;
			loadingInProgress = false;
			
			object result = Json.decode(s);
			Dictionary<string, object> dict;
			if (result != null && result is Dictionary<string, object>) {
				dict = result as Dictionary<string, object>;
				if (dict.ContainsKey("data") 
					&& dict["data"] is List<object>) {
					
					List<object> lin = dict["data"] as List<object>;
					if (lin.Count>0 
						&& lin[0] is Dictionary<string, object>) {
						
						dict = lin[0] as Dictionary<string, object>;
						
						if(dict.ContainsKey("Id") 
							&& dict["Id"] is string 
							&& long.TryParse(dict["Id"] as string, out offerNum)) {
							
							string name = "title";
							if (dict.ContainsKey(name) 
								&& dict[name] is string) {
								title = dict[name] as string;
							} else {
								title = string.Empty;
							}
							
							name = "message";
							if (dict.ContainsKey(name) 
								&& dict[name] is string) {
								message = dict[name] as string;
							} else {
								message = string.Empty;
							}
							
							name = "imageName";
							if (dict.ContainsKey(name) 
								&& dict[name] is string) {
								imgName = dict[name] as string;
							} else {
								imgName = string.Empty;
							}
							
							if (string.IsNullOrEmpty(imgName)) {
								textureToShow = null;
								textureLoaded = true;
							} else {
								StartCoroutine(tryDownloadImage(imgName));
							}
							
							if (dict.ContainsKey("mineEvent") 
								&& dict["mineEvent"] is Dictionary<string, object>) {
								
								Dictionary<string, object> mineEvent = dict["mineEvent"] as Dictionary<string, object>;
								
								// The event slot must be 0..SpecialMines-1. Numbers come from the
								// JSON decoder as long and are narrowed to int. A missing
								// questType stays 0.
								int worldId = -1;
								if (mineEvent.ContainsKey("worldNumber") 
									&& mineEvent["worldNumber"] is long) {
									worldId = (int)((long)mineEvent["worldNumber"]);
									if (worldId >= 0 && worldId < SpecialMines) {
									
										int questType = 0;
										if (mineEvent.ContainsKey("questType")  
											&& mineEvent["questType"] is long) {
											questType = (int)(long)mineEvent["questType"];
										}
									
										// reward, limit, time and mineName are all required. If
										// any is missing or has the wrong type, the slot is left
										// as it was.
										if (mineEvent.ContainsKey("reward")  
											&& mineEvent["reward"] is long 
											&& mineEvent.ContainsKey("limit") 
											&& mineEvent["limit"] is long 
											&& mineEvent.ContainsKey("time")  
											&& mineEvent["time"] is long 
											&& mineEvent.ContainsKey("mineName") 
											&& mineEvent["mineName"] is string) {
											int diamond = (int)((long)mineEvent["reward"]);
											int limit = (int)((long)mineEvent["limit"]);
											int time = (int)((long)mineEvent["time"]);
											myData.dataLoaded[worldId] = false;
											myData.fileName[worldId] = mineEvent["mineName"] as string;
											myData.limits[worldId]= limit;
											myData.questType[worldId] = questType;
											myData.rewards[worldId] = diamond;
											// time counts seconds from now, so 86400 gives an
											// expiry one day ahead. The running total is cleared,
											// and the offer's message and title become the mine's
											// description and name.
											myData.useTime[worldId] = DateTime.UtcNow.AddSeconds(time);
											myData.totalyGained[worldId] = 0;
											myData.mineDesc[worldId] = message;
											myData.mineName[worldId] = title;
											MineManager.Instance.clearUnlock(specialOfferMines[worldId]);
											ScoreManager.Instance.clearScoreForIndex(specialOfferMines[worldId]);
											Save();
											StartCoroutine(loadForMine(worldId));
										}
									}
								}
								
							}
							
							
							haveDownloadedNewOffer = true;
							if (anyDataLoaded != null) {
								anyDataLoaded();
							}
						}
					}
				}
			}
		},
		(s, i, o) => {
			haveDownloadedNewOffer = false;
			lastLoadTime = DateTime.UtcNow.AddMinutes(-3);
		},
		null,
		true);
	}
	
	bool loadingInProgress = false;
	/// <summary>
	/// On error textureLoaded stays false, so tryDisplay will start another download. In either
	/// case anyDataLoaded fires when the attempt ends.
	/// </summary>
	private IEnumerator tryDownloadImage(string imgName) {
		textureLoaded = false;
		loadingInProgress = true;
		
		string path = baseWebImagePath + imgName;
		WWW www = new WWW(path);
		yield return www;
		
		if( www.error !=  null && www.error.Length > 0) {
			// chyba při stahování
		} else {
			textureToShow = www.texture;
			textureLoaded = true;
		}
		loadingInProgress = false;
		
		if (anyDataLoaded != null) {
			anyDataLoaded();
		}
	}
	
	/// <summary>
	/// Returns true only when the dialog is shown. Closing it clears the pending flag and stores
	/// offerNum as lastOfferPerformed, which the next server check sends. While the image is not
	/// ready it returns false and restarts a finished but failed image download.
	/// </summary>
	public bool tryDisplay () {
		if (haveDownloadedNewOffer) {
			if (textureLoaded) {
				// display screen
				BigDialog.instance.showSpecialAction(title, message, textureToShow, "OK", delegate() {
					haveDownloadedNewOffer = false;
					myData.lastOfferPerformed = offerNum;
					Save();
				});
				return true;
			} else if (!loadingInProgress) {
				StartCoroutine(tryDownloadImage(imgName));
			}
			
		}
		
		return false;
	}
	
	/// <summary>
	/// Maps a game mine index to a slot; for example, -99992 gives -1 - (-2) = 1. Returns whether
	/// that slot's expiry is still ahead, and fires specialMineChanged on every call that finds it
	/// expired.
	/// </summary>
	public bool isMineValid(int mineIndex) {
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return false;
		}
		bool b = myData.useTime[index] > DateTime.UtcNow;
		if (!b)
		{
			if (specialMineChanged != null) {
				specialMineChanged();
			}
		}
		return b;
	}
	
	/// <summary>
	/// For a PerTime mine the score is this dig's value plus the slot's earlier total. A PerTime
	/// mine outside the slot range gets only the floored depth. Other mines use the ScoreManager
	/// dig score.
	/// </summary>
	public int aktualScore {
		get {
			DataForMine current = MineManager.Instance.selectedMineData;
			if (current.mineLimitedType == DataForMine.MineLimitType.PerTime) {
				int index = -1 - (current.mineIndex + 99990);
				if (index < 0 || index >= SpecialMines) {
					return thisDigValue(index);
				}
				return thisDigValue(index) + myData.totalyGained[index];
			}
			return ScoreManager.Instance.digScore;
		}
	}
	
	/// <summary>
	/// Expects a slot index. The slot's questType picks the measure: 1 items scored, 2 session
	/// coins, 3 session bombs, 4 near misses plus perfect drills. Type 0, other types and bad
	/// indexes use the dig depth rounded down, so 12.7 gives 12.
	/// </summary>
	public int thisDigValue(int mineIndex) {
		if (mineIndex < 0 || mineIndex >= SpecialMines) {
			return Mathf.FloorToInt(DepthController.Instance.DepthInThisDig);
		}
		
		switch (myData.questType[mineIndex]) {
		case 1:
			return ScoreManager.Instance.itemsScored;
		case 2:
			return SpecialInvetory.Instance.SessionCoins;
		case 3:
			return SpecialInvetory.Instance.sessionBombs;
		case 4:
			return ScoreManager.Instance.nearMisses + ScoreManager.Instance.perfectDrills;
		default:
			break;
		}
		return Mathf.FloorToInt(DepthController.Instance.DepthInThisDig);
	}
	
	/// <summary>
	/// Adds this dig's value to the slot's total, saves, and returns the new total. A bad slot
	/// returns 1 without saving.
	/// </summary>
	public int addForMine(int index) {
		if (index < 0 || index >= SpecialMines) {
			return 1;
		}
		myData.totalyGained[index] += thisDigValue(index);
		Save();
		return myData.totalyGained[index];
	}
	
	public string toBeatString {
		get {
			DataForMine current = MineManager.Instance.selectedMineData;
			if (current.mineLimitedType == DataForMine.MineLimitType.PerTime) {
				int index = -1 - (current.mineIndex + 99990);
				if (index < 0 || index >= SpecialMines) {
					return Language.Get("to_beat_0");
				}
				
				return Language.Get("to_beat_" + myData.questType[index]);
			}
			
			return Language.Get("to_beat");
		}
	}
	
	public string missingFormatText(int mineIndex) {
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return Language.Get("event_near_0");
		}
		
		return Language.Get("event_near_" + myData.questType[index]);
	}
	
	/// <summary>
	/// Takes a slot index directly, not a game mine index.
	/// </summary>
	public string diggedTotal(int mineIndex) {
		if (mineIndex < 0 || mineIndex >= SpecialMines) {
			return Language.Get("event_total_0");
		}
		
		return Language.Get("event_total_" + myData.questType[mineIndex]);
	}
	
	/// <summary>
	/// -1 marks a mine that is not an event slot. 0 means nothing is left to pay, including after
	/// checkReward has paid.
	/// </summary>
	public int haveRewardToGain(int mineIndex) {
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return -1;
		}
		
		return myData.rewards[index];
	}
	
	public int totalGained(int index) {
		if (index < 0 || index >= SpecialMines) {
			return 0;
		}
		
		return myData.totalyGained[index];
	}
	
	/// <summary>
	/// Goes negative once the total passes the limit; a limit of 500 and a total of 520 give -20.
	/// </summary>
	public int missingMeters(int mineIndex) {
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return 0;
		}
		
		return myData.limits[index] - myData.totalyGained[index];
	}
	
	/// <summary>
	/// A positive index is a regular mine and qualifies when it is PerTime and not temporarily
	/// locked. Otherwise the index is mapped to a slot, which qualifies only while nothing has been
	/// gained there. A positive index that failed the first test maps below zero and returns false.
	/// </summary>
	public bool canParticled(int mineIndex) {
		if (mineIndex > 0) {
			DataForMine data = MineManager.Instance.getMineDataByNum (mineIndex);
			if (data.mineLimitedType == DataForMine.MineLimitType.PerTime
			    && MineManager.Instance.isNotTemporaryLocked(data, false)) {
				return true;
			}
		}
		
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return false;
		}

		return myData.totalyGained[index] < 1;
	}

	public string getMineName(int mineIndex) {
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return Language.Get("MineName_" + mineIndex);
		}
		
		return myData.mineName[index];
	}
	
	public string getMineDesc(int mineIndex) {
		int index = -1 - (mineIndex + 99990);
		if (index < 0 || index >= SpecialMines) {
			return Language.Get("MineDesc_" + mineIndex);
		}
		
		return myData.mineDesc[index];
	}
	
	/// <summary>
	/// Pays the slot's diamond reward once the running total reaches the limit; a limit of 500 with
	/// a total of 500 qualifies. Zeroing the reward and saving keeps it from paying again.
	/// </summary>
	public void checkReward() {
		int mineIndex = MineManager.Instance.selectedMineData.mineIndex;
		int index = -1 - (mineIndex + 99990);
		if (index <0 || index >= SpecialMines) {
			return;
		}
		
		if (myData.rewards[index] > 0 && myData.limits[index] <= myData.totalyGained[index]) {
			// reward to gain
			DialogGui.Instance.showGainDialog(
			    Language.Get("hurray"),
			    string.Format(Language.Get("event_reward2"), myData.rewards[index]),
			    Language.Get("OK"), 
			    SpecialInvetory.Instance.DiamondItem,
				null, null,
			    string.Format(Language.Get("event_reward_" + myData.questType[index]), myData.limits[index]),
			    false , false);
			
			SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, myData.rewards[index], true);
			myData.rewards[index] = 0;
			
			Save();
		}
	}
	
	public override Type SerializeType { get { return typeof(OfferData); } }
	
	public override object SerializedObject {
		get {
			return myData;
		}
		// Values that are not OfferData, null included, are ignored, and myData keeps its current
		// value.
		set {
			if (value is OfferData) {
				myData = value as OfferData;
			}
		}
	}
	
	public override object EmptySerializedObject {
		get {
			return new OfferData();
		}
		set {}
	}
}
