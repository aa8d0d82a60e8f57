/*
 * Drives a tapping-hand hint. It parents itself under a given transform, loops the hand's rotation
 * between -10 and 15 degrees, fades it in, and plays the particle effect at the start of each back
 * swing. registerTransformToFollow makes it track a moving target, and stopTapping fades it out
 * and deactivates it.
 */
using UnityEngine;

public class HandTapper : MonoBehaviour {

	public GameObject hand;
	public ParticleSystem particle;
	
	TweenRotation handRotation;
	TweenAlpha handAlpha;
	
	public Transform baseparent;
	bool lastDir;
	
	public GameObject label;
	public bool isStarted;
	
	Vector3 checkTransformLastPostion;
	Transform toCheckTransform;

	float lastRot = -10f;
	
	/// <summary>
	/// Both start methods reset lastRot to -100 so the first FixedUpdate reads as a forward swing,
	/// and they clear any followed transform, so registerTransformToFollow must be called after
	/// them.
	/// </summary>
	public void startTappingInLocal(Vector3 pos,Transform parent,bool clickFirstTap = false) {
		transform.parent = parent;
		transform.localScale = Vector3.one;
		isStarted = true;
		transform.localPosition = pos;
		lastRot = -100f;
		lastDir = false;
		handRotation = TweenRotation.Begin(hand,0.75f,new Vector3(0,0,-10),new Vector3(0,0,15),0.2f);
		handRotation.style = UITweener.Style.Loop;
		
		handAlpha = TweenAlpha.Begin(hand,0.3f,1,0f);
		handAlpha.from = 0f;
		handAlpha.alpha = 0f;
		
		// Switching the object off and on reruns OnDisable and OnEnable on its components.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		toCheckTransform = null;
		
		label.SetActive(clickFirstTap);
	}
	
	public void startTapping(Vector3 globalCenter,Vector3 localOffset,bool clickFirstTap =false) {
		transform.parent = baseparent;
		transform.localScale = Vector3.one;
		isStarted = true;
		// The hand is first placed at a world point, then shifted by localOffset in the parent's
		// local space, with z replaced by the offset's z.
		transform.position = globalCenter;
		var localpos = transform.localPosition;
		localpos.z = 0f + localOffset.z;
		localpos.x+=localOffset.x;
		localpos.y+=localOffset.y;
		transform.localPosition = localpos;
		lastRot = -100f;
		lastDir = false;
		handRotation = TweenRotation.Begin(hand,0.75f,new Vector3(0,0,-10),new Vector3(0,0,15),0.2f);
		handRotation.style = UITweener.Style.Loop;
		
		handAlpha = TweenAlpha.Begin(hand,0.3f,1,0f);
		handAlpha.from = 0f;
		handAlpha.alpha = 0f;
		
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		toCheckTransform = null;
		
		label.SetActive(clickFirstTap);

	}

	public void registerTransformToFollow(Transform followTransform) {
		toCheckTransform = followTransform;
		checkTransformLastPostion = toCheckTransform.position;
	}
	
	public void stopTapping() {
		toCheckTransform = null;
		isStarted = false;
		if(handRotation!=null) {
			handRotation.enabled = false;
		}
		handAlpha = TweenAlpha.Begin(hand,0.2f,0,0f);
		// The object is deactivated only once the 0.2 s fade-out ends.
		handAlpha.onFinished =  delegate(UITweener tw) {
			gameObject.SetActive(false);
			
		};
	}
	
	
	void FixedUpdate () {
		if(handRotation!=null && handRotation.enabled) {
			
			float val = handRotation.rotation.eulerAngles.z;
			// Angles above 100 are wrapped to negative values, so -10 reads as -10 rather than 350
			// and the swing range stays continuous.
			if(val>100) {
				val-=360;
			}
			if(val!=lastRot) {
				bool dir = val<lastRot;
				
				// The particle plays only when the angle turns from rising to falling, once per
				// swing.
				if(dir && !lastDir) {
					particle.Play();
				}
				lastRot = val;
				lastDir = dir;
			}
		}
		if(isStarted && toCheckTransform!=null) {
			// Adds the target's movement since the last step, so the hand keeps its offset from
			// the target.
			transform.position = transform.position + (toCheckTransform.position-checkTransformLastPostion);
			checkTransformLastPostion = toCheckTransform.position;
		}
	}
}
