/*
 * Maps rarities to ranks from 1 (Common) to 5 (Impossible) for ordering and filter indexing; any
 * other value ranks 0, below Common.
 */
namespace NowhereProphet
{
    public static class RarityHelper
    {
        public static int GetRarityValue(Rarity rarity)
        {
            switch (rarity)
            {
                case Rarity.Common:
                    return 1;
                case Rarity.Rare:
                    return 2;
                case Rarity.Legendary:
                    return 3;
                case Rarity.Mythic:
                    return 4;
                case Rarity.Impossible:
                    return 5;
                default:
                    return 0;
            }
        }

        public static bool IsRarityGreater(Rarity rarity, Rarity other)
        {
            // The comparison is strict, so equal rarities give false; Rare against Rare is 2 > 2.
            return GetRarityValue(rarity) > GetRarityValue(other);
        }
    }
}
