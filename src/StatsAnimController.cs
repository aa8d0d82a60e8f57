/*
 * Plays the end-of-dig results sequence. StartShow resets the score, star and experience widgets,
 * and finishShow slides the score panel in. The StatsLinePreparer rows then run one after another,
 * because each row's finished callback starts the next row's startTween. Every row's updateAction
 * goes to someScoreAdd, which adds the row's running value to sessionScore (the sum of the rows
 * already finished) and redraws the score, star and experience bars. After the last row,
 * nearMissesFinished checks the total, shows a new best and queues the leaderboard tab, where
 * Update moves the player's row up past lower scores.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsAnimController : MonoBehaviour
{
	public GameObject ScoreContainer;
	public Vector3 ScorePosition=new Vector3(90,0,0);
	public Vector3 ScoreMuchPosition=new Vector3(130,0,0);
	public Vector3 scoreStartPosition=new Vector3(-720,0,0);
	TweenPosition scoreTweener;
	TweenPosition starProgressTween;
	TweenPosition bonusCoinTween;
	TweenPosition diggedTween;
	
	public StarProgresDisplayer starProgress;
	public StatsLinePreparer distance;
	public StatsLinePreparer items;
	public StatsLinePreparer drilled;
	public StatsLinePreparer nearMiss;
	public StatsTimeBonus timeBonus;
	public UILabel score;
	public UISprite progressTarget;
	public UISprite progressFill;
	public event System.Action<float> scoreReached;
	public UILabel diggedMeters;	
	public GameObject diggedObject;
	public StatsScreen statsScreen;
	
	public TabContainer ldbStatTabs;
	public Tab ldbTab;
	public GameObject heroicIco;
	
	public void blickingStopped()
	{
		progressFill.fillAmount=progressTarget.fillAmount;
		progressTarget.fillAmount=0;
	}
	
	
    void Awake()
    {
		// Rows run in the order distance, items, drilled, nearMiss, then timeBonus. timeBonus
		// reuses nearMissesFinished, which tells the two calls apart with totalNearmiss.
		distance.finished=distanceFinished;
		items.finished=itemsFinished;
		drilled.finished=drilledFinished;
		nearMiss.finished=nearMissesFinished;
		timeBonus.finished=nearMissesFinished;
		
		distance.updateAction=someScoreAdd;
		items.updateAction=someScoreAdd;
		drilled.updateAction=someScoreAdd;
		nearMiss.updateAction=someScoreAdd;
		timeBonus.updateAction=someScoreAdd;
    }
	
	/// <summary>
	/// dispScore is the score being drawn. allScore starts as the experience held before the dig
	/// and is reduced at each level-up. sessionScore sums the rows already finished.
	/// </summary>
	private float dispScore=0;
	private float allScore=0;
	
	private float sessionScore;
	/// <summary>
	/// These are the score limits for the three stars. float.MaxValue in every slot turns star
	/// progress off in someScoreAdd.
	/// </summary>
	float[] starLimits=new float[3];
	
	bool bonusCoinsStarted=false;
    public GameObject bonusCoins;
    
	int totalNearmiss=0;
	public bool useAnim=false;
	bool showHighScore=true;
	public bool fullFinished=false;
	public bool animationInProgress;
	
	/// <summary>
	/// Must run before finishShow. With anim false it writes the final score, stars and experience
	/// at once instead of counting them up.
	/// </summary>
	public void StartShow(bool anim, bool highscoreShow)
	{
		fullFinished=!anim;
		bonusCoinsStarted=false;
		
		this.showHighScore=highscoreShow;
		this.useAnim=anim;
		totalNearmiss=0;
		ScoreContainer.transform.localPosition=scoreStartPosition;
		allScore=LevelManager.Instance.prewExp;
		int sScore=ScoreManager.Instance.digScore;
		
		if (MineManager.Instance.isNowComplete)
		{
			for (int i=0;i<3;++i)
			{
				starLimits[i]=ScoreManager.Instance.canShowStar(MineManager.Instance.selectedMineData, i);
			}
		}
		else
		{
			for (int i=0;i<3;++i)
			{
				starLimits[i]=float.MaxValue;
			}
		}
		
		var m=MineManager.Instance.selectedMineData;
		if (m.mineLimitedType==DataForMine.MineLimitType.PerTime)
		{
			
			if (m.mineIndex<0)
			{ 
				// Negative mine indexes map to offers: mineIndex -99991 gives offerId 0, and
				// -99992 gives offerId 1.
				int offerId=-1-(m.mineIndex+99990);
				diggedMeters.text=string.Format(SpecialOfferManager.Instance.diggedTotal(offerId)
					,Mathf.Floor(SpecialOfferManager.Instance.thisDigValue(offerId)),SpecialOfferManager.Instance.totalGained(offerId));
			}
			else
			{
				diggedMeters.text=string.Format(Language.Get("digged_m"),Mathf.Floor(DepthController.Instance.DepthInThisDig));
			}
			starProgress.gameObject.SetActive(false);
			diggedObject.SetActive(true);
		}
		else
		{
			starProgress.gameObject.SetActive(!MineManager.Instance.isHeroic);
			diggedObject.SetActive(false);
		}
		
		dispScore=0;
		
		sessionScore=0;
		
		if (useAnim)
		{
			heroicIco.SetActive(false);
			starProgress.clear();
			progressTarget.fillAmount=(LevelManager.Instance.NextLevelIn<0?1:0);
		}
		else
		{
			heroicIco.SetActive(MineManager.Instance.isHeroic && MineManager.Instance.isNowComplete );
			starProgress.updateProgress(MineManager.Instance.starInlastDig);
			
			int nextScore=LevelManager.Instance.NextLevelIn;
			// Caps the shown experience at the next level threshold when a positive threshold is
			// already passed.
			if (nextScore>0 && nextScore<allScore)
			{
				allScore=nextScore;
			}
			// Scores of a million or more are shown in thousands with the "k" text, or in millions
			// with "m" past a million thousands. For example, 2,500,000 becomes 2500 with "k".
			if (sScore>=1000000)
			{
				int sss=Mathf.RoundToInt(sScore/1000f);
				if (sss>=1000000)
				{
					sss=Mathf.RoundToInt(sss/1000f);
					score.text=string.Format(Language.usedCultureInfo,Language.Get("m"), sss);
				}
				else
				{
					score.text=string.Format(Language.usedCultureInfo,Language.Get("k"), sss);
				}
			}
			else
			{
				score.text=sScore.ToString("N0",Language.usedCultureInfo);
			}
			// A negative NextLevelIn always gives a full bar.
			float progress=allScore/LevelManager.Instance.NextLevelIn;
			if (LevelManager.Instance.NextLevelIn<0)
				progress=1;
			if (progress>=1 && LevelManager.Instance.levelCompleted())
			{
				progress=1;
			}
				
			progressTarget.fillAmount=progress;
			if (nextScore>0)
			{
				statsScreen.experienceInProgressBar.text=string.Format(Language.usedCultureInfo,"{0:N0} / {1:N0}",allScore, nextScore);
			}
			else
			{
				statsScreen.experienceInProgressBar.text=allScore.ToString("N0",Language.usedCultureInfo);
			}
			if (scoreReached!=null)
				scoreReached(ScoreManager.Instance.digScore);
		}
		progressTarget.GetComponent<ColorBlick>().reset();
		if (scoreTweener!=null)
			scoreTweener.enabled=false;
		if (starProgressTween!=null)
			starProgressTween.enabled=false;
		
		if (bonusCoinTween!=null)
			bonusCoinTween.enabled=false;
		if (diggedTween!=null)
			diggedTween.enabled=false;
		
		animationInProgress=false;
		// The leaderboard stays undraggable until Update's row animation ends. anyLdbCheck and
		// switchTimer are cleared so checkLDBs and the tab switch can run again.
		statsScreen.ldbTable.dragPanel.enabled=false;
		anyLdbCheck=false;
		switchTimer=0;
	}
	
	/// <summary>
	/// Overshoots to ScoreMuchPosition in 0.35 s, settles at ScorePosition in 0.1 s, and only then
	/// calls scoreOnPosition.
	/// </summary>
	public void finishShow()
	{
		scoreTweener=TweenPosition.Begin(ScoreContainer,0.35f,ScoreMuchPosition, 0);
		scoreTweener.method=UITweener.Method.EaseIn;
		scoreTweener.style=UITweener.Style.Once;
		scoreTweener.onFinished=(tween)=>{
			scoreTweener=TweenPosition.Begin(ScoreContainer,0.1f,ScorePosition, 0);
			scoreTweener.onFinished=scoreOnPosition;
		};
		
	}
	void scoreOnPosition(UITweener tw)
	{
		// Heroic mines skip the star bar slide and start the rows at once.
		if (MineManager.Instance.isHeroic)
		{
			starProgressFinisg(null);
			heroicIco.SetActive(MineManager.Instance.isNowComplete);
		}
		else
		{					
			var progE=starProgress.transform.localPosition;
			progE.x=0;
			starProgressTween=TweenPosition.Begin(starProgress.gameObject,0.2f, progE, 0);
			starProgressTween.onFinished+=starProgressFinisg;
			
			progE=diggedObject.transform.localPosition;
			progE.x=0;
			diggedTween=TweenPosition.Begin(diggedObject,0.2f,progE, 0);
			diggedTween.onFinished+=starProgressFinisg;
		}
		
		// Without counting (or on heroic mines) the bonus coins slide in here. Otherwise
		// someScoreAdd or nearMissesFinished brings them in, and bonusCoinsStarted keeps it to one
		// slide.
		if (!useAnim || MineManager.Instance.isHeroic)
		{
			if (!bonusCoinsStarted)
			{
				if (MineManager.Instance.lastBonusCoins>0)
				{
					var cubeP=bonusCoins.transform.localPosition;
					cubeP.x=0;
					bonusCoinTween=TweenPosition.Begin(bonusCoins,0.2f,cubeP, 0);
				}
				bonusCoinsStarted=true;
			}
		}
		
	}
	
	
	/// <summary>
	/// val is the running row's current value, so sessionScore + val is the score earned so far in
	/// this dig.
	/// </summary>
	void someScoreAdd(float fract,float val)
	{
		if (!useAnim)
			return;
		
		dispScore=sessionScore+val;
		// This uses a higher threshold than StartShow: 2,500,000,000 shows as 2,500,000 with "k",
		// and "m" starts at 1,000,000,000 thousands.
		if (dispScore>=1000000000)
		{
			int sss=Mathf.RoundToInt(dispScore/1000f);
			if (sss>=1000000000)
			{
				sss=Mathf.RoundToInt(sss/1000f);
				score.text=string.Format(Language.usedCultureInfo,Language.Get("m"), sss);
			}
			else
			{
				score.text=string.Format(Language.usedCultureInfo,Language.Get("k"), sss);
			}
		}
		else
		{
			score.text=dispScore.ToString("N0",Language.usedCultureInfo);
		}
		if (scoreReached!=null)
			scoreReached(dispScore);
		float starT=0;
		if (starLimits[0]<float.MaxValue)
		{
			int star=0;
			float prew=0;
			// Finds the first star limit not yet passed, stopping at the third. With limits 100,
			// 200, 300 and dispScore 150 the loop gives star 1, prew 100 and starT 0.5, so the
			// call is updateProgress(2.5). Past the third limit starT is clamped to 1.
			while (star<2 && dispScore>starLimits[star])
			{
				prew=starLimits[star];
				star++;
			}
			if (starLimits[star]>=0)
			{
				starT=(dispScore-prew)/(starLimits[star]-prew);
			}
			else
				starT=1;
			if (starT>1)
				starT=1;
			
			starProgress.updateProgress(star+1+starT);

            if (star == 2 && dispScore > starLimits[2])
            {
                if (!bonusCoinsStarted)
                {
                    var cubeP = bonusCoins.transform.localPosition;
                    cubeP.x = 0;
                    bonusCoinTween = TweenPosition.Begin(bonusCoins, 0.2f, cubeP, 0);
                }
                bonusCoinsStarted = true;
            }
        }
		// The bar shows the experience held before the dig plus this dig's score.
		dispScore+=allScore;
		
		float progress=dispScore/LevelManager.Instance.NextLevelIn;
		if (LevelManager.Instance.NextLevelIn<0)
			progress=1;
		// On a level-up the threshold is taken out of allScore so the excess carries over. This
		// call does not redraw the bar or its label.
		if (progress>=1 && LevelManager.Instance.levelCompleted())
		{
			allScore-=LevelManager.Instance.NextLevelIn;
			dispScore=LevelManager.Instance.NextLevelIn;
			progress=1;
			statsScreen.showLevelUp();
		}
		else
		{
			progressTarget.fillAmount=progress;
			int nextScore=LevelManager.Instance.NextLevelIn;
			if (nextScore>0)
			{
				statsScreen.experienceInProgressBar.text=string.Format(Language.usedCultureInfo,"{0:N0} / {1:N0}",dispScore, nextScore);
			}
			else
			{
				statsScreen.experienceInProgressBar.text=dispScore.ToString("N0",Language.usedCultureInfo);
			}
		}
	}
	void starProgressFinisg(UITweener tw)
	{
		distance.startTween();
	}
	void distanceFinished(float val)
	{
		items.startTween();
		sessionScore+=val;
	}
	void itemsFinished(float val)
	{
		drilled.startTween();
		sessionScore+=val;
	}
	void drilledFinished(float val)
	{
		nearMiss.startTween();
		sessionScore+=val;
	}
	/// <summary>
	/// Runs after the nearMiss row and again after timeBonus. When typedScores[11] is positive, the
	/// first animated run banks the near miss value, starts timeBonus and returns, and the second
	/// run goes on to the final steps. Without animation, typedScores[11] is added instead.
	/// </summary>
	void nearMissesFinished(float val)
	{
        if (ScoreManager.Instance.typedScores[11] > 0)
		if (totalNearmiss<1)
		{
			totalNearmiss++;
			if (useAnim)
			{
				sessionScore+=val;
				timeBonus.startTween();
				return;
			}
			else
			{
                
                sessionScore += ScoreManager.Instance.typedScores[11];
			}
		}
		if (useAnim)
        {
            sessionScore += val;
            // By now every row's value is added, so sessionScore should equal digScore. A
            // difference is logged with the score split by type.
            float wrongUi = sessionScore - ScoreManager.Instance.digScore;
			if (wrongUi!=0)
			{
				Debug.LogError(string.Format(
					"Score displayed is wrong!!!\n score is {0}\n coins {1}\n env {2}\n gem {3}\n treasure {4}\n unknow {5}\n items {6}\n newaMiss {7}",
					ScoreManager.Instance.digScore,
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.coins],
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.enviroment],
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.manaPotions],
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.treasures],
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.unknow],
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.items],
					ScoreManager.Instance.typedScores[(int)ScoreManager.scoreType.nearMiss]));
			}
			progressTarget.GetComponent<ColorBlick>().startBlick();
		}
		
		// The new best mark grows from 1% to 130% in 0.5 s, then settles at 100% in 0.1 s.
		if (showHighScore)
			if (ScoreManager.Instance.digScore>ScoreManager.Instance.prewHighscoreForMine)
			{
				
				ParticlesPlayer.particlePlayer.playNewBest();
				statsScreen.newBestScore.SetActive(true);
				ParticlesPlayer.particlePlayer.playSound(statsScreen.newBestSound);
				statsScreen.newBestScore.transform.localScale=Vector3.one*0.01f;
				TweenScale ts=TweenScale.Begin(statsScreen.newBestScore,0.5f,Vector3.one*1.3f, 0);
				ts.style=UITweener.Style.Once;
				ts.method=UITweener.Method.EaseIn;
				ts.onFinished=(tween)=>{
					ts=TweenScale.Begin(statsScreen.newBestScore,0.1f,Vector3.one, 0);
					ts.onFinished=null;
				};
			}
		animStep=0;
		bested=0;
		checkLDBs();
		animationInProgress=true;
				
		// The tab switch waits 0.5 s, counted from the end of the bonus coin slide if one starts
		// here.
		if ((!bonusCoinsStarted) && MineManager.Instance.lastBonusCoins>0)
        {
            var cubeP = bonusCoins.transform.localPosition;
            cubeP.x = 0;
            bonusCoinTween = TweenPosition.Begin(bonusCoins, 0.2f, cubeP, 0);
            bonusCoinsStarted = true;
            bonusCoinTween.onFinished += (tw) => switchTimer = 0.5f;
        }
        else
        {
            switchTimer = 0.5f;
        }
        fullFinished=true;
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine<4)
		{
			if (this.enabled)
				FunSingleton<GameController>.Instance.tutorialControler.startTapOnPosition(statsScreen.ContinueButton.transform.position,new Vector3(-160,40f,0));
		}
	}
	
	void OnDisable()
	{
		distance.enabled=false;
		items.enabled=false;
		drilled.enabled=false;
		nearMiss.enabled=false;
		timeBonus.enabled=false;
	}
	
	void OnEnable()
	{
		distance.enabled=true;
		items.enabled=true;
		drilled.enabled=true;
		nearMiss.enabled=true;
		timeBonus.enabled=true;
	}
	
	int meIndex=-1;
	/// <summary>
	/// Runs once per show. It finds the player's entry and walks upward past each entry with a
	/// lower score, posting an open graph action for each Facebook friend. The walk stops at the
	/// first entry that is not lower, and a list starting with null ends the method with nothing
	/// posted.
	/// </summary>
	public void checkLDBs()
	{
		if (anyLdbCheck)
			return;
		anyLdbCheck=true;
		meIndex=-1;
		LeaderBoardData me=null;
		for (int i=0;i<statsScreen.ldbTable.usedObjects.Count;++i)
		{
			if (i==0 && statsScreen.ldbTable.usedObjects[i]==null)
				return;
			if (statsScreen.ldbTable.usedObjects[i] is LeaderBoardData)
			{
				me=(statsScreen.ldbTable.usedObjects[i] as LeaderBoardData);
				if (me!=null && me.isMe)
				{
					meIndex=i;
					break;
				}
			}
		}
		
		if (meIndex>0)
		{
			int newScore=me.score;
			// The format has positive and negative sections, so mine 5 gives MineName_5 and mine
			// -3 gives MineName_-3.
			string mineForFeed=Language.Get(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex.ToString("'MineName_'0;'MineName_'-0")); 
			do
			{
				var o=statsScreen.ldbTable.usedObjects[meIndex-1] as LeaderBoardData;
				if (o.score<newScore)
				{
					if (o.isFBfriend)
					{
						var parameters=new Dictionary<string,object>() 
						{
							{"description",string.Format(Language.Get("open_graph_leaderboard"),o.playerName,mineForFeed)}
						};
						InGameSerializedSingleton<OnlineFeatures>.Instance.commonOpengraphAction(0,parameters,false);
					}
				}
				else
				{
					meIndex=0;
				}
				--meIndex;
			} while (meIndex>0);
		}
	}
	
	float switchTimer=0;
	/// <summary>
	/// Only while the animation runs, this restarts it at step 0 with a fresh count of passed
	/// entries.
	/// </summary>
	public void resetLeaderboardAnimation()
	{
		if (animationInProgress)
		{
			animStep=0;
			bested=0;
		}
	}
	void Update()
	{
		if (switchTimer>0)
		{
			switchTimer-=Time.deltaTime;
			if (switchTimer<=0)
			{
				ldbStatTabs.changeScreenToTab(ldbTab);
                ldbStatTabs.enableButtons(true);
                statsScreen.alignLdbToMe(true);
			}
		}
		if (animationInProgress)
		{
			if (!ldbTab.AssociatedScreen.IsShowed||ldbTab.AssociatedScreen.showInProgres)
				return;
			// Step 0 checks the entry directly above the player. If its score is lower, the rank
			// numbers are exchanged and a swap begins; otherwise the animation ends and the table
			// becomes draggable.
			if (animStep==0)
			{
				meIndex=-1;
				LeaderBoardData me=null;
				for (int i=0;i<statsScreen.ldbTable.usedObjects.Count;++i)
				{
					if (statsScreen.ldbTable.usedObjects[i] is LeaderBoardData)
					{
						me=(statsScreen.ldbTable.usedObjects[i] as LeaderBoardData);
						if (me!=null && me.isMe)
						{
							meIndex=i;
							break;
						}
					}
				}
				
				if (meIndex>0)
				{
					var other=statsScreen.ldbTable.usedObjects[meIndex-1] as LeaderBoardData;
					if (other!=null && other.score<me.score)
					{
						moveTimer=0;
						animStep=1;
						other.num++;
						me.num--;
					}
					else
					{
						animationInProgress=false;
						ScoreManager.Instance.presetForSelected();
						statsScreen.ldbTable.dragPanel.enabled=true;
					}
						
				}
				else
				{
					animationInProgress=false;
					ScoreManager.Instance.presetForSelected();
					statsScreen.ldbTable.dragPanel.enabled=true;
				}
			}
			if (animStep==1)
			{
				moveTimer+=Time.deltaTime;
				if (moveTimer>0.5f)
				{
					moveTimer=0;
					animStep=2;
				}
			}
			if (animStep==2)
			{
				// moveTimer runs at three times frame speed, so the swap takes about a third of a
				// second. The item at meIndex rises while the one above it falls.
				moveTimer+=Time.deltaTime*3f;
				if (moveTimer>1)
				{
					moveTimer=1;
					animStep=5;
				}
				var oThoer=statsScreen.ldbTable.allItems[meIndex];
				var meT=statsScreen.ldbTable.allItems[meIndex-1];
				if (oThoer is LeaderboardGui && meT is LeaderboardGui)
				{
					var oT=oThoer as LeaderboardGui;
					var mT=meT as LeaderboardGui;
					oT.TablePosition=Vector3.Lerp(statsScreen.ldbTable.positions[meIndex],statsScreen.ldbTable.positions[meIndex-1],moveTimer);
					mT.TablePosition=Vector3.Lerp(statsScreen.ldbTable.positions[meIndex-1],statsScreen.ldbTable.positions[meIndex],moveTimer);
				}
				// The items and their data swap slots, so the next step 0 finds the player one
				// place higher. Passing the third entry calls checkBested3Friends.
				if (animStep==5)
				{
					statsScreen.ldbTable.allItems[meIndex-1]=oThoer;
					statsScreen.ldbTable.allItems[meIndex]=meT;
					object tempO=statsScreen.ldbTable.usedObjects[meIndex];
					statsScreen.ldbTable.usedObjects[meIndex]=statsScreen.ldbTable.usedObjects[meIndex-1];
					statsScreen.ldbTable.usedObjects[meIndex-1]=tempO;
					statsScreen.alignLdbToMe(false);
					if (oThoer!=null)
						oThoer.UpdateContent();
					if (meT!=null)
						meT.UpdateContent();
					if ((++bested)==3)
					{
                        ScoreManager.Instance.checkBested3Friends();
					}
				}
			}
			// Waits for the table to stop aligning before looking for the next entry to pass.
			if (animStep==5 && !statsScreen.ldbTable.aligning)
			{
				animStep=0;
			}
		}
	}
	#region nearMissCompute
	bool anyLdbCheck;
	
	int animStep=0;
	float moveTimer=0;
	int bested=0;
	#endregion
	
	
	
}
