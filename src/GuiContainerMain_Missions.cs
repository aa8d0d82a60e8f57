/*
 * Runs the mission screen as a per-frame state machine that is driven from Update. Show lays out
 * one pooled element per mission and reads the queue of finished slot indices from MissionManager.
 * Update then walks missionUpdating through slots 0 to 2: it fills each progress bar, plays
 * rewards, and slides finished or skipped missions out and back in through the miseMovedOut and
 * miseMovedIn tween callbacks. The paused flag and the TimeToStart countdown hold Update still
 * while tweens, reward animations or the megaquest popup run, and each callback clears them. After
 * the slots, a completed megaquest rolls its panel down and up before its reward is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiContainerMain_Missions : GuiRoot
{
	/// <summary>
	/// Vertical spacing between mission rows, which the first layout pass adjusts by screen height.
	/// </summary>
	public float missionYDist = 300;
	/// <summary>
	/// Horizontal distance a mission slides off screen; the first layout pass replaces it with the
	/// screen width.
	/// </summary>
	public float toMovXDist = 1536;

	public Transform		contentParent;
	public GuiElement_Mission missionPrefab;
	/// <summary>
	/// Indexed by mission slot, matching both the manager's mission list and tps.
	/// </summary>
	private List<GuiElement_Mission> missionList = new List<GuiElement_Mission>(3);

	public MegaquestProgressBar		megaquestProgressBar;
	public MissionRewardLoader		MegaquestReward;
	public UILabel					megaquestTitle;
	public UILabel					megaquestDescription;
	public Transform				megaQuest;
	public Transform				megaQuestBorderBG;
	public bool						megaquestUpdating = false;
	/// <summary>
	/// Seconds elapsed in the current megaquest roll animation.
	/// </summary>
	public float					megaquestTime = 0;
	public ParticleSystem			particles;
	public TweenPosition			megamissionParticlesTween;
	public ParticleSystem			megaquestParticles;
	public Transform				megaquestParticlesTransform;
	public AudioClip				megaquestFinished;
	public AudioClip				megaquestPart;

	/// <summary>
	/// During the roll, the border height goes from 360 to 108 as the roll fraction goes from 0 to
	/// 1, while the quest's y scale goes from 1 to 0.
	/// </summary>
	public Vector3 baseMegaQuestSize = new Vector3(1, 1, 1);
	public Vector3 baseMegaQuestBGSize = new Vector3(1500, 360, 1);
	public Vector3 targetMegaquestSize = new Vector3(1500, 108, 1);
	public float megaQuestRollDownTime = 1;
	public float megaQuestRollUpTime = 1;
	private bool firstInit = true;

	public GameObject progressBar;
	public Transform megamissionPanel;

	protected override void Awake()
	{
		base.Awake();
	}

	void playMegamissionParticles()
	{
		megamissionParticlesTween.ResetTween();
		megamissionParticlesTween.Play(true);
		// Replaces any earlier finish callback with one that does nothing; Update simply waits
		// while this tween stays enabled.
		megamissionParticlesTween.onFinished = delegate(UITweener tween) 
		{};

		megamissionParticlesTween.gameObject.SetActive(true);

		particles.Clear();
		particles.Play();
	}

	private void setMegaquest()
	{
		MissionManager.Megaquest megaquest = MissionManager.Instance.getMegaquest();
		megaquestProgressBar.setProgress(megaquest.completedStar ,megaquest.toFinish);
		MegaquestReward.LoadFromContent(megaquest);
		// The localized text is used as a numeric format string for the count.
		megaquestTitle.text = megaquest.count.ToString(Language.Get("MEGAQUEST"));

		Vector3 pos = megaquestDescription.cachedTransform.localPosition;
		// Places the description just right of the title, at the title's x plus its rendered width
		// (rounded up) plus a 25 gap; a title at -300 with width 300 puts the description at 25.
		pos.x = megaquestTitle.cachedTransform.localPosition.x + Mathf.Ceil(megaquestTitle.relativeSize.x * megaquestTitle.cachedTransform.localScale.x) + 25;
		megaquestDescription.cachedTransform.localPosition = pos;
		
		// The description gets the width left up to 345, so 320 in the example above.
		megaquestDescription.lineWidth = 345 - Mathf.CeilToInt(pos.x);
	}

	private void initMissions()
	{
		// Runs only once, because the shifts below subtract from the current positions and add to
		// missionYDist, so repeating them would keep moving the layout.
		if(firstInit)
		{
			firstInit = false;

			UIRoot root = UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
			if(root != null)
			{
				Vector2 dim = root.getDimensions();
				progressBar.SetActive(dim.y > 2160.0f);

				if(dim.y > 2160)
				{
					// For example, a height of 2400 with manualHeight 2048 gives dif 152 and temp
					// 19: the content moves down 169, rows spread 19 further apart, and the panel
					// moves down 264.
					float dif = dim.y - root.manualHeight - 200;
					Vector3 pos = contentParent.localPosition; 
					float temp = Mathf.Round(dif * 0.125f);
					pos.y -= temp + 150;
					contentParent.localPosition = pos;

					missionYDist += temp;
					toMovXDist = dim.x;

					pos = megamissionPanel.localPosition;
					pos.y -= (dif * 0.75f + 150);
					megamissionPanel.localPosition = pos;
				}
				else
				{
					// On shorter screens dif can be negative: 1920 against 2048 gives -128, so the
					// content moves up 16, the rows get 16 closer, and the panel moves up 96.
					float dif = dim.y - root.manualHeight;
					Vector3 pos = contentParent.localPosition; 
					float temp = Mathf.Round(dif * 0.125f);
					pos.y -= temp;
					contentParent.localPosition = pos;

					missionYDist += temp;
					toMovXDist = dim.x;

					pos = megamissionPanel.localPosition;
					pos.y -= (dif * 0.75f);
					megamissionPanel.localPosition = pos;
				}
			}
			else
				progressBar.SetActive(false);
		}

		List<MissionManager.Mission> missions = MissionManager.Instance.getMissions();

		// If pooled elements were destroyed, the list is emptied so the next loop creates fresh
		// ones.
		if(missionList.Count > 0 && missionList[0] == null)
		{
			Debug.LogError("call clear");
			missionList.Clear();
		}

		// Reused elements get new data, any running position tween is stopped, and they snap back
		// to their row.
		for (int i = 0; i < missionList.Count && i < missions.Count; i++) 
		{
			missionList[i].LoadFromContent(missions[i]);

			TweenPosition temp = missionList[i].GetComponent<TweenPosition>();
			if(temp != null)
				temp.enabled = false;
			missionList[i].transform.localPosition = new Vector3(0, -missionYDist * i, 0);
		}

		// Creates elements only for missions beyond those already in the list.
		for (int i = missionList.Count; i < missions.Count; i++)
		{
			GuiElement_Mission instance = missionPrefab.PoolInstantiate() as GuiElement_Mission;
			instance.missionNum = i;
			instance.missionGui = this;
			
			instance.transform.parent = contentParent;
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = new Vector3(0, -missionYDist * i, 0);
			
			instance.LoadFromContent(missions[i]);
			
			missionList.Add(instance);
		}

		setMegaquest();
		// Resets the megaquest roll so it starts from full size.
		megaquestUpdating = false;

		megaQuest.localScale = baseMegaQuestSize;
		megaQuestBorderBG.localScale = baseMegaQuestBGSize;
	}

	/// <summary>
	/// Slot indices of completed missions in ascending order of processing; Update compares the
	/// front of the queue with missionUpdating.
	/// </summary>
	private Queue<int> finishedMissions;
	private Queue<int> skippedMission = new Queue<int>();
	private List<MissionManager.Mission> missions;
	/// <summary>
	/// Slot currently being animated; 3 means all slots are done, and 4 means the end-of-animation
	/// steps have run. It starts at 3, so Update stays idle before Show.
	/// </summary>
	public int missionUpdating = 3;
	public bool animationInProgress = false;
	/// <summary>
	/// Update does nothing until TimeToStart falls to zero or below.
	/// </summary>
	private float TimeToStart = 5, startDelay = 1;
	private bool paused = false;
	private bool megaquestShowed = false;
	/// <summary>
	/// Looping giver tweens, one per slot.
	/// </summary>
	TweenPosition[] tps = new TweenPosition[3];

	/// <summary>
	/// Update's idle branch later jumps back to this slot, and miseMovedIn dequeues it once the
	/// swap is done.
	/// </summary>
	public void skip(int num)
	{
		animationInProgress = true;
		skippedMission.Enqueue(num);
	}

	public override void Show()
	{
		FunSingleton<GameController>.Instance.setMenu("menu - mission screen", true);
		animationInProgress = true;
		megaquestShowed = false;
		base.Show();

		initMissions();

		paused = false;

		finishedMissions = MissionManager.Instance.getCompletedMissions();

		skippedMission.Clear();
		missionUpdating = 0;
		// Waits one second when there are finished missions to play, otherwise a quarter of that.
		TimeToStart = finishedMissions.Count > 0? startDelay : startDelay * 0.25f;
		
		for (int i = 0; i < missionList.Count; i++) 
		{
			// Skipping stays off until every slot has been processed; Update turns it back on.
			missionList[i].setCanSkip(false);
		}

		for (int i = 0; i < tps.Length; i++) 
		{
			if(tps[i] != null)
				tps[i].setBeforStartAndDisable();
		}

		particles.Clear();
		megamissionParticlesTween.gameObject.SetActive(false);
		megamissionParticlesTween.enabled = false;

		// If a pending megaquest reward is shown, Update stays paused until
		// megaquestGainedFinished runs.
		if(MissionManager.Instance.showMegaquestGained(new System.Action(megaquestGainedFinished)))
		{
			megaquestShowed = true;
			paused = true;
		}
	}

	public override void Hide()
	{
		// Read before base.Hide, so the check reflects the state at the moment hiding began.
		bool wasShowed = IsShowed && showInProgres;
		base.Hide();
		if(wasShowed && lastHideAction != null)
			lastHideAction.finisNow();
	}

	public override void HideStarted()
	{
		base.HideStarted();

		FunSingleton<TrophyManager>.Instance.checkTrophy(25);
	}

	public override void HideFinished()
	{
		base.HideFinished();

		MissionManager.Instance.missionsHide();
		finishedMissions.Clear();
		missionUpdating = 0;

		megaquestUpdating = false;

		// Gives the manager a chance to show a reward that was not shown during this visit, with
		// no callback.
		if(!megaquestShowed)
			MissionManager.Instance.showMegaquestGained(null);

		megaQuestBorderBG.localScale = baseMegaQuestBGSize;
		megaQuest.localScale = baseMegaQuestSize;
		megaquestParticles.Stop();
		megaquestParticles.Clear();

		// Stops the giver tweens and returns the elements to the pool so the next Show rebuilds
		// them.
		for (int i = 0; i < missionList.Count; i++) 
		{
			if(tps[i] != null)
			{
				tps[i].setBeforStartAndDisable();
				tps[i] = null;
			}
			missionList[i].MarkAsPoolFree();
		}
		
		missionList.Clear();

		animationInProgress = false;
	}

	/// <summary>
	/// Reward animation callback: resumes Update after 0.1 s and moves the particles to the new
	/// star position.
	/// </summary>
	void moveComplete()
	{
		paused = false;
		TimeToStart = 0.1f;
		megaquestParticlesTransform.position = megaquestProgressBar.updateProgres(MissionManager.Instance.getMegaquest().completedStar);
		
		megaquestParticles.Play();
		ParticlesPlayer.particlePlayer.playSound(megaquestPart, 0.7f);
	}
	
	/// <summary>
	/// Reloads the slot with fresh data, jumps it to the left edge, and slides it to x=50 over 0.75
	/// s before miseMovedIn runs.
	/// </summary>
	void miseMovedOut(UITweener tw)
	{
		if(finishedMissions.Count > 0 && finishedMissions.Peek() == missionUpdating)
		{
			missions = MissionManager.Instance.getMissions();
			missionList[missionUpdating].LoadFromContent(missions[missionUpdating]);
		}
		else
		{
			missions = MissionManager.Instance.getMissions();
			missionList[missionUpdating].LoadFromContent(missions[missionUpdating]);
		}
		
		Vector3 pos = tw.transform.localPosition;
		pos.x = -toMovXDist;
		tw.transform.localPosition = pos;

		pos.x = 50;
		tw = TweenPosition.Begin(tw.gameObject, 0.75f, pos, 0);
		tw.style = UITweener.Style.Once;
		tw.method = UITweener.Method.EaseIn;
		tw.onFinished = miseMovedIn;

		if(tps.Length > missionUpdating && tps[missionUpdating] != null && tps[missionUpdating].enabled)
			tps[missionUpdating].setBeforStartAndDisable();
	}

	/// <summary>
	/// Settles the element from 50 to 0, removes the handled slot from its queue, and moves on to
	/// the next slot.
	/// </summary>
	void miseMovedIn(UITweener tw)
	{
		paused = false;
		TimeToStart = 0.15f;
		
		Vector3 pos = tw.transform.localPosition;
		pos.x = 0;
		
		tw = TweenPosition.Begin(tw.gameObject, 0.15f, pos, 0);
		tw.style = UITweener.Style.Once;
		tw.method = UITweener.Method.EaseIn;
		tw.onFinished = null;

		// Finished takes precedence over skipped, the same choice Update made when it started the
		// slide.
		if(finishedMissions.Count > 0 && finishedMissions.Peek() == missionUpdating)
			finishedMissions.Dequeue();
		else
			skippedMission.Dequeue();

		missionUpdating++;

		// A true result starts the megaquest roll on the next Update.
		megaquestUpdating = MissionManager.Instance.finishMegaquest();
		if(megaquestUpdating)
		{
			ParticlesPlayer.particlePlayer.playSound(megaquestFinished, 0.7f);
		}
		
		megaquestTime = 0;
	}

	void megaquestGainedFinished()
	{
		megaquestShowed = false;
		megaquestUpdating = false;
		paused = false;
		TimeToStart = 0.25f;
	}

	public bool isMissionUpdating
	{
		get
		{
			// True while slots remain or the megaquest is rolling, and only when the screen is
			// shown.
			return (missionUpdating < 3 || megaquestUpdating) &&  IsShowed;
		}
	}

	void Update()
	{
		TimeToStart -= Time.deltaTime;

		if(TimeToStart > 0 || paused)
			return;

		if(megaquestUpdating)
		{
			float time = megaquestTime + Time.deltaTime;
			// Fires once, on the frame time crosses the roll-down point: it refreshes the quest,
			// snaps the sizes, and sets megaquestTime past the threshold.
			if(time >= megaQuestRollDownTime && megaquestTime <= megaQuestRollDownTime)
			{
				setMegaquest();
				megaquestTime = megaQuestRollDownTime + 0.01f;
				
				megaQuestBorderBG.localScale = targetMegaquestSize;
				Vector3 temp = baseMegaQuestSize;
				temp.y = baseMegaQuestSize.y * (megaQuestBorderBG.localScale.y / baseMegaQuestBGSize.y); 
				temp = baseMegaQuestSize;
				temp.y = 0.001f;
				megaQuest.localScale = temp;

				playMegamissionParticles();
				
				return;
			}
			else if(megamissionParticlesTween.enabled)
				return;

			float procent = 0;
			// At the end, time is clamped so the roll fraction becomes 0 and both sizes return to
			// base while the popup is shown.
			if(time > megaQuestRollUpTime + megaQuestRollDownTime)
			{
				paused = true;
				megaquestShowed = true;
				MissionManager.Instance.showMegaquestGained(new System.Action(megaquestGainedFinished));
				time = megaQuestRollUpTime + megaQuestRollDownTime;
			}

			// The fraction rises from 0 to 1 during roll-down and falls back during roll-up. With
			// both times at 1, time 0.5 and time 1.5 both give 0.5, a border height of 234 and a
			// quest y scale of 0.5.
			if(time > megaQuestRollDownTime)
			{
				procent = 1 - (time - megaQuestRollDownTime) / megaQuestRollUpTime;
			}
			else
			{
				procent = time / megaQuestRollDownTime;
			}
			
			Vector3 size = baseMegaQuestBGSize;
			size.y = baseMegaQuestBGSize.y - ((baseMegaQuestBGSize.y - targetMegaquestSize.y) * procent);
			megaQuestBorderBG.localScale = size;
			size = baseMegaQuestSize;
			size.y = 1 - procent;
			megaQuest.localScale = size;
			
			megaquestTime = time;
		}
		else if(missionUpdating < 3)
		{
			missions = MissionManager.Instance.getMissions();

			// The bar advances 0.1 per frame toward completeFract, so a bar at 0.35 with a target
			// of 0.5 shows 0.45 and then 0.5.
			if(missions[missionUpdating].completeFract > missionList[missionUpdating].missionCompleteFiller.fillAmount)
			{
				if(missions[missionUpdating].completeFract >= 1 && missions[missionUpdating].reward.rewardType == SpinnerItem.SpinnerItemData.RewardType.coin 
				   && SpecialInvetory.Instance.haveCoinDoubler)
				{
					missionList[missionUpdating].missionReward.x2.SetActive(true);
				}

				// The looping giver animation starts only if none is running for this slot.
				if(missions[missionUpdating].completeFract >= 1 && (tps[missionUpdating] == null || !tps[missionUpdating].enabled))
				{
					tps[missionUpdating] = missionList[missionUpdating].startGiverAnim();
					tps[missionUpdating].style = UITweener.Style.Loop;
				}

				float nFrac = missionList[missionUpdating].missionCompleteFiller.fillAmount + 0.1f;
				if(nFrac > missions[missionUpdating].completeFract)
					nFrac = missions[missionUpdating].completeFract;

				missionList[missionUpdating].missionCompleteFiller.fillAmount = nFrac;
				missions[missionUpdating].lastCompletedFract = nFrac;

				// When the bar is full and this slot is next in the finished queue, the mission is
				// finished and its reward flies to the previous star; Update pauses until
				// moveComplete.
				if(nFrac == 1 && finishedMissions.Count > 0 && finishedMissions.Peek() == missionUpdating)
				{
					MissionManager.Instance.finishMission(missionUpdating);
					missions = MissionManager.Instance.getMissions();
					missionList[missionUpdating].startRewardAnimation(new System.Action(moveComplete), megaquestProgressBar.getPosition(MissionManager.Instance.getMegaquest().completedStar - 1));
					paused = true;
				}
			}
			else
			{
				// The bar has caught up: a finished or skipped slot at the front of its queue
				// slides out to the right, and any other slot is passed over.
				if(finishedMissions.Count > 0 && finishedMissions.Peek() == missionUpdating || 
				   skippedMission.Count > 0 && skippedMission.Peek() == missionUpdating)
				{
					Vector3 pos = missionList[missionUpdating].transform.localPosition;
					pos.x = toMovXDist;
					
					TweenPosition tw = TweenPosition.Begin(missionList[missionUpdating].gameObject, 0.75f, pos, 0);
					tw.style = UITweener.Style.Once;
					tw.method = UITweener.Method.EaseIn;
					tw.onFinished = miseMovedOut;

					paused = true;
				}
				else
					missionUpdating++;
			}
		}
		else if(!MissionManager.Instance.finishMegaquest())
		{
			for (int i = 0; i < missionList.Count; i++) 
			{
				missionList[i].setCanSkip(true);
			}

			// A queued skip sends processing back to that slot on the next frame.
			if(skippedMission.Count > 0)
				missionUpdating = skippedMission.Peek();
			
			// Setting the value to 4 makes this completion step run once per visit.
			if(missionUpdating == 3)
			{
				missionUpdating++;
				ScreenGuiContainer.Instance.MainScreenInstance.checkBlickLetsDig(false);
				FunSingleton<TrophyManager>.Instance.checkTrophy(25);
				animationInProgress = false;
			}
		}
		else
		{
			// The megaquest completed after the last slot, so the roll starts.
			megaquestUpdating = true;
			ParticlesPlayer.particlePlayer.playSound(megaquestFinished, 0.7f);
			megaquestTime = 0;
		}
	}
}
