/*
 * Builds reward cards and convoy stat changes for shops, event text nodes and conflicts, scaled by
 * level, rarity and the convoy's difficulty. The public entry points pick rarities and sources.
 * They then call layered BuildXCard overloads, which resolve a ValuableData, wrap it in a fresh
 * Valuable and fill in amounts from the Get...Amount formulas. Most builders return null when
 * nothing matching exists, and callers drop those through AddIfNotNull. Init must run first,
 * because it loads the shared valuable database and the meat entry that lookups and Beast rewards
 * rely on. Event and conflict results are then consolidated so that repeated stat-change cards and
 * repeated changes to one stat merge.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.Travel;
using Nortevik.ScriptableObjectDatabase;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NowhereProphet
{
    /// <summary>
    /// Factory class that makes Rewards for various purposes. 
    /// Also makes specific Items for Rewards if need be
    /// </summary>
    public class RewardFactory : Factory<RewardFactory>
    {
        /// <summary>
        /// Static, so it is shared by every instance; Init fills it and all GetRandomValuable
        /// overloads read it, so no random lookup works before Init has run.
        /// </summary>
        static ValuableDatabase valuableDatabase;


        /// <summary>
        /// Looked up by name once in Init, so every Beast conflict food card uses this one entry
        /// instead of a random food valuable.
        /// </summary>
        ValuableData meatValuableData;

        /// <summary>
        /// Half-width of the random spread on equipment shop prices, giving a cost factor between
        /// 0.95 and 1.05. GetValuableAmount also uses it as the per-level growth of the lower bound
        /// of non-luxury amounts.
        /// </summary>
        const float shopPriceNoise = 0.1f;
        
        /// <summary>
        /// Applied when ConvoyHolder.Difficulty is above Normal. The easy set below applies when it
        /// is below Normal, and Normal applies neither. Several of these values are also used by
        /// value outside difficulty scaling: as shop cost factors in GetShopCard and as
        /// coefficients in GetBatteryAmount and GetFollowerAmount.
        /// </summary>
        const float hardGenericLossMultiplier = 1f;
        const float hardFoodMultiplier = 0.95f;
        const float hardHopeMultiplier = 0.95f;
        const float hardTrashMultiplier = 0.85f;
        const float hardBatteryMultiplier = 0.95f;

        /// <summary>
        /// GetGenericEventLoss scales easy losses with CeilToInt, so negative losses round toward
        /// zero, while the easy gain multipliers below raise rewards.
        /// </summary>
        const float easyGenericLossMultiplier = 0.8f;
        const float easyFoodMultiplier = 1.2f;
        const float easyHopeMultiplier = 1.2f;
        const float easyTrashMultiplier = 1.1f;
        const float easyBatteryMultiplier = 1.2f;

        
        /// <summary>
        /// Registers this instance as the singleton, then loads the valuable database and resolves
        /// the meat entry. Every builder that looks up valuables depends on this having run.
        /// </summary>
        public override void Init()
        {
            SetSingleton(this);

            DatabaseFactory databaseFactory = new DatabaseFactory();
            valuableDatabase = databaseFactory.GetForGame<ValuableDatabase>(string.Empty);

            meatValuableData = valuableDatabase.GetByName("Food_Meat");
        }


        /// <summary>
        /// Several builders return null when no matching valuable or item exists; this keeps such
        /// gaps out of the result lists instead of storing null entries.
        /// </summary>
        private void AddIfNotNull(List<RewardCard> list, RewardCard item)
        {
            if(item != null)
                list.Add(item);
        }

        #region Shop
        /// <summary>
        /// Builds one card per requested type, in order. Types whose builder yields null are
        /// skipped, so the list can be shorter than rewardTypes, and an empty array gives an empty
        /// list.
        /// </summary>
        public List<RewardCard> GetShopCards(RewardType[] rewardTypes, int level, bool isMajor)
        {
            List<RewardCard> shopCards = new List<RewardCard>();

            for (int i = 0; i < rewardTypes.Length; i++)
            {
                AddIfNotNull(shopCards, GetShopCard(rewardTypes[i], level, isMajor));
            }
            return shopCards;

        }

        /// <summary>
        /// Builds a single shop card, then sets its price multiplier (costFactor) and shop-only
        /// tweaks by card kind. Only equipment in a major shop rolls from the rare equipment
        /// rarities. Everything else gets a rarity rolled from its type and level, plus a random
        /// Nature/Tech source.
        /// </summary>
        private RewardCard GetShopCard(RewardType rewardType, int level, bool isMajor)
        {
            RewardCard returnCard;
            
            if(isMajor && rewardType == RewardType.Equipment)
            {
                returnCard = BuildRewardCardForType(rewardType, Config.GetRandomEquipmentRareRarity(level), level);
            }
            else
            {
                returnCard = BuildRewardCardForType(rewardType, level);
            }

            if(returnCard != null)
            {
                if (returnCard.type == RewardCard.Type.StatChange && returnCard.statChange != null)
                {
                    // Shop stat-change cards carry twice the amount they would have elsewhere, so
                    // a 12 food card is sold as 24. These are the food and batteries cards
                    // produced by the type builders.
                    returnCard.statChange.change *= 2;
                    // Only a Hope stat change gets a rarity-based cost factor here: 0.85 for
                    // Legendary, 0.95 for Rare and 1 otherwise. Other stat-change cards keep
                    // whatever costFactor the card already had.
                    if (returnCard.statChange.stat == ConvoyStat.Hope)
                    {
                        if (returnCard.rarity == Rarity.Legendary)
                            returnCard.costFactor = hardTrashMultiplier;
                        else if (returnCard.rarity == Rarity.Rare)
                            returnCard.costFactor = hardBatteryMultiplier;
                        else
                            returnCard.costFactor = hardGenericLossMultiplier;

                    }
                }
                else if (returnCard.type == RewardCard.Type.Valuable && returnCard.valuable != null && returnCard.valuable.valuableType == Valuable.ValuableType.Luxury)
                {
                    // Luxury valuables get the same rarity discount: 0.85 for Legendary, 0.95 for
                    // Rare and 1 otherwise. Trash valuables reach the final branch and cost factor
                    // 1.
                    if (returnCard.rarity == Rarity.Legendary)
                        returnCard.costFactor = hardTrashMultiplier;
                    else if (returnCard.rarity == Rarity.Rare)
                        returnCard.costFactor = hardBatteryMultiplier;
                    else
                        returnCard.costFactor = hardGenericLossMultiplier;
                }
                else if (returnCard.type == RewardCard.Type.Equipment)
                {
                    // Random.value in [0,1] gives an offset of -0.5 to 0.5; scaled by 0.1, the
                    // factor lies between 0.95 and 1.05. A roll of 0.8 gives 1 - 0.03 = 0.97.
                    returnCard.costFactor = 1 - ((-0.5f + Random.value) * shopPriceNoise);
                }
                else if (returnCard.type == RewardCard.Type.Follower)
                {
                    returnCard.costFactor = 1;
                    // Followers bought in a shop arrive with zero wounds, whatever definitions the
                    // builder produced.
                    for (int i = 0; i < returnCard.followersDefs.Length; i++)
                    {
                        returnCard.followersDefs[i].followerWounds = 0;
                    }
                }
                else
                {
                    returnCard.costFactor = 1;
                }
            }

            return returnCard;
        }
        #endregion


        #region Events
        /// <summary>
        /// Adds everything one event text node grants or costs to the controller data, in a fixed
        /// order. That order is defined reward cards, generic rewards (as cards or direct stat
        /// changes), generic losses, then non-zero defined changes. data.rewardCards and
        /// data.statChanges must already exist, since results are appended to them. Consolidation
        /// then runs over the whole lists, so entries already present before this call are merged
        /// too, and a hope gain and a hope loss net out.
        /// </summary>
        public void GetEventResults(GameEventControllerData data, TextNodeData nodeData)
        {
            // The length check also keeps null out of AddRange, because GetDefinedEventRewardCards
            // returns null for an empty array.
            if (nodeData.DefinedRewardCards != null && nodeData.DefinedRewardCards.Length > 0)
            {
                data.rewardCards.AddRange(GetDefinedEventRewardCards(nodeData.DefinedRewardCards, data.triggerData.level));
            }

            if (nodeData.GenericRewards != null && nodeData.GenericRewards.Length > 0)
            {
                GameEventRewardGeneric nodeReward;
                for (int i = 0; i < nodeData.GenericRewards.Length; i++)
                {
                    nodeReward = nodeData.GenericRewards[i];
                    // The reward's own GeneratesCards decides whether it becomes one or more
                    // rolled cards or a single direct stat change.
                    if (nodeReward.GeneratesCards())
                    {
                        data.rewardCards.AddRange(GetGenericEventRewardCards(nodeReward, data.triggerData.level));
                    }
                    else
                    {
                        data.statChanges.Add(GetGenericEventRewardChange(nodeReward, data.triggerData.level));
                    }
                }
            }

            if(nodeData.GenericLosses != null && nodeData.GenericLosses.Length > 0)
            {
                for (int i = 0; i < nodeData.GenericLosses.Length; i++)
                {
                    data.statChanges.Add(GetGenericEventLoss(nodeData.GenericLosses[i], data.triggerData.level));
                }
            }

            if(nodeData.DefinedChanges != null && nodeData.DefinedChanges.Length > 0)
            {
                ConvoyStatChange change;
                for(int i = 0; i < nodeData.DefinedChanges.Length; i++)
                {
                    change = nodeData.DefinedChanges[i];
                    if (change.change != 0)
                        data.statChanges.Add(change);
                }
            }

            // The two lists are consolidated separately, so a food card and a food stat change are
            // never summed together.
            ConsolidateRewards(ref data.rewardCards);
            ConsolidateLosses(ref data.statChanges);
        }

        
        /// <summary>
        /// Builds one card per defined reward, using that reward's own rarity and source rules, and
        /// skips null builds. Returns null rather than an empty list for a null or empty array.
        /// </summary>
        private List<RewardCard> GetDefinedEventRewardCards(GameEventReward[] definedRewards, int eventLevel)
        {
            if (definedRewards == null || definedRewards.Length == 0)
                return null;

            List<RewardCard> returnCards = new List<RewardCard>();
            for (int i = 0; i < definedRewards.Length; i++)
            {
                AddIfNotNull(returnCards, BuildDefinedRewardCard(definedRewards[i], eventLevel));
                
            }

            return returnCards;
        }

        /// <summary>
        /// Rolls the rarities for a generic reward and builds one card per rarity. When specific
        /// valuables are set, they are used in turn by index modulo their count, so three rarities
        /// over two valuables use entries 0, 1, 0. Otherwise each card gets its own random
        /// Nature/Tech source.
        /// </summary>
        private List<RewardCard> GetGenericEventRewardCards(GameEventRewardGeneric nodeReward, int eventLevel)
        {
            List<RewardCard> returnCards = new List<RewardCard>();

            Rarity[] rarities = GetRewardRarities(nodeReward, eventLevel);
            for (int i = 0; i < rarities.Length; i++)
            {
                if (!nodeReward.HasSpecificValuables())
                {
                    AddIfNotNull(returnCards, BuildRewardCardForType(nodeReward.type, GetRandomRewardSource(), rarities[i], eventLevel));
                }
                else
                {
                    // The specific entry is routed by nodeReward.type, not by the entry's own
                    // kind.
                    AddIfNotNull(returnCards, BuildRewardCardForType(nodeReward.type, nodeReward.specificValuables[i % nodeReward.specificValuables.Length], rarities[i], eventLevel));
                }
            }

            

            return returnCards;
        }

        /// <summary>
        /// Maps a reward quantity to card rarities, one card per entry. Followers get a single card
        /// whose rarity rises with quantity, or two cards at Massive. Every other type starts with
        /// a Common card and adds rolled extras, giving 1 card for Few, 2 for Normal and Many, and
        /// 3 for Massive. The extra for Normal is rolled as if the level were 3 higher, and the
        /// first extra for Massive as if it were 5 higher.
        /// </summary>
        private Rarity[] GetRewardRarities(GameEventRewardGeneric nodeReward, int eventLevel)
        {
            if(nodeReward.type == RewardType.Followers)
            {
                switch (nodeReward.quantity)
                {
                    case RewardQuantity.Few:
                        return new Rarity[] { Rarity.Common };
                    case RewardQuantity.Normal:
                        return new Rarity[] { Rarity.Rare };
                    case RewardQuantity.Many:
                        return new Rarity[] { Rarity.Legendary };
                    case RewardQuantity.Massive:
                        return new Rarity[] { Rarity.Legendary, Config.GetRandomRewardRareRarity(nodeReward.type, eventLevel) };
                    default:
                        return new Rarity[] { Rarity.Common };
                }
            }
            else
            {
                switch (nodeReward.quantity)
                {
                    case RewardQuantity.Few:
                        return new Rarity[] { Rarity.Common };
                    case RewardQuantity.Normal:
                        return new Rarity[] { Rarity.Common, Config.GetRandomRewardRarity(nodeReward.type, 3 + eventLevel) };
                    case RewardQuantity.Many:
                        return new Rarity[] { Rarity.Common, Config.GetRandomRewardRareRarity(nodeReward.type, eventLevel) };
                    case RewardQuantity.Massive:
                        return new Rarity[] { Rarity.Common, Config.GetRandomRewardRarity(nodeReward.type, 5 + eventLevel), Config.GetRandomRewardRareRarity(nodeReward.type, eventLevel) };
                    default:
                        return new Rarity[] { Rarity.Common };
                }
            }
        }

        /// <summary>
        /// Turns a non-card generic reward into one convoy stat change. Hope is at least 2, mindset
        /// amounts ignore level, and a FollowerWounds reward is negated so that it removes wounds.
        /// Types not listed return null.
        /// </summary>
        private ConvoyStatChange GetGenericEventRewardChange(GameEventRewardGeneric nodeReward, int level)
        {
            switch (nodeReward.type)
            {
                case RewardType.Hope:
                    // For (int)quantity 2 at level 4, hope is round((10 + 4) / 2) = 7. Results
                    // below 2, such as 1, are raised to 2.
                    return new ConvoyStatChange(ConvoyStat.Hope, Mathf.Max(2,GetEventHopeRewardAmount(nodeReward.quantity, level)));
                case RewardType.Altruist:
                    return new ConvoyStatChange(ConvoyStat.Altruist, GetEventMindsetAmount(nodeReward.quantity));
                case RewardType.Believer:
                    return new ConvoyStatChange(ConvoyStat.Believer, GetEventMindsetAmount(nodeReward.quantity));
                case RewardType.Scholar:
                    return new ConvoyStatChange(ConvoyStat.Scholar, GetEventMindsetAmount(nodeReward.quantity));
                case RewardType.OperatorHealth:
                    return new ConvoyStatChange(ConvoyStat.OperatorHealth, GetEventOperatorHealthAmount(nodeReward.quantity, level));
                case RewardType.FollowerWounds:
                    return new ConvoyStatChange(ConvoyStat.FollowerWounds, -GetEventFollowerWoundAmount(nodeReward.quantity, level));
                case RewardType.FollowerBlessed:
                    return new ConvoyStatChange(ConvoyStat.FollowerBlessed, GetEventFollowerBlessAmount(nodeReward.quantity, level));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a random whole amount from half of max (rounded up) to max - 1, because the
        /// integer Random.Range excludes its upper bound. For (int)quantity 2, max is 7 and the
        /// result is 4, 5 or 6. The CeilToInt around max has no effect, since its argument is
        /// already an integer.
        /// </summary>
        private int GetEventMindsetAmount(RewardQuantity quantity)
        {
            int max = Mathf.CeilToInt(1 + (int)quantity*3);
            return UnityEngine.Random.Range(Mathf.CeilToInt(max * 0.5f), max);
        }

        /// <summary>
        /// Half of (quantity value × 5 + level), rounded. GetLossAmount also uses it, negated, for
        /// hope losses. (int)quantity 2 at level 4 gives round(14 / 2) = 7.
        /// </summary>
        private int GetEventHopeRewardAmount(RewardQuantity quantity, int level)
        {
            return Mathf.RoundToInt(((int)quantity * 5 + level)/2f);
        }


        /// <summary>
        /// Gets the signed loss for one stat and scales it by difficulty. Hard multiplies by 1, so
        /// nothing changes. Easy multiplies by 0.8 and rounds up: a negative loss moves toward
        /// zero, so -7 becomes ceil(-5.6) = -5, while a positive 2-wound loss stays ceil(1.6) = 2.
        /// </summary>
        private ConvoyStatChange GetGenericEventLoss(GameEventLossGeneric genericLoss, int eventLevel)
        {
            int lossValue = GetLossAmount(genericLoss, eventLevel);
            if (ConvoyHolder.Difficulty > DifficultyLevel.Normal)
            {
                return new ConvoyStatChange(genericLoss.stat, Mathf.RoundToInt(lossValue * hardGenericLossMultiplier));
            }
            else if (ConvoyHolder.Difficulty < DifficultyLevel.Normal)
            {
                return new ConvoyStatChange(genericLoss.stat, Mathf.CeilToInt(lossValue * easyGenericLossMultiplier));
            }
            else
            {
                return new ConvoyStatChange(genericLoss.stat, lossValue);
            }

        }

        /// <summary>
        /// Returns the raw signed change for a loss. Resource losses are negative and forced to a
        /// minimum size: Food, Batteries and Hope lose at least 5, Followers at least 1 and
        /// operator health at least 2. FollowerWounds and Days are positive, because the loss adds
        /// wounds or days. Stats not listed give 0.
        /// </summary>
        private int GetLossAmount(GameEventLossGeneric genericLoss, int level)
        {
            switch (genericLoss.stat)
            {
                case ConvoyStat.Food:
                case ConvoyStat.Batteries:
                    // Food and batteries share the food formula. (int)quantity 2 at level 3 gives
                    // -6, which is kept; (int)quantity 1 at level 2 gives -1, which is pushed to
                    // -5.
                    return Mathf.Min(-5, GetEventFoodLossAmount(genericLoss.quantity, level));
                case ConvoyStat.Hope:
                    // (int)quantity 2 at level 4 gives -7, already past the -5 floor.
                    return Mathf.Min(-5, -GetEventHopeRewardAmount(genericLoss.quantity, level));
                case ConvoyStat.Followers:
                    return Mathf.Min(-1, GetEventFollowerAmount(genericLoss.quantity, level));
                case ConvoyStat.OperatorHealth:
                    // (int)quantity 2 at level 3 gives -3; smaller results are pushed to -2.
                    return Mathf.Min(-2, -GetEventOperatorHealthAmount(genericLoss.quantity, level));
                case ConvoyStat.FollowerWounds:
                    // The wound formula is at least 1 when quantity × level is not negative, and
                    // the cap at 2 means the loss adds 1 or 2 wounds.
                    return Mathf.Min(2, GetEventFollowerWoundAmount(genericLoss.quantity, level));
                case ConvoyStat.Altruist:
                case ConvoyStat.Believer:
                case ConvoyStat.Scholar:
                    return -GetEventMindsetAmount(genericLoss.quantity);

                case ConvoyStat.Days:
                    // GetEventDayLossAmount is -(int)quantity, so negating it gives a positive day
                    // count, kept at least 1.
                    return Mathf.Max(1,-GetEventDayLossAmount(genericLoss.quantity, level));

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Grows with the square of the quantity value times the level: (int)quantity 2 at level 3
        /// gives -round(12 / 2) = -6.
        /// </summary>
        private int GetEventFoodLossAmount(RewardQuantity quantity, int level)
        {
            return -Mathf.RoundToInt(((int)quantity * (int)quantity * level)/2f);
        }

        /// <summary>
        /// Negative follower count: (int)quantity 2 at level 4 gives -round(2.4 + 1.2) = -4.
        /// </summary>
        private int GetEventFollowerAmount(RewardQuantity quantity, int level)
        {
            return -Mathf.RoundToInt((int)quantity * 1.2f + level * 0.3f);
        }

        /// <summary>
        /// The integer product quantity × level is divided by 4 as a float, 1 is added, and the
        /// result is rounded up. (int)quantity 2 at level 3 gives ceil(2.5) = 3.
        /// </summary>
        private int GetEventOperatorHealthAmount(RewardQuantity quantity, int level)
        {
            return Mathf.CeilToInt(1 + ((int)quantity*level)/4f);
        }

        /// <summary>
        /// Same formula as operator health. It is used as is for wound losses and negated for
        /// wound-healing rewards.
        /// </summary>
        private int GetEventFollowerWoundAmount(RewardQuantity quantity, int level)
        {
            return Mathf.CeilToInt(1 + ((int)quantity * level) / 4f);
        }


        /// <summary>
        /// Same shape as the wound formula but rounded down, so (int)quantity 2 at level 3 gives
        /// floor(2.5) = 2.
        /// </summary>
        private int GetEventFollowerBlessAmount(RewardQuantity quantity, int level)
        {
            return Mathf.FloorToInt(1 + ((int)quantity * level) / 4f);
        }

        /// <summary>
        /// Level is not used; the result is the quantity's numeric value, negated.
        /// </summary>
        private int GetEventDayLossAmount(RewardQuantity quantity, int level)
        {
            return -(int)(quantity);
        }


        #endregion

        #region Battles
        /// <summary>
        /// Builds the loot cards for winning a conflict. Boss or fortified fights count as hard.
        /// They keep the full level and roll a random rarity for the main reward. They also add
        /// either a faction bonus card or, on a 45% roll, a wounded follower card instead. Other
        /// fights use Common rarity and a level two lower, floored at 1. The faction decides the
        /// card mix, and stat-change cards with the same key are merged at the end.
        /// </summary>
        public List<RewardCard> GetConflictRewards(Faction faction, int conflictLevel, bool isFortified, bool isBoss)
        {
            List<RewardCard> returnCards = new List<RewardCard>();

            bool isHard = isBoss || isFortified;
            // Only hard fights can give followers; when one does, the faction's bonus card below
            // is skipped.
            bool hasFollowerReward = isHard ? Random.value < 0.45f : false;

            // Level 5 becomes 3, and levels 1 to 3 all become 1.
            conflictLevel = isHard ? conflictLevel : Mathf.Max(conflictLevel - 2, 1);
            Rarity rarity = isHard ? Config.GetRandomRarity(conflictLevel) : Rarity.Common;


            // Beast fights give nature trash plus food from the stored meat entry. Consolidation
            // merges the two meat cards of a hard fight when both report the same template asset
            // name.
            if (faction == Faction.Beast)
            {
                AddIfNotNull(returnCards, BuildTrashCard(RewardSource.Nature, Rarity.Common, conflictLevel));
                AddIfNotNull(returnCards, BuildFoodCard(meatValuableData, rarity, conflictLevel));

                if (isHard && !hasFollowerReward)
                {
                    // The extra food card gets its own rare rarity roll instead of reusing the
                    // main rarity.
                    rarity = Config.GetRandomRareRarity(conflictLevel);
                    AddIfNotNull(returnCards, BuildFoodCard(meatValuableData, rarity, conflictLevel));
                }
            }
            else if (faction == Faction.Drone)
            {
                AddIfNotNull(returnCards, BuildTrashCard(RewardSource.Tech, Rarity.Common, conflictLevel));
                AddIfNotNull(returnCards, BuildBatteriesCard(rarity, conflictLevel));

                if (isHard && !hasFollowerReward)
                {
                    rarity = Config.GetRandomEquipmentRareRarity(conflictLevel);
                    AddIfNotNull(returnCards, BuildEquipmentCard(rarity, conflictLevel));
                }
            }

            else
            {
                // Other factions get one common food card plus one card chosen by a single roll.
                // Below 0.15 that card is batteries in a hard fight or equipment otherwise, at the
                // fight's rarity. From 0.15 to 0.5 it is a common comfort card, and above that it
                // is common trash.
                float roll = Random.value;
                AddIfNotNull(returnCards, BuildFoodCard(Rarity.Common, conflictLevel));

                if (roll < 0.15f)
                {
                    if (isHard)
                        AddIfNotNull(returnCards, BuildBatteriesCard(rarity, conflictLevel));
                    else
                        AddIfNotNull(returnCards, BuildEquipmentCard(rarity, conflictLevel));
                }
                else if (roll < 0.5)
                {
                    AddIfNotNull(returnCards, BuildComfortCard(Rarity.Common, conflictLevel));
                }
                else
                {
                    AddIfNotNull(returnCards, BuildTrashCard(Rarity.Common, conflictLevel));
                }

                if (isHard && !hasFollowerReward)
                {
                    rarity = Config.GetRandomEquipmentRareRarity(conflictLevel);
                    AddIfNotNull(returnCards, BuildEquipmentCard(rarity, conflictLevel));
                }
            }

            if (isHard && hasFollowerReward)
            {
                // The follower card gets a fresh rarity roll and draws followers from the defeated
                // faction. Its final rarity is recomputed from the followers drawn, and each
                // follower joins with one wound.
                rarity = Config.GetRandomRarity(conflictLevel);

                RewardCard newCard = BuildFollowerCard(rarity, conflictLevel, faction);
                if (newCard != null)
                {
                    for (int i = 0; i < newCard.followersDefs.Length; i++)
                    {
                        newCard.followersDefs[i].followerWounds = 1;
                    }
                    returnCards.Add(newCard);
                }
            }


            // Only stat-change cards such as food and batteries are merged; valuables, equipment
            // and followers stay as separate cards.
            ConsolidateRewards(ref returnCards);



            return returnCards;
        }

        /// <summary>
        /// Fixed penalty for losing a conflict, independent of level: 5 to 19 food and 2 to 5 hope,
        /// since the integer Random.Range excludes its upper bound. ConsolidateLosses is not
        /// applied here, so these amounts are not limited to what the convoy holds.
        /// </summary>
        public List<ConvoyStatChange> GetConflictLoss()
        {
            List<ConvoyStatChange> returnStatChanges = new List<ConvoyStatChange>();

            ConvoyStatChange foodChange = new ConvoyStatChange();
            foodChange.stat = ConvoyStat.Food;
            foodChange.change = -UnityEngine.Random.Range(5, 20);
            returnStatChanges.Add(foodChange);

            ConvoyStatChange hopeChange = new ConvoyStatChange();
            hopeChange.stat = ConvoyStat.Hope;
            hopeChange.change = -UnityEngine.Random.Range(2, 6);
            returnStatChanges.Add(hopeChange);

            return returnStatChanges;
        }
        #endregion



        #region Consolidate
        /// <summary>
        /// Walks the list backwards, so RemoveAt never shifts an entry not yet visited, and removes
        /// null cards. Stat-change cards are grouped by their valuable's linked template name, or
        /// by the stat name when there is no linked valuable; BuildBatteriesCard sets none. The
        /// first card met, which is the last in list order, keeps the group and absorbs the others'
        /// amounts. Food 10 at index 0 and food 12 at index 2 from the same template leave one card
        /// of 22 at the later position.
        /// </summary>
        void ConsolidateRewards(ref List<RewardCard> rewardCards)
        {
            if (rewardCards == null || rewardCards.Count == 0)
                return;

            Dictionary<string, RewardCard> dict = new Dictionary<string, RewardCard>();

            string key;
            RewardCard currentCard;

            for (int i = rewardCards.Count - 1; i >= 0; i--)
            {
                currentCard = rewardCards[i];

                if (currentCard == null)
                {
                    rewardCards.RemoveAt(i);
                    continue;
                }

                if (currentCard.type == RewardCard.Type.StatChange)
                {
                    if (currentCard.valuable != null && currentCard.valuable.linkedTemplate != null)
                        key = currentCard.valuable.linkedTemplate.assetName;
                    else
                        key = currentCard.statChange.stat.ToString();

                    if (!dict.ContainsKey(key))
                    {
                        dict.Add(key, currentCard);
                    }
                    else
                    {
                        // Adds into the kept card's change and drops the current card; the kept
                        // card's rarity and valuable stay as they were.
                        dict[key].statChange.change += currentCard.statChange.change;
                        rewardCards.RemoveAt(i);
                    }
                }

                
            }
        }

        /// <summary>
        /// Sums all changes per stat, then rebuilds the list with one new ConvoyStatChange per stat
        /// and drops zero totals. Losses are limited to what the convoy currently has. A positive
        /// Hope total is capped at Hope's maxValue, while FollowerWounds and all other gains pass
        /// unchanged. ConvoyHolder.Instance must be set whenever a total is negative or Hope rises.
        /// </summary>
        void ConsolidateLosses(ref List<ConvoyStatChange> statChanges)
        {
            if (statChanges == null || statChanges.Count == 0)
                return;

            Dictionary<ConvoyStat, int> statChangeDict = new Dictionary<ConvoyStat, int>();
            for (int i = 0; i < statChanges.Count; i++)
            {
                if(!statChangeDict.ContainsKey(statChanges[i].stat))
                {
                    statChangeDict.Add(statChanges[i].stat, statChanges[i].change);
                }
                else
                {
                    statChangeDict[statChanges[i].stat] += statChanges[i].change;
                }
            }

            // Cleared in place, so the caller keeps the same list object; the rebuilt order
            // follows the dictionary's enumeration.
            statChanges.Clear();

            int changeAmount;
            foreach (KeyValuePair<ConvoyStat, int> stat in statChangeDict)
            {
                // A stat whose gains and losses cancel out disappears entirely.
                if (stat.Value == 0)
                    continue;

                if(stat.Key == ConvoyStat.FollowerWounds)
                {
                    changeAmount = stat.Value;
                }
                else if(stat.Value < 0)
                {
                    // A total of -30 food with 12 food on hand becomes -12; with none on hand it
                    // becomes 0 and is skipped below.
                    changeAmount = Mathf.Max(stat.Value, -ConvoyHolder.Instance.GetStat(stat.Key));
                }
                else
                {
                    if(stat.Key == ConvoyStat.Hope)
                    {
                        // Caps the gain itself at maxValue, whatever the current hope is.
                        changeAmount = Mathf.Min(stat.Value, ConvoyHolder.Instance.Hope.maxValue);
                    }
                    else
                    {
                        changeAmount = stat.Value;
                    }
                }

                if(changeAmount != 0)
                    statChanges.Add(new ConvoyStatChange(stat.Key, changeAmount));
                
            }
        }
        #endregion



        #region Build Rewards based on type and levels
        /// <summary>
        /// Builds the card for an authored event reward. Rarity and source come from the reward
        /// when it defines them and are rolled otherwise. Equipment uses a specific template or
        /// item type when one is given. Follower rewards get per-follower names, flags and wounds
        /// applied. Everything else reaches the generic type builder at the end.
        /// </summary>
        public RewardCard BuildDefinedRewardCard(GameEventReward reward, int level)
        {
            Rarity rarity;
            if (reward.isDefinedRarity)
                rarity = reward.rarity;
            else
                rarity = Config.GetRandomRewardRarity(reward.rewardType, level);

            RewardSource source;
            if (reward.isDefinedRewardSource)
                source = reward.rewardSource;
            else
                source = GetRandomRewardSource();

            if (reward.rewardType == RewardType.Equipment)
            {

                if (reward.item != null)
                {
                    return BuildEquipmentCard(reward.item, level);
                }
                else if (reward.isDefinedItemType)
                {
                    return BuildEquipmentCard(reward.itemType, rarity, level);
                }
            }
            else if (reward.rewardType == RewardType.Followers)
            {
                RewardCard card;
                if (reward.isDefinedCard)
                {
                    card = BuildFollowerCard(rarity, level, reward.valuableData, reward.followerCards);
                }
                else if (reward.isDefinedAmount)
                {
                    card = BuildFollowerCard(rarity, level, reward.valuableData as ValuableDataFollower, reward.followerAmount);
                }
                else
                {
                    card = BuildFollowerCard(rarity, level, reward.valuableData as ValuableDataFollower);
                }

                // Replaces the spawn definitions that the follower builder made from each card
                // with blank ones sized to followerCards, then fills them from the reward settings
                // below.
                card.followersDefs = new FollowerSpawnDefinition[card.followerCards.Length];
                string[] tempFollowerNames;
                // Names are the comma-separated parts of followerFlag, given out in order, and
                // followers past the last part get null. A flag of A,B over three followers gives
                // A, B and null.
                if (reward.setFollowerName)
                    tempFollowerNames = reward.followerFlag.Split(',');
                else
                    tempFollowerNames = new string[0];

                List<int> tempWoundList;
                // The first min(|followerWounds|, follower count) slots get one wound, or one
                // healed wound when the value is negative, and the rest get none. The list is then
                // shuffled so the affected followers are random. followerWounds -2 with three
                // followers gives -1, -1 and 0 in random order.
                if(reward.followerWounds != 0)
                {
                    int woundAmount = Mathf.Abs(reward.followerWounds);
                    int woundDirection = reward.followerWounds > 0 ? 1 : -1;
                    tempWoundList = new List<int>(card.followerCards.Length);


                    for (int i = 0; i < card.followerCards.Length; i++)
                    {
                        if(i < woundAmount)
                            tempWoundList.Add(woundDirection);
                        else
                            tempWoundList.Add(0);
                    }
                    ExtensionMethods.Shuffle(tempWoundList);
                }
                else
                {
                    tempWoundList = new List<int>(0);
                }

                for (int i = 0; i < card.followersDefs.Length; i++)
                {
                    card.followersDefs[i] = new FollowerSpawnDefinition();
                    // With setFollowerFlag on, every follower gets the same whole flag string.
                    card.followersDefs[i].followerFlag = reward.setFollowerFlag ? reward.followerFlag : null;
                    card.followersDefs[i].followerName = i < tempFollowerNames.Length ? tempFollowerNames[i] : null;
                    card.followersDefs[i].followerWounds = i < tempWoundList.Count ? tempWoundList[i] : 0;
                }

                return card;
            }

            // Reached by every type except followers. Equipment with neither a template nor an
            // item type ends up here and gets random equipment at the chosen rarity.
            return BuildRewardCardForType(reward.rewardType, source, rarity, level);
        }

        /// <summary>
        /// Supplies a random Nature/Tech source and a rarity rolled from the type and level.
        /// </summary>
        RewardCard BuildRewardCardForType(RewardType type, int level)
        {
            return BuildRewardCardForType(type, GetRandomRewardSource(), Config.GetRandomRewardRarity(type, level), level);
        }

        /// <summary>
        /// Supplies only a random source; the rarity is the caller's.
        /// </summary>
        RewardCard BuildRewardCardForType(RewardType type, Rarity rarity, int level)
        {
            return BuildRewardCardForType(type, GetRandomRewardSource(), rarity, level);
        }

        /// <summary>
        /// Dispatches on reward type. Food ignores the source, luxury and trash pick their valuable
        /// from it, and batteries and equipment use neither. SpecialEquipment and any unlisted type
        /// log a warning and fall back to food.
        /// </summary>
        RewardCard BuildRewardCardForType(RewardType type, RewardSource source, Rarity rarity, int level)
        {
            switch (type)
            {
                case RewardType.Food:
                    return BuildFoodCard(rarity, level);
                case RewardType.ValuableLuxury:
                    return BuildComfortCard(source, rarity, level);
                case RewardType.ValuableTrash:
                    return BuildTrashCard(source, rarity, level);
                case RewardType.Batteries:
                    return BuildBatteriesCard(rarity, level);
                case RewardType.Equipment:
                    return BuildEquipmentCard(rarity, level);
                case RewardType.Followers:
                    return BuildFollowerCard(rarity, level);
                    
                    
                case RewardType.SpecialEquipment:

                default:
                    Debug.LogWarning("No Reward yet for " + type + ", " + rarity + " giving out Food instead.");
                    return BuildFoodCard(rarity, level);

            }
        }

        /// <summary>
        /// Builds from a specific valuable entry rather than a random one. An entry given for
        /// followers that is not follower data becomes null after the cast, and a random tech
        /// follower entry is used instead. Unlisted types log a warning and give random food.
        /// </summary>
        RewardCard BuildRewardCardForType(RewardType type, ValuableData valuableData, Rarity rarity, int level)
        {
            switch (type)
            {
                case RewardType.Food:
                    return BuildFoodCard(valuableData, rarity, level);
                case RewardType.ValuableLuxury:
                    return BuildValuableCard(valuableData, rarity, level);
                case RewardType.Followers:
                    return BuildFollowerCard(rarity, level, valuableData as ValuableDataFollower);
                case RewardType.ValuableTrash:
                    return BuildValuableCard(valuableData, rarity, level);

                default:
                    Debug.LogWarning("No Reward yet for " + type + ", " + rarity + " giving out Food instead.");
                    return BuildFoodCard(rarity, level);

            }
        }

        /// <summary>
        /// Random food valuable of the given rarity, from any source.
        /// </summary>
        private RewardCard BuildFoodCard(Rarity rarity, int level)
        {
            return BuildFoodCard(GetRandomValuable(Valuable.ValuableType.Food, rarity), rarity, level);
        }

        private RewardCard BuildFoodCard(RewardSource source, Rarity rarity, int level)
        {
            return BuildFoodCard(GetRandomValuable(source, Valuable.ValuableType.Food, rarity), rarity, level);
        }


        private RewardCard BuildFoodCard(ValuableData valuableData, Rarity rarity, int level)
        {
            return BuildFoodCard(GetValuable(valuableData), rarity, level);
        }

        /// <summary>
        /// Final food builder. It makes a Food stat-change card with an amount from GetFoodAmount
        /// and keeps the valuable so consolidation can group cards by its template. Returns null
        /// when no valuable was found.
        /// </summary>
        private RewardCard BuildFoodCard(Valuable valuable, Rarity rarity, int level)
        {
            if (valuable == null)
                return null;

            RewardCard card = new RewardCard(RewardCard.Type.StatChange);
            card.rarity = rarity;

            card.statChange.stat = ConvoyStat.Food;
            card.statChange.change = GetFoodAmount(rarity, level);

            card.valuable = valuable;
            card.valuable.level = level;
            card.valuable.rarity = rarity;

            return card;
        }

        private int GetFoodAmount(Rarity rarity, int level)
        {
            // The base is an integer range whose bounds shrink with level, with the upper bound
            // exclusive: at level 5 it is 10-1 to 15-2, so 9 to 12. Rarity then adds 6-11 (Rare),
            // 12-19 (Legendary) or 20-34 (Mythic), and Common adds nothing.
            int amount = Random.Range(10 - Mathf.RoundToInt(0.2f * level), 15 - Mathf.RoundToInt(0.4f * level));
            if (rarity == Rarity.Rare)
            {
                amount += Random.Range(6, 12);
            }
            else if (rarity == Rarity.Legendary)
            {
                amount += Random.Range(12, 20);
            }
            else if (rarity == Rarity.Mythic)
            {
                amount += Random.Range(20, 35);
            }

            // Difficulty scaling comes after the bonus: 12 becomes 11 on hard (11.4) and 14 on
            // easy (14.4).
            if (ConvoyHolder.Difficulty > DifficultyLevel.Normal)
            {
                return Mathf.RoundToInt(amount * hardFoodMultiplier);
            }
            else if (ConvoyHolder.Difficulty < DifficultyLevel.Normal)
            {
                return Mathf.RoundToInt(amount * easyFoodMultiplier);
            }
            else
            {
                return amount;
            }
        }

        private RewardCard BuildComfortCard(Rarity rarity, int level)
        {
            return BuildValuableCard(Valuable.ValuableType.Luxury, rarity, level);
        }

        private RewardCard BuildComfortCard(RewardSource source, Rarity rarity, int level)
        {
            return BuildValuableCard(source, Valuable.ValuableType.Luxury, rarity, level);
        }

        private RewardCard BuildTrashCard(Rarity rarity, int level)
        {
            return BuildValuableCard(Valuable.ValuableType.Trash, rarity, level);
        }

        private RewardCard BuildTrashCard(RewardSource source, Rarity rarity, int level)
        {
            return BuildValuableCard(source, Valuable.ValuableType.Trash, rarity, level);
        }

        /// <summary>
        /// Random valuable of the given type, from any source.
        /// </summary>
        private RewardCard BuildValuableCard(Valuable.ValuableType valuableType, Rarity rarity, int level)
        {
            return BuildValuableCard(GetRandomValuable(valuableType, rarity), rarity, level);
        }

        private RewardCard BuildValuableCard(RewardSource source, Valuable.ValuableType valuableType, Rarity rarity, int level)
        {
            return BuildValuableCard(GetRandomValuable(source, valuableType, rarity), rarity, level);
        }


        private RewardCard BuildValuableCard(ValuableData valuableData, Rarity rarity, int level)
        {
            return BuildValuableCard(GetValuable(valuableData), rarity, level);
        }

        /// <summary>
        /// Final valuable builder. It sets the rolled value, level and rarity on the Valuable, a
        /// fresh object from GetValuable, so the database entry itself is untouched. Returns null
        /// when no valuable was found.
        /// </summary>
        private RewardCard BuildValuableCard(Valuable valuable, Rarity rarity, int level)
        {
            if (valuable == null)
                return null;

            RewardCard card = new RewardCard(RewardCard.Type.Valuable);
            card.rarity = rarity;
            card.valuable = valuable;
            card.valuable.value = GetValuableAmount(rarity, valuable, level);
            card.valuable.level = level;
            card.valuable.rarity = rarity;

            return card;
        }

        /// <summary>
        /// Luxury and all other types use separate tables. Base ranges use the float Random.Range,
        /// which includes both ends, while rarity bonuses use the integer one, which excludes its
        /// top. The total is rounded to the nearest integer.
        /// </summary>
        private int GetValuableAmount(Rarity rarity, Valuable valuable, int level)
        {
            float amount;
            if (valuable.valuableType == Valuable.ValuableType.Luxury)
            {
                // The luxury base shrinks with level and is 8 to 12 at level 0. After the rarity
                // bonus, the total is multiplied by 1.75 and then by the hope difficulty
                // multiplier, so a common level 0 luxury on Normal is worth 14 to 21.
                amount = Random.Range(8 - 0.3f * level, 12 - 0.4f * level);
                if (rarity == Rarity.Rare)
                {
                    amount += Random.Range(4, 8);
                }
                else if (rarity == Rarity.Legendary)
                {
                    amount += Random.Range(8, 15);
                }
                else if (rarity == Rarity.Mythic)
                {
                    amount += Random.Range(15, 20);
                }

                amount *= 1.75f;

                if (ConvoyHolder.Difficulty > DifficultyLevel.Normal)
                    amount *= hardHopeMultiplier;
                else if (ConvoyHolder.Difficulty < DifficultyLevel.Normal)
                    amount *= easyHopeMultiplier;
            }
            else
            {
                // The non-luxury base grows slowly with level and is 5.7 to 9.5 at level 10.
                // Rarity then adds 3-4, 5-10 or 10-17, and the trash difficulty multiplier
                // applies.
                amount = Random.Range(4.7f + shopPriceNoise * level, 9f + 0.05f*level);
                if (rarity == Rarity.Rare)
                {
                    amount += Random.Range(3, 5);
                }
                else if (rarity == Rarity.Legendary)
                {
                    amount += Random.Range(5, 11);
                }
                else if (rarity == Rarity.Mythic)
                {
                    amount += Random.Range(10, 18);
                }

                if (ConvoyHolder.Difficulty > DifficultyLevel.Normal)
                    amount *= hardTrashMultiplier;
                else if (ConvoyHolder.Difficulty < DifficultyLevel.Normal)
                    amount *= easyTrashMultiplier;
            }


            return Mathf.RoundToInt(amount);
        }

        /// <summary>
        /// A plain stat change with no valuable attached, so consolidation groups batteries cards
        /// by the stat name. This builder never returns null.
        /// </summary>
        private RewardCard BuildBatteriesCard(Rarity rarity, int level)
        {
            RewardCard card = new RewardCard(RewardCard.Type.StatChange);
            card.rarity = rarity;

            card.statChange.stat = ConvoyStat.Batteries;
            card.statChange.change = GetBatteryAmount(rarity, level);

            return card;
        }

        private int GetBatteryAmount(Rarity rarity, int level)
        {
            // The base range grows with level at 0.8 and 1.1 per level and is 8 to 11.5 at level
            // 5. Rare adds 4-7 and Legendary 8-15; Mythic and Common get no bonus.
            float amount = Random.Range(4 + level * easyGenericLossMultiplier, 6 + level * easyTrashMultiplier);
            if (rarity == Rarity.Rare)
            {
                amount += Random.Range(4, 8);
            }
            else if (rarity == Rarity.Legendary)
            {
                amount += Random.Range(8, 16);
            }

            if (ConvoyHolder.Difficulty > DifficultyLevel.Normal)
                amount *= hardBatteryMultiplier;
            else if (ConvoyHolder.Difficulty < DifficultyLevel.Normal)
                amount *= easyBatteryMultiplier;

            return Mathf.RoundToInt(amount);
        }
        
        /// <summary>
        /// Rolls a common tech follower valuable and draws followers of the faction stored in its
        /// linked follower data. The passed rarity drives only the follower count and card
        /// rarities, since the card's own rarity is recomputed at the end.
        /// </summary>
        private RewardCard BuildFollowerCard(Rarity rarity, int level)
        {
            Valuable followerValuable = GetRandomValuable(RewardSource.Tech, Valuable.ValuableType.Followers, Rarity.Common);
            int amount = GetFollowerAmount(rarity, level);
            Faction faction = (followerValuable.linkedTemplate.Asset as ValuableDataFollower).followerFaction;
            CardFollower[] cards = GetFollowerCards(amount, rarity, level, faction);

            return BuildFollowerCard(rarity, level, followerValuable, cards);
        }

        /// <summary>
        /// Looks up the valuable entry by faction and draws the followers from that same faction;
        /// conflict rewards use it.
        /// </summary>
        private RewardCard BuildFollowerCard(Rarity rarity, int level, Faction faction)
        {
            Valuable followerValuable = GetRandomValuable(faction, Rarity.Common);
            int amount = GetFollowerAmount(rarity, level);

            CardFollower[] cards = GetFollowerCards(amount,rarity,level,faction);

            return BuildFollowerCard(rarity, level, followerValuable, cards);
        }

        /// <summary>
        /// Rolls a count of 2 or 3 for this rarity and level.
        /// </summary>
        private RewardCard BuildFollowerCard(Rarity rarity, int level, ValuableDataFollower valuableData)
        {
            return BuildFollowerCard(rarity, level, valuableData, GetFollowerAmount(rarity, level));
        }

        /// <summary>
        /// With no data given, a random common tech follower entry supplies both the valuable and
        /// the faction to draw from.
        /// </summary>
        private RewardCard BuildFollowerCard(Rarity rarity, int level, ValuableDataFollower valuableData, int amount)
        {
            Valuable followerValuable;
            if(valuableData != null)
            {
                followerValuable = GetValuable(valuableData);
            }
            else
            {
                followerValuable = GetRandomValuable(RewardSource.Tech, Valuable.ValuableType.Followers, Rarity.Common);
                valuableData = followerValuable.linkedTemplate.Asset as ValuableDataFollower;
            }

            // The followers come from the faction of the data in use, even when that data was just
            // picked at random.
            CardFollower[] cards = GetFollowerCards(amount, rarity, level, valuableData.followerFaction);
            return BuildFollowerCard(rarity, level, followerValuable, cards);
        }

        /// <summary>
        /// Count is clamped to 1..8. Config supplies one rarity per follower, and each slot is a
        /// random follower of the faction at that rarity.
        /// </summary>
        private CardFollower[] GetFollowerCards(int count, Rarity rarity, int level, Faction faction)
        {
            count = Mathf.Clamp(count, 1, 8);
            CardFollower[] cards = new CardFollower[count];

            Rarity[] rarities = Config.GetFollowerRewardRarities(rarity, level, count);

            for (int i = 0; i < count; i++)
            { 
                cards[i] = Factory<FollowerFactory>.Instance.GetRandomFollower(faction, rarities[i], null);
            }

            return cards;
        }

        /// <summary>
        /// Uses the given entry as the valuable, or a random common tech follower entry when none
        /// is given; the cards are kept as passed.
        /// </summary>
        private RewardCard BuildFollowerCard(Rarity rarity, int level, ValuableData valuableData, CardFollower[] cards)
        {
            Valuable followerValuable;
            if (valuableData != null)
            {
                followerValuable = GetValuable(valuableData);
            }
            else
            {
                followerValuable = GetRandomValuable(RewardSource.Tech, Valuable.ValuableType.Followers, Rarity.Common);
            }

            return BuildFollowerCard(rarity, level, followerValuable, cards);
        }

        /// <summary>
        /// Final follower builder. It uses at most eight cards and sets the card's rarity to the
        /// highest among the non-null followers, ignoring the passed rarity, so Common and Rare
        /// followers make a Rare card. Each non-null follower gets an asset link and a spawn
        /// definition at the same index, and null followers leave both slots empty. Returns null
        /// without a valuable.
        /// </summary>
        private RewardCard BuildFollowerCard(Rarity rarity, int level, Valuable valuable, CardFollower[] cards)
        {
            if (valuable == null)
                return null;

            int amount = Mathf.Min(8, cards.Length);

            // Starts from Common so the loop can only raise it.
            rarity = Rarity.Common;
            for (int i = 0; i < amount; i++)
            {
                if(cards[i] != null && RarityHelper.IsRarityGreater(cards[i].rarity, rarity))
                {
                    rarity = cards[i].rarity;
                }
            }

            RewardCard card = new RewardCard(RewardCard.Type.Follower);
            card.rarity = rarity;
            card.valuable = valuable;
            card.valuable.level = level;
            card.valuable.rarity = rarity;

            // Both arrays match the number of followers used, keeping link and definition indices
            // aligned.
            card.followerCards = new CardAssetLink[amount];
            card.followersDefs = new FollowerSpawnDefinition[amount];
            for (int i = 0; i < amount; i++)
            {
                if (cards[i] != null)
                {
                    card.followerCards[i] = new CardAssetLink(cards[i]);
                    card.followersDefs[i] = new FollowerSpawnDefinition(cards[i]);
                }
            }

            return card;
        }


        /// <summary>
        /// The follower count is 2, or 3 when a roll falls below a chance that rises with level.
        /// The chance is 0.4 + 0.05 × level for Common and others, 0.5 + 0.07 × level for Rare, 0.6
        /// + 0.09 × level for Legendary and 0.8 + 0.1 × level for Mythic. A Rare card at level 5
        /// gets three followers 85% of the time.
        /// </summary>
        int GetFollowerAmount(Rarity rarity, int level)
        {
            float chance;
            if (rarity == Rarity.Rare)
            {
                chance = 0.5f + level * 0.07f;
            }
            else if (rarity == Rarity.Legendary)
            {
                chance = 0.6f + level * 0.09f;
            }
            else if (rarity == Rarity.Mythic)
            {
                chance = easyGenericLossMultiplier + level * 0.1f;
            }
            else
            {
                chance = 0.4f + level * 0.05f;
            }



            return 2 + (Random.value < chance ? 1 : 0);
        }

        /// <summary>
        /// Random equipment of this rarity and level from EquipmentFactory.
        /// </summary>
        private RewardCard BuildEquipmentCard(Rarity rarity, int level)
        {
            Equipment equipment = Factory<EquipmentFactory>.Instance.GetRandomEquipment(rarity, level);
            return BuildEquipmentCard(equipment);
        }

        private RewardCard BuildEquipmentCard(Equipment.ItemType itemType,  Rarity rarity, int level)
        {
            Equipment equipment = Factory<EquipmentFactory>.Instance.GetRandomEquipment(itemType, rarity, level);
            return BuildEquipmentCard(equipment);
        }

        /// <summary>
        /// Equipment built from a specific template at the given level.
        /// </summary>
        private RewardCard BuildEquipmentCard(EquipmentTemplate template, int level)
        {
            Equipment equipment = Factory<EquipmentFactory>.Instance.BuildItemFromTemplate(template, level);
            return BuildEquipmentCard(equipment);
        }

        /// <summary>
        /// The card's rarity comes from the item, not from the requested rarity, so it matches
        /// whatever EquipmentFactory produced. Returns null when no item was built.
        /// </summary>
        private RewardCard BuildEquipmentCard(Equipment item)
        {
            if (item == null)
                return null;

            RewardCard card = new RewardCard(RewardCard.Type.Equipment);

            card.rarity = item.GetRarity();
            card.equipment = item;

            return card;
        }

        #endregion

        #region Random Valuable/ValuableData Returner
        /// <summary>
        /// Nature 65% of the time, Tech 35%.
        /// </summary>
        RewardSource GetRandomRewardSource()
        {
            if (Random.value < 0.65f)
                return RewardSource.Nature;
            else
                return RewardSource.Tech;
        }

        /// <summary>
        /// Rarity.Impossible marks a rarity that was not given and is replaced by a rarity rolled
        /// at level 0. Logs an error and returns null when the database has no entry for the type
        /// and rarity; otherwise wraps the entry in a new Valuable.
        /// </summary>
        private Valuable GetRandomValuable(Valuable.ValuableType type, Rarity rarity = Rarity.Impossible)
        {
            if (rarity == Rarity.Impossible)
                rarity = Config.GetRandomRarity(0);

            ValuableData valuableData = valuableDatabase.GetRandomValuable(type, rarity);

            if (valuableData == null)
            {
                Debug.LogError("No ValuableData for " + type + " and " + rarity);
                return null;
            }
            return GetValuable(valuableData);
        }

        /// <summary>
        /// Same as the type-only lookup, with the source as an extra filter.
        /// </summary>
        private Valuable GetRandomValuable(RewardSource source, Valuable.ValuableType type, Rarity rarity = Rarity.Impossible)
        {
            if (rarity == Rarity.Impossible)
                rarity = Config.GetRandomRarity(0);

            ValuableData valuableData = valuableDatabase.GetRandomValuable(source, type, rarity);

            if (valuableData == null)
            {
                Debug.LogError("No ValuableData for " + type + " and " + rarity);
                return null;
            }
            return GetValuable(valuableData);
        }

        /// <summary>
        /// Looks up an entry by faction instead of valuable type; conflict follower rewards use it.
        /// </summary>
        private Valuable GetRandomValuable(Faction faction, Rarity rarity = Rarity.Impossible)
        {
            if (rarity == Rarity.Impossible)
                rarity = Config.GetRandomRarity(0);

            ValuableData valuableData = valuableDatabase.GetRandomValuable(faction, rarity);

            if (valuableData == null)
            {
                Debug.LogError("No ValuableData for " + faction + " and " + rarity);
                return null;
            }
            return GetValuable(valuableData);
        }

        /// <summary>
        /// Creates a new Valuable on every call, so setting value, level or rarity on one card does
        /// not affect other cards or the database entry. The nested initializer sets Asset on the
        /// linkedTemplate the new Valuable already holds rather than creating one, so that member
        /// must exist after construction.
        /// </summary>
        private Valuable GetValuable(ValuableData data)
        {
            return new Valuable()
            {
                linkedTemplate =
                {
                    Asset = data
                }
            };
        }
        #endregion
    }
}
