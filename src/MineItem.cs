/*
 * Pooled mine node on the mine map. preset sets its sprite, number, type icon, lock, stars and
 * heroic icon, and adds up to three friend photos from a DataForMine. showUnlockAnim and
 * showBuyUnlockAnim remove the lock with an animation; they return 1 when the mine is unlocked, 2
 * when it is gated and 0 otherwise. showStars starts a timed reveal that Update runs, showing one
 * animated star every 0.1 s and then calling the completion callback. Clicking tries to play the
 * mine, and FreeResources clears the data, photos and tweens when the node returns to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineItem : PoolableObject
{
	public static string speedIcoName = "icon_speed";
	public static string upupupIcoName = "menu-wings-ico";
	
	public UISprite sprite;
	public UILabel mineNum;
	
	public MineMapFriendFotoHolder fotoholderPrefab;
	
	
	/// <summary>
	/// Pooled photo holders made by updateFoto; clearFoto returns them to the pool before each
	/// refresh and on release.
	/// </summary>
	List<MineMapFriendFotoHolder> fotos = new List<MineMapFriendFotoHolder>();
	
	private Transform _cachedTransform;
	TweenScale ts;
	TweenAlpha ta;
	
	public UISprite[] stars;
	System.Action completeCallback;
	bool anim = false;
	/// <summary>
	/// Set in preset only for the selected mine while a head animation is pending; showStars uses
	/// it as the reveal limit.
	/// </summary>
	int starToShow = 0;
	
	DataForMine myData;
	
	public GameObject mineLock;
	public GameObject numberBG;
	
	/// <summary>
	/// Heroic icon positions, chosen by the sign of the item's x position; leftIco and rightIco
	/// below do the same for the type icon.
	/// </summary>
	static Vector3 leftPosition = new Vector3(-190,-15,0);
	static Vector3 rightPosition = new Vector3(110,10,0);
	
	public AudioClip starSound;
	public AudioClip unlockSound;
	
	public UISprite mineTypeIco;
	
	static Vector3 leftIco = new Vector3(-105,-80,0);
	static Vector3 rightIco = new Vector3(65,-55,0);
	
	public Transform heroicIco;
	
	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform==null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}
	
	public override void FreeResources ()
	{
		base.FreeResources ();
		sprite.enabled = false;
		myData = null;
		
		clearFoto();
		
		if(ta != null)
		{
			// Rewinding the lock tweens keeps a reused item from starting with a faded or enlarged
			// lock.
			ta.setBeforStartAndDisable();
		}
		
		if(ts != null)
		{
			ts.setBeforStartAndDisable();
		}
	}
	
	void clearFoto()
	{
		for (int i = 0; i < fotos.Count; i++) 
		{
			fotos[i].MarkAsPoolFree();
		}
		fotos.Clear();
	}
	
	public int showUnlockAnim()
	{
		if(InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(myData))
		{
			// Mines unlocked any other way lose the lock through an animation; buy-unlocked mines
			// just hide it.
			if(! InGameSerializedSingleton<MineManager>.Instance.isMineBuyUnlocked(myData))
			{
				
				Vector3 targetScale = mineLock.transform.localScale * 5;
				
				ts = TweenScale.Begin(mineLock, 0.3f, targetScale, 0);
				ta = TweenAlpha.Begin(mineLock, 0.3f, 0, 0);
				ta.onFinished = delegate(UITweener tw) 
				{
					mineLock.SetActive(false);
				};
				
				// The explosion and sound play only for the selected mine, and only while the
				// booster screen is hidden.
				if(InGameSerializedSingleton<MineManager>.Instance.selectedMineName == myData.name && ! ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					ScreenGuiContainer.Instance.playExplosionOnPos(mineLock.transform.position, mineLock.transform.parent, 0, 1);
					ParticlesPlayer.particlePlayer.playSound(unlockSound, 1f);
				}
			}
			else
			{
				mineLock.SetActive(false);
			}
			return 1;
		}
		else if(InGameSerializedSingleton<MineManager>.Instance.checkIfMineGated(myData))
		{
			return 2;
		}
		return 0;
	}
	
	public int showBuyUnlockAnim()
	{
		if(InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(myData))
		{			
			Vector3 targetScale = mineLock.transform.localScale * 5;

			ts = TweenScale.Begin(mineLock, 0.3f, targetScale, 0);
			ta = TweenAlpha.Begin(mineLock, 0.3f, 0, 0);
			// When the fade ends, all stars reset to uncompleted and become visible, then the mine
			// is played.
			ta.onFinished = delegate(UITweener tw) 
			{
					mineLock.SetActive(false);
					for (byte i = 0; i < stars.Length; i++) 
					{
						stars[i].spriteName = MineQuestDisplayer.uncompletedStart;
						stars[i].MakePixelPerfect();
						stars[i].enabled = true;
					}
				InGameSerializedSingleton<MineManager>.Instance.tryPlayMine(myData, false);
			};
			
			if(! ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
			{
				ScreenGuiContainer.Instance.playExplosionOnPos(mineLock.transform.position, mineLock.transform.parent, 0, 1);
				ParticlesPlayer.particlePlayer.playSound(unlockSound, 1f);
			}
			return 1;
		
		}
		else if(InGameSerializedSingleton<MineManager>.Instance.checkIfMineGated(myData))
		{
			return 2;
		}
		return 0;
	}
	
	public void updateFoto()
	{
		clearFoto();
		var friendsData = InGameSerializedSingleton<MineManager>.Instance.friendsMineData;
		
		if(friendsData != null)
		{
			// Takes at most 3 friends whose selected mine is this mine's index, in list order.
			for (int i = 0; i < friendsData.Count && fotos.Count < 3; i++) 
			{
				if(friendsData[i].selectedMine == myData.mineIndex)
				{
					MineMapFriendFotoHolder foth = fotoholderPrefab.PoolInstantiate() as MineMapFriendFotoHolder;
					foth.transform.parent = cachedTransform;
					foth.transform.localScale = Vector3.one;
					
					if(cachedTransform.localPosition.x < 0)
					{						
						// On the left side photos run rightward at x = -90, -30, 30; on the right
						// side at 30, -30, -90; z goes -3, -2.5, -2 each way.
						foth.transform.localPosition = new Vector3(-90 + fotos.Count * 60, -130, -3+0.5f * fotos.Count);
					}
					else
					{
						foth.transform.localPosition = new Vector3(30 - fotos.Count * 60, -130, -3+0.5f * fotos.Count);
					}
					
					foth.setForPlayer(friendsData[i]);
					
					fotos.Add(foth);
				}
			}
		}
	}
	
	public void preset(DataForMine mineData, Vector3 position, Transform parent, int number, bool forceLocked)
	{
		anim = false;
		
		myData = mineData;
		sprite.spriteName = MinemapSetter.mineSpriteNames[(int)myData.mineType];
		
		cachedTransform.parent = parent;
		_cachedTransform.localScale = Vector3.one;
		_cachedTransform.localPosition = position;
		sprite.MakePixelPerfect();
		sprite.enabled = true;
		
		mineTypeIco.gameObject.SetActive(myData.mineSpecial != DataForMine.MineType.Basic);
		switch (myData.mineSpecial) 
		{
			case DataForMine.MineType.Speed: 
				mineTypeIco.spriteName = speedIcoName;
				break;
			case DataForMine.MineType.UpUpUp:
				mineTypeIco.spriteName = upupupIcoName;
				break;
		}
		
		mineTypeIco.MakePixelPerfect();
		
		if(position.x < 0)
		{
			mineTypeIco.cachedTransform.localPosition = leftIco;
		}
		else
		{
			mineTypeIco.cachedTransform.localPosition = rightIco;
		}
		
		// Only NoLimit mines show a number, and the zero-based number is shown plus one.
		if(mineData.mineLimitedType == DataForMine.MineLimitType.NoLimit)
		{
			mineNum.text = (number + 1).ToString();
			mineNum.gameObject.SetActive(true);
			numberBG.SetActive(true); 
		}
		else
		{
			mineNum.gameObject.SetActive(false);
			numberBG.SetActive(false);
		}
		
		bool unlocked = InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(myData);
		
		if(mineData.mineLimitedType == DataForMine.MineLimitType.PerTime)
		{
			// A PerTime mine must also not be temporarily locked to count as unlocked.
			unlocked = unlocked && InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(myData);
		}
		
		// A buy-unlocked mine never shows the lock, whatever forceLocked says.
		if(InGameSerializedSingleton<MineManager>.Instance.isMineBuyUnlocked(myData))
		{
			forceLocked = false;
		}
		
		mineLock.SetActive(!unlocked  || forceLocked);

		float stars = InGameSerializedSingleton<MineManager>.Instance.starsForMine(myData.name);
		if (InGameSerializedSingleton<MineManager>.Instance.selectedMineName.Equals(myData.name))
		{
			if (InGameSerializedSingleton<MineManager>.Instance.animHead())
			{
				// For the selected mine with a pending head animation, the whole stars are saved
				// for the reveal and the node first shows none.
				starToShow = Mathf.FloorToInt(stars);
				stars = 0;
			}
			
		}
		
		if(myData.mineLimitedType == DataForMine.MineLimitType.PerTime)
		{
			// PerTime mines never show stars, because unlocked is forced false and it sets each
			// star's enabled flag below.
			unlocked = false;
			heroicIco.gameObject.SetActive(false);
		}
		else
		{
			heroicIco.gameObject.SetActive(stars > 4);
			if(position.x < 0)
			{
				heroicIco.localPosition = leftPosition;
			}
			else
			{
				heroicIco.localPosition = rightPosition;
			}
		}
		
		for (byte i = 0; i < this.stars.Length; i++) 
		{
			// Star i counts as completed when i + 2 <= stars: with 3.5 stars, stars 0 and 1 are
			// completed and star 2 is not.
			this.stars[i].spriteName = ((i + 2 <= stars) ? MineQuestDisplayer.completedStar: MineQuestDisplayer.uncompletedStart);
			this.stars[i].MakePixelPerfect();
			this.stars[i].enabled = unlocked;
		}
		updateFoto();
	}
	
	Transform[] aStars;
	int starShowed;
	
	public void showStars(System.Action onFinish, Transform[] animStars)
	{
		aStars = animStars;
		starShowed = 0;
		// The first star appears after 0.05 s, and each later one after 0.1 s.
		timer = 0.05f;
		
		completeCallback = onFinish;
		anim = true;
	}
	
	float timer = 0;
	void Update()
	{
		if(anim)
		{
			timer -= Time.deltaTime;
			if(timer < 0)
			{
				// Stops when starShowed + 1 reaches starToShow, so a value of 4 reveals stars 0, 1
				// and 2 before the callback, matching the i + 2 rule in preset.
				if(starShowed + 1>= starToShow)
				{
					anim = false;
					completeCallback();
				}
				else
				{
					Vector3 wasScale = aStars[starShowed].localScale;
					// The animated star starts at five times its scale over the matching star and
					// shrinks back over 0.5 s.
					aStars[starShowed].localScale = wasScale * 5;
					aStars[starShowed].position = stars[starShowed].cachedTransform.position;
					
					TweenScale.Begin(aStars[starShowed].gameObject, 0.5f, wasScale, 0);
					
					aStars[starShowed].gameObject.SetActive(true);
				if(! ScreenGuiContainer.Instance.BoosterScreen.IsShowed)
				{
					
					ScreenGuiContainer.Instance.playExplosionOnPos(aStars[starShowed].position, aStars[starShowed].parent, 0.4f, 2);
				}
					
					starShowed ++;
					
					ParticlesPlayer.particlePlayer.playSound(starSound, 1f);
					
					timer = 0.1f;
				}
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(gameObject).onClick += delegate(GameObject o) 
		{
			InGameSerializedSingleton<MineManager>.Instance.tryPlayMine(myData ,false);
		};
	}
}
