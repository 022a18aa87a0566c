using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    // One entry of an effect list on cards, buffs and powers: a command (EffectCommand), a condition (EffectCondition) or a control word (EffectControl)
    public abstract class Effect : ScriptableObject
    {
    }
}
