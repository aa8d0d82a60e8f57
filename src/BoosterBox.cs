// In the order of BoosterSelectScreen.boosteNames.
public class BoosterBox
{
	public enum BOOSTER_TYPE
	{
		MEGA_EXPLOSION,
		COIN_MAGNET,
		SHIELD
	}
}
