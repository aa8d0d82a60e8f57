/// <summary>
/// What a reward multiplies.
/// </summary>
public class Multyplier
{
	public enum MultyplierType
	{
		Coin
	}
}
