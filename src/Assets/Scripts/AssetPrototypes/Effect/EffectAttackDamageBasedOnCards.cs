/*
 * Adds damagePerCard to the base attack damage for each matching card in a leader's hand, for the
 * target's side, the attacker, or both. The side overload looks up that side's leader, so a
 * follower target counts its leader's hand.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackDamageBasedOnCards : EffectAttack
    {
        public bool useAttacker = false;
        public bool useTarget = true;
        public DeckType deckType = DeckType.Leader;
        public int damagePerCard = 2;

        protected override int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            var damage = base.GetDamage(data, owner, target, source);

            if (useTarget)
                damage += GetBonusFromChampion(data, target.ownerSide);

            if (useAttacker)
                damage += GetBonusFromChampion(data, owner);

            return damage;
        }

        private int GetBonusFromChampion(ConflictData data, int side)
        {
            return GetBonusFromChampion(data, data.GetLeader(side));
        }

        private int GetBonusFromChampion(ConflictData data, Leader leader)
        {
            // A side with no leader adds nothing.
            if (leader == null)
                return 0;

            var sum = 0;
            // Every hand card is fetched and filtered below, so deckType Both counts all of them.
            var cards = data.GetHandCards(DeckType.Both, leader.ownerSide);
            for (int i = 0; i < cards.Count; i++)
            {
                // Example: 3 leader-deck and 2 other cards with deckType Leader and damagePerCard
                // 2 give 6; deckType Both gives 10.
                if (deckType == DeckType.Both || cards[i].deckType == deckType)
                    sum += damagePerCard;
            }

            return sum;
        }
    }
}
