/*
 * Upgrades version 0 progress saves after they have been deserialized into a ProgressSaveable,
 * reading the file's raw text with string searches to recover data the object lacks. FixProgress
 * acts only when saveVersion is 0; it then reassigns the scope of each saved stats bucket and
 * rebuilds unlock IDs from the old stringKeys section.
 */
using System;
using System.Collections.Generic;
using Nortevik.Stats;

namespace NowhereProphet.Progress
{
	public class GameProgressFixer
	{
		/// <summary>
		/// Pairs a scope with the position of its scope marker in the raw text, so scopes can be
		/// sorted into file order.
		/// </summary>
		private struct SortTuple
		{
			public int value;
			public GameStatsScope scope;
		}
		
		public void FixProgress(GameProgress.ProgressSaveable saveable, string json)
		{
			if(saveable.saveVersion == 0)
			{
				FixStats(saveable, json);
				FixUnlocks(saveable, json);
			}
		}

		/// <summary>
		/// Bucket i gets the scope of the i-th marker in file order; with the Game marker at 40 and
		/// Total at 300, bucket 0 becomes Game and bucket 1 Total. Only the first occurrence of
		/// each marker is found.
		/// </summary>
		private void FixStats(GameProgress.ProgressSaveable saveable, string json)
		{
			var sortTuples = new List<SortTuple>(5);
			SortTuple t;

			t = new SortTuple();
			t.scope = GameStatsScope.Total;
			t.value = json.IndexOf("\"scope\":\"Total\"");
			if(t.value >= 0)
				sortTuples.Add(t);

			t = new SortTuple();
			t.scope = GameStatsScope.Game;
			t.value = json.IndexOf("\"scope\":\"Game\"");
			if(t.value >= 0)
				sortTuples.Add(t);

			t = new SortTuple();
			t.scope = GameStatsScope.Journey;
			t.value = json.IndexOf("\"scope\":\"Journey\"");
			if(t.value >= 0)
				sortTuples.Add(t);

			t = new SortTuple();
			t.scope = GameStatsScope.Event;
			t.value = json.IndexOf("\"scope\":\"Event\"");
			if(t.value >= 0)
				sortTuples.Add(t);

			t = new SortTuple();
			t.scope = GameStatsScope.Conflict;
			t.value = json.IndexOf("\"scope\":\"Conflict\"");
			if(t.value >= 0)
				sortTuples.Add(t);
			
			// With no markers found, the buckets keep their scopes.
			if(sortTuples.Count == 0)
				return;

			sortTuples.Sort((w1, w2) => w1.value.CompareTo(w2.value));
			for(int i = 0; i < saveable.savedStats.Count; ++i)
			{
				saveable.savedStats[i].scope = sortTuples[i].scope;
			}
		}

		/// <summary>
		/// Only the text from the stringKeys key to the next ]] is searched, so names elsewhere in
		/// the file are not taken for unlocks.
		/// </summary>
		private void FixUnlocks(GameProgress.ProgressSaveable saveable, string json)
		{
			//find where the string key unlocks begin
			var index = json.IndexOf("\"stringKeys\"");
			if(index < 0)
				return;
			
			//find the end by looking for the end of the array of arrays
			var endIndex = json.IndexOf("]]", index);
			if(endIndex < 0)
				return;
			
			//start searching from here
			json = json.Substring(index, endIndex - index);
			
			string[] names = {
				"CONVOY_EXPLORERS",
				"CONVOY_FAITHFUL",
				"CONVOY_FORGOTTEN",
				"CONVOY_FUGITIVES",
				"CONVOY_HERMIT",
				"CONVOY_HORDE",
				"CONVOY_NOMADS",
				"CONVOY_OUTCASTES",
				"CONVOY_RAIDERS",
				"CONVOY_RANDOM",
				"CONVOY_REBELS",
				"CONVOY_SWARM",
				"CONVOY_TRADERS",
				"CONVOY_UNHINGED",
				"CLASS_BANSHEE",
				"CLASS_ECHO",
				"CLASS_FIREBRAND",
				"CLASS_TOWER",
			};
			
			if(saveable.savedUnlocks == null)
				saveable.savedUnlocks = new List<string>();
			
			// Any known ID that occurs as a substring of that section is added to savedUnlocks.
			for(int i = 0; i < names.Length; ++i)
			{
				if(json.Contains(names[i]))
					saveable.savedUnlocks.Add(names[i]);
			}
			
			// A game mode whose enum name appears in the section is stored under its MODE_ ID, so
			// Campaign becomes MODE_CAMPAIGN.
			var allModes = (GameMode[])Enum.GetValues(typeof(GameMode));
			for(int i = 0; i < allModes.Length; ++i)
			{
				if(json.Contains(allModes[i].ToString()))
					saveable.savedUnlocks.Add(GameProgress.GetGameModeUnlockID(allModes[i]));
			}
		}
	}
}
