/*
 * Carries only an OperationType value and adds no behavior of its own.
 */
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectControl : Effect
    {
        public enum OperationType
        {
            If,
            And,
            Or,
            ElseIf,
            Else,
            End
        }

        /// <summary>
        /// The control keyword this entry stands for.
        /// </summary>
        public OperationType operationType;
    }
}
