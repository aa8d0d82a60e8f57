/*
 * One friend or clan-mate, built either from an explicit name and id or from a platform
 * IUserProfile whose id and userName are used instead.
 */
using UnityEngine.SocialPlatforms;

public class SocialPlatformPlayer
{
	public string playerId;

	private string name;

	private IUserProfile player;

	private string gpgsId;

	public bool clanMate;

	public SocialPlatformPlayer(string name, string id)
	{
		this.name = name;
		this.playerId = id;
	}

	public SocialPlatformPlayer(IUserProfile player)
	{
		this.player = player;
		this.playerId = player.id;
		this.clanMate = false;
	}

	public bool HasProfilePhoto()
	{
		return false;
	}

	public string GetProfilePhotoPath()
	{
		return string.Empty;
	}

	public string GetDisplayName()
	{
		// A name passed to the first constructor takes precedence over the profile's userName.
		return this.name ?? this.player.userName;
	}
}
