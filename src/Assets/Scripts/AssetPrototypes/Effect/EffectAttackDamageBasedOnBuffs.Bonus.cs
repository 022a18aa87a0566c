/*
 * Gives a champion damagePerBuff for each of its buffs that buffFilter matches, or for every buff
 * when there is no filter, capped by maxBonus when maxBonus is positive. For example, 4 matching
 * buffs at 2 each give 8, cut to 5 by a maxBonus of 5. Tokens that are not buffable give 0.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public partial class EffectAttackDamageBasedOnBuffs
    {
        private int GetBonusFromChampion(BoardToken champion)
        {
            var buffable = champion as IBoardTokenBuffable;
            if (buffable == null)
                return 0;

            var sum = 0;
            var buffs = buffable.GetBuffs();
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffFilter == null || buffFilter.MatchesBuff(buffs[i]))
                    sum += damagePerBuff;
            }

            if (maxBonus > 0)
                sum = Mathf.Min(sum, maxBonus);
            return sum;
        }
    }
}
