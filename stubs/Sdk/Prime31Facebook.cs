// Stand-in for Prime31's Facebook plugin (Facebook.instance graph calls, FacebookAndroid session
// calls, FacebookManager events). Nobody can sign in here: the session is never valid, a login
// ends in loginFailedEvent, and every graph request answers its callback with an error and no data.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class Facebook
	{
		public const string notSignedIn = "not signed in to Facebook";

		static Facebook _instance;

		public static Facebook instance
		{
			get
			{
				if (_instance == null)
					_instance = new Facebook();
				return _instance;
			}
		}

		public void get(string path, Action<string, object> completionHandler)
		{
			graphRequest(path, "GET", null, completionHandler);
		}

		public void post(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			graphRequest(path, "POST", parameters, completionHandler);
		}

		void graphRequest(string path, string verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			UnityEngine.Debug.Log("Facebook " + verb + " " + path + ": " + notSignedIn);
			if (completionHandler != null)
				completionHandler(notSignedIn, null);
		}
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;

		public static event Action<string> loginFailedEvent;

		internal static void loginFailed()
		{
			if (loginFailedEvent != null)
				loginFailedEvent(Facebook.notSignedIn);
		}
	}

	public static class FacebookAndroid
	{
		public static void init(bool printDebugOutput)
		{
		}

		public static void logout()
		{
		}

		public static List<object> getSessionPermissions()
		{
			return new List<object>();
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			FacebookManager.loginFailed();
		}

		public static void loginWithPublishPermissions(string[] permissions)
		{
			FacebookManager.loginFailed();
		}

		public static bool isSessionValid()
		{
			return false;
		}

		public static void showAppInviteDialog(string appLinkUrl, string previewImageUrl)
		{
			UnityEngine.Debug.Log("Facebook app invite: " + Facebook.notSignedIn);
		}
	}
}
