// Stand-in for Prime31's Facebook plugin (Facebook.instance graph calls, FacebookAndroid session
// calls, FacebookManager events). A login signs the local player in: id and name from FACEBOOK_ID and
// FACEBOOK_NAME (default 100001, Player), friends from FACEBOOK_FRIENDS ("id:name,id:name", none by
// default). The session and the player's posts (me/feed, me/achievements, Open Graph actions) are kept
// per player in facebook.json in the save folder; an open session opens again at the next start.
// Graph answers are computed from these, and, like the plugin's messages, reach the game a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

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
			string error = notSignedIn;
			object answer = Graph.signedIn ? Graph.answer(path, verb, parameters, out error) : null;
			UnityEngine.Debug.Log("Facebook " + verb + " " + path + (error != null ? ": " + error : ""));
			if (completionHandler != null)
				FacebookManager.later(() => completionHandler(error, answer == null ? null : Json.decode(JsonConvert.SerializeObject(answer))));
		}
	}

	// The local player's account: the setting, and what is kept in the save folder.
	static class Graph
	{
		class Saved
		{
			public bool signedIn;
			public Dictionary<string, Dictionary<string, List<Dictionary<string, object>>>> posts = new Dictionary<string, Dictionary<string, List<Dictionary<string, object>>>>();
		}

		static Saved saved = new Saved();

		static string file { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook.json"); } }

		static string setting(string name, string standard)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? standard : value;
		}

		static string myId { get { return setting("FACEBOOK_ID", "100001"); } }

		static Dictionary<string, string> friends
		{
			get
			{
				return setting("FACEBOOK_FRIENDS", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(f => f.Split(new[] { ':' }, 2)).ToDictionary(f => f[0].Trim(), f => f.Length > 1 ? f[1].Trim() : f[0].Trim());
			}
		}

		public static bool signedIn
		{
			get { return saved.signedIn; }
			set
			{
				saved.signedIn = value;
				save();
			}
		}

		static void save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonConvert.SerializeObject(saved));
		}

		public static void load()
		{
			saved = File.Exists(file) ? JsonConvert.DeserializeObject<Saved>(File.ReadAllText(file)) : new Saved();
		}

		static object profile(string id, string name)
		{
			return new Dictionary<string, object> { { "id", id }, { "name", name }, { "installed", true }, { "picture", new { data = new { url = "", is_silhouette = true } } } };
		}

		public static object answer(string path, string verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			path = path.Split('?')[0];
			if (path.StartsWith("v2."))
				path = path.Substring(path.IndexOf('/') + 1);
			Dictionary<string, List<Dictionary<string, object>>> mine;
			if (!saved.posts.TryGetValue(myId, out mine))
				saved.posts[myId] = mine = new Dictionary<string, List<Dictionary<string, object>>>();
			if (verb == "POST" && path.StartsWith("me/"))
			{
				if (!mine.ContainsKey(path))
					mine[path] = new List<Dictionary<string, object>>();
				Dictionary<string, object> post = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
				post["id"] = myId + "_" + (mine.Values.Sum(l => l.Count) + 1);
				mine[path].Add(post);
				save();
				return new Dictionary<string, object> { { "id", post["id"] } };
			}
			if (path == "me")
				return profile(myId, setting("FACEBOOK_NAME", "Player"));
			if (path == "me/friends")
				return new { data = friends.Select(f => profile(f.Key, f.Value)) };
			if (path == "me/achievements")
			{
				List<Dictionary<string, object>> posted;
				mine.TryGetValue(path, out posted);
				return new { data = (posted ?? new List<Dictionary<string, object>>()).Select(p => new { id = p["id"], data = new { achievement = new { url = p["achievement"] } } }) };
			}
			if (friends.ContainsKey(path))
				return profile(path, friends[path]);
			error = "unknown path " + path;
			return null;
		}
	}

	// Holds the plugin's events; a hidden object hands them to the game on the next frame.
	public class FacebookManager : UnityEngine.MonoBehaviour
	{
		public static event Action sessionOpenedEvent;

		/// <summary>
		/// Never raised here, since every login succeeds, unlike the plugin, which raises it when a
		/// login fails or is cancelled.
		/// </summary>
		public static event Action<string> loginFailedEvent;

		static FacebookManager manager;
		static readonly List<Action> waiting = new List<Action>();

		internal static void later(Action a)
		{
			if (manager == null)
			{
				waiting.Clear();
				manager = new UnityEngine.GameObject("FacebookManager").AddComponent<FacebookManager>();
				UnityEngine.Object.DontDestroyOnLoad(manager.gameObject);
			}
			waiting.Add(a);
		}

		internal static void sessionOpened()
		{
			later(() => { if (sessionOpenedEvent != null) sessionOpenedEvent(); });
		}

		void Update()
		{
			Action[] now = waiting.ToArray();
			waiting.Clear();
			foreach (Action a in now)
				a();
		}
	}

	public static class FacebookAndroid
	{
		/// <summary>
		/// printDebugOutput is ignored, and no Facebook SDK is set up.
		/// </summary>
		public static void init(bool printDebugOutput)
		{
			Graph.load();
			if (Graph.signedIn)
				FacebookManager.sessionOpened();
		}

		public static void logout()
		{
			Graph.signedIn = false;
		}

		/// <summary>
		/// Answers this fixed pair whatever permissions the login asked for, unlike the plugin,
		/// which reports what the session was actually granted.
		/// </summary>
		public static List<object> getSessionPermissions()
		{
			return Graph.signedIn ? new List<object> { "public_profile", "user_friends" } : new List<object>();
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			Graph.signedIn = true;
			FacebookManager.sessionOpened();
		}

		/// <summary>
		/// The permissions are ignored and no publish rights are asked for, unlike the plugin,
		/// which asks the player to grant them.
		/// </summary>
		public static void loginWithPublishPermissions(string[] permissions)
		{
			loginWithReadPermissions(permissions);
		}

		public static bool isSessionValid()
		{
			return Graph.signedIn;
		}

		/// <summary>
		/// Only logs the link; no dialog is shown, unlike the plugin, which opens Facebook's app
		/// invite dialog.
		/// </summary>
		public static void showAppInviteDialog(string appLinkUrl, string previewImageUrl)
		{
			UnityEngine.Debug.Log("Facebook app invite: " + appLinkUrl);
		}
	}
}
