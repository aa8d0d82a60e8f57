using UnityEngine;

/// <summary>
/// A glow sprite whose alpha its owner drives along curve (near-miss glow); enabled while shown.
/// </summary>
public class BlickScript : MonoBehaviour
{
	public tk2dSprite sprite;
	public AnimationCurve curve;
}
