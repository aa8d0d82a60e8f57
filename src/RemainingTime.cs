/*
 * Shows the miner's remaining time as a fill over 20 seconds. In the last five seconds it slides
 * numbered labels across the screen, one per second, cycling through the label array.
 */
using UnityEngine;

public class RemainingTime : MonoBehaviour
{

	public static float MAX_REMAINING_TIME = 20.0f;

	public UISprite sprite;

	private const float offset = 70.0f;
	private float screenSize = 640.0f;

	public UILabel[] lables;
	private int index = 0;
	private TweenPosition[] tweens;
	private int lastNum = 5;


	void Awake()
	{
		tweens = new TweenPosition[lables.Length];
		if(UIRoot.list.Count>0)
		{
			// Half the UI root width, so labels start and end just past the screen edges by
			// offset.
			screenSize = UIRoot.list[0].getDimensions().x*0.5f;
		}
	}

	Vector3 pos = Vector3.zero;

	void OnEnable()
	{
		sprite.fillAmount = 1.0f;
		index = 0;
		foreach (var item in lables) {
			item.enabled = false;
		}
		lastNum = 5;
	}

	void OnDisable()
	{
		foreach (var item in lables) {
			item.enabled = false;
		}
	}

	void FixedUpdate()
	{
		float left = FunSingleton<Miner>.Instance.liveTime - FunSingleton<Miner>.Instance.digTime;
		float value = left / MAX_REMAINING_TIME;
		sprite.fillAmount = Mathf.Clamp01( value);

		// Time went back above 5.55 s: restart the countdown and hide any labels still moving.
		if (lastNum < 5 && left > 5.55f) {
			lastNum = 5;
			hide();
		}

		// Each digit launches 0.55 s early. For example, with lastNum 3 the label starts once left
		// drops below 3.55.
		if (left - 0.55f < lastNum) {
			startAnim(lastNum);
		}
	}

	void startAnim(int num)
	{
		pos.x = -screenSize - offset;
		lables[index].text = lastNum.ToString();
		lables[index].cachedTransform.localPosition = pos;
		lables[index].enabled = true;
		// Zero slides only to the centre and then hides. int.MinValue blocks further launches
		// until time refills.
		if (num == 0) {
			pos.x = 0.0f;
			tweens[index] = TweenPosition.Begin(lables[index].gameObject, 0.55f, pos, 0f);
			tweens[index].onFinished = (tw) => {
				hide();
			};
			lastNum = int.MinValue;
		} else {
			pos.x = screenSize + offset;
			tweens[index] = TweenPosition.Begin(lables[index].gameObject, 1.1f, pos, 0f);
			lastNum--;

		}
		index = (index + 1) % lables.Length;
	}

	void hide()
	{
		foreach (var item in tweens) {
			if (item != null) {
				item.enabled = false;
			}
		}
		foreach (var item in lables) {
			item.enabled = false;
		}
	}
}
