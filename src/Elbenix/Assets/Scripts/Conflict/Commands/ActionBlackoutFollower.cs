using System;

namespace NowhereProphet.Conflict.Commands
{
    /// <summary>
    /// Resets a follower to its base stats and strips its buffs and keywords.
    /// </summary>
    public class ActionBlackoutFollower : Command, ITriggerResponderCommand
    {
        BoardToken source;
        BoardFollower target;

        public ActionBlackoutFollower(BoardToken source, BoardFollower target)
        {
            this.source = source;
            this.target = target;
        }

        public override bool CanBeExecuted(ConflictData data)
        {
            if (target == null || !target.IsAlive())
                return false;
            //can blackout if unit has had modifications to base stats (even she already has blackout, something may have changed since)
            //check both attack and health for now
            if (target.Attack != target.startAttack)
                return true;
            // The first unblacked blackout is always allowed; a repeat blackout also needs changed
            // stats or a remaining special ability.
            if (target.MaxHealth != target.startHealth)
                return true;
            if (target.isBlackedOut)
            {
                //if stats match, check for any blackoutable statuses
                //can blackout still if unit has buffs or has triggers (not valkyrie heir)
                //NOTE: unit may never be blackedout if it has no buffs AND stats are matching baseline
                return target.HasSpecialAbility();
            }
            // A unit not yet blacked out can always be blacked out.
            return true;
        }

        protected override void ChangeState(ConflictData data, CommandList commands)
        {
            // The flag is set at once, while stat, buff and keyword resets run later as interrupt
            // commands.
            target.isBlackedOut = true;
            //when unit is blacked out, we can clear keywords and buffs as well.
            for (int i = 0; i < target.boardBuffs.Count; i++)
            {
                // Removal happens in the queued commands, so the list is unchanged while this loop
                // runs.
                commands.AddInterruptCommand(new ActionRemoveBuff(target, target.boardBuffs[i]));
            }
            if (target.Attack != target.startAttack)
            {
                commands.AddInterruptCommand(new ActionChangeAttack(target, target.startAttack, true));
            }
            if (target.MaxHealth != target.startHealth)
            {
                commands.AddInterruptCommand(new ActionChangeMaxHealth(source, target, target.startHealth, true, false));
            }
            // Afterwards only plain followers can attack and move; constructs and obstacles
            // cannot.
            target.canAttack = target.IsUnitType(UnitType.Followers);
            target.canMove = target.canAttack;
            if (target.HasAnyKeyword())
            {
                Keywords keyword;
                foreach (var keywordItem in Enum.GetValues(typeof(Keywords)))
                {
                    keyword = (Keywords)keywordItem;
                    if (target.HasKeyword(keyword))
                    {
                        commands.AddInterruptCommand(new ActionSetKeyword(target, keyword, false));
                    }
                }
            }
        }

        protected override void ChangeView(ConflictData data)
        {
            target.view.UpdateKeywordIcons();
        }

        public TriggerEventType GetTriggerEventType()
        {
            return TriggerEventType.OnBlackoutUnit;
        }

        public CommandChangeSet GetCommandChangeSet()
        {
            return new CommandChangeSet(null, null, null, null, null) { lastOwner = null, lastActor = source, lastTarget = target, lastCard = null, lastChangedDelta = null };
        }
    }
}
