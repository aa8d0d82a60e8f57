// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): every call is taken and
// written to the log, nothing is sent anywhere.
namespace Umeng
{
	/// <summary>
	/// Each call only prints a tagged line through Unity's Debug.Log; the start call drops the app
	/// key, which the real SDK needs.
	/// </summary>
	public class Analytics
	{
		protected static void log(string call)
		{
			UnityEngine.Debug.Log("Umeng " + call);
		}

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			log("start, channel " + channelId);
		}

		public static void SetLogEnabled(bool value)
		{
			log("log enabled " + value);
		}

		public static void Event(string eventId)
		{
			log("event " + eventId);
		}
	}

	public class GA : Analytics
	{
		public enum PaySource
		{
			AppStore = 1
		}

		public static void Pay(double cash, PaySource source, string item, int amount, double price)
		{
			log(string.Format("pay {0} ({1}) for {2} x{3} at {4}", cash, source, item, amount, price));
		}

		public static void Buy(string item, int amount, double price)
		{
			log(string.Format("buy {0} x{1} at {2}", item, amount, price));
		}

		public static void SetUserLevel(int level)
		{
			log("user level " + level);
		}

		public static void StartLevel(string level)
		{
			log("start level " + level);
		}

		public static void FinishLevel(string level)
		{
			log("finish level " + level);
		}

		public static void FailLevel(string level)
		{
			log("fail level " + level);
		}
	}
}
