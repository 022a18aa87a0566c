/*
 * Picks random values from all members of the Faction enum, one at a time or several at once; the
 * last overload passes a caller-supplied System.Random through to the pick.
 */
using System;

namespace NowhereProphet
{
    internal static class FactionMethods
    {
        public static Faction GetRandomFaction()
        {
            return ((Faction[])Enum.GetValues(typeof(Faction))).GetRandom();
        }

        public static Faction[] GetRandomFaction(int numPicks)
        {
            return ((Faction[])Enum.GetValues(typeof(Faction))).GetRandomPicks(numPicks);
        }

        public static Faction[] GetRandomFaction(int numPicks, System.Random rnd)
        {
            return ((Faction[])Enum.GetValues(typeof(Faction))).GetRandomPicks(numPicks, rnd);
        }
    }
}
