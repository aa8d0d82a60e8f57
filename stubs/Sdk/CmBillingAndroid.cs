// Stand-in for the China Mobile carrier billing plugin (CmBillingAndroid) that EgameStart calls on
// the channel that uses it. It cannot take a payment: DoBilling answers the game's callback with
// "<billing index>|2", the plugin's result code for a failed charge.
using UnityEngine;

public class CmBillingAndroid
{
	static CmBillingAndroid _instance;

	public static CmBillingAndroid Instance
	{
		get
		{
			if (_instance == null)
				_instance = new CmBillingAndroid();
			return _instance;
		}
	}

	public void InitializeApp()
	{
	}

	public void DoBilling(bool useSms, bool isRepeated, string billingIndex, string cpParam, string gameObjectName, string callbackMethod)
	{
		Debug.Log("carrier billing: " + billingIndex + " not paid");
		CarrierBillingService.UnitySendMessage(gameObjectName, callbackMethod, billingIndex + "|2");
	}

	public void ExitWithUI()
	{
		UnityEngine.Application.Quit();
	}
}
