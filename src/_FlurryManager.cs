/*
 * Singleton entry point for Flurry analytics, holding per-platform API key fields; InitFlurry and
 * LogEvent both return without acting.
 */
using System.Collections.Generic;
using UnityEngine;

public class _FlurryManager : FunSingleton<_FlurryManager>
{
	public string iosFlurryApiKey = "YOUR_IOS_FLURRY_API_KEY";

	public string androidFlurryApiKey = "YOUR_ANDROID_FLURRY_API_KEY";

	public void InitFlurry()
	{
		return;
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		return;
	}
}
