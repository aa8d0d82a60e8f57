/*
 * Makes a tk2d sprite pulse by moving its x and y scale independently and linearly toward random
 * targets around the scale it had on Awake. Each axis keeps a countdown in scalingTimes and a rate
 * in scalingDirections. OnEnable resets the scale and starts a half-length first phase. Update
 * picks a new target on the other side of the base scale whenever a countdown runs out. With
 * allowChangeRotation set, the object also gets a random z rotation each time it is enabled.
 */
using UnityEngine;

public class SpriteAnimator : MonoBehaviour {

	public tk2dSprite forSprite;
	/// <summary>
	/// basicScale is captured once in Awake, so every target is measured from the authored scale,
	/// not the current one.
	/// </summary>
	Vector3 basicScale;

	public float timeMin = 0.5f;
	public float timeMax = 1.5f;
	public float scaleMinPercent = 0.1f;
	public float scaleMaxPercent = 0.3f;

	Vector3 scalingDirections = Vector3.zero;
	Vector2 scalingTimes = Vector2.one;
	public bool allowChangeRotation = true;
	// Use this for initialization
	void Awake () {
		if ( forSprite == null )
			forSprite = GetComponent<tk2dSprite>();
		if ( forSprite != null )
			basicScale = forSprite.scale;

	}
	
	void OnEnable () {
		if ( forSprite != null ){
					
			forSprite.scale = basicScale;

			// The first phase is half as long as later ones and starts from the base scale.
			scalingTimes.x = Random.Range ( timeMin , timeMax ) * 0.5f;
			
			var newscalingVal = Random.Range ( scaleMinPercent , scaleMaxPercent );
			// Random.Range(0, 2) on ints returns 0 or 1, so shrinking and growing are equally
			// likely. With base x 2 and an offset of 0.2, shrinking targets 1.6; over 0.5 s that
			// is a rate of −0.8 per second.
			if (Random.Range(0, 2) > 0)
				newscalingVal = 1 - newscalingVal;
			else {
				newscalingVal = 1 + newscalingVal;
			}
			var newScale = basicScale.x * newscalingVal;
			scalingDirections.x = (newScale - basicScale.x) / scalingTimes.x;
			
			scalingTimes.y = Random.Range ( timeMin , timeMax ) * 0.5f;
			
			newscalingVal = Random.Range ( scaleMinPercent , scaleMaxPercent );
			if (Random.Range(0, 2) > 0)
				newscalingVal = 1 - newscalingVal;
			else {
				newscalingVal = 1 + newscalingVal;
			}
			newScale = basicScale.y * newscalingVal;
			scalingDirections.y = (newScale- basicScale.y) / scalingTimes.y;
			
			
		}
		if ( allowChangeRotation )
			transform.localRotation = Quaternion.Euler ( 0 , 0 , Random.Range ( 0 , 360 ));
	}

	void Update () {
		if ( forSprite == null ){
			enabled = false;
			return;
		}
		scalingTimes.x -= Time.deltaTime;
		scalingTimes.y -= Time.deltaTime;
		var newScale = forSprite.scale;
		// On the frame a countdown ends the scale is not moved. The new target lies on the
		// opposite side of the base scale from the last direction, so the sprite alternates
		// between growing and shrinking, and the rate is measured from the current scale.
		if ( scalingTimes.x < 0 ) {
			scalingTimes.x = Random.Range ( timeMin , timeMax );
			var newscalingVal = Random.Range ( scaleMinPercent , scaleMaxPercent );
			if (scalingDirections.x > 0)
				newscalingVal = 1 - newscalingVal;
			else {
				newscalingVal = 1 + newscalingVal;
			}
			var newT = basicScale.x * newscalingVal;
			scalingDirections.x = (newT - newScale.x) / scalingTimes.x;
		} else {
			newScale.x += scalingDirections.x * Time.deltaTime;
		}
		
		// The y axis follows the same rule with its own timer, so the two axes drift out of step.
		if ( scalingTimes.y < 0 ) {
			scalingTimes.y = Random.Range ( timeMin , timeMax );
			var newscalingVal = Random.Range ( scaleMinPercent , scaleMaxPercent );
			if (scalingDirections.y > 0)
				newscalingVal = 1 - newscalingVal;
			else {
				newscalingVal = 1 + newscalingVal;
			}
			var newT = basicScale.y * newscalingVal;
			scalingDirections.y = (newT - newScale.y) / scalingTimes.y;
		} else {
			newScale.y += scalingDirections.y * Time.deltaTime;
		}
		
		forSprite.scale = newScale;
	}
}
