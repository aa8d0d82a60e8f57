/*
 * Shows a swipe hint: while allowed is set and startInterval has run out, the hand appears beside
 * baseHandPosition, slides across it along direction, then hides and rearms after half a second.
 */
using UnityEngine;

public class HandMover : MonoBehaviour {

	public GameObject hand;

	public Vector2 direction = new Vector2(1,0);

	public Vector3 baseHandPosition;
	public float startInterval = 1f;
	public bool allowed;
	public float distance;
	TweenPosition handPos;


	void tweenFinished(UITweener tw) {
		startInterval = 0.5f;
		hand.SetActive(false);
	}

	public void updateBasePos(Transform par,float x,float y,float dist) {
		hand.transform.parent = par;
		baseHandPosition.y = y;
		baseHandPosition.x =  x;
		distance = dist;
	}



	void Update () {
		if(allowed) {
			startInterval-=Time.deltaTime;
			if(startInterval<0f) {
				// MaxValue holds the countdown off until tweenFinished resets it.
				startInterval = float.MaxValue;
				Vector3 pos = baseHandPosition;
				pos.x+= distance * 0.5f*direction.x;
				pos.y+= distance * 0.75f*direction.y;
				
				hand.transform.localPosition = pos;
				hand.SetActive(true);
				
				
				pos.x-= distance *direction.x;
				pos.y-= distance *direction.y;
				
				
				// With direction (1,0) and distance 100 the hand goes from x+50 to x-50 in 0.5 s,
				// while a vertical direction goes from y+75 to y-25 in 0.75 s.
				handPos = TweenPosition.Begin(hand,Mathf.Abs(direction.x)<0.1f?0.75f:0.5f, pos, 0);
				handPos.onFinished = tweenFinished;
			}
		}
	}
}
