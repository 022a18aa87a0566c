/*
 * Picks between a basic and an improved card by level. The improved card is used once sourceLevel
 * reaches atLevel, with an extra Hard-difficulty rule for thresholds of 100 or more.
 */
using System;

namespace NowhereProphet.AssetPrototypes
{
    [Serializable]
    public class CardSourcePair
    {
        public Card basic;
        public Card improved;
        public float atLevel = -1;

        public Card GetCardForLevel(int sourceLevel, Difficulty difficulty = Difficulty.Normal)
        {
            // For example, atLevel 102 on Hard with sourceLevel 2 gives 102 >= 102, so improved;
            // on Normal it stays basic. A non-positive atLevel returns basic.
            if (atLevel > 0 && (sourceLevel >= atLevel || (difficulty == Difficulty.Hard && atLevel >= 100 && sourceLevel + 100 >= atLevel)))
                return improved;
            return basic;
        }
    }
}
