/*
 * Evaluates an `AnimationCurve` with scaled axes: x is divided by the X unit before evaluation,
 * and the result is multiplied by the Y unit.
 */
using UnityEngine;

[System.Serializable]
public class EvaluableCurve {
	
	[SerializeField]
	public AnimationCurve animationCurve;
	public float XWhatGraphValue_1_EqualsTo = 1;
	public float YWhatGraphValue_1_EqualsTo = 1;

	public EvaluableCurve(){ 
		
	}
	
	public float GetYValue(float x){
		// Example: with an X unit of 10 and a Y unit of 5, x = 5 samples the curve at 0.5 and
		// returns five times that value.
		return YWhatGraphValue_1_EqualsTo * animationCurve.Evaluate(x/XWhatGraphValue_1_EqualsTo);
	}
	
}
