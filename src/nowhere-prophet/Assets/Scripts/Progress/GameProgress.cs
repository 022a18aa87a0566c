/*
 * Keeps the player's persistent meta-progress in static state: unlock IDs, granted achievement IDs
 * and per-loadout perk counters, all stored in one save file named by GetSaveName. Init subscribes
 * to GameStats increments and loads the file. Stat increments whose key matches a configured perk
 * stat are credited to the LoadoutProgress of the convoy currently held by ConvoyHolder. The
 * Unlock methods add an ID, flag it as new in a Game-scope bool stat, report it to analytics and
 * show a message when a ScreenManager exists. Save snapshots the live lists; Load reads them,
 * upgrades old versions through GameProgressFixer and falls back to the backup on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Save;
using Nortevik.Stats;
using UnityEngine;

namespace NowhereProphet.Progress
{
	public static class GameProgress
	{
		/// <summary>
		/// Guards Init so the stat handler is subscribed and the save loaded at most once.
		/// </summary>
		private static bool initialized;
		/// <summary>
		/// Perk progress per loadout unlock ID; entries are added lazily by GetLoadoutProgress and
		/// saved as they are.
		/// </summary>
		private static List<LoadoutProgress> loadoutProgress;
		/// <summary>
		/// Unlock IDs of classes, convoys and misc unlocks such as game modes with the MODE_
		/// prefix; loadouts flagged startsUnlocked need no entry here.
		/// </summary>
		private static List<string> unlocks;
		/// <summary>
		/// gameServiceId values of achievements already granted locally.
		/// </summary>
		private static List<string> achievementProgress;

		/// <summary>
		/// New-unlock markers are bool stats in this scope, keyed by the unlock ID itself.
		/// </summary>
		const GameStatsScope statsScopeForNewUnlock = GameStatsScope.Game;

		/// <summary>
		/// Counters toward the convoy perk unlocks of one loadout; slot i pairs with
		/// Config.convoyPerkUnlockStatKeys[i] and Config.convoyPerkUnlockValues[i].
		/// </summary>
		[Serializable]
		public class LoadoutProgress
		{
			public readonly string unlockID;
			public uint[] progress;

			/// <summary>
			/// Parameterless constructor for deserialization; it leaves unlockID and progress unset
			/// for the save data to fill.
			/// </summary>
			public LoadoutProgress()
			{
			}

			public LoadoutProgress(string uid)
			{
				unlockID = uid;
				progress = new uint[3];
			}

			/// <summary>
			/// Slot i is true once progress[i] reaches the matching threshold; with a threshold of
			/// 10, a counter of 10 gives true and 9 gives false.
			/// </summary>
			public bool[] GetUnlocks()
			{
				var outcome = new bool[3];
				for(int i = 0; i < Config.convoyPerkUnlockValues.Length; ++i)
				{
					outcome[i] = progress[i] >= Config.convoyPerkUnlockValues[i];
				}
				return outcome;
			}
		}

		/// <summary>
		/// Shape of the progress save file; its field names are the serialized keys, and Save
		/// always writes saveVersion 1.
		/// </summary>
		public class ProgressSaveable
		{
#pragma warning disable 0649 // Field is never assigned to (set by JsonFx)
			/// <summary>
			/// Current version of the save file.
			/// Old save files are converted to the new version using adjustments in the progress fixer class.
			/// </summary>
			public int saveVersion;
			public List<GameStatsBucketSaved> savedStats;
			public List<LoadoutProgress> savedLoadoutProgress;
			public List<string> savedAchievements;
			public List<string> savedUnlocks;
#pragma warning restore 0649
		}

		public static void Init()
		{
			if(initialized)
				return;

			initialized = true;
			GameStats.onStatIncremented += HandleOnStatIncrement;
			Load(false);
		}

		/// <summary>
		/// Finds the perk slot by the stat key's position in Config.convoyPerkUnlockStatKeys and
		/// ignores any other stat; the scope argument is not consulted.
		/// </summary>
		static void HandleOnStatIncrement(GameStatsScope scope, string stat, int change)
		{
			// If its a convoy perk unlock stat we need to update the loadoutProgress section
			// so we can show the player what they need to unlock it.
			int indexOfStat = -1;
			for(int i = 0; i < Config.convoyPerkUnlockStatKeys.Length; ++i)
			{
				if(stat == Config.convoyPerkUnlockStatKeys[i])
				{
					indexOfStat = i;
					break;
				}
			}
			if(indexOfStat < 0)
				return;

			// Progress goes to whichever convoy loadout is currently held, creating its tracker on
			// first use; lo is null only when that ID is null or empty.
			var lo = GetLoadoutProgress(ConvoyHolder.Instance.GetConvoyLoadoutID());
			// A slot already at uint.MaxValue is left unchanged.
			if(lo != null && lo.progress[indexOfStat] != uint.MaxValue)
			{
				if(lo.progress[indexOfStat] + (uint)change <= uint.MaxValue)
					lo.progress[indexOfStat] += (uint)change;
				else
					lo.progress[indexOfStat] = uint.MaxValue;
			}
		}

		/// <summary>
		/// Linear search by unlockID; a miss appends a new tracker with three zeroed slots, so
		/// later calls with the same ID return that same object.
		/// </summary>
		public static LoadoutProgress GetLoadoutProgress(string unlockID)
		{
			if(string.IsNullOrEmpty(unlockID))
				return null;

			if(loadoutProgress == null)
			{
				loadoutProgress = new List<LoadoutProgress>();
			}

			int count = loadoutProgress.Count;
			for(int i = 0; i < count; ++i)
			{
				if(loadoutProgress[i].unlockID == unlockID)
				{
					return loadoutProgress[i];
				}
			}

			// Did not find one, we have to make a new loadout progress tracker.
			var lo = new LoadoutProgress(unlockID);
			loadoutProgress.Add(lo);
			return lo;
		}
		
		/// <summary>
		/// Counts startsUnlocked classes as well, since GetUnlockedClasses filters with
		/// IsLoadoutUnlocked.
		/// </summary>
		public static bool HasOnlyOneClass()
		{
			return GetUnlockedClasses().Count == 1;
		}
		
		public static bool HasOnlyOneConvoy()
		{
			return GetUnlockedConvoys().Count == 1;
		}
		
		/// <summary>
		/// Loadouts flagged startsUnlocked count as unlocked without an entry in unlocks.
		/// </summary>
		public static bool IsLoadoutUnlocked(LoadoutBaseData loadout)
		{
			if(loadout.startsUnlocked)
				return true;

			return unlocks != null && unlocks.Contains(loadout.unlockID);
		}
		
		/// <summary>
		/// Plain membership test that knows nothing of startsUnlocked, and gives false while
		/// unlocks is null.
		/// </summary>
		public static bool IsUnlocked(string unlockID)
		{
			return unlocks != null && unlocks.Contains(unlockID);
		}
		
		static void SetUnlockAsNew(string unlockID)
		{
			GameStats.SetStat(statsScopeForNewUnlock, unlockID, true);
		}
		
		static bool IsUnlockNew(string unlockID)
		{
			return GameStats.GetBool(statsScopeForNewUnlock, unlockID);
		}
		
		/// <summary>
		/// Resolves the ID through the class database and delegates; if the lookup yields null, the
		/// typed overload returns without doing anything.
		/// </summary>
		public static void UnlockClass(string loadoutName)
		{
			var db = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>();
			var loadout = db.GetByUnlockID(loadoutName);
			UnlockClass(loadout);
		}

		public static void UnlockConvoy(string loadoutName)
		{
			var db = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>();
			var loadout = db.GetByUnlockID(loadoutName);
			UnlockConvoy(loadout);
		}
		
		/// <summary>
		/// Already-unlocked loadouts, including startsUnlocked ones, are skipped, so no duplicate
		/// ID, new-flag, analytics event or message is produced.
		/// </summary>
		public static void UnlockClass(LoadoutClassData loadout)
		{
			if(loadout == null || IsLoadoutUnlocked(loadout))
				return;
			unlocks.Add(loadout.unlockID);
			SetUnlockAsNew(loadout.unlockID);

			GameAnalytics.LoadoutUnlocked(loadout.name);
			if(ScreenManager.Instance != null)
				ScreenManager.ShowMessage(LocaStrings.MessageUnlockClass(loadout), ScreenMessageView.MessageType.Unlock);
		}

		public static void UnlockConvoy(LoadoutConvoyData loadout)
		{
			if(loadout == null || IsLoadoutUnlocked(loadout))
				return;
			unlocks.Add(loadout.unlockID);
			SetUnlockAsNew(loadout.unlockID);

			GameAnalytics.LoadoutUnlocked(loadout.name);
			if(ScreenManager.Instance != null)
				ScreenManager.ShowMessage(LocaStrings.MessageUnlockConvoy(loadout), ScreenMessageView.MessageType.Unlock);
		}
		
		/// <summary>
		/// Walks the whole class database in its own order and keeps unlocked entries; with
		/// getOnlyNew, only those whose new-flag stat is set.
		/// </summary>
		public static List<LoadoutClassData> GetUnlockedClasses(bool getOnlyNew = false)
		{
			var db = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>();

			var all = db.GetAll();
			var outcome = new List<LoadoutClassData>();
			for(int i = 0; i < all.Count; ++i)
			{
				if(!IsLoadoutUnlocked(all[i]))
					continue;

				if(getOnlyNew && !IsUnlockNew(all[i].unlockID))
					continue;

				outcome.Add(all[i]);
			}
			return outcome;
		}
		
		public static List<LoadoutConvoyData> GetUnlockedConvoys(bool getOnlyNew = false)
		{
			var db = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>();

			var all = db.GetAll();
			var outcome = new List<LoadoutConvoyData>();
			for(int i = 0; i < all.Count; ++i)
			{
				if(!IsLoadoutUnlocked(all[i]))
					continue;

				if(getOnlyNew && !IsUnlockNew(all[i].unlockID))
					continue;

				outcome.Add(all[i]);
			}
			return outcome;
		}
		
		/// <summary>
		/// For unlocks that are not loadouts; analytics still reports through LoadoutUnlocked, and
		/// a message appears only when the ID names a game mode, such as MODE_CAMPAIGN.
		/// </summary>
		public static void UnlockMisc(string unlockID)
		{
			if(IsUnlocked(unlockID))
				return;
			unlocks.Add(unlockID);
			SetUnlockAsNew(unlockID);

			GameAnalytics.LoadoutUnlocked(unlockID);
			GameMode unlockedGameMode;
			if(GetGameModeForUnlockID(unlockID, out unlockedGameMode) && ScreenManager.Instance != null)
				ScreenManager.ShowMessage(LocaStrings.MessageUnlockGameMode(unlockedGameMode), ScreenMessageView.MessageType.Unlock);
		}
		
		/// <summary>
		/// Campaign is added up front for the full list; the enum loop then adds each mode whose
		/// MODE_ ID is in unlocks, filtered by its new-flag when getOnlyNew is set.
		/// </summary>
		public static List<GameMode> GetUnlockedGameModes(bool getOnlyNew = false)
		{
			var outcome = new List<GameMode>();
			// The campaign gameplay mode is always unlocked
			if(!getOnlyNew)
				outcome.Add(GameMode.Campaign);

			var allModes = (GameMode[])Enum.GetValues(typeof(GameMode));
			foreach(var gameMode in allModes)
			{
				var unlockID = GetGameModeUnlockID(gameMode);
				if(IsUnlocked(unlockID))
				{
					if(getOnlyNew && !IsUnlockNew(unlockID))
						continue;

					outcome.Add(gameMode);
				}
			}

			return outcome;
		}
		
		/// <summary>
		/// Built from the enum name, so GameMode.Campaign gives MODE_CAMPAIGN; renaming an enum
		/// member changes its ID and saved unlocks under the old name no longer match.
		/// </summary>
		public static string GetGameModeUnlockID(GameMode mode)
		{
			return "MODE_" + mode.ToString().ToUpper();
		}

		/// <summary>
		/// Compares the unlock ID for each game mode against a string. If
		/// the string is an unlock ID for a game mode then it returns true
		/// and outputs that game mode.
		/// </summary>
		public static bool GetGameModeForUnlockID(string str, out GameMode gameMode)
		{
			var allModes = (GameMode[])Enum.GetValues(typeof(GameMode));
			for(int i = 0; i < allModes.Length; ++i)
			{
				if(GetGameModeUnlockID(allModes[i]) == str)
				{
					gameMode = allModes[i];
					return true;
				}
			}
			// Campaign only fills the out parameter; callers must check the return value.
			gameMode = GameMode.Campaign;
			return false;
		}

		/// <summary>
		/// False for a null achievement or while no achievement list exists.
		/// </summary>
		public static bool IsAchivementUnlocked(Achievement achievement)
		{
			return achievement != null && achievementProgress != null && achievementProgress.Contains(achievement.gameServiceId);
		}

		/// <summary>
		/// The list is created before the null checks so it exists even when nothing is recorded;
		/// quiet suppresses only the message, not the record.
		/// </summary>
		public static void SetAchievement(Achievement achievement, bool quiet)
		{
			if(achievementProgress == null)
				achievementProgress = new List<string>();

			if(achievement == null || string.IsNullOrEmpty(achievement.gameServiceId) || IsAchivementUnlocked(achievement))
				return;

			achievementProgress.Add(achievement.gameServiceId);
			if(ScreenManager.Instance != null && !quiet)
				ScreenManager.ShowMessage(LocaStrings.MessageUnlockAchievement(achievement), ScreenMessageView.MessageType.Unlock);
		}

		/// <summary>
		/// The saveable holds references to the live lists rather than copies, and stamps version 1
		/// so Load skips the fixer for files written here.
		/// </summary>
		private static ProgressSaveable GetSaveable()
		{
			return new ProgressSaveable
			{
				saveVersion = 1,
				savedStats = GameStats.GetSaveData(),
				savedLoadoutProgress = loadoutProgress,
				savedAchievements = achievementProgress,
				savedUnlocks = unlocks,
			};
		}
		
		/// <summary>
		/// A list absent from the file becomes empty rather than null, so the Unlock methods can
		/// add to it.
		/// </summary>
		private static void ApplySaveable(ProgressSaveable saveable)
		{
			if(saveable == null)
				return;
			
			GameStats.SetLoadedData(saveable.savedStats);
			loadoutProgress = saveable.savedLoadoutProgress ?? new List<LoadoutProgress>();
			achievementProgress = saveable.savedAchievements ?? new List<string>();
			unlocks = saveable.savedUnlocks ?? new List<string>();
		}
		
		private static string GetSaveName()
		{
			return "progressData";
		}
		
		/// <summary>
		/// Reads into a fresh template; after a successful load, a version other than 1 is passed
		/// with the file's raw text to GameProgressFixer, which edits the template in place.
		/// </summary>
		static void Load(bool loadBackup = false)
		{
			var saveTemplate = new ProgressSaveable();

			var saveName = GetSaveName();
			// Without a save file the untouched template is applied, which gives empty progress
			// lists.
			if(SaveFileWriter.SaveFileExists(saveName))
			{
				try
				{
					var loadSuccessful = SaveFileWriter.Load(ref saveTemplate, saveName, loadBackup);

					if(loadSuccessful && saveTemplate.saveVersion != 1)
					{
						var raw = SaveFileWriter.LoadRaw(saveName, loadBackup);
						var fixer = new GameProgressFixer();
						fixer.FixProgress(saveTemplate, raw);
					}

					// Create a backup if this isn't a backup we loaded from
					if(!loadBackup)
					{
						SaveFileWriter.BackupSave(saveName);
					}
					else
					{
						SaveFileWriter.RestoreBackup(saveName);
					}
				}
				catch(Exception e)
				{
					Debug.LogWarning("[Game Progress] Loading " + saveName + (loadBackup ? " (Backup) " : null) + " from disk failed!\n" + e);
					// A failed primary load retries once from the backup and returns, so
					// ApplySaveable runs inside that call; a failed backup load is only logged and
					// falls through, applying whatever the template holds.
					if(!loadBackup)
					{
						// Try to load the backup
						Load(true);
						return;
					}
				}
			}

			ApplySaveable(saveTemplate);
		}

		/// <summary>
		/// Writes the current lists together with GameStats data; nothing in this class saves on
		/// its own, so callers decide when progress is written.
		/// </summary>
		public static void Save()
		{
			var saveable = GetSaveable();
			SaveFileWriter.Save(saveable, GetSaveName());
		}
		
		/// <summary>
		/// Deletes the file and resets the lists in memory; of the stats, only the Total scope is
		/// cleared here.
		/// </summary>
		public static void DeleteSave()
		{
			SaveFileWriter.DeleteSave(GetSaveName(), false, true);
			GameStats.ClearScope(GameStatsScope.Total);
			loadoutProgress = new List<LoadoutProgress>();
			achievementProgress = new List<string>();
			unlocks = new List<string>();
		}
	}
}
