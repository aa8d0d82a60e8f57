/*
 * A singleton with per-platform Chartboost app id and signature fields; `InitChartboost` has an
 * empty body.
 */
using UnityEngine;


public class ChartboostManager : FunSingleton<ChartboostManager> {

	
	public string iosAppId = "IOS_APP_ID";
	public string iosAppSignature = "IOS_APP_SIGNATURE";
	
	public string androidAppId = "ANDROID_APP_ID";
	public string androidAppSignature = "ANDROID_APP_SIGNATURE";
	
	public void InitChartboost() {
	}
}
