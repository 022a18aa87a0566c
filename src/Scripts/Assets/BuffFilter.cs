/*
 * Decides whether a board buff passes a configurable test. Duration bounds are checked first and
 * reject outright. The buff then matches if it is the configured asset, or if its positive or
 * negative polarity is enabled.
 */
using System;
using UnityEngine;
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes
{
    [Serializable]
    public class BuffFilter
    {
        public Buff isBuff;
        public bool isPositive;
        public bool isNegative = true;
        public int minDuration;
        public int maxDuration;

        public bool MatchesBuff(BoardBuff buff)
        {
            // A bound of zero means no limit; for example, minDuration 2 rejects a buff with
            // duration 1.
            if (minDuration != 0 && buff.duration < minDuration)
                return false;
            if (maxDuration != 0 && buff.duration > maxDuration)
                return false;
            // A buff that is not the configured asset is not rejected here; it still goes through
            // the polarity checks below.
            if (isBuff != null && isBuff == buff.buffLink.Asset)
                return true;
            if (isPositive && buff.IsPositive)
                return true;
            if (isNegative && !buff.IsPositive)
                return true;
            return false;
        }
    }
}
