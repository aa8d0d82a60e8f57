/*
 * Mine map screen root: it passes show parameters on to each static sub GUI. When shown, it sets
 * the menu name, requests accepted invites and friends' mine data, and displays gained over
 * available stars, for example "12 / 60".
 */
using UnityEngine;

public class MineMap : GuiRoot
{
	public UILabel stars;
	
	public override void LoadParameters (params object[] Parameters)
	{
		base.LoadParameters (Parameters);
		for (int i = 0; i < StaticSubGuis.Count; i++) 
		{
			StaticSubGuis[i].LoadParameters(Parameters);
		}
	}
	
	public override void ShowStarted ()
	{
		FunSingleton<GameController>.Instance.setMenu("menu - mine map");		
		InGameSerializedSingleton<OnlineFeatures>.Instance.getFriendsAcceptInvite();
		InGameSerializedSingleton<MineManager>.Instance.updateFriendsData();
		
		base.ShowStarted ();
		
		stars.text = string.Format("{0} / {1}", InGameSerializedSingleton<MineManager>.Instance.allGainedStars, InGameSerializedSingleton<MineManager>.Instance.allAvailableStars);
	}
}
