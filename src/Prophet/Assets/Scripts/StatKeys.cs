/*
 * Builds stat name strings: a card's asset name, or a fixed prefix followed by the faction's
 * string form.
 */
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet{
    public static class StatKeys{
        public static string GetCardKey(Card card){
            return card.name;
        }

        public static string GetCardFactionPlayed(Faction faction){
            return "CardFactionPlayed_" + faction;
        }
    }
}
