/*
 * Fills one achievement page from an id, which indexes both achievementnames and
 * TrophyManager.trophyValue.
 */
using UnityEngine;

public class AchievmentPage : MonoBehaviour{
	public UILabel title;
	public UILabel description;
	public UILabel reward;

	public static string[] achievementnames = new string[] {
				"progress_1", "progress_2", "progress_3", "progress_4", "progress_5", "progress_6", "progress_7", "progress_8", "progress_9",
				"collect_1", "collect_2", "collect_3", "collect_4", "collect_5", "collect_6", "collect_7", "collect_8", "collect_9",
		"skill_1", "skill_2", "skill_3", "skill_4", "skill_5", "skill_6", "skill_7", "skill_8", "skill_9",
		"gear_1", "gear_2", "gear_3", "gear_4", "gear_5", "gear_6", "gear_7", "gear_8", "gear_9", "gear_10", "gear_11", "gear_12",
		"social_1", "social_2", "social_3", "social_4", "social_5", "social_6", "social_7"
	};
	public void prepareForAchievment(int id){
		title.text = Language.Get(achievementnames[id]);
		// The description key is the name key plus "_achieved", and the reward is the trophy value
		// times 50, so a value of 2 shows "100".
		description.text = Language.Get(achievementnames[id] + "_achieved" );
		reward.text = (TrophyManager.trophyValue[id]*50).ToString();
	}
}
