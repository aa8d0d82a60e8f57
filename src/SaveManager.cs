/*
 * Saves game state. Every registered serialized object is written to PlayerPrefs as a string.
 * Unless the save is local-only, the same strings are packed into one byte blob and uploaded to
 * cloud storage under dataFilename; the blob starts with a header holding UTC ticks, level, xp,
 * dig count and online id. Cloud loads come in through platform events that PlatformInit
 * subscribes. DoUpdate checks any pending cloud blob against local progress; if the cloud is
 * newer, it asks the player whether to keep local data or reload. Saves made before any cloud
 * header has been read are held back as delayed data, then uploaded or dropped once the header is
 * compared.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using System.Collections.Generic;

public class SaveManager {

	/// <summary>
	/// Realtime of the last save; OnFileSave measures its throttle from this.
	/// </summary>
	float lastSaveTime;

	/// <summary>
	/// Seconds between throttled saves, and between periodic cloud reloads in DoUpdate.
	/// </summary>
	float savePeriod = 180;
	float reloadPeriod = 180;

	string dataFilename = "data.dat";
	/// <summary>
	/// PlayerPrefs key holding the UTC ticks of the last save written or adopted, as a decimal
	/// string; IsCloudDataNewer compares it with the cloud header's ticks.
	/// </summary>
	string cloudSaveUtcTimeKey = "cloudSaveUtcTimeKey";

	public SaveManager() {
		lastSaveTime = Time.realtimeSinceStartup;
	}

	#region Singleton
	private static SaveManager instance = null  ;
	public static SaveManager Instance	{
		get	{
			if(instance ==null) {
				instance = new SaveManager()  ;
			}
			return instance ;
		}
	}
	#endregion
	
	/// <summary>
	/// Pair with PlatformRelease; subscribing twice without releasing would run each handler twice
	/// per event.
	/// </summary>
	public void PlatformInit()
	{
		InGameSerializedSingleton<OnlineFeatures>.Instance.socialPlatform.onAuthenticated += this.OnSocialPlatformAuthenticate;
		InGameSerializedSingleton<OnlineFeatures>.Instance.socialPlatform.onLoadFromCloud += this.OnLoadFromCloud;
	}
	public void PlatformRelease()
	{
		InGameSerializedSingleton<OnlineFeatures>.Instance.socialPlatform.onAuthenticated -= this.OnSocialPlatformAuthenticate;
		InGameSerializedSingleton<OnlineFeatures>.Instance.socialPlatform.onLoadFromCloud -= this.OnLoadFromCloud;
	}
	
	/// <summary>
	/// The argument is ignored. With a save at 100s, calls before 280s do nothing.
	/// </summary>
	public void OnFileSave(InGameSerializedObject serializedObject)
	{
		if(Time.realtimeSinceStartup - lastSaveTime >= savePeriod)
		{
			this.OnForceSave();
		}
	}
	
	/// <summary>
	/// forceOverwrite uploads without comparing against cloud progress; localOnly writes
	/// PlayerPrefs only.
	/// </summary>
	public void OnForceSave(bool forceOverwrite = false, bool localOnly = false)
	{
		lastSaveTime = Time.realtimeSinceStartup;

		this.SaveAll(forceOverwrite, localOnly);

		Debug("OnForceSave");
	}

	/// <summary>
	/// A missing key, an empty string or a deserialization exception (which is logged) all fall
	/// back to EmptySerializedObject.
	/// </summary>
	public void Load(InGameSerializedObject serializedObject)
	{
		if(PlayerPrefs.HasKey(serializedObject.name))
		{
			string dataStr = PlayerPrefs.GetString(serializedObject.name);
			if(!string.IsNullOrEmpty(dataStr))
			{
				object loaded = null;
				try
				{
					loaded = GameSaver.DeserializeObjectFromString(dataStr, serializedObject.SerializeType);
				}
				catch(Exception e)
				{
					UnityEngine.Debug.LogError("Save manager - deserialization error! " + serializedObject.name + "\nException: " + e.ToString());
				}
				serializedObject.SerializedObject = loaded == null ? serializedObject.EmptySerializedObject : loaded;
			}
			else
				serializedObject.SerializedObject = serializedObject.EmptySerializedObject;
		}
		else
			serializedObject.SerializedObject = serializedObject.EmptySerializedObject;
	}

	#region CloudData

	/// <summary>
	/// Last blob received for dataFilename, held until TryUseCloudData adopts or drops it.
	/// </summary>
	byte[] cloudData = null;
	/// <summary>
	/// MinValue keeps DoUpdate's periodic reload off until authentication sets a positive time.
	/// </summary>
	float lastReload = float.MinValue;
	/// <summary>
	/// Progress read from the cloud header. Null means no header has been read yet, which makes
	/// SaveAll delay its upload; badData marks an unreadable header.
	/// </summary>
	CheckObject checkObject = null;
	DelayedSaveData delayedSaveData = null;

	class CheckObject
	{
		public int level;
		public int xp;
		public int digCount;
		public bool badData;
	}

	/// <summary>
	/// A save made while checkObject was null, kept with its progress until IsCloudDataNewer
	/// uploads or discards it.
	/// </summary>
	class DelayedSaveData : CheckObject
	{
		public byte[] data;
	}

	/// <summary>
	/// Runs from DoUpdate. While a dialog is open, cloudData stays pending; otherwise data that
	/// isn't newer is dropped.
	/// </summary>
	public void TryUseCloudData()
	{
		if(DialogGui.Instance.IsShowed)
			return;

		if(cloudData != null && IsCloudDataNewer())
		{
			Debug("TryUseCloudData - newer data");

			DialogGui.Instance.showTextAndTwoBIGButtons(Language.Get("saved_game_title"), Language.Get("saved_game_message"),
			                                            Language.Get("saved_game_useLocal"), Language.Get("saved_game_reload"),
			                                            (o) => {
				// Keeping local data force-saves, so the cloud is overwritten whatever its
				// progress.
				cloudData = null;
				this.OnForceSave(true);
			}, null, (o) => {
				// The read order must match SaveAll's write order: int64 ticks, three int32, a
				// bool, an int64 id, then key/value string pairs until the stream ends.
				MemoryStream cloudDataStream = new MemoryStream(cloudData);
				using(BinaryReader reader = new BinaryReader(cloudDataStream)) {
					try {
						long saveTimeUtc = reader.ReadInt64();
						int level = reader.ReadInt32();
						int xp = reader.ReadInt32();
						int digCount = reader.ReadInt32();
						bool hasOnlineId = reader.ReadBoolean();
						long onlineId = reader.ReadInt64();
						List<string> keys = new List<string>();
						List<string> drops = new List<string>();
						while(reader.BaseStream.Position != reader.BaseStream.Length)
						{
							keys.Add(reader.ReadString());
							drops.Add(reader.ReadString());
						}

						// Adopting the cloud timestamp makes the same blob compare as not newer
						// after the reload.
						PlayerPrefs.SetString(cloudSaveUtcTimeKey, saveTimeUtc.ToString());
						if(hasOnlineId)
							GameSaver.SetOnlineId(onlineId);
						
						for(int i = 0; i < keys.Count; ++i)
							PlayerPrefs.SetString(keys[i], drops[i]);
					}
					catch(Exception e)
					{
						UnityEngine.Debug.LogError("Caught exception in SaveManager.TryUseCloudData: " + e.ToString());
						// All reads come before any PlayerPrefs write, so a truncated blob leaves
						// local prefs unchanged; the scene still reloads.
						checkObject = new CheckObject() {
							badData = true
						};
					}
				}

				PlatformRelease();
				cloudData = null;

				Application.LoadLevel(0);
			}, null);
		}
		else
			cloudData = null;
	}

	#endregion

	public void DoUpdate()
	{
		this.TryUseCloudData();

		// lastReload is positive only after authentication, so polling starts there.
		if(lastReload > 0 && Time.realtimeSinceStartup - lastReload > reloadPeriod)
		{
			lastReload = Time.realtimeSinceStartup;
			InGameSerializedSingleton<OnlineFeatures>.Instance.socialPlatform.LoadFromCloud(dataFilename);
		}
	}

	void SaveAll(bool forceOverwrite, bool localOnly)
	{
		Debug("SaveAll " + ((InGameSerializedObject.ObjectsToSerialize[6] as MineManager).SerializedObject as MineManager.MineDataToSave).starsGained.Count);
		
		// Every object is serialized first, and the same strings feed both PlayerPrefs and the
		// cloud blob.
		Dictionary<string, string> serialObjects = new Dictionary<string, string>();
		foreach(InGameSerializedObject objToSerialize in InGameSerializedObject.ObjectsToSerialize)
		{
			string str = GameSaver.SerializeObjectToString(objToSerialize.SerializedObject, objToSerialize.SerializeType);
			serialObjects[objToSerialize.name] = str;
		}
		
		foreach(var kvp in serialObjects)
		{
			PlayerPrefs.SetString(kvp.Key, kvp.Value);
		}

		if(localOnly == false)
		{
			MemoryStream cloudDataStream = new MemoryStream();
			long saveTimeUtcTicks;
			using(BinaryWriter writer = new BinaryWriter(cloudDataStream)) {
				DateTime saveTimeUtc = DateTime.UtcNow;
				saveTimeUtcTicks = saveTimeUtc.Ticks;
				// The local timestamp equals the uploaded one, so the next cloud load of this blob
				// is not seen as newer by time.
				PlayerPrefs.SetString(cloudSaveUtcTimeKey, saveTimeUtcTicks.ToString());
				writer.Write(saveTimeUtcTicks);
				writer.Write(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel);
				writer.Write(InGameSerializedSingleton<LevelManager>.Instance.experiences);
				writer.Write(InGameSerializedSingleton<EndGameProgressManager>.Instance.data.mineNumber);
				writer.Write(InGameSerializedSingleton<OnlineFeatures>.Instance.dataObject.isSet);
				writer.Write(InGameSerializedSingleton<OnlineFeatures>.Instance.dataObject.myId);

				foreach(var kvp in serialObjects)
				{
					writer.Write(kvp.Key);
					writer.Write(kvp.Value);
					PlayerPrefs.SetString(kvp.Key, kvp.Value);
				}
			}
			byte[] allData = cloudDataStream.ToArray();
			Debug("SaveAll - saveData - " + allData.Length + " bytes");

			// With no cloud header and no force, the blob is held. In the else branch, checkObject
			// is null only when forceOverwrite is true. Otherwise the upload happens if the header
			// was bad or local progress is at least the cloud's.
			if(checkObject == null && !forceOverwrite)
			{
				delayedSaveData = new DelayedSaveData {
					level = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel,
					xp = InGameSerializedSingleton<LevelManager>.Instance.experiences,
					digCount = InGameSerializedSingleton<EndGameProgressManager>.Instance.data.mineNumber,
					data = allData
				};
			}
			else if(forceOverwrite || checkObject == null || checkObject.badData ||
			        CanGameValuesBeNewer(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel, InGameSerializedSingleton<LevelManager>.Instance.experiences, InGameSerializedSingleton<EndGameProgressManager>.Instance.data.mineNumber,
			                          checkObject.level, checkObject.xp, checkObject.digCount))
			{
				InGameSerializedSingleton<OnlineFeatures>.Instance.SaveToCloud(dataFilename, allData);
			}
		}
	}

	/// <summary>
	/// The cloud counts as newer when there is no local timestamp, or its progress is strictly
	/// ahead, or its ticks are later. Example: cloud (5, 10 xp) against local (5, 20 xp) is not
	/// ahead, so the timestamps decide. The header is also stored in checkObject.
	/// </summary>
	bool IsCloudDataNewer()
	{
		if(cloudData != null)
		{
			if(PlayerPrefs.HasKey(cloudSaveUtcTimeKey) == false)
				return true;

			MemoryStream cloudDataStream = new MemoryStream(cloudData);
			using(BinaryReader reader = new BinaryReader(cloudDataStream)) {
				try {
					long saveTimeUtc = reader.ReadInt64();
					int level = reader.ReadInt32();
					int xp = reader.ReadInt32();
					int digCount = reader.ReadInt32();
					if(checkObject == null)
						checkObject = new CheckObject();
					checkObject.level = level;
					checkObject.xp = xp;
					checkObject.digCount = digCount;
					if(AreGameValuesNewer(level, xp, digCount,
					                      InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel, InGameSerializedSingleton<LevelManager>.Instance.experiences, InGameSerializedSingleton<EndGameProgressManager>.Instance.data.mineNumber))
					{
						return true;
					}
					long localSaveTimeUtc;
					if(long.TryParse(PlayerPrefs.GetString(cloudSaveUtcTimeKey), out localSaveTimeUtc))
					{
						Debug("IsCloudDataNewer - compare - " + new System.DateTime(localSaveTimeUtc) + " (" + localSaveTimeUtc + ", " + saveTimeUtc + ")");
						if(saveTimeUtc > localSaveTimeUtc)
							return true;
					}
				} catch(Exception e) {
					// A bad header is reported as not newer, and badData later lets saves
					// overwrite it.
					checkObject = new CheckObject {
						badData = true
					};
					UnityEngine.Debug.LogError("Caught exception in SaveManager.IsCloudDataNewer: " + e.ToString());
					return false;
				}
			}

			// Reached only when the cloud was not judged newer. The held save is uploaded if it
			// ties or beats cloud progress, and is dropped either way.
			if(delayedSaveData != null && checkObject != null)
			{
				if(checkObject.badData ||
				   CanGameValuesBeNewer(delayedSaveData.level, delayedSaveData.xp, delayedSaveData.digCount,
				        checkObject.level, checkObject.xp, checkObject.digCount))
				{
					Debug("IsCloudDataNewer - delayed save");
					InGameSerializedSingleton<OnlineFeatures>.Instance.SaveToCloud(dataFilename, delayedSaveData.data);
				}
				delayedSaveData = null;
			}
		}

		Debug("IsCloudDataNewer - older");
		return false;
	}

	void OnSocialPlatformAuthenticate()
	{
		lastReload = Time.realtimeSinceStartup;
		InGameSerializedSingleton<OnlineFeatures>.Instance.socialPlatform.LoadFromCloud(dataFilename);
	}
	
	void OnLoadFromCloud(string filename, byte[] data)
	{
		Debug("OnLoadFromCloud(" + filename + ", " + data.Length + ")");
		// Blobs for other filenames are ignored.
		if(filename == dataFilename)
		{
			cloudData = data;
		}
	}

	void Debug(string msg)
	{
	}

	/// <summary>
	/// Compares level, then xp, then dig count, strictly: (3, 50, 7) against (3, 50, 7) gives
	/// false.
	/// </summary>
	bool AreGameValuesNewer(int gameLevel, int gameXp, int gameDigCount,
	                        int level, int xp, int digCount)
	{
		if(gameLevel > level)
			return true;

		if(gameLevel == level)
		{
			if(gameXp > xp)
				return true;

			if(gameXp == xp && gameDigCount > digCount)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Same order, but an equal dig count counts: (3, 50, 7) against (3, 50, 7) gives true, so
	/// equal progress still uploads.
	/// </summary>
	bool CanGameValuesBeNewer(int gameLevel, int gameXp, int gameDigCount,
	                          int level, int xp, int digCount)
	{
		if(gameLevel > level)
			return true;
		
		if(gameLevel == level)
		{
			if(gameXp > xp)
				return true;

			if(gameXp == xp && gameDigCount >= digCount)
				return true;
		}
		
		return false;
	}
}
