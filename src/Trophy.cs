// Indexes into TrophyManager's trophy table.
public static class Trophy
{
	public const int FacebookLogin = 39;
	public const int FBfriendsInvite = 42;
}
