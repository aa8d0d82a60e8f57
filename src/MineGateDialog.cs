/*
 * Dialog that shows how to unlock a world's gate mine: by reaching a star count, paying crystals,
 * or getting friends to accept invites. showForMine fills every label, grows the header to fit the
 * title's line count, subscribes to accepted-friend updates and registers the dialog as open; hide
 * undoes the subscription and the registration. presetInfitedFriends fills the friend slots and
 * sets notAll, which switches the invite button between inviting and unlocking. sendTryUnlock
 * posts the filled slots' ids to the server, and marks the mine unlocked only if OnlineFeatures
 * accepts them. While the dialog is active, a data-loaded event redraws it with the last mine and
 * star count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class MineGateDialog : MonoBehaviour, IDialog
{
	public MinemapSetter mapSetter;
	public UILabel title;
	public UILabel needMore;
	
	public GameObject inviteHolder;
	public GameObject logIn;
	public GameObject fbLogin;
	public LineWithSprites starLine;
	public LineWithSprites costLine;
	
	public InvitePlayerHolder[] playerHolders;
	public GameObject inviteButton;
	
	public GameObject unlockButton;
	public GameObject xButton;
	public GameObject xButtonHelper;
	
	public UILabel inviteButtonText;
	public UILabel inviteFriendsLine;
	
	public TextSizeChanger inviteTextSizeChanger;
	
	DataForMine showedMine;
	int showedFoStarNumber;
	
    public LineWithSprites notLastMine;

	public Transform[] toMove;
	public Transform topMove;
	public UISprite topBG;
	
	/// <summary>
	/// One-element arrays reused for each LineWithSprites call: txtArray1 carries the text and
	/// txtArray2 the sprite name.
	/// </summary>
	string[] txtArray1 = new string[]{"t1"};
	string[] txtArray2 = new string[]{"t1"};
	
	/// <summary>
	/// True while any shown slot lacks a friend; the invite button then invites instead of trying
	/// to unlock.
	/// </summary>
	bool notAll = true;	
	/// <summary>
	/// showForMine sets this to 1 for bg2 worlds and to 3 for all others; it decides which slots
	/// are shown and sent.
	/// </summary>
	int toInvite = 1; 
	
	void Awake()
	{
		UIEventListener.Get(inviteButton).onClick += delegate(GameObject o) 
		{ 
			if(notAll)
			{
				InGameSerializedSingleton<OnlineFeatures>.Instance.inviteFriends();
			}
			else
			{
				sendTryUnlock();
			}
		};
		UIEventListener.Get(unlockButton).onClick += delegate(GameObject o) 
		{ 
			// The map is told to show the mine and the dialog closes only when unlockAndPay
			// reports success.
			if(InGameSerializedSingleton<MineManager>.Instance.unlockAndPay(showedMine, false)) 
			{
				mapSetter.toShowMine = showedMine;
				hide(null); 
			}	
		};
		UIEventListener.Get(fbLogin).onClick+= delegate(GameObject o) { InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(o); };
		UIEventListener.Get(xButton).onClick = hide;
		UIEventListener.Get(xButtonHelper).onClick = hide;
		
		
		// Redraws only while the dialog is active, using the mine and star count saved by the last
		// showForMine.
		InGameSerializedSingleton<OnlineFeatures>.Instance.dataLoadedChange += delegate 
		{
			if(gameObject.activeSelf)
			{
				showForMine(showedMine, showedFoStarNumber);
			}
		};
	}
	
	public void showForMine(DataForMine mine, int starsAll)
	{
		int associatedMine = InGameSerializedSingleton<MineManager>.Instance.worldUnlockMineNum(mine);
		// A negative result means no earlier mine must be completed, so that line is hidden and
		// the moved items go back to zero.
		if(associatedMine < 0)
		{
			notLastMine.gameObject.SetActive(false);
			for (int i = 0; i < toMove.Length; i++)
			{				
				toMove[i].localPosition = Vector3.zero;
			}
		}
		else
		{
			// associatedMine is zero-based and is shown plus one.
			string[] ttt = new string[]{Language.Get("COMPLETE"),string.Format(Language.Get("MINE_NUM_AND"), associatedMine+1)};
			string[] sss = new string[]{MinemapSetter.mineSpriteNames[(int)InGameSerializedSingleton<MineManager>.Instance.getMineDataByDisplayedMineNum(associatedMine).mineType]};
			notLastMine.setByText(ttt, sss, Vector3.zero, UIWidget.Pivot.Center);
			
			// Items are stacked 6 units apart, starting at y = -39: with three items they sit at
			// -39, -33 and -27.
			Vector3 pp = new Vector3(0, -39 ,0);
			for (int i = 0; i < toMove.Length; i++)
			{				
				toMove[i].localPosition = pp;
				pp.y += 6f;
			}
		}
		
		
		
		// Removing before adding keeps a single subscription even when showForMine runs again for
		// a redraw.
		InGameSerializedSingleton<OnlineFeatures>.Instance.acceptedFriendsUpdated-= presetInfitedFriends;
		InGameSerializedSingleton<OnlineFeatures>.Instance.acceptedFriendsUpdated+= presetInfitedFriends;
		
		InGameSerializedSingleton<OnlineFeatures>.Instance.getFriendsAcceptInvite();
		
		showedMine = mine;
		showedFoStarNumber = starsAll;
		
		// The custom format "'w'0" writes a literal w before the number, so bg index 2 gives the
		// language key "w2".
		title.text = string.Format(Language.Get("UNLOCK_WORLD"), Language.Get(((int)mine.mineBGType).ToString("'w'0")));
		
		int lines = title.getLineCount();
		float bgInc = 0;
		if(lines > 1)
		{
			// Extra height is the part of the title's height taken by lines past the first; for
			// example a height of 90 across 3 lines gives ceil(90 * 2 / 3) = 60.
			bgInc = Mathf.CeilToInt(title.relativeSize.y * title.cachedTransform.localScale.y* (lines -1)/ (float)lines);
		}
		Vector3 topSize = topBG.cachedTransform.localScale;
		topSize.y = 1750f + bgInc;
		topBG.cachedTransform.localScale = topSize;
		// The fill keeps 875 units hidden at any height: 1750 gives 0.5, and 1810 gives about
		// 0.517.
		topBG.fillAmount = 1 - (875f/ topSize.y);
		
		topSize = Vector3.zero;
		topSize.y = bgInc;
		// topMove is shifted up by the same extra height so its content follows the taller header.
		topMove.localPosition = topSize;
		
		// Shows the required star count minus starsAll.
		needMore.text = string.Format(Language.Get("need_more"), mine.unlockData2- starsAll);
		
		toInvite = 1;
		if(showedMine.mineBGType != DataForMine.MineBG.bg2)
		{
			toInvite = 3; 
		}
		
		inviteFriendsLine.text = string.Format(toInvite == 1? Language.Get("GET_FRIEND_PLAY"): Language.Get("GET_FRIENDS_PLAY"), toInvite);
		
		inviteHolder.SetActive(InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline);
		logIn.SetActive(!InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline);
		
		txtArray1[0] = string.Format(Language.Get("GET_AT_LEAST"), mine.unlockData2);
		txtArray2[0] = "menu-map-star";
		
		starLine.setByText(txtArray1, txtArray2, Vector3.zero, UIWidget.Pivot.Center);
		
		// N0 with the game's culture adds group separators and no decimals, for example 1,500.
		txtArray1[0] = mine.crystalCost.ToString("N0",Language.usedCultureInfo);
		txtArray2[0] = SpecialInvetory.Instance.DiamondItem;
		costLine.setByText(txtArray1, txtArray2, new Vector3(-50,-695,0), UIWidget.Pivot.Right);
		
		presetInfitedFriends();		
		
		gameObject.SetActive(true);
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
	}
	
	public void DoClose()
	{
		hide(null);
	}
	
	void hide(GameObject go)
	{
		InGameSerializedSingleton<OnlineFeatures>.Instance.acceptedFriendsUpdated -= presetInfitedFriends;
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		gameObject.SetActive(false);
	}

	void presetInfitedFriends()
	{
		var friendsIds = InGameSerializedSingleton<OnlineFeatures>.Instance.acceptedFriendsIds;

		// Starts false and becomes true as soon as a shown slot has no accepted friend left.
		notAll = false; 
		
		for (int i = 0; i < playerHolders.Length; i++)
		{
			int playerId = i;
			bool show = true;
			// With one invite only slot 1 is shown, and it takes the first accepted friend; with
			// three, slot i takes friend i.
			if(toInvite == 1)
			{
				show = i == toInvite;
				playerId = 0;
			}
			
			playerHolders[i].gameObject.SetActive(show);
			if(show)
			{
				if(playerId < friendsIds.Count)
				{
					LeaderBoardData lbd = InGameSerializedSingleton<OnlineFeatures>.Instance.getFacebookUserData(friendsIds[playerId]);
					
					if(lbd != null)
					{
						playerHolders[i].preset(lbd.playerName, lbd.photoPath, lbd.fbId.Value);
					}
					else
					{
						// Without profile data the slot still counts as filled, showing the
						// placeholder name and the friend's id.
						playerHolders[i].preset("Friend", string.Empty, friendsIds[playerId]);
					}
				}
				else
				{
					playerHolders[i].preset(null, null, 0);
					notAll = true;
				}
			}
		}
		
		inviteButtonText.cachedTransform.localScale = DialogGui.bigTextSize;
		if(notAll)
		{	
			inviteButtonText.text = "INVITE";
		}
		else
		{
			inviteButtonText.text = "UNLOCK";
		}
		
		// Rerun after the button text changes so the text size fits the new word.
		inviteTextSizeChanger.Start();
	}
	
	void sendTryUnlock()
	{
		List<long> toSend = new List<long>();
		StringBuilder sb = new StringBuilder();
		
		
		for (int i = 0; i < playerHolders.Length; i++)
		{
			// Matches the slots that presetInfitedFriends can show, so hidden slots are never
			// sent.
			if( toInvite == 3 || i == 1)
			{
				// An inactive question mark marks a slot that holds a friend and a valid usedId.
				if(!playerHolders[i].questionmark.activeSelf)
				{
					toSend.Add(playerHolders[i].usedId);
					sb.Append(playerHolders[i].usedId.ToString());
					// Ids are joined with trailing semicolons, for example "11;22;".
					sb.Append(";");
				}
			}
		}
		
		StringBuilder hashSb = new StringBuilder();
		WWWForm wwf = new WWWForm();
		
		wwf.AddField("ids", sb.ToString());
		// Each field value goes into the hash in the same order as the form fields.
		OnlineFeatures.appendHash(hashSb, sb.ToString());
		
		wwf.AddField("toInv", toInvite.ToString());
		OnlineFeatures.appendHash(hashSb, toInvite.ToString());  
		
		wwf.AddField("onlyForceSet", "1");
		OnlineFeatures.appendHash(hashSb, "1");  
		
		// Both response callbacks are empty; the local unlock below does not wait for the server's
		// answer.
		InGameSerializedSingleton<OnlineFeatures>.Instance.sendStarter(
			OnlineFeatures.ActionType.REQ_4_UNLOCK,
			wwf, 
			hashSb, 
			delegate(string s, object o) {} , 
			delegate(string s, int n, object o) {}, 
			null, 
			false);
		
		if(InGameSerializedSingleton<OnlineFeatures>.Instance.acceptFriendsToUnlock(toSend, toInvite))
		{
			InGameSerializedSingleton<MineManager>.Instance.setUnlocked(showedMine);
			hide(null);
		}		
	}

	#region IDialog implementation
	/// <summary>
	/// Explicit IDialog members forward to the component's own transform and gameObject.
	/// </summary>
	Transform IDialog.transform {
		get {
			return base.transform;
		}
	}
	GameObject IDialog.gameObject {
		get {
			return base.gameObject;
		}
	}
	#endregion
}
