/*
 * Pulses an icon's alpha between 1 and 0 while enabled and plays the optional particles. It
 * switches itself off once checkObject becomes active, and disabling stops the pulse.
 */
using UnityEngine;

public class IcoFlashing : MonoBehaviour
{
	public GameObject flashingIco;
	TweenAlpha ta;

	public GameObject checkObject;

	public ParticleSystem particles;
	void OnEnable()
	{
		ta = TweenAlpha.Begin(flashingIco,0.5f,0.0f,0.0f);
		ta.style = UITweener.Style.PingPong;
		ta.from = 1.0f;
		ta.alpha = 1.0f;

		if(particles!=null)
		{
			particles.Play();
		}
	}

	void OnDisable()
	{
		if(ta!=null)
		{
			ta.canContinue = false;
		}
	}

	void Update()
	{
		if(checkObject.activeSelf)
		{
			enabled = false;
		}
	}
}
