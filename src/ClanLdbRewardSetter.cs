/*
 * Writes a placement range string and a reward string into two labels for one leaderboard reward
 * row.
 */
using UnityEngine;

public class ClanLdbRewardSetter : MonoBehaviour
{
	public UILabel positions;

	public UILabel reward;

	public void setData(string pos, string rew)
	{
		positions.text = pos;
		reward.text = rew;
	}
}
