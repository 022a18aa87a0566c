/*
 * Base classes for effects that emit commands. DoEffect appends its commands to the list it is
 * given rather than returning them. The targeted variant adds serialized settings for choosing a
 * target, using the source's pattern and filter, and excluding the original target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public abstract class EffectCommand : Effect
    {
        public abstract void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands);
    }

    public abstract class EffectCommandTargeted : EffectCommand
    {
        public enum TargetSelection
        {
            UseTarget,
            UseSelf,
            UseLastActor,
            UseLastTarget,
            UseLastCard,
            PickRandom,
            FirstSavedTarget
        }

        [FormerlySerializedAs("targetSelectionNew")] public TargetSelection targetSelection;
        public bool useSourcePatternAndFilter;
        public bool excludeOriginalTarget;
        public TargetPattern targetPattern;
        public TargetFilterList patternFilter;
    }
}
