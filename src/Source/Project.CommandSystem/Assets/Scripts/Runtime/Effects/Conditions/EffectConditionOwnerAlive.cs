/*
 * Passes while the effect source's board token, read as an IBoardTokenDamageable, reports IsAlive.
 */
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionOwnerAlive : EffectCondition
    {
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            var sourceToken = source.GetBoardToken();
            var damageable  = sourceToken as IBoardTokenDamageable;
            return damageable.IsAlive();
        }
    }
}
