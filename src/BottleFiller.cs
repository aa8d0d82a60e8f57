/*
 * Animates one bottle icon. fill fades the background in, then grows the filler sprite from empty
 * to full and invokes the callback. setHidden stops both tweens, hides both sprites and gives each
 * index its own depth pair.
 */
using UnityEngine;
using System;

public class BottleFiller : MonoBehaviour {

	public UISprite bg;
	public UISprite filler;

	public void setHidden(int count)
	{
		for(int i=0;i<tweens.Length;i++)
		{
			if(tweens[i]!=null)
			{
				tweens[i].enabled = false;
			}
		}
		bg.alpha = 0;
		filler.alpha = 0;

		// Each index takes two depth slots, so count 1 gives depths 4 and 5, drawing above count
		// 0's 2 and 3.
		bg.depth = 2+count*2;
		filler.depth = 3+count*2;
	}

	UITweener[] tweens = new UITweener[2];


	public void fill(Action filled,float dellay)
	{
		tweens[0] = TweenAlpha.Begin(bg.gameObject,0.1f,0.7f,dellay);
		tweens[0].onFinished = (tw)=>{
			filler.alpha = 1.0f;
			filler.fillAmount = 0.0f;
			tweens[1] = TweenFillAmount.Begin(filler.gameObject,0.15f,1.0f,0f);
			tweens[1].onFinished = (UITweener ta)=>
			{
				if (filled != null)
				{
					filled();
				}
			};

		};
        
	}
}
