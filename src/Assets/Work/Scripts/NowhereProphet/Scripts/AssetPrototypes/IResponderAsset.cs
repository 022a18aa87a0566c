/*
 * Contract for assets that list the trigger events they respond to and build the Commands that
 * answer one event, given conflict data, owner, source and target.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes
{
    public interface IResponderAsset
    {
        TriggerEvent[] GetTriggerEvents();

        List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target);
    }
}
