/*
 * Holds the trigger, weather, state, outcome and music of a conflict, together with turn and time
 * counters and the stat changes and rewards collected. It also keeps the score history, two-entry
 * arrays with one leader, grid and pair of decks per side, the living and dead board followers,
 * and the buff and token bookkeeping.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict.AI;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;

namespace NowhereProphet.Conflict
{
	// The (de-)serializable state of a conflict, held and managed by ConflictData
	[System.Serializable]
	public class ConflictDataRaw
	{
		public RouteTriggerData	triggerData;
		public string			currentWeather;
		public ConflictState	currentState;
		public ConflictOutcome	currentOutcome;
		/// <summary>
		/// Both options are allowed unless the conflict turns them off.
		/// </summary>
		public bool				canScrap = true;
		public bool				canSurrender = true;
		public string			customSurrenderEvent;
		public Config.MusicType	currentMusicType;
		public int				turnsTaken;
		public float			timePlayed;

		public List<ConvoyStatChange>	conflictStatChanges = new List<ConvoyStatChange>();
		public List<RewardCard>			conflictRewards = new List<RewardCard>();
		public AIConfig					aiConfig;

		public double			initialScore;
		public double			lastTurnScore;
		public List<double>		lastDeltaScores = new List<double>();

		public int				activeSide;
		public Leader[]			leaders = new Leader[2];
		public Grid[]			grids = new Grid[2];
		public CardDeck[]		convoyDecks = new CardDeck[2];
		public CardDeck[]		leaderDecks = new CardDeck[2];
		public List<BoardFollower>	followers = new List<BoardFollower>();
		public List<BoardFollower>	deadFollowers = new List<BoardFollower>();

		public ushort			numDefaultEnemyBuffs;
		public BoardBuff[]		preloadedPlayerBuffs;
		public bool				wasBlessed;
		public bool				suppressTriggers;
		public int				maxTokenId;

		// Serializing writes empty objects for links that were never set, turn those back into "no link"
		public void CleanupEmptyAssetLinks()
		{
			for (int i = 0; i < leaders.Length; i++)
			{
				// Empty leader slots are skipped.
				if (leaders[i] == null) continue;
				if (leaders[i].portraitData != null && leaders[i].portraitData.IsEmpty()) leaders[i].portraitData = null;
				if (leaders[i].boardPowers == null) continue;
				// The loop runs backwards so that RemoveAt doesn't shift entries that are still to
				// be checked.
				for (int j = leaders[i].boardPowers.Count - 1; j >= 0; j--)
				{
					if (leaders[i].boardPowers[j].powerLink == null || leaders[i].boardPowers[j].powerLink.IsEmpty()) leaders[i].boardPowers.RemoveAt(j);
				}
			}
			// An empty buff array is treated the same as having none.
			if (preloadedPlayerBuffs != null && preloadedPlayerBuffs.Length == 0) preloadedPlayerBuffs = null;
		}
	}
}
