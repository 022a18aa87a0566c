using System.Collections.Generic;
using Nortevik.Stats;
using NowhereProphet.Help;
using UnityEngine;

namespace NowhereProphet.Progress
{
	// Seen tutorials are stats of the total scope (saved with the game progress); whether help shows is a player setting.
	public static class TutorialManager
	{
		const string seenStatPrefix = "SeenTutorial_";

		static HelpTutorialPopup openPopup;

		public static bool HasSeenTutorial(string topicName)
		{
			return GameStats.GetBool(GameStatsScope.Total, seenStatPrefix + topicName);
		}

		public static void SetTutorialAsSeen(string topicName)
		{
			GameStats.SetStat(GameStatsScope.Total, seenStatPrefix + topicName, true);
		}

		public static bool IsHelpEnabled()
		{
			return PlayerPrefs.GetInt(Config.playerPrefsHelpDisabled) == 0;
		}

		public static void SetTutorialWindowClosed()
		{
			openPopup = null;
		}

		public static bool ShowHelp(string topicName, bool force = false)
		{
			return ShowHelp(new string[] { topicName }, force);
		}

		// Shows the topics not seen yet; with force they show even when help is switched off.
		public static bool ShowHelp(string[] topicNames, bool force = false)
		{
			if(!force && !IsHelpEnabled())
				return false;

			List<string> unseen = new List<string>(topicNames.Length);
			for (int i = 0; i < topicNames.Length; i++)
			{
				if(!string.IsNullOrEmpty(topicNames[i]) && !HasSeenTutorial(topicNames[i]) && !unseen.Contains(topicNames[i]))
					unseen.Add(topicNames[i]);
			}

			if(unseen.Count == 0)
				return false;

			if(openPopup != null)
			{
				openPopup.AddContent(unseen.ToArray());
				return true;
			}

			HelpTutorialPopup[] popups = Resources.FindObjectsOfTypeAll<HelpTutorialPopup>();
			if(popups.Length == 0 || ScreenManager.Instance == null)
				return false;

			openPopup = popups[0];
			openPopup.SetContent(unseen.ToArray());
			ScreenManager.TriggerShowOverlay(openPopup);
			return true;
		}
	}
}
