/*
 * Compares a number, either the last change's delta or the saved effect value, against the
 * configured delta using checkTypeDelta.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionValue : EffectCondition
    {
        public enum NumberSource
        {
            LastChangedDelta,
            SavedValue
        }

        public NumberSource numberSource;
        /// <summary>
        /// The threshold the number is compared with, not itself an amount of change.
        /// </summary>
        public int delta;
        public CompareMethod checkTypeDelta;

        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            int number = 0;

            switch (numberSource)
            {
                case NumberSource.LastChangedDelta:
                    // A missing change set or delta leaves the number at 0, and the comparison
                    // still runs.
                    if (data.LastChangeSet != null && data.LastChangeSet.lastChangedDelta != null)
                        number = data.LastChangeSet.lastChangedDelta.Value;
                    break;
                case NumberSource.SavedValue:
                    number = data.savedEffectValue;
                    break;
            }

            return CompareHelper.Compare(number, delta, checkTypeDelta);
        }
    }
}
