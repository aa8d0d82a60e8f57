/*
 * Loops a time value over animTime seconds. Each frame it sets each leg's two joints, around z, to
 * their minimum angle plus the rotation curve value times their added range.
 */
using UnityEngine;

public class SpiderAnimator : MonoBehaviour {
	public SpiderLeg[] legs;
	float time;

	public AnimationCurve rotationCurve;

	public float animTime = 1.0f;

	void Update () {
		
		time += Time.deltaTime;
		// Subtracting rather than resetting keeps the overshoot: with animTime 1, a time of 1.02
		// continues at 0.02.
		if ( time > animTime ) {
			time -= animTime;
		}
		var per = time / animTime;
		var cR = rotationCurve.Evaluate ( per );
		for ( int i = 0 ; i < legs.Length ; i++ ){
			legs[i].bigPart.localRotation = Quaternion.Euler ( 0f , 0f , legs[i].bigAngleMin + legs[i].bigAngleAdd * cR);
			legs[i].smalPart.localRotation = Quaternion.Euler ( 0f , 0f , legs[i].smallAngleMin + legs[i].smallAngleAdd * cR);
		}


	}

	[System.Serializable]
	public class SpiderLeg {
		public Transform bigPart;
		public float bigAngleMin;
		public float bigAngleAdd;

		public Transform smalPart;
		public float smallAngleMin;
		public float smallAngleAdd;
	}
}
