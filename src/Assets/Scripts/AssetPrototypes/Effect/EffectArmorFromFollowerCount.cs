/*
 * Changes a leader target's armor by the number of followers on its own side, the opposing side,
 * or both, and passes setTo through to the armor command.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectArmorFromFollowerCount : EffectShowImpactFX
    {
        public bool targetSide;
        public bool opposingSide;
        public bool setTo;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            // The impact effect runs before the leader check, so it still shows for a non-leader
            // target that then gets no armor.
            base.DoEffect(data, owner, target, source, commands);

            if (!(target is Leader target_leader))
                return;

            int count = 0;

            if (targetSide)
            {
                count += data.GetAllFollowersByOwner(target_leader.ownerSide).Count;
            }

            if (opposingSide)
            {
                count += data.GetAllFollowersByOwner(data.GetOpposingSide(target_leader.ownerSide)).Count;
            }

            // Example: 3 own and 2 opposing followers with both flags on give 5; with both flags
            // off the count stays 0 and a command with 0 is still queued.
            commands.Add(new ActionChangeArmor(target_leader, count, setTo));
        }
    }
}
