public static class ItemInMineContent
{
	public const float rareShare = 0.1f;

	// An ingredient is rare when the mine limits it to a few pieces per dig
	// or when it holds only a small share of the mine's ingredient probability.
	public static bool isRare(int maxCountToGenerate, float probabilityShare)
	{
		return (maxCountToGenerate > 0 && maxCountToGenerate <= 3) || probabilityShare < rareShare;
	}
}
