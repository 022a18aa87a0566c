/*
 * Lets callers upload a leaderboard score without the third argument, which is passed as null.
 */
namespace NowhereProphet.Progress
{
    public static class GameServiceProxyExtensions
    {
        public static void UploadLeadeboardScore(this IGameServiceProxy service, string leaderboard, int score)
        {
            service.UploadLeadeboardScore(leaderboard, score, null);
        }
    }
}
