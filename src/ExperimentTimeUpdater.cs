/*
 * Each frame, refreshes one experiment slot's wait and cost labels from ExperimentProgressManager,
 * and does nothing when slotId is negative or no data exists. While the experiment is in progress,
 * it shows the speed-up price, centres the price label and coin sprite as a pair, and formats the
 * remaining time. In any other state it shows the no-time text and a see-result or collect button
 * label.
 */
using UnityEngine;

public class ExperimentTimeUpdater : MonoBehaviour
{
    public UILabel waitText;
    public UILabel costText;
    public Transform costSprite;
    public bool isExperiment;
	public int slotId = -1;
	void Update()
	{
		if (slotId < 0)
		{
			return;
		}
		ExperimentProgressManager.ExperimentData data = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getExperimentData(slotId);

		if (data != null)
		{
			if (data.state == ExperimentProgressManager.ExperimentState.inProgress)
			{
				int price = InGameSerializedSingleton<ExperimentProgressManager>.Instance.getSpeedupCost(data.timeToFinish);
				costSprite.gameObject.SetActive(true);

				costText.text = string.Format(Language.Get("finish_for"), price);

					//relativeSize
					float w = costText.relativeSize.x * costText.cachedTransform.localScale.x;
					float myW = costSprite.localScale.x;
					float wtotal = w + myW + 20;

					// This centres text and sprite as one group with a 20-unit gap. With a text
					// width of 100 and a sprite width of 30, wtotal is 150, the text sits at -25
					// and the sprite at 60, assuming both are centred on their positions.
					float cachedXtext = (w - wtotal) *0.5f;
					float cachedXsprite = (wtotal - myW) *0.5f;
					Vector3 pos = costText.cachedTransform.localPosition;
					pos.x = cachedXtext;
					costText.cachedTransform.localPosition = pos;
					pos.x = cachedXsprite;
					costSprite.localPosition = pos;

				// Splits the seconds left into parts, so 3725 gives h=1, m=2, s=5. Hours and
				// minutes are shown when h>0, minutes and seconds when m>0, and seconds alone
				// otherwise.
				float left = Mathf.Ceil(data.timeToFinish);
				int h = Mathf.FloorToInt( left / (60 * 60) );
				int m = Mathf.FloorToInt((left - h * (60 * 60) ) / 60);
				int s = Mathf.CeilToInt(left - (h * (60 * 60)) - m * 60 );


				string st = h > 0 ? 
					string.Format("{0}" + Language.Get("hour_symbol") + "{1}" + Language.Get("minutes_symbol"), h, m) 
						: (m > 0 ? string.Format("{0}" + Language.Get("minutes_symbol") + "{1}" + Language.Get("seconds_symbol"), m, s) 
						                   : s.ToString("0" + Language.Get("seconds_symbol")));

				waitText.text = string.Format(Language.Get("wait_time"), st);

			}
			else
			{
					waitText.text = Language.Get("wait_noTime");

					Vector3 pos = costText.cachedTransform.localPosition;
					pos.x = 0;
					
					costText.cachedTransform.localPosition = pos;
					costSprite.gameObject.SetActive(false);

                    costText.text = Language.Get((data.isExperiment ? "SEE RESULT" : "COLLECT"));
			}
		}
	}
}
