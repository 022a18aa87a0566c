/*
 * Proxy for an online game service covering version checks, leaderboard upload and fetch, server
 * time, stats and achievements. Asynchronous results are delivered through Action callbacks.
 */
using System;

namespace NowhereProphet.Progress
{
    public interface IGameServiceProxy
    {
        void Init();

        void DoVersionCheck(Action<bool> onResolve);

        bool HasLeaderboard();

        void UploadLeadeboardScore(string leaderboard, int score, Action<bool, int, int> onResolve);

        void GetLeaderboard(string leaderboard, Action<bool, Leaderboard> onResolve);

        /// <summary>
        /// Returns the time through the out parameter together with a bool result.
        /// </summary>
        bool GetServerTimeUTC(out System.DateTime date);

        void SetGameStat(string stat, int value);

        void SetGameStat(string stat, float value);

        bool IsAchievementUnlocked(Achievement achievement);

        void SetAchievement(Achievement achievement, bool quiet = false);
    }
}
