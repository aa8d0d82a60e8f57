/*
 * Pooled gate graphic that blocks a mine on the map; clicking it asks MineManager to play the
 * mine. preset enables the sprites, places the gate and rewinds any tweens from a previous use,
 * while FreeResources hides the sprites when the gate returns to the pool. hideAnim fades and
 * enlarges the locker, drops the middle piece and swings both chains outward. It then reports its
 * saved index through the callback.
 */
using UnityEngine;

public class MineGate : PoolableObject
{
	public AudioClip unlockSound;
	
	private Transform _cachedTransform;
	
	/// <summary>
	/// Slots 0 to 4 hold the tweens started by hideAnim, so preset can rewind them to their start
	/// and disable them.
	/// </summary>
	UITweener[] tw = new UITweener[5];
	
	public UISprite[] sprites;
	
	public GameObject clickCollider;
	
	public GameObject leftChain;
	public GameObject rightChain;
	public GameObject middle;
	public GameObject locker;
	
	public DataForMine myMine;
	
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
	
	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(clickCollider).onClick+=delegate(GameObject o) 
		{
			InGameSerializedSingleton<MineManager>.Instance.tryPlayMine(myMine, true);
		};
	}
	
	public override void FreeResources ()
	{
		base.FreeResources ();
		for (var i=0;i<sprites.Length;i++) 
		{
			sprites[i].enabled = false;
		}
	}	
	
	public void preset(DataForMine mine, Vector3 pos, Transform parent)
	{
		for (var i=0;i<sprites.Length;i++) 
		{
			sprites[i].enabled = true;
		}
		myMine = mine;
		
		cachedTransform.parent = parent;
		_cachedTransform.localScale = Vector3.one;
		_cachedTransform.localPosition = pos;
		
		for (int i = 0; i < tw.Length; i++) 
		{
			if(tw[i] != null)
			{
				tw[i].setBeforStartAndDisable();
			}
		}
	}
	
	int savedIndex;
	System.Action<int> savedCb;
	
	public void hideAnim(int myIndex, System.Action<int> callback)
	{
		savedIndex = myIndex;
		savedCb = callback;
		ParticlesPlayer.particlePlayer.playSound(unlockSound, 1);
		
		tw[0] = TweenAlpha.Begin(locker, 0.3f, 0, 0.2f);
		// The locker's target scale comes from sprites[1]'s scale times 5, not from the locker's
		// own scale.
		tw[4] = TweenScale.Begin(locker, 0.3f, sprites[1].cachedTransform.localScale * 5, 0.2f);
		
		tw[1] = TweenPosition.Begin(middle, 0.35f, new Vector3(0,-1000,0), 0.35f);
		
		tw[2] = TweenRotation.Begin(leftChain, 0.5f, Quaternion.Euler(0,0,-90), 0.4f);
		tw[3] = TweenRotation.Begin(rightChain, 0.5f, Quaternion.Euler(0,0,90), 0.4f);
				
		// The chains end last (0.4 s delay plus 0.5 s, against 0.5 s for the locker and 0.7 s for
		// the middle), so the callback runs after the whole animation; assigning with = replaces
		// any handler from an earlier run.
		tw[3].onFinished = delegate(UITweener o) 
		{
			if(savedCb != null)
			{
				savedCb(savedIndex);
			}
		};
	}
}
