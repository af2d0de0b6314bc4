/*
 * A signed-in game service that shows achievements and reports progress on them.
 */
namespace SocialModule
{
	public interface IGameService : IAuthenticate
	{
		void ShowAchievements();
		void ReportProgress(string id, double progress);
	}
}
