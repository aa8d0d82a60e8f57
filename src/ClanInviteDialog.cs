/*
 * Runs a friend-list dialog in one of two modes, chosen by whether inviteFB is assigned: with it,
 * clan invites backed by ClanManager; without it, gift recipients backed by OnlineFeatures.
 * ShowStarted subscribes dataUpdated to that mode's change event and asks for data, and
 * HideStarted removes the same handler, so the two must stay paired. The fetch result decides
 * whether errorText shows a status key or the table shows entries. While the dialog runs, Update
 * asks for the list again about every minute.
 */
using UnityEngine;

public class ClanInviteDialog : Gui
{
		public UILabel errorText;
		public GameObject[] closeButtons;
		public GameObject inviteFB;
		public UITableWithPooledContent table;
		
		protected override void Awake ()
		{
				base.Awake ();
				for(int i = 0; i < closeButtons.Length; i++){
						UIEventListener.Get(closeButtons[i]).onClick += hide;
				}
				if(inviteFB != null){
						// If inviteFriends returns false, the button falls back to a Facebook
						// login attempt and passes itself along.
						UIEventListener.Get(inviteFB).onClick += delegate(GameObject go) {
								if(!InGameSerializedSingleton<OnlineFeatures>.Instance.inviteFriends()){
										InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB (go);
								}
						};
				}
		}
		
		/// <summary>
		/// Seconds since the dialog was shown or since the last refresh; ShowStarted resets it to
		/// zero.
		/// </summary>
		private float timer = 0f;
		
		private void hide (GameObject go)
		{
				Hide ();
		}
		
		public override void HideStarted ()
		{
				InGameSerializedSingleton<ClanManager>.Instance.trySendFlurryInvite();
				
				base.HideStarted ();
				if (inviteFB != null) {
						// The same inviteFB check as in ShowStarted picks the event, so the right
						// handler is removed.
						InGameSerializedSingleton<ClanManager>.Instance.playingFriendsChanged -= dataUpdated;
				} else {
						InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGiftChanged -= dataUpdated;
				}
		}
		
		public override void ShowStarted ()
		{
				timer = 0f;
				InGameSerializedSingleton<ClanManager>.Instance.resetInviteCounters ();
				
				base.ShowStarted ();
				if (inviteFB != null) {
						InGameSerializedSingleton<ClanManager>.Instance.playingFriendsChanged += dataUpdated;
						// A true result counts as a pending request, so "connecting" shows; the
						// argument says whether the invite list is empty.
						if (InGameSerializedSingleton<ClanManager>.Instance.tryGetPlayingFriends (InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite.Count < 1)) {
								errorText.enabled = true;
								errorText.text = "connecting";
								table.Hide ();
						} else if (InGameSerializedSingleton<ClanManager>.Instance.playingFriendsError 
								&& InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite.Count < 1) {
								errorText.enabled = true;
								errorText.text = "db_failed";
								table.Hide ();
						} else {
								errorText.enabled = false;
								table.Show ();
						}
				} else {
						InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGiftChanged += dataUpdated;
						Debug.Log ("show clan invite dialog as GIFT " + InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGift.Count);
						if (InGameSerializedSingleton<OnlineFeatures>.Instance.getFriendsToGift (InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGift.Count < 1)) {
								errorText.enabled = true;
								errorText.text = "connecting";
								table.Hide ();
						} else if (InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGiftError 
								&& InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGift.Count < 1) {
								errorText.enabled = true;
								errorText.text = "db_failed";
								table.Hide ();
						} else {
								errorText.enabled = false;
								table.Show ();
						}
				}
		}
		
		/// <summary>
		/// On failure this still shows or refreshes the table when the current mode's list has
		/// entries, and hides it behind "db_failed" only when the list is empty.
		/// </summary>
		private void dataUpdated (bool sucessfully)
		{
				// show or hide our table
				if (sucessfully) {
						if (!table.IsShowed) {
								table.Show ();
						} else {
								table.UpdateContent ();
						}
						errorText.enabled = false;
				} else {
						if ((inviteFB != null && InGameSerializedSingleton<ClanManager>.Instance.friendsToInvite.Count < 1) 
								|| (inviteFB == null && InGameSerializedSingleton<OnlineFeatures>.Instance.friendsToGift.Count < 1)) {
								errorText.enabled = true;
								errorText.text = "db_failed";
								
								if (table.IsShowed) {
										table.Hide ();
								}
						} else {
								if (!table.IsShowed) {
										table.Show ();
								} else {
										table.UpdateContent ();
								}
								errorText.enabled = false;
						}
				}
		}
		
		void Update ()
		{
				timer += Time.deltaTime;
				// Past 61 seconds a refresh is requested with false and the timer is reset; only
				// the label text changes, not whether it is enabled.
				if (timer > 61f) {
						if (inviteFB != null) {
								if (InGameSerializedSingleton<ClanManager>.Instance.tryGetPlayingFriends (false)) {
										errorText.text = "connecting";
								}
						} else {
								if (InGameSerializedSingleton<OnlineFeatures>.Instance.getFriendsToGift (false)) {
										errorText.text = "connecting";
								}
						}
						timer = 0f;
				}
		}
}
