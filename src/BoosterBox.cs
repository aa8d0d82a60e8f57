/// <summary>
/// The boosters offered before a dig, in the order of BoosterSelectScreen.boosteNames.
/// </summary>
public class BoosterBox
{
	public enum BOOSTER_TYPE
	{
		MEGA_EXPLOSION,
		COIN_MAGNET,
		SHIELD
	}
}
