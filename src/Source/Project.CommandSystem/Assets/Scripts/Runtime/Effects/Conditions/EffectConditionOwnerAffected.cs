/*
 * Passes when two selected tokens are the same. GetSourceToken picks a token tied to the effect
 * source, GetTargetToken picks a token from the last change set or the selected target, and
 * OnCheck compares them with ==. Both helpers are protected, so a subclass can reuse the same
 * selection and compare the tokens differently.
 */
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionOwnerAffected : EffectCondition
    {
        public enum TargetToken
        {
            LastActor,
            LastTarget,
            LastOwner,
            SelectedTarget,
        }

        public enum SourceToken
        {
            SourceLeader,
            SourceToken,
            SourceBuffOwner
        }

        /// <summary>
        /// The defaults check whether the last change's target is the effect source's own token.
        /// </summary>
        public TargetToken targetSelection = TargetToken.LastTarget;
        public SourceToken sourceSelection = SourceToken.SourceToken;

        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            BoardToken sourceToken = GetSourceToken(data, owner, source, target);
            BoardToken targetToken = GetTargetToken(data, owner, source, target);
            
            // Compares the chosen tokens themselves with ==, not their sides.
            return targetToken == sourceToken;
        }

        protected BoardToken GetSourceToken(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            switch (sourceSelection)
            {
                case SourceToken.SourceLeader:
                    return owner;
                case SourceToken.SourceBuffOwner:
                    // A buff is replaced by the token whose UID it records as its owner, found
                    // through data.GetTokenByUID; any other source stands for itself.
                    if (source.GetBoardToken() is BoardBuff buff)
                    {
                        return data.GetTokenByUID(buff.ownerUID);
                    }
                    else
                        return source.GetBoardToken();
                default:
                    return source.GetBoardToken();                    
            }
        }
        
        protected BoardToken GetTargetToken(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            switch (targetSelection)
            {
                case TargetToken.LastActor:
                    return data.LastChangeSet.lastActor;
                case TargetToken.LastTarget:
                    return data.LastChangeSet.lastTarget;
                case TargetToken.LastOwner:
                    return data.LastChangeSet.lastOwner;
                case TargetToken.SelectedTarget:
                    return target;
                // Any other value behaves like SelectedTarget.
                default:
                    return target;
            }
        }
    }
}
