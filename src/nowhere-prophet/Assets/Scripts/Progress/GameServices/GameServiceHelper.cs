using System;
using UnityEngine;
using NowhereProphet.Progress;
using Nortevik.Stats;

namespace NowhereProphet
{
	/// <summary>Convenience class that wraps/hides up game services initialization</summary>
	public static class GameServiceHelper
	{
		/// <summary>
		/// Set before the try, so only the first call attempts initialization, and later calls
		/// return true whatever that outcome was.
		/// </summary>
		static bool initialized = false;

		/// <summary>
		/// Intializes game services such as Analytics, Steam, and game progress.
		/// </summary>
		/// <returns>
		/// <c>true</c> if initialization was successful; otherwise, <c>false</c>.
		/// </returns>
		public static bool InitServices()
		{
			if(initialized)
				return true;
			initialized = true;

			// GameStats.Init runs before GameProgress.Init, which subscribes to GameStats and
			// loads stats into it. An exception skips every service after the one that threw.
			try
			{
				Progress.GameAnalytics.Init();
				GameStats.Init();
				GameProgress.Init();
				SbManagerProvider.Get<GameServiceManager>();
				GameAchievements.Init();
			}
			catch(Exception e)
			{
				Debug.LogWarning("[GameServiceHelper] Could not initialize Services!\n" + e);
				return false;
			}
			return true;
		}
	}
}
