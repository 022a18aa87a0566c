/*
 * A cargo item whose name, description, image and type come from a linked template asset, while
 * value, level and rarity belong to the instance. Selling and sharing scale the value by perk
 * percentages read from the convoy.
 */
using System;
using UnityEngine;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class Valuable : Cargo
    {
        public enum ValuableType
        {
            Food,
            Luxury,
            Trash,
            Followers,
            Junk,
            Waste
        }

        public ValuableAssetLink linkedTemplate = new ValuableAssetLink();
        public int value;
        public int level;
        public Rarity rarity = Rarity.Common;

        public ValuableType valuableType
        {
            get { return linkedTemplate.Asset.valuableType; }
        }

        public override string GetName()
        {
            return linkedTemplate.Asset.valuableName;
        }

        public override string GetDescription()
        {
            return linkedTemplate.Asset.flavorText;
        }

        public override int GetValue()
        {
            return value;
        }

        // Trashing a valuable pays nothing (ConvoyHolder.TrashCargo pays for equipment only).
        public override int GetTrashValue()
        {
            return 0;
        }

        public override int GetSellValue()
        {
            // Trash and Luxury get their perk bonus; every other type sells for its plain value.
            switch (valuableType)
            {
                case ValuableType.Trash:
                    return AddPerkPercentage(value, Config.perkRewardsTrashSell);
                case ValuableType.Luxury:
                    return AddPerkPercentage(value, Config.perkRewardsLuxurySell);
            }

            return value;
        }

        public int GetShareValue()
        {
            // When shared, Luxury yields its value plus a perk bonus and Food yields its plain
            // value; every other type yields 0.
            switch (valuableType)
            {
                case ValuableType.Luxury:
                    return AddPerkPercentage(value, Config.perkLuxuryShareEffect);
                case ValuableType.Food:
                    return value;
            }

            return 0;
        }

        private int AddPerkPercentage(int baseValue, string perkName)
        {
            // Example: value 50 with a perk value of 20 gives 50 + 10 = 60.
            return baseValue + Mathf.RoundToInt(baseValue * ConvoyHolder.Instance.GetPerkValue(perkName) / 100f);
        }

        public override Sprite GetImage()
        {
            return linkedTemplate.Asset.image;
        }

        public override int GetSortPrio()
        {
            // Groups by type in steps of 100; within a group, a higher rarity value lowers the
            // number.
            return (int)valuableType * 100 - RarityHelper.GetRarityValue(rarity);
        }

        public override bool RelinkAsset()
        {
            return linkedTemplate.RelinkAsset();
        }
    }
}
