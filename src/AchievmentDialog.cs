/*
 * Shows a queue of achievement ids as horizontally swipeable pages, with a bottom button that logs
 * in to Facebook, shares the current achievement, or jumps to another unshared one.
 * achievmentsToShow and achievementShared are parallel lists indexed by pageIndex. A small pool of
 * AchievmentPage objects is recycled: usePage steps through pages modulo its length, and each page
 * is placed at x = index * 990. Drag callbacks fill the neighbouring page and then snap the panel
 * to a page. Closing marks every queued id as shown and empties both lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AchievmentDialog : GuiRoot, IDialog{
	public GameObject waitScreen;

	public GameObject xButton;

	public GameObject xHelper;
	public GameObject mainButton;
	public pagerScript pager;
	public AchievmentPage[] pages;
	private int usePage;
	private int pageIndex;

	public Transform lHelper;
	public Transform rHelper;
	/// <summary>
	/// Resting position that the drag panel springs back to when the content is rebuilt.
	/// </summary>
	private static Vector3 baseDragPos = new Vector3(0, 50, -2);

	public UIDraggablePanel dragPanel;
	/// <summary>
	/// Entry i of achievementShared records whether achievmentsToShow[i] was shared, so every add
	/// and clear touches both lists together.
	/// </summary>
	private List<int> achievmentsToShow = new List<int>();
	private List<bool> achievementShared = new List<bool>();
	const float pageSizeX = 990;
	/// <summary>
	/// Logical index last filled by dragMoved, so repeated move events during one drag do not
	/// refill the same page; -1 means none.
	/// </summary>
	private int preparedIndex = -1;
	public UILabel downButtonLabel;
	public GameObject downButtonIco;
	public UISprite downButtonSprite;

	private static AchievmentDialog _instance;

	private static Vector3 buttonSize = new Vector3(840, 162, 1);
	private static Vector3 strokeSize = new Vector3(840, 140, 1);

	public static AchievmentDialog instance{
		get{
			if(_instance == null){
				_instance = GameObject.FindObjectOfType<AchievmentDialog>();
			}
			return _instance;
		}
	}

	protected override void Awake(){
		base.Awake();
		_instance = this;
		UIEventListener.Get(xButton).onClick += xClick;
		UIEventListener.Get(xHelper).onClick += xClick;
		mainButton.SetActive(false);
		dragPanel.onMovePerformed += dragMoved;
		dragPanel.onDragFinished += DragFinished;
	}

	public override void ShowStarted()
	{
		// Moves the dialog 50 units further along z and shows the background at that depth; the
		// Facebook subscription added here is removed again in HideStarted.
		Vector3 range = transform.localPosition;
		range.z+=50;
		transform.localPosition = range;
		DialogBG.instance.showForZ(range.z);
		InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += fbloginChanged;
		base.ShowStarted();
	}

	public override void ShowFinished()
	{
		base.ShowFinished();
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
	}

	public override void HideStarted()
	{
		InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= fbloginChanged;
		DialogBG.instance.hide();
		FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
		base.HideStarted();
	}

	public void DoClose()
	{
		xClick(null);
	}

	private void OnDestroy() {
		_instance = null;
	}

	private void xClick(GameObject go){
		// The queued ids are reported as shown before the lists are cleared, because clearing
		// first would report nothing.
		FunSingleton<TrophyManager>.Instance.setTrophyShowed(achievmentsToShow);
		achievmentsToShow.Clear();
		achievementShared.Clear();
		Hide();
	}
	
	private void shareCallback(string errorString, object arg2){
		waitScreen.SetActive(false);
		// On success only the page at the current pageIndex is flagged and redrawn; on failure an
		// error dialog is shown and the flag stays false.
		if(OnlineFeatures.checkOpengraphAction(errorString, arg2)){
			achievementShared[pageIndex] = true;
			updateButton(pageIndex);
			FunSingleton<TrophyManager>.Instance.succesfullyReportFBtrophy(achievmentsToShow[pageIndex]);
		} else {
			DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("share_explicit_failed"), 
			                                         Language.Get("OK"), false);
		}
	}

	private void buttonClicked(GameObject go){
		if(InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline)
		if (!achievementShared[pageIndex]) {
			waitScreen.SetActive(true);
			InGameSerializedSingleton<OnlineFeatures>.Instance.achiveFB(
				achievmentsToShow[pageIndex],
				shareCallback);
		} else {
			// The page is already shared, so the code searches forward for the first unshared page
			// and then backward; with flags [T,T,F] and pageIndex 1, p becomes 2.
			int p = pageIndex + 1;
			while(p <  achievementShared.Count && achievementShared[p]) {
				p++;
			}

			if(p >=  achievementShared.Count) {
				p = pageIndex - 1;
				while(p >= 0 && achievementShared[p]) {
					p--;
				}
			}

			// Going forward advances the pooled slot by one and going back steps it back with
			// wraparound; if no unshared page remains, the dialog closes.
			if(p < achievmentsToShow.Count && p >= 0) {
				if(p > pageIndex){
					usePage = (usePage + 1) % pages.Length;
				} else {
					usePage = (usePage - 1 + pages.Length) % pages.Length;
				}
				pageIndex = p;
				preparPage(usePage, pageIndex);

				MoveDragPanel();
			} else {
				xClick(go);
			}
		} else {
			// Offline, the button acts as a Facebook login request, and fbloginChanged redraws it
			// afterwards.
			InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(go);
		}
	}

	private void fbloginChanged () {
		updateButton (pageIndex);
	}

	public void showForAchievment(int achievmentId){

		// Ids already queued are ignored, which keeps both lists parallel and skips a needless
		// re-layout.
		if(!achievmentsToShow.Contains(achievmentId)){
			achievmentsToShow.Add(achievmentId);
			achievementShared.Add(false);
			prepareShow();
		}
	}
	public void showForAchievment(List<int> achievmentId){
		bool showed = false;
		for (int i = 0; i < achievmentId.Count; i++) {
			if(!achievmentsToShow.Contains(achievmentId[i])){
				achievmentsToShow.Add(achievmentId[i]);
				achievementShared.Add(false);
				showed = true;
			}
		}
		if (showed) {
			prepareShow();
		}
	}

	private void prepareShow(){
		//set slider
		pager.setPages(achievmentsToShow.Count);
		Vector3 v = Vector3.zero;

		// The helpers bound the scroll area; with 3 pages and an rHelper scale of 100, the right
		// helper sits at 2970 - 495 - 50 = 2425.
		v.x = (lHelper.localScale.x - pageSizeX)*0.5f;
		lHelper.localPosition = v;

		v.x = pageSizeX * achievmentsToShow.Count - 495 - rHelper.localScale.x * 0.5f;
		rHelper.localPosition = v;
		//show
		if(!IsShowed){
			pager.selectPage(0);
			Show();
		} else {
			pager.selectPage(pageIndex);
		}
	}

	public override void UpdateContent(){
		base.UpdateContent();

		// Only pool slot 0 stays visible after a reset; the other slots are filled on demand by
		// dragMoved and MoveDragPanel.
		for(int i = 1; i < pages.Length; i++){
			pages[i].gameObject.SetActive(false);
		}

		usePage = 0;
		pageIndex = 0;
		preparedIndex = -1;
		preparPage(usePage, pageIndex);
		dragPanel.stopScroll();
		SpringPanel.Begin(dragPanel.gameObject, baseDragPos, 13);
		updateButton(0);
	}

	private void updateButton(int page){
		if(!InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline){
			downButtonLabel.text = Language.Get("CONNECT");
			downButtonLabel.color = Color.white;
			downButtonIco.SetActive(true);
			downButtonSprite.spriteName = DialogGui.bigButtonSpriteNameNoColor;
			downButtonSprite.color = BigDialog.fbColor;
		} else if (achievementShared[page]) {
			downButtonLabel.text = Language.Get("SHARED");
			downButtonLabel.color = Color.black;
			downButtonIco.SetActive(false);
			downButtonSprite.spriteName = BigDialog.buttonStrokeOnly;
			downButtonSprite.color = Color.white;
			downButtonSprite.cachedTransform.localScale = strokeSize;
		} else {
			downButtonLabel.text = Language.Get("SHARE");
			downButtonLabel.color = Color.white;
			downButtonIco.SetActive(true);
			downButtonSprite.spriteName = DialogGui.bigButtonSpriteNameNoColor;
			downButtonSprite.color = BigDialog.fbColor;
			downButtonSprite.cachedTransform.localScale = buttonSize;
		}
	}

	private void preparPage(int page, int pos){
		// pos must be a valid index into achievmentsToShow and page a valid index into pages.
		pages[page].prepareForAchievment(achievmentsToShow[pos]);
		Vector3 v = Vector3.zero;
		v.x = pos * pageSizeX;
		pages[page].transform.localPosition = v;
		pages[page].gameObject.SetActive(true);
	}

	private void dragMoved(){
		// When settled, the panel sits at -pageIndex * 990; once it drifts more than 2 units, the
		// page on the side being dragged toward is loaded into the neighbouring pool slot.
		float perdictePos = - pageIndex * pageSizeX;
		float currentPos = dragPanel.transform.localPosition.x;
		if(Mathf.Abs(perdictePos - currentPos) > 2) {
			int p = pageIndex;
			int pg = usePage;
			if(perdictePos > currentPos) {
				pg = (usePage + 1) % pages.Length;
				p++;
			} else {
				pg = (usePage - 1 + pages.Length) % pages.Length;
				p--;
			}
			if(p >= 0 && p < achievmentsToShow.Count){
				if(preparedIndex != p){
					preparPage(pg, p);
					preparedIndex = p;
				}
			}
		}
	}

	private void DragFinished()
	{
		if(!dragPanel.enabled) return;
		if(pageIndex < achievmentsToShow.Count - 1) {
			// The panel advances once dragged 100 units past the current page; with pageIndex 1
			// and x = -1200, |-1100| > 990 and x < -100, so it moves to page 2.
			if(Mathf.Abs(dragPanel.transform.localPosition.x + 100) > pageIndex * pageSizeX) {
				if(dragPanel.transform.localPosition.x < -100){
					pageIndex++;
					usePage = (usePage + 1) % pages.Length;
					MoveDragPanel();
					return;
				}
			}
		}
		if(pageIndex > 0) {
			// The panel goes back once dragged about 100 units the other way; with pageIndex 1 and
			// x = -800, |-900| < 990, so it returns to page 0.
			if(Mathf.Abs(dragPanel.transform.localPosition.x - 100) < pageIndex * pageSizeX) {
				pageIndex--;
				usePage = (usePage - 1 + pages.Length) % pages.Length;
			}
		}

		MoveDragPanel();
	}

	/// <summary>
	/// Snaps the panel to the chosen page with spring strength 13, then syncs the pager, the button
	/// and the pooled page with pageIndex and usePage.
	/// </summary>
	private void MoveDragPanel(){
		Vector3 movePos = new Vector3(
			-pageIndex*pageSizeX,
			dragPanel.transform.localPosition.y,
			dragPanel.transform.localPosition.z
			);

		dragPanel.stopScroll();
		SpringPanel.Begin(dragPanel.gameObject, movePos, 13);
		pager.selectPage (pageIndex);
		updateButton (pageIndex);
		preparPage(usePage, pageIndex);
	}

	Transform IDialog.transform {
		get {
			return transform;
		}
	}

	GameObject IDialog.gameObject {
		get {
			return gameObject;
		}
	}

}
