/*
 * Pooled floating text that rises 150 local units over 0.75 s and fades out after a 0.2 s delay,
 * then returns itself to the pool when the move ends. InitialiseObject disables tweens left from
 * an earlier use, so a reused label starts still.
 */
using UnityEngine;

public class FlowLabel : PoolableObject
{
	TweenPosition tp;
	TweenAlpha ta;
	public UILabel text;
	
	public override void InitialiseObject()
	{
		base.InitialiseObject();
		
		if(ta != null)
		{
			ta.enabled = false;
		}
		
		if(tp != null)
		{
			tp.enabled = false;
		}
	}
	
	public void startFlow(Vector3 position,string txt)
	{
		text.text = txt;
		text.alpha = 1;
		
		gameObject.SetActive(false);
		
		transform.position = position;
		transform.parent = ScreenGuiContainer.Instance.frontPanel;
		transform.localScale = Vector3.one;
		
		gameObject.SetActive(true);
		
		Vector3 localPos = transform.localPosition;
		// z is zeroed in the front panel's local space so the label lies on the panel plane, and
		// the target keeps that z.
		localPos.z = 0;
		transform.localPosition = localPos;
		localPos.y += 150;
		
		tp = TweenPosition.Begin(gameObject, 0.75f, localPos, 0);
	
		tp.onFinished += delegate(UITweener tw)
		{
			MarkAsPoolFree();
		};
		ta = TweenAlpha.Begin(text.gameObject, 0.5f, 0, 0.2f);
	}
}
