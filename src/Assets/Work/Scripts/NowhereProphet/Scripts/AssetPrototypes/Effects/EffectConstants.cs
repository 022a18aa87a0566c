/*
 * Effect helpers: comparison operators, where Equal is an alias of EqualTo, an interface for
 * effect sources that supplies a token, a target definition and a damage modifier, and And/Or list
 * combining.
 */
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public enum CompareMethod
    {
        EqualTo = 0,
        Equal = EqualTo,
        GreaterThan = 1,
        LessThan = 2,
        GreaterOrEqualTo = 3,
        LessOrEqualTo = 4
    }

    public interface IEffectSource
    {
        BoardToken GetBoardToken();

        TargetDefinition GetTargetDefinition();

        int GetDamageModifier();
    }

    public enum ListCompareMethod
    {
        And = 0,
        Or = 1
    }
}
