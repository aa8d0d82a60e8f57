using UnityEngine;

public class MineQuestDisplayer : MonoBehaviour
{
	public static string completedStar = "star_completed";
	public static string uncompletedStart = "star_uncompleted";

	public UILabel goldMineText;
	public UISprite[] stars;
	public bool showProgress;

	public void preset()
	{
		MineManager mines = InGameSerializedSingleton<MineManager>.Instance;
		goldMineText.text = showProgress ? mines.mineQuestProgressDescription : mines.mineQuestDescription;
		if (stars == null)
		{
			return;
		}
		float gained = mines.starsForActualMine;
		for (int i = 0; i < stars.Length; i++)
		{
			// As on the mine map, the first star is the one for reaching the mine's end.
			stars[i].spriteName = (i + 2 <= gained) ? completedStar : uncompletedStart;
		}
	}
}
