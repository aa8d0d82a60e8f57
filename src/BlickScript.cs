using UnityEngine;

// The near-miss glow: its owner drives the alpha along curve.
public class BlickScript : MonoBehaviour
{
	public tk2dSprite sprite;
	public AnimationCurve curve;
}
