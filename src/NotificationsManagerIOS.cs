using System.Collections.Generic;
using System.Collections;
using UnityEngine;
#if UNITY_IPHONE
using prime31;
#endif

public class NotificationsManagerIOS : NotificationsManager
{
	public override void Init()
	{
		base.Init ();
	}
	
	public override void Release()
	{
		base.Release ();
	}	
	
	private bool sendingToken = false; 
	private string pushToken;
	
	public override void registerPushNotification()
	{
		base.registerPushNotification ();
		sendingToken = true;
	}
	
	public override void denyPushNotification()
	{
		base.denyPushNotification();
	}
	
	public override void trySendToken()
	{
		base.trySendToken ();
	}
	
	public override void cancelLocalNotifications()
	{
        base.cancelLocalNotifications ();
	}
	
	public override void setLocalNotification (float inTime, string txt, string title, string subtitle, Dictionary<string, string> specialParams)
	{
        base.setLocalNotification (inTime, txt, title, subtitle, specialParams);
	}
	
	#region process notifications

    private void remoteRegistrationFailedEvent(string error)
    {
		
    }
    
    private void remoteRegistrationSucceededEvent(string token)
    {
		
    }
    
    private void recivedNotification(IDictionary dic)
    {
        processNotification(dic);
    }
    
    private void recivedNotificationOnStart(IDictionary dic)
    {
    	processStartUpNotification(dic);
    }

    #endregion
}
