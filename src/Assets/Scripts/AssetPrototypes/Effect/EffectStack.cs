/*
 * Walks a list of effects once and returns the commands they produce, keeping the current Block
 * and a stack of the enclosing ones. If and ElseIf open a condition list whose results are joined
 * with And or Or and decide whether the branch runs. Else and End switch or close branches, and a
 * block nested in an inactive one never runs. Active command effects append to one shared list;
 * targeted ones run once per target from GetTargets, which picks a main target and may widen it by
 * a pattern.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects
{
    // Runs a list of effects into commands. Control words build blocks:
    //   If <conditions> ... ElseIf <conditions> ... Else ... End
    // where conditions are joined by And / Or (evaluated left to right). A condition outside
    // of an If gates the rest of its block.
    public static class EffectStack
    {
        /// <summary>
        /// parentActive records whether the enclosing block was running. branchTaken records that
        /// one branch already ran, so a later ElseIf or Else stays off. active decides whether
        /// effects run right now.
        /// </summary>
        private class Block
        {
            public bool parentActive;
            public bool branchTaken;
            public bool active;
        }

        public static List<Command> EvaluateEffectStack(ConflictData data, List<Effect> effects, Leader owner, IEffectSource source, BoardToken target)
        {
            List<Command> commands = new List<Command>();
            if (effects == null) return commands;

            Stack<Block> blocks = new Stack<Block>();
            // The root block starts fully on. Because its branchTaken is true, a stray ElseIf or
            // Else outside any If turns the rest of the list off, and End with an empty stack
            // cannot undo that.
            Block current = new Block { parentActive = true, branchTaken = true, active = true };

            // collecting is true inside the condition list of an If or ElseIf. collected holds the
            // running result, and joinWith holds how the next condition is joined.
            bool collecting = false;
            bool collected = false;
            EffectControl.OperationType joinWith = EffectControl.OperationType.And;

            for (int i = 0; i < effects.Count; i++)
            {
                Effect effect = effects[i];
                if (effect == null) continue;

                EffectControl control = effect as EffectControl;
                EffectCondition condition = effect as EffectCondition;

                // The condition list ends at the first effect that is neither a condition nor an
                // And or Or control. The branch then runs only if it was active and the joined
                // result is true.
                if (collecting && condition == null && (control == null || (control.operationType != EffectControl.OperationType.And && control.operationType != EffectControl.OperationType.Or)))
                {
                    // Conditions of an If / ElseIf are complete
                    collecting = false;
                    // Conditions join strictly left to right with no precedence: A And B Or C
                    // means (A and B) or C. For example, If A Or B with A false and B true leaves
                    // collected true, so the branch runs.
                    current.active = current.active && collected;
                    if (current.active) current.branchTaken = true;
                }

                if (control != null)
                {
                    switch (control.operationType)
                    {
                        case EffectControl.OperationType.If:
                            blocks.Push(current);
                            // The new block inherits its parent's state. Under an inactive parent
                            // its conditions are skipped and none of its branches can turn on.
                            current = new Block { parentActive = current.active, branchTaken = false, active = current.active };
                            StartCollecting(ref collecting, ref collected, ref joinWith);
                            break;
                        case EffectControl.OperationType.ElseIf:
                            // Once a branch has run, active is already false here, so the ElseIf's
                            // conditions are never even checked.
                            current.active = current.parentActive && !current.branchTaken;
                            StartCollecting(ref collecting, ref collected, ref joinWith);
                            break;
                        case EffectControl.OperationType.Else:
                            current.active = current.parentActive && !current.branchTaken;
                            // Marking the branch as taken keeps any later ElseIf or Else in the
                            // same block off.
                            current.branchTaken = true;
                            break;
                        case EffectControl.OperationType.End:
                            // An End with nothing to close is ignored, and the current block
                            // continues.
                            if (blocks.Count > 0) current = blocks.Pop();
                            break;
                        case EffectControl.OperationType.And:
                        case EffectControl.OperationType.Or:
                            // joinWith is read only while collecting, and StartCollecting resets
                            // it. An And or Or outside a condition list therefore has no effect.
                            joinWith = control.operationType;
                            break;
                    }
                    continue;
                }

                if (condition != null)
                {
                    // Conditions inside an inactive block are never checked.
                    if (!current.active) continue;
                    if (collecting)
                    {
                        // Skip checks whose outcome can not change the result
                        if (joinWith == EffectControl.OperationType.And && !collected) continue;
                        if (joinWith == EffectControl.OperationType.Or && collected) continue;
                        collected = condition.CheckCondition(data, owner, source, target);
                    }
                    else
                    {
                        // A bare condition can only switch its block off, never on, because
                        // inactive blocks skip it above. Once it fails, effects stay off until the
                        // next ElseIf, Else or End.
                        current.active = condition.CheckCondition(data, owner, source, target);
                    }
                    continue;
                }

                if (!current.active) continue;

                EffectCommandTargeted targeted = effect as EffectCommandTargeted;
                // Targeted effects run once per resolved target, so an empty target list produces
                // no commands.
                if (targeted != null)
                {
                    List<BoardToken> targets = GetTargets(data, owner, source, target, targeted);
                    for (int t = 0; t < targets.Count; t++) targeted.DoEffect(data, owner, targets[t], source, commands);
                    continue;
                }

                EffectCommand command = effect as EffectCommand;
                // Plain commands get the incoming target unchanged.
                if (command != null) command.DoEffect(data, owner, target, source, commands);
            }

            return commands;
        }

        /// <summary>
        /// collected starts true with an And join, so the first condition's result becomes the
        /// running result as is.
        /// </summary>
        private static void StartCollecting(ref bool collecting, ref bool collected, ref EffectControl.OperationType joinWith)
        {
            collecting = true;
            collected = true;
            joinWith = EffectControl.OperationType.And;
        }

        private static List<BoardToken> GetTargets(ConflictData data, Leader owner, IEffectSource source, BoardToken target, EffectCommandTargeted effect)
        {
            BoardToken sourceToken = source != null ? source.GetBoardToken() : null;
            BoardToken mainTarget = GetMainTarget(data, owner, source, target, effect.targetSelection);
            List<BoardToken> targets = new List<BoardToken>();
            if (mainTarget == null) return targets;

            // With excludeOriginalTarget, the main target is ignored in pattern results. With no
            // pattern, the list then stays empty.
            BoardToken ignoreToken = effect.excludeOriginalTarget ? mainTarget : null;
            // The source's own pattern and target definition take precedence, if the effect asks
            // for them and the source has a pattern other than None.
            if (effect.useSourcePatternAndFilter && source != null && source.GetTargetDefinition() != null && source.GetTargetDefinition().targetPattern != TargetPattern.None)
            {
                targets = data.GetPatternTargets(sourceToken, mainTarget.Pos, source.GetTargetDefinition(), ignoreToken);
            }
            else if (effect.targetPattern != TargetPattern.None)
            {
                // The effect's filter is used only when patternFilter and its filters list are
                // both non-null; otherwise the pattern is applied unfiltered.
                if (effect.patternFilter != null && effect.patternFilter.filters != null) targets = data.GetPatternTargets(sourceToken, mainTarget.Pos, effect.targetPattern, effect.patternFilter, ignoreToken);
                else targets = data.GetPatternTargets(mainTarget.Pos, effect.targetPattern, ignoreToken);
            }
            else if (ignoreToken == null)
            {
                targets.Add(mainTarget);
            }

            // Null entries are dropped from the pattern results before return.
            targets.RemoveAll(t => t == null);
            return targets;
        }

        private static BoardToken GetMainTarget(ConflictData data, Leader owner, IEffectSource source, BoardToken target, EffectCommandTargeted.TargetSelection selection)
        {
            switch (selection)
            {
                case EffectCommandTargeted.TargetSelection.UseSelf:
                    // UseSelf falls back to the owner only when there is no source at all.
                    return source != null ? source.GetBoardToken() : owner;
                case EffectCommandTargeted.TargetSelection.UseLastActor:
                    return data.LastChangeSet != null ? data.LastChangeSet.lastActor : null;
                case EffectCommandTargeted.TargetSelection.UseLastTarget:
                    return data.LastChangeSet != null ? data.LastChangeSet.lastTarget : null;
                case EffectCommandTargeted.TargetSelection.UseLastCard:
                    return data.LastChangeSet != null ? data.LastChangeSet.lastCard : null;
                case EffectCommandTargeted.TargetSelection.FirstSavedTarget:
                    return data.savedEffectTarget;
                case EffectCommandTargeted.TargetSelection.PickRandom:
                    return PickRandomTarget(data, source);
                default:
                    // Any other selection uses the target passed in.
                    return target;
            }
        }

        // A random legal target of the source's own target definition
        private static BoardToken PickRandomTarget(ConflictData data, IEffectSource source)
        {
            if (source == null || source.GetTargetDefinition() == null) return null;
            // The candidates are those of the source's own token and target definition. An empty
            // list gives null.
            ViewTargetInfo info = data.GetTargetInfo(data, source.GetBoardToken(), source.GetTargetDefinition(), false);
            if (info.targetList.Count == 0) return null;
            // The random index comes from the conflict's rnd and is always below the candidate
            // count.
            return info.targetList[data.rnd.Next(info.targetList.Count)];
        }
    }
}
