/*
 * Plays the effect in which the miner's two copies split off. startAnim darkens the background
 * from transparent, disables the copies' colliders and activates the object. Update then steps
 * through a timeline measured as a fraction of animLimit: the background darkens, the copies
 * appear and slide out one column each way, blink, and the background fades out while lightening.
 * At the end the copies are shown with colliders enabled and animFinished is invoked.
 */
using System;
using UnityEngine;

public class MagicGetAnimation : MonoBehaviour
{

	public tk2dSprite bg;
	public mySpecialSprite sprite;
	public ParticleSystem particles;
	public Action animFinished;
    public MinerCopy leftCopy;
    public MinerCopy rightCopy;
    public BlockPositionMapper blockmapper;
	float animTime;
	public float animLimit = 2f;

	public bool animating = false;
	Color tmpColor;
    public static Color DarkColor = Color.black;
    public static Color LightColor = Color.white;

	/// <summary>
	/// lastFract holds the previous frame's fraction, so each threshold fires in only one frame.
	/// </summary>
	float lastFract = 0;
	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable()
	{
		// Clears particles left from an earlier run before the next startAnim.
		particles.Stop();
		particles.Clear();
		lastFract = 0;
	}

	void OnDisable()
	{
		sprite.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		if (animating)
		{
			animTime += Time.deltaTime;

			// The end state is set explicitly, so the copies are always visible, fully offset and
			// collidable, however the blinking left them.
			if (animTime > animLimit)
			{
				animating = false;
				gameObject.SetActive(false);
                rightCopy.offset.x = blockmapper.ColDistance;
                leftCopy.offset.x = -blockmapper.ColDistance;
				leftCopy.gameObject.SetActive(true);
				rightCopy.gameObject.SetActive(true);
				leftCopy.GetComponent<Collider>().enabled = true;
				rightCopy.GetComponent<Collider>().enabled = true;
				if (animFinished != null)
					animFinished();
				return;
			}

			// With animLimit 2, the dark fade lasts 0.56 s and the slide runs from 0.56 s to 0.96
			// s.
			float fraction = animTime / animLimit;
			//fraction in [0;1]
			if (fraction >= 0.28f && lastFract < 0.28f)
			{
				leftCopy.gameObject.SetActive(true);
				rightCopy.gameObject.SetActive(true);
				particles.Play();
			}
			if (fraction < 0.28f)
			{
				tmpColor = DarkColor;
				tmpColor.a = fraction/0.28f;
			}
			// The light colour fades from alpha 1 at 0.55 to 0 at 0.83. Between 0.28 and 0.55 the
			// background keeps the colour from the last dark frame.
			if (fraction > 0.55f)
			{
				tmpColor = LightColor;
				tmpColor.a = 1 - (fraction - 0.55f)/0.28f;
			}
			if (fraction >= 0.28f)
			{
				if (fraction < 0.48f)
				{
                    // The offset grows from 0 to one ColDistance over 0.28–0.48. Left is negative
                    // and right positive.
                    float sml = blockmapper.ColDistance * (fraction - 0.28f) / 0.2f;

                    rightCopy.offset.x = sml;
                    leftCopy.offset.x = -sml;
					
				}
				else
				{
                    rightCopy.offset.x = blockmapper.ColDistance;
                    leftCopy.offset.x = -blockmapper.ColDistance;
					// Each threshold toggles both copies. The copies were activated at 0.28, so
					// after five toggles they are hidden until the end step shows them.
					if (fraction >= 0.49f && lastFract < 0.49f 
					    || fraction >= 0.60f && lastFract < 0.60f
					    || fraction >= 0.70f && lastFract < 0.70f
					    || fraction >= 0.80f && lastFract < 0.80f
					    || fraction >= 0.90f && lastFract < 0.90f)
					{
						leftCopy.gameObject.SetActive(!leftCopy.gameObject.activeSelf);
						rightCopy.gameObject.SetActive(!rightCopy.gameObject.activeSelf);
					}
				}
			}
			bg.color = tmpColor;
			lastFract = fraction;
		}
		else
			gameObject.SetActive(false);
	}
	
	public void startAnim()
	{
		// If this is called while the effect is already running, the timeline restarts from zero.
		animTime = 0;
		animating = true;

		tmpColor = DarkColor;
		tmpColor.a = 0;
		bg.color = tmpColor;

		leftCopy.GetComponent<Collider>().enabled = false;
		rightCopy.GetComponent<Collider>().enabled = false;
		gameObject.SetActive(true);
	}
}
