/*
 * Command that builds a BoardBuff from a Buff and a duration, adds it to a target through
 * ConflictData, queues any extra commands the buff returns, and then shows it. As a
 * responder-modifying command, it asks the trigger system to register the new buff and reports the
 * OnAddBuff event type. The created buff exists only after ChangeState has run, so GetResponder
 * and ChangeView depend on that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Conflict.Commands
{
    public class ActionAddBuff : TimedCommand, IModifyResponderCommand, ITriggerResponderCommand
    {
        IBoardTokenBuffable target;
        Buff buff;
        int duration;
        BoardBuff addedBuff;

        public ActionAddBuff(IBoardTokenBuffable target, Buff buff, int duration)
        {
            this.target = target;
            this.buff = buff;
            this.duration = duration;
        }

        public override bool CanBeExecuted(ConflictData data)
        {
            // Relies on the target's CanAddBuff; for a BoardFollower this means it is alive.
            return target != null && target.CanAddBuff();
        }

        protected override void ChangeState(ConflictData data, CommandList commands)
        {
            // Kept in a field so ChangeView, GetResponder and the trigger registration all see the
            // same instance.
            addedBuff = new BoardBuff(buff, duration);
            data.AddBuff(addedBuff, target);
            List<Command> extraCommands = buff.GetAddBuffCommands(data, target.GetBoardToken(), addedBuff);
            if(extraCommands != null)
            {
                commands.AddCommands(extraCommands);
            }
        }

        protected override void ChangeView(ConflictData data)
        {
            if (target == null)
                return;
            target.AddBuffView(addedBuff);
            // The buff's own view object is attached to the command's FX only when the buff has
            // one.
            if(addedBuff.view != null)
                AttachToFX(addedBuff.view.gameObject);
        }

        public ICommandResponder GetResponder()
        {
            return addedBuff;
        }

        public TriggerCaller.Action GetModifyResponderAction()
        {
            return TriggerCaller.Action.Register;
        }

        public TriggerEventType GetTriggerEventType()
        {
            return TriggerEventType.OnAddBuff;
        }

        public CommandChangeSet GetCommandChangeSet()
        {
            // The change set names only the target token, leaving the other slots null.
            BoardToken token = target.GetBoardToken();
            return new CommandChangeSet(null, null, token, null, null);
        }
    }
}
