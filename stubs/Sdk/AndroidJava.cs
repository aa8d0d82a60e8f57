// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass) and for the Java side that
// EgameStart reaches through it. UnityPlayer.currentActivity stands in as the carrier billing
// service: a "charge" is never paid, the service answers chargeFail to its Unity receiver as the
// Java side does through UnitySendMessage. Every other Java call is inert and answers the default
// value (0, null); its exitGame ends the app.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			if (className == CarrierBillingService.activityClass && methodName == "charge")
				CarrierBillingService.charge(args);
			else if (className == CarrierBillingService.activityClass && methodName == "exitGame")
				Application.Quit();
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(CarrierBillingService.activityClass);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

/// <summary>
/// The Java billing service behind the activity. It has no way to take a payment, so each charge
/// is reported as failed to the Unity object named unityReceiver, the object name the game gives
/// its carrier billing.
/// </summary>
public static class CarrierBillingService
{
	public const string activityClass = "android.app.Activity";

	public static string unityReceiver = "Egame";

	internal static void charge(object[] args)
	{
		UnityEngine.Debug.Log("carrier billing: charge " + (args.Length > 0 ? args[0] : null) + " not paid");
		UnitySendMessage(unityReceiver, "chargeFail", "failed");
	}

	/// <summary>
	/// What the Java side's UnitySendMessage does: calls the method by name on the active object
	/// of that name, if there is one.
	/// </summary>
	public static void UnitySendMessage(string objectName, string methodName, string message)
	{
		UnityEngine.GameObject receiver = UnityEngine.GameObject.Find(objectName);
		if (receiver != null)
			receiver.SendMessage(methodName, message);
		else
			UnityEngine.Debug.Log("UnitySendMessage: no object " + objectName + " for " + methodName);
	}
}
