/*
 * Keeps integer counters in one static dictionary per GameStatsScope, with no instance state. A
 * lower enum value is a wider scope, so Increment and SetStat write to the given scope and every
 * lower one, while ClearScope empties the given scope and every higher one. Missing buckets and
 * stats read as 0. GetSaveData and SetLoadedData copy the buckets out and back in.
 */
using System;
using System.Collections.Generic;

namespace Nortevik.Stats
{
    // Stats live in one bucket per scope. Changing a stat in a scope changes it in every wider scope too
    // (a conflict stat also counts for the journey, the game and the total).
    public static class GameStats
    {
        /// <summary>
        /// Enum values in ascending order, which fixes the scope order that every loop here relies
        /// on.
        /// </summary>
        static readonly GameStatsScope[] allScopes = (GameStatsScope[])Enum.GetValues(typeof(GameStatsScope));
        static readonly Dictionary<GameStatsScope, Dictionary<string, int>> buckets = new Dictionary<GameStatsScope, Dictionary<string, int>>();
        static bool initialized;

        public static event Action<GameStatsScope, string, int> onStatIncremented;

        public static void Init()
        {
            if (initialized)
                return;

            initialized = true;
            foreach (GameStatsScope scope in allScopes)
            {
                if (!buckets.ContainsKey(scope))
                    buckets[scope] = new Dictionary<string, int>();
            }
        }

        static Dictionary<string, int> GetBucket(GameStatsScope scope)
        {
            Dictionary<string, int> bucket;
            // Buckets are created on demand, so reads and writes work even if Init was never
            // called.
            if (!buckets.TryGetValue(scope, out bucket))
            {
                bucket = new Dictionary<string, int>();
                buckets[scope] = bucket;
            }
            return bucket;
        }

        public static void Increment(GameStatsScope scope, string stat, int change = 1)
        {
            foreach (GameStatsScope s in allScopes)
            {
                // Skips narrower scopes: for a scope with value 2, buckets 0, 1 and 2 are updated
                // and bucket 3 is left alone.
                if (s > scope)
                    continue;

                Dictionary<string, int> bucket = GetBucket(s);
                int value;
                // A missing stat reads as 0, so the first increment stores the change itself.
                bucket.TryGetValue(stat, out value);
                bucket[stat] = value + change;
            }

            // Fires once per call with the scope passed in, not once per bucket updated.
            if (onStatIncremented != null)
                onStatIncremented(scope, stat, change);
        }

        public static void SetStat(GameStatsScope scope, string stat, bool value)
        {
            foreach (GameStatsScope s in allScopes)
            {
                // Overwrites instead of adding: true stores 1 in this and each wider bucket, and
                // no event fires.
                if (s <= scope)
                    GetBucket(s)[stat] = value ? 1 : 0;
            }
        }

        public static int GetInt(GameStatsScope scope, string stat)
        {
            int value;
            // Reads only the one bucket, with no propagation on the way out.
            GetBucket(scope).TryGetValue(stat, out value);
            return value;
        }

        public static int GetInt(string stat)
        {
            return GetInt(GameStatsScope.Total, stat);
        }

        public static bool GetBool(GameStatsScope scope, string stat)
        {
            return GetInt(scope, stat) != 0;
        }

        public static bool GetBool(string stat)
        {
            return GetBool(GameStatsScope.Total, stat);
        }

        // Clears the scope and every narrower scope inside it.
        public static void ClearScope(GameStatsScope scope)
        {
            foreach (GameStatsScope s in allScopes)
            {
                // Clearing scope 1, for example, empties buckets 1, 2 and up but keeps bucket 0.
                if (s >= scope)
                    GetBucket(s).Clear();
            }
        }

        public static List<GameStatsBucketSaved> GetSaveData()
        {
            List<GameStatsBucketSaved> saveData = new List<GameStatsBucketSaved>(allScopes.Length);
            foreach (GameStatsScope scope in allScopes)
            {
                saveData.Add(new GameStatsBucketSaved
                {
                    scope = scope,
                    stats = new Dictionary<string, int>(GetBucket(scope)),
                });
            }
            return saveData;
        }

        public static void SetLoadedData(List<GameStatsBucketSaved> saveData)
        {
            // Empties every bucket first, so stats missing from the save end up at 0, and a null
            // list leaves everything empty.
            foreach (GameStatsScope scope in allScopes)
                GetBucket(scope).Clear();

            if (saveData == null)
                return;

            foreach (GameStatsBucketSaved saved in saveData)
            {
                if (saved.stats == null)
                    continue;

                Dictionary<string, int> bucket = GetBucket(saved.scope);
                // Entries are copied as saved, with no propagation; if two entries share a scope,
                // later values win per stat.
                foreach (KeyValuePair<string, int> stat in saved.stats)
                    bucket[stat.Key] = stat.Value;
            }
        }
    }
}
