/*
 * Turns EquipmentTemplate assets loaded from Resources into Equipment instances, either chosen at
 * random by type, rarity and level or looked up by name. Every random overload funnels into the
 * four-argument GetRandomEquipment. That method filters the templates, steps the rarity down until
 * something matches, picks one uniformly and hands it to BuildItemFromTemplate. Building puts the
 * level onto a fresh item with a random hue, then links one card, the template's buffs and its
 * power, each only when the template defines them. Init must run first, because it registers the
 * singleton and fills the template array that every lookup reads.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NowhereProphet
{
    public class EquipmentFactory : Factory<EquipmentFactory>
    {
        public override void Init()
        {
            SetSingleton(this);

            //load all the assets
            equipmentTemplates = Resources.LoadAll<EquipmentTemplate>("EquipmentTemplates/");
        }

        /// <summary>
        /// Filled only by Init from the "EquipmentTemplates/" Resources folder, so it is null until
        /// Init has run.
        /// </summary>
        private EquipmentTemplate[] equipmentTemplates;

        //Random Generation
        public Equipment GetRandomEquipment(int level = 1)
        {
            return GetRandomEquipment(Equipment.ItemType.Any, Config.GetRandomRarity(level), level);
        }

        public Equipment GetRandomEquipment(Rarity rarity, int level = 1)
        {
            return GetRandomEquipment(Equipment.ItemType.Any, rarity, level);
        }

        public Equipment GetRandomEquipment(Equipment.ItemType type, int level = 1)
        {
            return GetRandomEquipment(type, Config.GetRandomRarity(level), level);
        }

        public Equipment GetRandomEquipment(Equipment.ItemType type, Rarity rarity, int level = 1)
        {
            List<EquipmentTemplate> possibleTemplates = GetLegalEquipmentTemplates(type, rarity, level);

            //Until we find a rarity that matches, just dimish it.
            while (possibleTemplates.Count == 0)
            {
                if (rarity == Rarity.Legendary)
                {
                    rarity = Rarity.Rare;
                }
                else if (rarity == Rarity.Rare)
                {
                    rarity = Rarity.Common;
                }
                else
                {
                    // Any rarity other than Legendary or Rare lands here when nothing matches, so
                    // a Common request that finds nothing returns null without trying another
                    // rarity.
                    Debug.LogWarning("Looking for Equipment (" + type + ", Level " + level + ") but nothing up to Common is present in EquipmentFactory.");
                    return null;
                }
                possibleTemplates = GetLegalEquipmentTemplates(type, rarity, level);
            }

            // The integer overload of Random.Range excludes its maximum, so each index from 0 to
            // Count-1 is equally likely.
            EquipmentTemplate selectedTemplate = possibleTemplates[UnityEngine.Random.Range(0, possibleTemplates.Count)];

            return BuildItemFromTemplate(selectedTemplate, level);
        }

        /// <summary>
        /// Both branches require an exact rarity match and CanDropOnLevel; only the Any type skips
        /// the type filter.
        /// </summary>
        private List<EquipmentTemplate> GetLegalEquipmentTemplates(Equipment.ItemType type, Rarity rarity, int level = 1)
        {
            if (type == Equipment.ItemType.Any)
            {
                return equipmentTemplates.Where(t => t.rarity == rarity && t.CanDropOnLevel(level)).ToList();
            }

            return equipmentTemplates.Where(t => t.type == type && t.rarity == rarity && t.CanDropOnLevel(level)).ToList();
        }

        /// <summary>
        /// The first template whose asset name matches exactly is built. The level defaults to 0
        /// here, unlike the random overloads, which default to 1.
        /// </summary>
        public Equipment GetEquipmentByName(string name, int level = 0)
        {
            for (int i = 0; i < equipmentTemplates.Length; i++)
            {
                if (equipmentTemplates[i].name == name)
                {
                    return BuildItemFromTemplate(equipmentTemplates[i], level);
                }
            }

            Debug.LogWarning("Looking for Equipment " + name + ", but not present in EquipmentFactory.");
            return null;
        }

        /// <summary>
        /// Random.value is below 0.5 about half the time, giving Tool and Gear even odds.
        /// </summary>
        private Equipment.ItemType GetRandomItemType()
        {
            //Tool:Gear = 50:50
            if (UnityEngine.Random.value < 0.5f)
            {
                return Equipment.ItemType.Tool;
            }

            return Equipment.ItemType.Gear;
        }

        public Equipment BuildItemFromTemplate(EquipmentTemplate template, int baseLevel)
        {
            if (template == null)
            {
                return null;
            }

            Equipment item = new Equipment();
            item.linkedTemplate = new EquipmentAssetLink(template);
            item.hueShift = UnityEngine.Random.value;
            // The item keeps the full requested level, while the buffs and the power below receive
            // only the levels above the template's minLevel.
            item.level = baseLevel;

            if (template.HasConflictCards())
            {
                InitCards(template, item, baseLevel);
            }

            if (template.gearBuffEffects != null && template.gearBuffEffects.Length > 0)
            {
                // The offset is clamped at zero. A baseLevel of 5 with minLevel 3 passes 2, and a
                // baseLevel of 1 with minLevel 3 passes 0.
                InitBuffs(template, item, Mathf.Max(0, baseLevel - template.minLevel));
            }

            if (template.gearPowerEffect != null && template.gearPowerEffect.HasPower())
            {
                InitPower(template, item, Mathf.Max(0, baseLevel - template.minLevel));
            }

            return item;
        }

        /// <summary>
        /// Collects the card each source yields for this level at Difficulty.Normal, skipping
        /// nulls, and links exactly one of them chosen at random. If no source yields a card, the
        /// item is left without cards.
        /// </summary>
        public void InitCards(EquipmentTemplate template, Equipment item, int level)
        {
            // Make a list of valid cards using level.
            List<Card> validCards = new List<Card>(template.gearCardSources.Length);
            for (int i = 0; i < template.gearCardSources.Length; i++)
            {
                CardSourcePair pair = template.gearCardSources[i];
                Card card = pair.GetCardForLevel(level, Difficulty.Normal);
                if (card != null)
                {
                    validCards.Add(card);
                }
            }

            if (validCards.Count > 0)
            {
                item.LinkToCards(new List<Card> { validCards.GetRandom() });
                item.SortCards();
            }
        }

        private void InitBuffs(EquipmentTemplate template, Equipment item, int levelsOverMin)
        {
            for (int i = 0; i < template.gearBuffEffects.Length; i++)
            {
                if (template.gearBuffEffects[i] != null &&
                    template.gearBuffEffects[i].HasBuff())
                {
                    item.LinkBuff(template.gearBuffEffects[i].buff,
                                  template.gearBuffEffects[i].GetDurationForLevel(levelsOverMin));
                }
            }
        }

        private void InitPower(EquipmentTemplate template, Equipment item, int levelsOverMin)
        {
            item.LinkPower(template.gearPowerEffect, levelsOverMin);
        }

        /// <summary>
        /// Makes a weighted index pick. With weights [1, 3] the total is 4 and randomPoint falls in
        /// [0, 4). A point below 1 gives index 0; otherwise 1 is subtracted and a remainder below 3
        /// gives index 1.
        /// </summary>
        private int PickChance(float[] probabilities)
        {
            float total = 0;

            for (int i = 0; i < probabilities.Length; i++)
            {
                total += probabilities[i];
            }

            float randomPoint = UnityEngine.Random.value * total;

            for (int i = 0; i < probabilities.Length; i++)
            {
                if (randomPoint < probabilities[i])
                {
                    return i;
                }
                else
                {
                    randomPoint -= probabilities[i];
                }
            }
            // Reached only when float rounding leaves randomPoint at the end of the range, or when
            // the array is empty, which returns -1.
            return (probabilities.Length - 1);
        }
    }
}
