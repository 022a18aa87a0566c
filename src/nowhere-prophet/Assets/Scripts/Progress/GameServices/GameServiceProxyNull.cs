/*
 * Fallback service when no platform is connected: each platform request reports failure through
 * its callback at once, game stats are dropped, achievements are kept locally in GameProgress and
 * server time comes from TimeCheck.GetNISTDate.
 */
using System;
using UnityEngine;

namespace NowhereProphet.Progress
{
	public class GameServiceProxyNull : IGameServiceProxy
	{
		public void Init()
		{
		}
		
		/// <summary>
		/// Virtual so GameServiceProxyItch can add a real version check; here the answer is always
		/// false.
		/// </summary>
		public virtual void DoVersionCheck(Action<bool> onResolve)
		{
			if(onResolve != null)
				onResolve(false);
		}
		
		public bool HasLeaderboard()
		{
			return false;
		}
		
		public void FindOrCreateLeadeboard(string leaderboardID, Action<bool> onResolve)
		{
			if(onResolve != null)
				onResolve(false);
		}
		
		/// <summary>
		/// Reports failure with both int results set to 0.
		/// </summary>
		public void UploadLeadeboardScore(string leaderboardID, int score, Action<bool, int, int> onResolve)
		{
			if(onResolve != null)
				onResolve(false, 0, 0);
		}
		
		public void GetLeaderboard(string leaderboardID, Action<bool, Leaderboard> onResolve)
		{
			if(onResolve != null)
				onResolve(false, null);
		}
		
		public bool GetServerTimeUTC(out DateTime date)
		{
			return TimeCheck.GetNISTDate(out date);
		}
		
		public void SetGameStat(string statID, int value)
		{
		}
		
		public void SetGameStat(string statID, float value)
		{
		}
		
		public bool IsAchievementUnlocked(Achievement achievement)
		{
			return GameProgress.IsAchivementUnlocked(achievement);
		}
		
		public void SetAchievement(Achievement achievement, bool quiet)
		{
			GameProgress.SetAchievement(achievement, quiet);
		}
	}
}
