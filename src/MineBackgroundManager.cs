/// <summary>
/// The mine backgrounds (worlds), in the order of DataForMine.MineBG and MineManager.bgNames.
/// </summary>
public class MineBackgroundManager
{
	public enum BACKGROUND_TYPE
	{
		CLASSIC,
		WINTER,
		SUGAR
	}
}
