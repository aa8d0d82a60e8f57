/*
 * Android implementation of the notification manager, fed by push-registration and notification
 * callbacks. Incoming payloads are flattened into string dictionaries before the base class routes
 * them, so the base class's string checks match. Registration callbacks store the token and move
 * Settings.pushAllowedProgres forward. On quit, the remembered local-notification ids are written
 * to PlayerPrefs as one comma-separated string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationsManagerAndroid : NotificationsManager
{
	private const string gcmSenderId = "YOUR_GCM_SENDER_ID";

	/// <summary>
	/// Ids are saved on quit under sentLocalNotificationIdsKey.
	/// </summary>
	private List<int> sentLocalNotificationIds = new List<int>();
	private const string sentLocalNotificationIdsKey = "sentLocalNotificationIds";
	
	#region save push token

	// Для этого класса локальный пуш токен не нужен, поэтому он не сохраняется
	private const string serverPushTokenKey = "serverPushTokenKey";
	
	#endregion
	
	public override void Init()
	{
		base.Init ();
		EtceteraAndroidManager.notificationReceivedEvent += etceteraNotificationReceivedEvent;
		GoogleCloudMessagingManager.notificationReceivedEvent += gcmNotificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent += gcmRegistrationSucceededEvent;
		GoogleCloudMessagingManager.registrationFailedEvent += gcmRegistrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent += gcmUnregistrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent += gcmUnregistrationFailedEvent;
		// Hands over the notification the player opened the game by, if there is one.
		EtceteraAndroid.checkForNotifications();
		GoogleCloudMessaging.checkForNotifications();
	}
	
	public override void Release()
	{
		base.Release ();
		EtceteraAndroidManager.notificationReceivedEvent -= etceteraNotificationReceivedEvent;
		GoogleCloudMessagingManager.notificationReceivedEvent -= gcmNotificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent -= gcmRegistrationSucceededEvent;
		GoogleCloudMessagingManager.registrationFailedEvent -= gcmRegistrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent -= gcmUnregistrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent -= gcmUnregistrationFailedEvent;
	}
	
	public override void HandleQuit()
	{
		base.HandleQuit();
		// Nothing is written when the list is empty, so a string saved earlier stays in
		// PlayerPrefs unchanged.
		if (sentLocalNotificationIds.Count > 0)
		{
			// Ids 3 and 7 are saved as "3,7", with a comma only between entries.
			var builder = new System.Text.StringBuilder();
			foreach(int id in sentLocalNotificationIds)
			{
				if (builder.Length != 0) builder.Append(',');
				builder.Append(id);
			}
			PlayerPrefs.SetString(sentLocalNotificationIdsKey, builder.ToString());
		}
	}
	
	private bool sendingToken = false;
	private string pushToken;
	
	public override void registerPushNotification ()
	{
		base.registerPushNotification ();
		// Marks a registration as in progress; the success callback clears it.
		sendingToken = true;
		GoogleCloudMessaging.register(gcmSenderId);
	}
	
	public override void denyPushNotification ()
	{
		base.denyPushNotification ();
		GoogleCloudMessaging.unRegister();
	}
	
	public override void trySendToken ()
	{
		base.trySendToken ();
		string lastSendedToken = PlayerPrefs.GetString(serverPushTokenKey, null);
	}
	
	public override void cancelLocalNotifications ()
	{
		base.cancelLocalNotifications ();
		// Cancels the ids saved before the last quit and the ones sent since.
		foreach (string id in PlayerPrefs.GetString(sentLocalNotificationIdsKey, "").Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
		{
			EtceteraAndroid.cancelNotification(int.Parse(id));
		}
		sentLocalNotificationIds.ForEach(EtceteraAndroid.cancelNotification);
		sentLocalNotificationIds.Clear();
		PlayerPrefs.DeleteKey(sentLocalNotificationIdsKey);
	}
	
	public override void setLocalNotification (float inTime, string txt, string title, string subtitle, Dictionary<string, string> specialParams)
	{
		base.setLocalNotification (inTime, txt, title, subtitle, specialParams);
		// The extra data is sent as the flat comma list that etceteraNotificationReceivedEvent reads back.
		List<string> extraData = new List<string>();
		foreach (var param in specialParams)
		{
			extraData.Add(param.Key);
			extraData.Add(param.Value);
		}
		sentLocalNotificationIds.Add(EtceteraAndroid.scheduleNotification((long)inTime, title, subtitle, txt, string.Join(",", extraData.ToArray())));
	}
	
	private void etceteraNotificationReceivedEvent( string extraData )
	{
		Dictionary<string, string> temp = new Dictionary<string, string>();
		// The extra data is a flat comma list of alternating keys and values: "shop,1,invite,1"
		// gives shop=1 and invite=1. An odd number of items gives an empty dictionary, and a
		// repeated key makes Dictionary.Add throw.
		if (!String.IsNullOrEmpty(extraData))
		{
			var items = extraData.Split(',');
			if (items.Length % 2 == 0)
			{
				for(int i = 0; i < items.Length; i += 2)
				{
					string key = items[i];
					string val = items[i+1];
					temp.Add(key, val);
				}
			}
		}
		processStartUpNotification(temp);
	}
	
	private void gcmNotificationReceivedEvent( Dictionary<string,object> obj )
	{
		Dictionary<string, string> temp = new Dictionary<string, string>();
		// Null values are dropped and every other value becomes a string, so a flag sent as a
		// number 1 still matches "1" in the base class.
		foreach(var parm in obj)
		{
			if (parm.Value != null)
			{
				temp.Add(parm.Key, parm.Value.ToString());
			}
		}
		processNotification(temp);
	}
	
	private void gcmRegistrationSucceededEvent( string registrationId )
	{
		pushToken = registrationId;
		sendingToken = false;
		// A pushAllowedProgres of 1 or -1 becomes 2 on success, and any other value is left alone.
		// The failure callback below turns only 1 into -1, so a later success can still reach 2.
		if (InGameSerializedSingleton<Settings>.Instance.pushAllowedProgres == 1 ||
		    InGameSerializedSingleton<Settings>.Instance.pushAllowedProgres == -1)
			InGameSerializedSingleton<Settings>.Instance.pushAllowedProgres = 2;
		// The token is sent only while online.
		if (InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
		{
			trySendToken();
		}
	}
	
	private void gcmRegistrationFailedEvent( string msg )
	{
		if (InGameSerializedSingleton<Settings>.Instance.pushAllowedProgres == 1)
			InGameSerializedSingleton<Settings>.Instance.pushAllowedProgres = -1;
	}
	
	private void gcmUnregistrationSucceededEvent()
	{

	}
	
	private void gcmUnregistrationFailedEvent( string msg )
	{

    }
}
