/*
 * Shows one mine icon on the mine map. From a DataForMine it picks the background sprite, padlock,
 * event label and countdown ring; a null mine gets the first special sprite and opens spinnMachine
 * when clicked. loadFromData must run first, because it stores the mine and the MinemapSetter that
 * mineClicked and Update rely on. Update then refreshes the countdown fill each frame while the
 * counter is active, and hides the counter once the lock time runs out. checkParticles is called
 * separately to start or stop the particle effect for the current mine.
 */
using UnityEngine;
using System;

public class EventMineIco : PoolableObject
{
	public UISprite bg;
	
	/// <summary>
	/// Indexed by (int)mineBGType, so the enum order must match this array; a value of 4 or more
	/// throws IndexOutOfRangeException.
	/// </summary>
	public static string[] images = { "menu-eventmine-green", "menu-eventmine-ice", "menu-eventmine-alice", "menu-eventmine-steam" };
	/// <summary>
	/// Index 0 is used for a null mine, 1 for NoLimit mines and 2 for mines with a negative
	/// mineIndex.
	/// </summary>
	public static string[] specialImages = { "menu-eventmine-slotmachine", "menu-eventmine-last", "menu-eventmine-event" };
	
	public DataForMine myMine;
	public GameObject padlock;
	
	public GameObject eventLabel;

 	public UISprite counter;
	
	MinemapSetter mySetter;
	
	public ParticleSystem particles;
	
	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(this.gameObject).onClick += mineClicked;
	}
	
	void mineClicked(GameObject go)
	{
		if(myMine == null)
		{
			InGameSerializedSingleton<spinnMachine>.Instance.Show();			
		}
		else
		{
			mySetter.alignToMine(myMine, false);
			InGameSerializedSingleton<MineManager>.Instance.tryPlayMine(myMine, false);
		}
	}
	
	public void loadFromData(DataForMine mine, MinemapSetter setter)
	{
		mySetter = setter;
		myMine = mine;
		if(myMine == null)
		{
			bg.spriteName = specialImages[0];
			padlock.SetActive(false);
			eventLabel.SetActive(false);
			counter.gameObject.SetActive(false);
		}
		else
		{
			bool isEventMine = false;
			// A negative mineIndex is checked before the limit type, so such a mine gets the event
			// sprite and label whatever its limit type.
			if(myMine.mineIndex < 0)
			{
				bg.spriteName = specialImages[2];
				isEventMine = true;
			}
			else if(myMine.mineLimitedType == DataForMine.MineLimitType.NoLimit)
			{
				bg.spriteName = specialImages[1];
			}
			else
			{
				bg.spriteName = images[(int)mine.mineBGType];
			}
			
			bool locked = !InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(myMine);
			
			bool showTimer = false;
			if(myMine.mineLimitedType == DataForMine.MineLimitType.PerTime)
			{
				if(!InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(myMine))
				{
					locked = true; 
					showTimer = true;
					Update();
				}
			}			
			padlock.SetActive(locked);
			eventLabel.SetActive(isEventMine);
			counter.gameObject.SetActive(showTimer);
		}
		bg.MakePixelPerfect();
	}
	
	void Update()
	{
		if(counter.gameObject.activeSelf && myMine != null)
		{
			TimeSpan gLeft =  InGameSerializedSingleton<MineManager>.Instance.getLockTime(this.myMine);
			
			// Negative remaining time ends the timed lock: the padlock falls back to the permanent
			// unlock state, and hiding the counter stops further updates.
			if(gLeft.TotalSeconds < 0)
			{
				this.padlock.SetActive(!InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(myMine));
				counter.gameObject.SetActive(false);
			}
			else
			{
				// Fill is the share of GoldMineTimeLimit still left; for example 30 minutes left
				// of a 60 minute limit gives 0.5.
				counter.fillAmount = (float)(gLeft.TotalSeconds / MineManager.GoldMineTimeLimit.TotalSeconds);
			}
		}
	}

	public void checkParticles()
	{
		// A null mine always shows particles; otherwise SpecialOfferManager decides by mine index.
		bool shouldShowParticles = myMine == null? true: InGameSerializedSingleton<SpecialOfferManager>.Instance.canParticled(myMine.mineIndex);
		if (shouldShowParticles && !particles.isPlaying)
			particles.Play();
		if (!shouldShowParticles && particles.isPlaying)
		{
			particles.Stop();
			// Clear removes particles already emitted, so the effect disappears at once instead of
			// dying out.
			particles.Clear();
		}
	}
}
