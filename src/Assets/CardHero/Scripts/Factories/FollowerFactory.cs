/*
 * Indexes follower cards at Init and serves named lookups, random picks and recruitment shop
 * stock. Init loads every CardFollower, keeps only Convoy-deck ones, maps each name to its
 * Resources path and files droppable ones under each of their factions at their rarity. Lookups
 * work on paths, and FindFollower loads the asset by path on every request. GetFollowerShopCards
 * rolls a shuffled list of rarities, fills it first with faction followers and then with
 * any-faction ones, and prices each card. Init must run before any lookup, since both dictionaries
 * start empty.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet
{
    public class FollowerFactory : Factory<FollowerFactory>
    {
        /// <summary>
        /// Maps asset name to Resources path for every Convoy follower, including ones that can
        /// never drop.
        /// </summary>
        private Dictionary<string, string> followersName = new Dictionary<string, string>();
        /// <summary>
        /// Holds one path list per faction and rarity pair; a follower with two factions appears in
        /// both lists.
        /// </summary>
        private Dictionary<FollowerInfo, List<string>> followersDict = new Dictionary<FollowerInfo, List<string>>();
        /// <summary>
        /// Serves as the fallback generator for GetRandomFollower(faction, rarity) when the caller
        /// passes no generator; the other random picks draw from UnityEngine.Random.
        /// </summary>
        private System.Random m_rnd;

        public override void Init()
        {
            SetSingleton(this);

            //create our random generator
            m_rnd = new System.Random();

            CardFollower[] followers = Resources.LoadAll<CardFollower>("Cards/FollowerCard/");

            Faction[] factions = (Faction[])Enum.GetValues(typeof(Faction));
            Rarity[] rarities = new Rarity[] { Rarity.Common, Rarity.Rare, Rarity.Legendary, Rarity.Mythic };

            //create a dictionary for all the rarities in this faction
            for (int j = 0; j < factions.Length; j++)
            {
                // A list is created for every Faction value paired with each of these four
                // rarities, so lookups with these values find a list even when it stays empty.
                for (int k = 0; k < rarities.Length; k++)
                {
                    followersDict.Add(new FollowerInfo(factions[j], rarities[k]), new List<string>());
                }
            }

            FollowerInfo fFaction;
            for (int i = 0; i < followers.Length; i++)
            {
                if (followers[i].deckType != DeckType.Convoy)
                {
                    // Only Convoy-deck followers are indexed; all others cannot be found by name
                    // or drawn.
                    continue;
                }

                //All Cards go into the name dictionary.
                followersName.Add(followers[i].name, followers[i].path);

                //If the card is connected to a faction and rarity and is can drop, then we should put it into that shop list.
                if (followers[i].rarity != Rarity.Impossible && followers[i].canDrop)
                {
                    for (int j = 0; j < factions.Length; j++)
                    {
                        // A follower is filed under its primary faction and under its secondary
                        // faction.
                        if (followers[i].primaryFaction != factions[j] && followers[i].secondaryFaction != factions[j])
                            continue;
                        fFaction = new FollowerInfo(factions[j], followers[i].rarity);
                        // The indexer needs the follower's rarity to be one of the four rarities
                        // keyed above.
                        followersDict[fFaction].Add(followers[i].path);
                    }
                }
            }

        }

        public CardFollower GetFollower(string name)
        {
            string havePath;
            // An unknown name returns null without touching Resources.
            if (followersName.TryGetValue(name, out havePath))
            {
                return FindFollower(havePath);
            }
            return null;
        }

        public CardFollower GetRandomFollower(string path)
        {
            // The match is a plain substring test on the stored paths, so an empty string matches
            // every follower. When nothing matches, the pick falls back to a fully random
            // follower.
            List<String> paths = new List<string>();

            //this looks for any follower whose path contains the given path
            foreach (KeyValuePair<string, string> kvp in followersName)
            {
                if (kvp.Value.Contains(path))
                {
                    paths.Add(kvp.Value);
                }
            }

            if (paths.Count > 0)
            {
                return FindFollower(paths.GetRandom());
            }
            else
            {
                return GetRandomFollower();
            }
        }

        public CardFollower GetRandomFollower()
        {
            // The rarity is rolled by Config at level 0, and then the pick ignores faction.
            Rarity rarity = Config.GetRandomRarity(0);

            return GetRandomFollower(rarity);
        }

        /// <summary>
        /// A faction and rarity pair with no entry yields an empty list. Paths that fail to load
        /// are dropped, so the result can be shorter than numPicks.
        /// </summary>
        public List<CardFollower> GetRandomFollowerPicks(Faction factions, Rarity rarity, int numPicks)
        {
            List<CardFollower> followers = new List<CardFollower>();

            List<string> outPaths;
            if (followersDict.TryGetValue(new FollowerInfo(factions, rarity), out outPaths))
            {
                outPaths = outPaths.GetRandomPicks(numPicks);
                CardFollower newFollower;
                for (int i = 0; i < outPaths.Count; i++)
                {
                    newFollower = FindFollower(outPaths[i]);
                    if (newFollower != null)
                    {
                        followers.Add(newFollower);
                    }
                }
            }

            return followers;
        }

        /// <summary>
        /// Builds one recruit card per rolled rarity slot. A slot whose follower lookup returns
        /// null is skipped, so the list can be shorter than the rarity array.
        /// </summary>
        public List<CardAssetLinkBuyable> GetFollowerShopCards(Faction faction, int level, bool isMajor, System.Random rnd)
        {
            List<CardAssetLinkBuyable> cards = new List<CardAssetLinkBuyable>();

            //CARD INIT
            CardFollower follower;
            CardAssetLinkBuyable newCard;

            //COST MOD
            float baseCostModifier = GetBaseCostModifier(level, isMajor);
            //RARITIES
            Rarity[] cardRarities = GetRecruitRarities(level, isMajor, rnd);
            //FACTIONS
            int numMajorCards = Mathf.RoundToInt(cardRarities.Length * (isMajor ? 0.2f : 0.5f));
            //PERKS
            int numBlessed = GetNumBlessed(level, cardRarities.Length, isMajor);
            int numUnwounded = GetNumUnwounded(level, cardRarities.Length, isMajor);

            for (int i = 0; i < cardRarities.Length; i++)
            {
                //Get the card to be added
                //If we have remaining major cards
                if (numMajorCards > 0)
                {
                    // This draw can return a follower whose faction is only secondary. Such a pick
                    // fills the slot but leaves the quota unchanged, so faction draws continue
                    // into later slots.
                    follower = GetRandomFollower(faction, cardRarities[i], rnd);

                    //Only reduce the count if we actually got a major card.
                    if (follower != null && follower.primaryFaction == faction)
                    {
                        numMajorCards--;
                    }
                }
                else
                {
                    // Once the quota is used up, slots draw from every faction with
                    // UnityEngine.Random instead of rnd.
                    follower = GetRandomFollower(cardRarities[i]);
                }

                //If we didn't get a card, then skip this logic. (It happens in edge cases.)
                if (follower == null)
                {
                    // The loop index still advances, so blessing and wound slots stay tied to
                    // positions in the rarity array.
                    continue;
                }

                // # # # # # # # # # # # # # # # # # # # #
                // BUILD CARD
                newCard = new CardAssetLinkBuyable(follower);
                // INIT FOLLOWER DATA                
                newCard.followerDef = new FollowerSpawnDefinition();
                // The second argument is true for every rarity above Common.
                newCard.followerDef.followerName = NameGenerator.GetFollowerName(follower.gender,
                                                                                 follower.rarity != Rarity.Common,
                                                                                 follower.cardTag);
                // WOUNDS & PERKS    
                if (i < numBlessed)
                {
                    newCard.followerDef.followerWounds = -1;
                }
                else if (i >= numUnwounded)
                {
                    newCard.followerDef.followerWounds = 1;
                }

                // COST MODIFIER
                newCard.cost = Mathf.RoundToInt(GetCostForCard(follower, newCard.followerDef.followerWounds, level) * GetRandomCostModifier(baseCostModifier, level, rnd));

                // # # # # # # # # # # # # # # # # # # # #
                cards.Add(newCard);
            }

            return cards;
        }

        private float GetBaseCostModifier(int level, bool isMajor)
        {
            if (isMajor)
            {
                return (1f + level * 0.04f);
            }
            else
            {
                return (1f + level * 0.02f);
            }
        }

        /// <summary>
        /// Adds a uniform spread of -0.15 to +0.15, so a base of 1.4 gives a value in [1.25, 1.55).
        /// </summary>
        private float GetRandomCostModifier(float baseModifier, int level, System.Random rnd)
        {
            return (baseModifier + (-0.15f + (float)rnd.NextDouble() * 0.3f));
        }

        /// <summary>
        /// Only major shops bless cards, about 10% of the slots.
        /// </summary>
        private int GetNumBlessed(int level, int numCards, bool isMajor)
        {
            if (isMajor)
            {
                return Mathf.RoundToInt(numCards * .1f);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Slots at or beyond this index get a wound: about 15% of a major shop and half of a minor
        /// one.
        /// </summary>
        private int GetNumUnwounded(int level, int numCards, bool isMajor)
        {
            if (isMajor)
            {
                return Mathf.RoundToInt(numCards * .85f);
            }
            else
            {
                return Mathf.RoundToInt(numCards * .5f);
            }
        }

        private int GetCostForCard(CardFollower card, int wounds, int level)
        {
            //Value of the card totals.
            int valueBonus = Mathf.Max(-1, card.valueBonus - wounds);

            //Base card cost
            switch (card.rarity)
            {
                case Rarity.Common:
                // Any rarity not listed below is priced as Common.
                default:
                    valueBonus += 5 - Mathf.RoundToInt(level * 0.1f);
                    break;
                case Rarity.Rare:
                    // For example, a Rare card with valueBonus 0 and no wounds at level 10 costs 0
                    // + 8 - 2 = 6 before the perk.
                    valueBonus += 8 - Mathf.RoundToInt(level * 0.2f);
                    break;
                case Rarity.Legendary:
                    valueBonus += 14 - Mathf.RoundToInt(level * 0.3f);
                    break;
                case Rarity.Mythic:
                    valueBonus += 40 - Mathf.RoundToInt(level * 0.4f);
                    break;
            }

            //Perk modifier
            valueBonus += ConvoyHolder.Instance.GetPerkValue("PERK_RECRUIT_COST");
            return Mathf.Max(1, valueBonus);
        }

        /// <summary>
        /// Builds the rarity slots for a shop. At major level 10 there are 8 + 3 = 11 slots, with 2
        /// plus up to round(2.5) rares and a random number of legendaries. The extra rare roll is
        /// then certain, and the extra legendary roll succeeds 60% of the time.
        /// </summary>
        private Rarity[] GetRecruitRarities(int level, bool isMajor, System.Random rnd)
        {
            int rareCount, legendaryCount, numCards;
            if (isMajor)
            {
                numCards = 8 + Mathf.RoundToInt(level * .3f);
                rareCount = 2 + Mathf.RoundToInt((float)rnd.NextDouble() * level * .25f);
                legendaryCount = Mathf.Max(0, Mathf.RoundToInt(0.5f + (float)rnd.NextDouble() * level * .28f));
            }
            else
            {
                numCards = 6 + Mathf.RoundToInt(level * .2f);
                rareCount = 1 + Mathf.RoundToInt((float)rnd.NextDouble() * level * .15f);
                // Below level 2 the product is zero or negative, and the Max keeps the count at 0.
                legendaryCount = Mathf.Max(0, Mathf.RoundToInt((float)rnd.NextDouble() * (level - 2) * .26f));
            }

            // The chance grows by 0.08 per level and reaches certainty from level 8, where 0.4 +
            // 0.64 exceeds 1.
            if (rnd.NextDouble() < GetRecruitRareChance(isMajor, level))
            {
                rareCount += 1;
            }

            // The legendary chance is certain from level 18 in major shops and from level 25 in
            // minor ones.
            if (rnd.NextDouble() < GetRecruitLegendaryChance(isMajor, level))
            {
                legendaryCount += 1;
            }

            //Bucket fill
            List<Rarity> rarityBuckets = new List<Rarity>();
            // Legendaries fill the first slots, then rares, then commons. Counts beyond numCards
            // are dropped, rares first.
            for (int i = 0; i < numCards; i++)
            {
                if (legendaryCount > 0)
                {
                    rarityBuckets.Add(Rarity.Legendary);
                    legendaryCount--;
                    continue;
                }
                if (rareCount > 0)
                {
                    rarityBuckets.Add(Rarity.Rare);
                    rareCount--;
                    continue;
                }

                //Otherwise, common.
                rarityBuckets.Add(Rarity.Common);
            }
            // Shuffling spreads the rarities across slot positions before they are returned.
            rarityBuckets.Shuffle();

            return rarityBuckets.ToArray();
        }

        private float GetRecruitRareChance(bool isMajor, int level)
        {
            return (0.4f + level * .08f);
        }

        private float GetRecruitLegendaryChance(bool isMajor, int level)
        {
            if (isMajor)
            {
                return (0.1f + level * .05f);
            }
            else
            {
                return (0.00f + level * .04f);
            }
        }

        /// <summary>
        /// Picks uniformly from the faction and rarity list and returns null when that list is
        /// empty.
        /// </summary>
        public CardFollower GetRandomFollower(Faction factions,
                                              Rarity rarity,
                                              System.Random rnd = null)
        {
            if (rnd == null)
            {
                rnd = m_rnd;
            }

            List<String> outPaths;
            if (followersDict.TryGetValue(new FollowerInfo(factions, rarity), out outPaths))
            {
                if (outPaths.Count > 0)
                {
                    return FindFollower(outPaths[rnd.Next(outPaths.Count)]);
                }
            }

            return null;
        }

        /// <summary>
        /// Pools the Common, Rare and Legendary lists for the faction; Mythic followers are not
        /// included.
        /// </summary>
        private CardFollower GetRandomFollower(Faction factions)
        {
            List<string> followerList = new List<string>();
            List<string> outPaths;
            if (followersDict.TryGetValue(new FollowerInfo(factions, Rarity.Common), out outPaths))
            {
                followerList.AddRange(outPaths);
            }
            if (followersDict.TryGetValue(new FollowerInfo(factions, Rarity.Rare), out outPaths))
            {
                followerList.AddRange(outPaths);
            }
            if (followersDict.TryGetValue(new FollowerInfo(factions, Rarity.Legendary), out outPaths))
            {
                followerList.AddRange(outPaths);
            }

            return FindFollower(followerList[UnityEngine.Random.Range(0, followerList.Count)]);
        }

        public CardFollower GetRandomFollower(Rarity rarity)
        {
            List<string> followerList = new List<string>();
            // Tries the ten faction values 1, 2, 4 and so on up to 512. A follower filed under two
            // of them sits in the pool twice, doubling its chance.
            for (int i = 1; i <= 512; i = i * 2)
            {
                List<string> outPaths;
                if (followersDict.TryGetValue(new FollowerInfo((Faction)i, rarity), out outPaths))
                {
                    followerList.AddRange(outPaths);
                }
            }

            return FindFollower(followerList[UnityEngine.Random.Range(0, followerList.Count)]);
        }

        /// <summary>
        /// Loads from Resources on every call rather than caching. A missing asset is logged and
        /// returned as null.
        /// </summary>
        private CardFollower FindFollower(string path)
        {
            CardFollower cardFollower = Resources.Load<CardFollower>(path);

            if (cardFollower == null)
            {
                Debug.Log("Could not find follower with path: " + path);
            }
            return cardFollower;
        }

        //for when we want to use a struct for dict keys
        private struct FollowerInfo
        {
            public Faction faction;
            public Rarity rarity;

            public FollowerInfo(Faction faction, Rarity rarity)
            {
                this.faction = faction;
                this.rarity = rarity;
            }
        }
    }
}
