/*
 * Holds the player's saved preferences (sound and music switches and volumes, chosen character,
 * push-notification state) in a SettingsData object that the serialized-singleton base loads and
 * stores through SerializedObject. Most setters call Save only on a real change. It also switches
 * the musicLoop AudioSource between menu and game clips. Pausing or quitting records the time and
 * schedules three local notifications. After resume, the third Update runs checkrewards, which
 * pays a gift scaled to the time away and then clears the stored time so each absence pays once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Settings
	: InGameSerializedSingleton<Settings>
{
	public enum CharakterType
	{
		Man,
		Woman,
		Alien
	}
	
	/// <summary>
	/// Saved state. MinValue for the last ask puts the five-day cooldown in the past. MaxValue for
	/// lastOffDate means no pause is recorded, so checkrewards pays nothing.
	/// </summary>
	public class SettingsData
	{
		public bool sound;
		public CharakterType charakter;
		public bool music;
		public float musicVolume;
		public float soundVolume;
		public bool socialNotification;
		public int notificationAsked;
		public DateTime lastTimeDialogShowed;
		public int pushAllowedProgress;
		public DateTime lastOffDate;
		
		public SettingsData()
		{
			sound = true;
			music  = true;
			musicVolume = 1.0f;
			soundVolume = 1.0f;
			socialNotification = false;
			charakter = CharakterType.Man;
			notificationAsked = 0;
			lastTimeDialogShowed = DateTime.MinValue;
			pushAllowedProgress = 0;
			lastOffDate = DateTime.MaxValue;
		}
	}
	
	public enum NotificationAskType
	{
		Clan,
		Market,
		General,
		Energy
	}
	
	private readonly string[] notificationTexts = new string[] {
		"notifications_accept_clan",
		"notifications_accept_market",
		"notifications_accept_general",
		"notifications_accept_general"
	};
	
	/// <summary>
	/// Without forceUse, this returns when notifications are already on, after two earlier asks, or
	/// within five days of the last ask. Energy asks also need at least one earlier ask and an
	/// energy state that cannot start. forceUse resets the counter to 0 instead of counting up.
	/// Either way the ask time is stored.
	/// </summary>
	public void tryAskForNotifications(NotificationAskType askType, bool forceUse = false)
	{
		if (!forceUse) {
			if (socialNotification || myData.notificationAsked > 1 || (myData.lastTimeDialogShowed.AddDays(5) > DateTime.UtcNow)) {
				return;
			}
		}
		
		if (askType == NotificationAskType.Energy) {
			if (myData.notificationAsked < 1 || EnergyManagerWithBatteries.Instance.canStart()) {
				return;
			}
		}
		
		if (forceUse) {
			myData.notificationAsked = 0;
		} else {
			myData.notificationAsked += 1;
		}
		
		myData.lastTimeDialogShowed = DateTime.UtcNow;
	}
	
	public int pushAllowedProgres {
		get {
			return myData.pushAllowedProgress;
		}
		set {
			if (myData.pushAllowedProgress != value) {
				myData.pushAllowedProgress = value;
				Save();
			}
		}
	}
	
	public bool socialNotification {
		get {
			return myData.socialNotification;
		}
		set {
			if (value != myData.socialNotification) {
				myData.socialNotification = value;
				// Turning notifications on moves pushAllowedProgress from 0 to 1, leaving higher
				// values alone, before registering.
				if (myData.socialNotification) {
					if (myData.pushAllowedProgress == 0) {
						myData.pushAllowedProgress = 1;
					}
					NotificationsManager.Instance.registerPushNotification();
				} else {
					NotificationsManager.Instance.denyPushNotification();
				}
			}
		}
	}
	
	public bool allowedSound {
		get {
			return myData.sound;
		}
		set {
			if (value != myData.sound) {
				myData.sound = value;
				Save();
			}
		}
	}
	
	public bool allowedMusic {
		get {
			return myData.music;
		}
		set {
			if (value != myData.music) {
				myData.music = value;
				Save();
			}
			// Runs even when the value is unchanged, so assigning the current value re-syncs the
			// AudioSource.
			if (myData.music) {
				musicLoop.Play();
			} else {
				musicLoop.Stop();
			}
		}
	}
	
	public float soundVolume {
		get {
			return myData.soundVolume;
		}
		set {
			// Clamps to 0..1, so 1.4 is stored as 1.0 and -0.2 as 0.0, and saves only if the
			// clamped value differs.
			if (value > 1.0f) {
				value = 1.0f;
			}
			
			if (value < 0.0f) {
				value = 0.0f;
			}
			
			if (value != myData.soundVolume) {
				myData.soundVolume = value;
				Save();
			}
		}
	}
	
	public float musicVolume {
		get {
			return myData.musicVolume;
		}
		set {
			if (value > 1.0f) {
				value = 1.0f;
			}
			
			if(value < 0.0f) {
				value = 0.0f;
			}
			
			if (value != myData.musicVolume) {
				myData.musicVolume = value;
				Save();
			}
			
			musicLoop.volume = value;
		}
	}
	
	protected override void Start ()
	{
		base.Start ();
		// Update then calls Play on each of the next two frames while music is enabled.
		startMusic = 2;
		musicLoop.volume = myData.musicVolume;
	}
	
	public CharakterType minerChoosen {
		get {
			return myData.charakter;
		}
		set {
			if (value != myData.charakter) {
				myData.charakter = value;
				Save();
				if (mineChooseChange != null) {
					mineChooseChange();
				}
			}
		}
	}
	
	public AudioSource musicLoop;
	public AudioClip menuMusic;
	public AudioClip gameMusic;
	private SettingsData myData;
	
	public Action mineChooseChange;
	
	private int sendFlurry;
	private int startMusic;
	
	public override Type SerializeType { get { return typeof(SettingsData); } }
	
	public override object SerializedObject {
		get {
			return myData;
		}
		set {
			// A null load falls back to fresh defaults. A value of another type becomes null
			// through the as cast.
			if (value == null) {
				myData = EmptySerializedObject as SettingsData;
			} else {
				myData = value as SettingsData;
			}
		}
	}
	
	public override object EmptySerializedObject {
		get {
			return new SettingsData();
		}
		set {}
	}
	
	public void OnGameStart() {
		StartCoroutine (changeSound(gameMusic));
	}

	public void pauseMusic(bool pause) {
		if (myData.music) {
			if (pause) {
				musicLoop.Pause ();
			} else {
				musicLoop.UnPause ();
			}
		}
	}

	/// <summary>
	/// With music off only the clip is swapped, so a later Play starts the right track.
	/// </summary>
	IEnumerator changeSound(AudioClip nc) {
		if (myData.music) {
			musicLoop.Stop();
			musicLoop.loop = true;
			musicLoop.clip = nc;
			musicLoop.Play(); // start
		} else {
			musicLoop.clip = nc; // jen použijeme pro pozdější start
		}
		yield return null;
	}
	
	void OnGameEnd() {
		StartCoroutine (changeSound(menuMusic));
	}
	
	public  AudioClip rewardSound;
	/// <summary>
	/// Picks the largest tier the absence reaches: 14 or more days gives reward14d crystals, 5 or
	/// more gives 3 crystals, 3 or more gives the treasure-chest welcome-back coins, and less gives
	/// nothing. For example, 6 days away yields 3 crystals.
	/// </summary>
	private void checkrewards()
	{	
		// user is rewarded
		if (myData.lastOffDate < DateTime.UtcNow) {
			TimeSpan offLast = DateTime.UtcNow - myData.lastOffDate;
			string what = string.Empty;
			int hmm = 0;
			string translate = "COINS";
			if (offLast.TotalDays >= 14) {
				hmm = reward14d;
				what = SpecialInvetory.Instance.DiamondItem;
				translate = "CRYSTALS";
			} else 
			if (offLast.TotalDays >= 5) {
				hmm = 3;
				what = SpecialInvetory.Instance.DiamondItem;
				translate = "CRYSTALS";
			} else 
			if (offLast.TotalDays >= 3) {
				hmm = TreasureChestManager.TreasureChestData.welcombackCois;
				what = SpecialInvetory.Instance.CoinItem;
			}
			
			if (hmm> 0 && what.Length > 1) {
				// reward user
				SpecialInvetory.Instance.Add(what, hmm, true);
				DialogGui.Instance.showGainDialog(
					Language.Get("welcome_back"), 
					string.Format(Language.Get("gift_canary"), hmm, Language.Get(translate)),
					Language.Get("OK"),
					what,
					null, null, null,
					false, true);
				ParticlesPlayer.particlePlayer.playSound(rewardSound, 1.0f);
			}
		
		}
		// Reset whether or not anything was paid, so the same absence is never rewarded twice.
		myData.lastOffDate = DateTime.MaxValue;
		Save();
	}
	
	/// <summary>
	/// Counts down over Update calls. checkrewards runs once, on the third Update after startup or
	/// after a pause rearms it.
	/// </summary>
	private int canCheckReward = 3;
	private void Update() {
		if (canCheckReward > 0) {
			canCheckReward -= 1;
			if (canCheckReward == 0) {
				checkrewards();
			}
		}
		
		if (startMusic > 0) {
			--startMusic;
			if (myData.music) {
				musicLoop.Play();
			}
		}
	}
	
	public void HandleApplicationPause(bool paused){
		if (paused) {
			myData.lastOffDate = DateTime.UtcNow;
			Save();
			
			Dictionary<string,string> hash = new Dictionary<string, string>();
			
			int why = 1;
			hash["welcome back"] = why.ToString();
			// Delays are in seconds: 72 hours, 120 hours and 14 days, matching the 3, 5 and 14 day
			// tiers in checkrewards. Each is tagged with its tier number under the same key.
			NotificationsManager.Instance.setLocalNotification(60f * 60f * 72f,
				string.Format(Language.Get("gift_push_notification"), TreasureChestManager.TreasureChestData.welcombackCois, Language.Get("Coins")),
				Language.Get("gift_push_notification_android_title"),
				string.Format(Language.Get("gift_push_notification_android_description"), TreasureChestManager.TreasureChestData.welcombackCois, Language.Get("Coins")),
				hash);
	
			why = 2;
			hash["welcome back"] = why.ToString();
			NotificationsManager.Instance.setLocalNotification(60f * 60f * 120f,
				string.Format(Language.Get("gift_push_notification"), 3, Language.Get("Crystals")),
				Language.Get("gift_push_notification_android_title"),
				string.Format(Language.Get("gift_push_notification_android_description"), 3, Language.Get("Crystals")),
				hash);
			
			why = 3;
			hash["welcome back"] = why.ToString();
			NotificationsManager.Instance.setLocalNotification(60f * 60f * 24f * 14f,
				string.Format(Language.Get("gift_push_notification"), reward14d, Language.Get("Crystals")),
				Language.Get("gift_push_notification_android_title"),
				string.Format(Language.Get("gift_push_notification_android_description"), reward14d, Language.Get("Crystals")),
				hash);
			
			// Rearms the countdown so rewards are checked on the third Update after the app runs
			// again.
			canCheckReward = 3;
		}
	}
	
	/// <summary>
	/// Quitting is treated as a pause, so the off time and notifications are recorded.
	/// </summary>
	public void HandleQuit(){
		HandleApplicationPause (true);
	}
	private const int reward5d = 3;
	private const int reward14d = 10;
}
