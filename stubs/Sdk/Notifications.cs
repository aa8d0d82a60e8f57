// Stand-in for the Android notification plugins: an Etcetera-style local-notification plugin (EtceteraAndroid
// scheduling, EtceteraAndroidManager.notificationReceivedEvent) and the GCM push plugin (GoogleCloudMessaging
// registration, GoogleCloudMessagingManager events). Scheduled notifications are kept with their extra data in
// a file in the save folder; the check after a start hands the game the last one whose time has passed, as the
// one the player opened the game by (logged), and drops the others that passed (they were shown); while nobody
// listens, they stay kept. Registration answers on the next frame with a token; no push ever arrives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class EtceteraAndroid
{
	public class Scheduled
	{
		public int id;
		public DateTime time;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
	}

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "notifications.json"); } }

	public static List<Scheduled> Kept()
	{
		return File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<Scheduled>>(File.ReadAllText(FilePath)) : new List<Scheduled>();
	}

	static void Keep(List<Scheduled> all)
	{
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(all, Formatting.Indented));
	}

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		List<Scheduled> all = Kept();
		Scheduled n = new Scheduled { id = all.Select(s => s.id).DefaultIfEmpty(0).Max() + 1, time = DateTime.UtcNow.AddSeconds(secondsFromNow), title = title, subtitle = subtitle, tickerText = tickerText, extraData = extraData };
		all.Add(n);
		Keep(all);
		return n.id;
	}

	public static void cancelNotification(int notificationId)
	{
		List<Scheduled> all = Kept();
		if (all.RemoveAll(s => s.id == notificationId) > 0)
			Keep(all);
	}

	public static void checkForNotifications()
	{
		List<Scheduled> all = Kept();
		List<Scheduled> passed = all.Where(s => s.time <= DateTime.UtcNow).OrderBy(s => s.time).ToList();
		if (passed.Count == 0 || EtceteraAndroidManager.notificationReceivedEvent == null)
			return;
		Keep(all.Except(passed).ToList());
		Console.WriteLine("Notification opened: " + passed.Last().tickerText + " (" + passed.Last().extraData + ")");
		EtceteraAndroidManager.notificationReceivedEvent(passed.Last().extraData);
	}
}

public static class EtceteraAndroidManager
{
	public static Action<string> notificationReceivedEvent;
}

public static class GoogleCloudMessaging
{
	public static void register(string gcmSenderId)
	{
		GoogleCloudMessagingManager.Answer(() =>
		{
			if (GoogleCloudMessagingManager.registrationSucceededEvent != null)
				GoogleCloudMessagingManager.registrationSucceededEvent("gcm-" + Guid.NewGuid().ToString("N"));
		});
	}

	public static void unRegister()
	{
		GoogleCloudMessagingManager.Answer(() =>
		{
			if (GoogleCloudMessagingManager.unregistrationSucceededEvent != null)
				GoogleCloudMessagingManager.unregistrationSucceededEvent();
		});
	}

	public static void checkForNotifications()
	{
	}
}

// The plugin answers through this object on a later frame, as the Java side answers through a message.
public class GoogleCloudMessagingManager : MonoBehaviour
{
	public static Action<Dictionary<string, object>> notificationReceivedEvent;
	public static Action<string> registrationSucceededEvent;
	public static Action<string> registrationFailedEvent;
	public static Action unregistrationSucceededEvent;
	public static Action<string> unregistrationFailedEvent;

	static GoogleCloudMessagingManager s_instance;
	readonly List<Action> answers = new List<Action>();

	internal static void Answer(Action answer)
	{
		if (s_instance == null)
		{
			GameObject g = new GameObject("GoogleCloudMessagingManager");
			DontDestroyOnLoad(g);
			s_instance = g.AddComponent<GoogleCloudMessagingManager>();
		}
		s_instance.answers.Add(answer);
	}

	void Update()
	{
		Action[] now = answers.ToArray();
		answers.Clear();
		Array.ForEach(now, a => a());
	}
}
