/// <summary>
/// Trophy ids, the indexes into TrophyManager's trophy table, for the trophies checked outside it.
/// </summary>
public static class Trophy
{
	public const int FacebookLogin = 39;
	public const int FBfriendsInvite = 42;
}
