/*
 * Queues a convoy stat change from the effect source, sized by a level-based quantity or by a
 * fixed value, and optionally increased by the saved effect value.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConvoyStatChange : EffectCommand
    {
        [Tooltip("This stat change will be gained when this object is destroyed")]
        public ConvoyStat stat;

        public int value;
        public RewardQuantity quantity;

        public bool addTempValue;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            // Simulated conflict copies are skipped.
            if (data.isSimCopy)
                return;

            int addition;

            // A nonzero quantity takes priority over value and looks up the mindset amount for the
            // trigger level.
            if (quantity != 0)
                addition = Config.GetCacheMindsetValue(data.TriggerData.level, quantity);
            else
                addition = value;

            if (addTempValue)
            {
                // Example: value 2 with saved value 3 gives 5; a saved value of -2 gives 0, and
                // nothing is queued.
                addition = addition + data.savedEffectValue;
            }

            if (addition == 0)
                return;

            ConvoyStatChange change = new ConvoyStatChange(stat, addition);
            commands.Add(new ActionConvoyStatChange(change, source.GetBoardToken()));
        }
    }
}
