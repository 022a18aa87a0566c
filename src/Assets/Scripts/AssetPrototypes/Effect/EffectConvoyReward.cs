/*
 * Builds a reward card from the configured reward at the trigger's level and adds it, marked as
 * saved, to the conflict rewards. No command is queued.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.Travel;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConvoyReward : EffectCommand
    {
        [Tooltip("This reward will be gained when this object is destroyed")]
        public GameEventReward reward;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            // Simulated copies of the conflict skip this, because the reward is written straight
            // into the data instead of being queued.
            if (data.isSimCopy)
                return;

            RewardCard card = Factory<RewardFactory>.Instance.BuildDefinedRewardCard(reward, data.TriggerData.level);
            // If the factory returns no card, nothing is added.
            if (card != null)
            {
                card.isSaved = true;
                data.ConflictRewards.Add(card);
            }
        }
    }
}
