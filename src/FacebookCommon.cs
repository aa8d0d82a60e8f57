/*
 * A static layer that forwards Facebook init, logout, permission queries, logins and app invites
 * to Prime31's `FacebookAndroid`. Only `isSessionValid` adds logic, by caching the session check
 * while a game is in progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public static class FacebookCommon
{
    static bool isSessionValidCache=false;
    static bool isSessionValidCacheInitialized=false;
    
	public static void init()
	{
		FacebookAndroid.init( true );
	}

	
	public static void logout()
	{
        FacebookAndroid.logout();
    }


    public static List<object> getSessionPermissions()
    {
        return FacebookAndroid.getSessionPermissions();
    }
    
    
    public static void loginWithPublishPermissions( string[] permissions)
    {
        FacebookAndroid.loginWithPublishPermissions( permissions );
    }
    
    
    public static void loginWithReadPermissions( string[] permissions )
    {
        FacebookAndroid.loginWithReadPermissions( permissions );
    }
    
#region utility methods
    
    /// <summary>
    /// Outside a game, every call queries the plugin and refreshes the cache. Inside a game, the
    /// value cached by the most recent call is reused, and the plugin is queried only if nothing
    /// has been cached yet.
    /// </summary>
    public static bool isSessionValid()
    {
    	if(!FunSingleton<GameController>.Instance.isInGame){
    		isSessionValidCacheInitialized = false;
    	}
        if(!FunSingleton<GameController>.Instance.isInGame || !isSessionValidCacheInitialized){
            isSessionValidCache = FacebookAndroid.isSessionValid();
            isSessionValidCacheInitialized = true;
        }
        return isSessionValidCache;
    }
    
    
    public static void showAppInviteDialog( string appLinkUrl, string previewImageUrl = null )
    {
        FacebookAndroid.showAppInviteDialog( appLinkUrl, previewImageUrl );
    }

#endregion
}
