/*
 * Serializable snapshot of one scope's stats, used when saving and loading.
 */
using System;
using System.Collections.Generic;

namespace Nortevik.Stats
{
    [Serializable]
    public class GameStatsBucketSaved
    {
        public GameStatsScope scope;
        public Dictionary<string, int> stats;
    }
}
