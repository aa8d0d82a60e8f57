/*
 * Routes notification payloads, given as key/value dictionaries, to game systems: a shop flag
 * starts an inventory check, invitation and clan-message flags refresh clan data, and a gift flag
 * checks gifts. Platform subclasses receive the native callbacks, turn them into dictionaries and
 * call processNotification for a notification that arrives while the app runs, or
 * processStartUpNotification for one that launched it. The public virtual methods are empty here
 * and are overridden per platform. Each branch looks at EnergyManagerWithBatteries.isInGame:
 * outside a game it fetches data at once, and during a game it only removes timers or passes false
 * to checkInventory.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NotificationsManager
{
	#region  singleton implementation 

	private static NotificationsManager instance = null;

	public NotificationsManager()
	{
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static NotificationsManager Instance
	{
		get
		{
			// The first access creates a NotificationsManagerAndroid, and every later access
			// returns that same object.
			if (instance == null)
			{
				instance = new NotificationsManagerAndroid();
			}
			return instance;
		}
	}

    #endregion

    /// <summary>
    /// The virtual methods below do nothing in this class, so a subclass override that calls base
    /// only adds its own behaviour.
    /// </summary>
    public virtual void Init()
	{
	}
	
	public virtual void Release()
	{

	}
	
	public virtual void HandleQuit()
	{
	}
	
	public virtual void registerPushNotification()
	{
	}
	
	public virtual void denyPushNotification()
	{
	}
	
	public virtual void trySendToken()
	{
	}
	
	public virtual void cancelLocalNotifications()
	{
	}
	
	public virtual void setLocalNotification(float inTime, string txt, string title, string subtitle, Dictionary<string,string> specialParams)
	{
	}
	
	/// <summary>
	/// Every flag must be the string "1" to count; a boxed number or any other value is ignored.
	/// Only "1" is accepted for invite here, while the live path also accepts "2" and "3", and
	/// gifts are not handled at start-up.
	/// </summary>
	protected void processStartUpNotification(System.Collections.IDictionary dic)
	{
		if (dic.Contains("shop") && dic["shop"] is string && dic["shop"] as string == "1")
		{
			InGameSerializedSingleton<OnlineFeatures>.Instance.checkInventory(!EnergyManagerWithBatteries.Instance.isInGame);
		}
		if (dic.Contains("invite") && dic["invite"] is string && dic["invite"] as string == "1")
		{
			if (!EnergyManagerWithBatteries.Instance.isInGame)
			{
				InGameSerializedSingleton<ClanManager>.Instance.invitationsCheck(true);
			}
			else 
			{
				InGameSerializedSingleton<ClanManager>.Instance.removeInvitationTimer();
			}
		}
		if (dic.Contains("clanMSG") && dic["clanMSG"] is string && dic["clanMSG"] as string == "1")
		{
			InGameSerializedSingleton<ClanManager>.Instance.removeClanDetailTimer();
			if (!EnergyManagerWithBatteries.Instance.isInGame)
			{
				InGameSerializedSingleton<ClanManager>.Instance.tryGetClanDetails();
			}
		}
		// For a single entry such as shop=1 this becomes "shop - 1"; several entries give "multi",
		// and an empty dictionary keeps "unknow".
		string trackData = "unknow";
		if (dic != null && dic.Count > 0)
		{
			if (dic.Count == 1)
			{
				IEnumerator _enum = dic.Keys.GetEnumerator();
				IEnumerator _enum2 = dic.Values.GetEnumerator();
				if (_enum.MoveNext() && _enum2.MoveNext())
				{
					trackData = string.Format("{0} - {1}", _enum.Current, _enum2.Current);
				}
			}
			else
			{
				trackData = "multi";
			}
		}
	}
	
	protected void processNotification(IDictionary dic)
	{
		if (dic.Contains("shop") && dic["shop"] is string && dic["shop"] as string == "1")
		{
			InGameSerializedSingleton<OnlineFeatures>.Instance.checkInventory(!EnergyManagerWithBatteries.Instance.isInGame);
		}
		// The invitation statuses "1", "2" and "3" are handled the same way; any other value is
		// skipped.
		if (dic.Contains("invite") && dic["invite"] is string)
		{
			string status = dic["invite"] as string;
			if (status == "1" || status == "2" || status == "3")
			{
				if (!EnergyManagerWithBatteries.Instance.isInGame)
				{
					InGameSerializedSingleton<ClanManager>.Instance.invitationsCheck(true);
				}
				else 
				{
					InGameSerializedSingleton<ClanManager>.Instance.removeInvitationTimer();
				}
			}
		}
		// The gift check runs only outside a game; during a game a gift notification has no effect
		// here.
		if (dic.Contains("gift") && dic["gift"] is string && dic["gift"] as string == "1")
		{
			if (!EnergyManagerWithBatteries.Instance.isInGame)
			{
				InGameSerializedSingleton<OnlineFeatures>.Instance.checkGifts(true);
			}
		}
		if (dic.Contains("clanMSG") && dic["clanMSG"] is string && dic["clanMSG"] as string == "1")
		{
			InGameSerializedSingleton<ClanManager>.Instance.removeClanDetailTimer();
			if (!EnergyManagerWithBatteries.Instance.isInGame)
			{
				InGameSerializedSingleton<ClanManager>.Instance.tryGetClanDetails();
			}
		}
	}
	
	protected void sendToken(string token, string type)
	{
	}
}
