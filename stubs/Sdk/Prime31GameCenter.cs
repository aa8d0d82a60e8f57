// Stand-in for the Game Center types of Prime31's plugin that SocialPlatformGamecenter handles.
// Nothing signs in to Game Center here, so no achievement lists are ever delivered.
namespace Prime31
{
	public class GameCenterAchievement
	{
		public string identifier;
		public bool completed;
	}

	public class GameCenterAchievementMetadata
	{
	}
}
