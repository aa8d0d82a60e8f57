/*
 * Fades and scales a group of widgets in or out and shows an optional number. show fades alpha
 * from 0 to 1 after a delay while scaling down from 15× to normal, and can fire an explosion
 * effect. hide fades alpha back to 0. Update drives the fade and turns itself off at the end.
 */
using UnityEngine;

public class ShowHideItem : MonoBehaviour
{
    public float duration = 0.2f;
    public UIWidget[] allChilds;
    public UILabel num;
	private float alpha;
	private float time;
	private bool dir = true;
	private Vector3 startScale = new Vector3(15,15,1);
	private TweenScale ts;
	/// <summary>
	/// While set, a repeated show only updates the number and effect, and hide does nothing until
	/// show has run.
	/// </summary>
	private bool alreadyShowed;
	
	// Use this for initialization
	void Awake () {
		setAlpha();
	}

    public void show(bool particles, int number = 0, float delay = 0)
    {
		if(!alreadyShowed)
		{
			alpha = 0;
			setAlpha();
        	dir = true;
        	// A negative time keeps alpha at 0 in Update until the delay has passed.
        	time = -delay;
        	enabled = true;
        	transform.localScale = startScale;
        	ts = TweenScale.Begin(gameObject, duration, Vector3.one, delay);
        	if(particles){
        		ScreenGuiContainer.Instance.playExplosionOnPos(transform.position, transform, duration*0.8f+delay, 2);
        	}
        	if(num != null){
				// A negative number is shown as "!".
				if(number < 0)
					num.text = "!";
				else
        			num.text = number.ToString();
			}
			alreadyShowed = true;
		}else{
			updateNum(number, particles);
		}
    }

	public void updateNum(int number, bool particles){
		if(num != null){
			if(number < 0)
				num.text = "!";
			else
        		num.text = number.ToString();
		}
		if(particles){
    		ScreenGuiContainer.Instance.playExplosionOnPos(transform.position, transform, duration*0.2f, 2);
    	}
	}

	public void hide()
	{
		if(alreadyShowed)
		{
	        dir = false;
	        time = 0;
	        enabled = true;
	        if (ts != null)
	        {
	            // Stops a scale tween that is still running so it cannot fight the fade-out.
	            ts.enabled = false;
	        }
	        alreadyShowed = false;
    	}
	}
	
	private void setAlpha()
	{
		for(int i = 0; i < allChilds.Length; i++)
		{
			allChilds[i].alpha = alpha;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
        time += Time.deltaTime;
        if (time > duration)
        {
            time = duration;
            enabled = false;
        }
        if(time < 0){
        	alpha = dir ? 0 : 1;
        }else{
        	// With a duration of 0.2 s and a time of 0.05 s, alpha is 0.25 when showing and 0.75
        	// when hiding.
        	alpha = dir ? time / duration : 1 - (time / duration);
        }
		setAlpha();
	}
}
