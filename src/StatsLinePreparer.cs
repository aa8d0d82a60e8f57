/*
 * Animates one results row. setValues sets the slider share, counting speed and labels and hides
 * the row, and startTween slides it in. Update then counts the score up, reporting through
 * updateAction each frame, and calls finished once with the full score. A row that is not animated
 * calls finished as soon as its slide ends.
 */
using UnityEngine;
using System;

public class StatsLinePreparer : MonoBehaviour
{
	public UILabel myName;
	public UILabel gainedValue;
	public UILabel gainedScore;
	public UILabel multiplayerLabel;
	public UISprite slider;
	public float timeWaitToEfekt=0.1f;
	
	public string valueFormater="x#";
	public string scoreFormater="#";
	float start=float.MinValue;
	float speed=1;
	
	public int fromMine=0;
	
	public float secondPerScore=1000;
	public float maxTime=2;
	public float baseScore=0;
	
	float fract;

	float targetScoreValue;

    public GameObject newBest;
	public System.Action<float,float> updateAction;
	public System.Action<float> finished;
	bool showHighScore=false;
	bool animating=true;
	
	TweenPosition positionTweener;
	public bool aloneInLine=false;
	public bool started=false;
	
	void Start()
	{
		myName.text=name;
		if (valueFormater==string.Empty)
		{
			gainedValue.gameObject.SetActive(false);
		}
	}
	bool multiplayerStartShow=false;
	TweenScale ts;
	int nonMultScore=0;
	public void showMultiplayer()
	{
		multiplayerStartShow=true;
		multiplayerLabel.gameObject.SetActive(true);
		multiplayerLabel.cachedTransform.localScale=Vector3.one;
		ts=TweenScale.Begin(multiplayerLabel.gameObject,0.2f,new Vector3(50,50,1), 0);
	}
	
	
	/// <summary>
	/// fract is the slider share from baseScore to max: baseScore 0, max 400 and score 100 give
	/// 0.25. It is 1 at or over max and 0 when the score equals baseScore.
	/// </summary>
	public void setValues(float val,float max, float score, int notMultipliedScore,int multiplayer, bool anim, bool allowHighscore)
	{
		if (ts!=null)
			ts.enabled=false;
		nonMultScore=notMultipliedScore;
		multiplayerLabel.text=Language.Get("MULTIPLY")+multiplayer.ToString("0");
		multiplayerLabel.gameObject.SetActive(false);
		multiplayerStartShow=false;
		animating=anim;
		gainedValue.text=val.ToString(valueFormater);
		targetScoreValue=score;
		showHighScore=(score>max);
		newBest.SetActive (false);
		fract=0;
		
		if (max!=baseScore)
		{
			fract=(score-baseScore)/(max-baseScore);
		}
		
		if (fract>1 || showHighScore || max==score)
		{
			fract=1;
		}

		if (score==baseScore)
		{
			fract=0;
		}

		showHighScore = (showHighScore && allowHighscore);
		
		if (anim)
		{
			slider.fillAmount=0;
			start=-timeWaitToEfekt;
			gainedScore.text=string.Empty;
		}
		else
		{
			slider.fillAmount=fract;
			gainedScore.text=nonMultScore.ToString(scoreFormater,Language.usedCultureInfo);
			showMultiplayer();
		}
		
		started=false;
		if (positionTweener!=null)
			positionTweener.enabled=false;
		
		// Speed is fill per second. A score of 500 with secondPerScore 1000 lasts 0.5 s, so fract
		// 0.25 gives speed 0.5. A score of zero or below would divide by zero, which is why 0.5 is
		// set last.
		float myMax=score/secondPerScore;
		if (myMax>maxTime)
			myMax=maxTime;
		speed=fract/myMax;
		if (speed<0.1f)
			speed=0.1f;
		if (myMax<=0)
			speed=0.5f;
		lastSoundPlay=float.MinValue;
		this.gameObject.SetActive(false);
	}
	
	public void startTween()
	{
		base.gameObject.SetActive(true);
		var startPos=base.transform.localPosition;
		int lastStarted=InGameSerializedSingleton<MineManager>.Instance.lastStartedMine;
		// Rows whose fromMine is above lastStartedMine jump at once and skip counting.
		if (lastStarted>=fromMine)
		{
			if (aloneInLine)
			{
				// A row alone in its line moves across to x ±320; other rows go to x 0.
				if (startPos.x<0)
					startPos.x=320;
				else
					startPos.x=-320;
			}
			else
				startPos.x=0;
			positionTweener=TweenPosition.Begin(this.gameObject,0.35f,startPos,0);
		
		}
		else
		{
			startPos.x-=10;
			animating=false;
			positionTweener=TweenPosition.Begin(this.gameObject,0.00001f,startPos,0);
		}
		positionTweener.style=UITweener.Style.Once;
		positionTweener.method=UITweener.Method.EaseIn;
		positionTweener.onFinished=tweenFinish;
	}

	void tweenFinish(UITweener tw)
    {
		if (animating)
			started=true;
		else
		{
			newBest.SetActive ((showHighScore));  
			if (finished!=null)
				finished(targetScoreValue);
		}
	}
	float lastSoundPlay;
	public AudioClip counterSound;
	void Update()
	{
		if (!started)
			return;
		bool hsdShowed=false;
		// start begins at minus timeWaitToEfekt. At fract it is set to float.MinValue, so it never
		// turns positive again and counting stops.
		start+=Time.deltaTime;
		if (start>0)
		{
			float s=(float)start*speed;
			if (s>fract)
			{
				s=fract;
				start=float.MinValue;
				if (showHighScore)
				{
					ParticlesPlayer.particlePlayer.playNewBest();
					newBest.SetActive (true);
					newBest.transform.localScale=Vector3.one*0.01f;
					TweenScale ts=TweenScale.Begin(newBest,0.5f,Vector3.one*1.3f, 0);
					ts.style=UITweener.Style.Once;
					ts.method=UITweener.Method.EaseIn;
					ts.onFinished=(tween)=>{
					ts=TweenScale.Begin(newBest,0.1f,Vector3.one, 0);
					ts.onFinished=null;
				};
				}
				hsdShowed=true;
			}
			else
			{
				if (lastSoundPlay+0.05f<(float)start && counterSound!=null)
				{
					lastSoundPlay=(float)start;
					ParticlesPlayer.particlePlayer.playSound(counterSound);
				}
			}
			slider.fillAmount=s;
			float proc=0;
			if (fract!=0)
			{
				// proc follows the slider from baseScore to targetScoreValue. Once it reaches the
				// unmultiplied score, the label shows that score and the multiplier appears.
				proc=baseScore+(targetScoreValue-baseScore)*(s/fract);
			}
			else
			{
				proc=baseScore;
			}
			if (proc>=nonMultScore || hsdShowed)
			{
				gainedScore.text=nonMultScore.ToString(scoreFormater,Language.usedCultureInfo);			
				if (!multiplayerStartShow)
				{
					showMultiplayer();
				}
			}
			else
			{
				gainedScore.text=(proc).ToString(scoreFormater,Language.usedCultureInfo);
			}
			
			if (updateAction!=null)
				updateAction(fract,proc);
			if (hsdShowed && finished!=null)
				finished(targetScoreValue);
		}
	}
}
