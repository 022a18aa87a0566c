/*
 * Unit tests of the convoy's new-game setup, saving and loading, stat changes and costs,
 * starvation, rewards, follower wounds, prophet level-ups and final score. Each test first calls
 * NewConvoy, which resets the database and resource caches, initialises the name generator and
 * every factory, then creates a ConvoyHolder and fills it from the default class and convoy
 * loadouts. The tests then act on that holder or on the static ConvoyHolder.Instance, the
 * RewardFactory and operator instances it owns, and compare the results against the starting
 * values the loadouts give (8 followers, 15 food, 10 batteries, 10 hope).
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;
using UnityEngine;
using Xunit;

namespace NowhereProphet.Tests
{
    public class ConvoyTests : EngineTestBase
    {
        // A fresh process: the asset caches of earlier tests hold destroyed assets.
        // Then as GameController.InitFactories, then InitNewGame with the shipped default loadouts.
        static ConvoyHolder NewConvoy()
        {
            // Clearing the private static singleton field and the ResourceManager must come before
            // any factory Init, so that the factories and the loadout lookups below do not read
            // the caches of an earlier test.
            typeof(DatabaseFactory).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ResourceManager.Clear();
            NameGenerator.Init();
            new EquipmentFactory().Init();
            new RewardFactory().Init();
            new OperatorFactory().Init();
            new EnemyFactory().Init();
            new FollowerFactory().Init();
            // The holder must exist before CreateNewGameData; the first test checks that adding
            // the component makes it ConvoyHolder.Instance.
            ConvoyHolder convoy = new GameObject("Convoy").AddComponent<ConvoyHolder>();
            LoadoutClassData cls = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>(string.Empty).GetDefault();
            LoadoutConvoyData cvy = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>(string.Empty).GetDefault();
            convoy.CreateNewGameData(cls, cvy, GameMode.Campaign, Difficulty.Normal);
            return convoy;
        }

        [Fact]
        public void NewConvoyHasProphetFollowersCargoAndStatsFromTheLoadouts()
        {
            ConvoyHolder convoy = NewConvoy();

            Assert.Same(convoy, ConvoyHolder.Instance);
            Assert.Equal("Wanderer", convoy.prophet.operatorClass.Asset.name);
            Assert.Equal(0, convoy.prophet.Level.Value);
            Assert.Equal(7, convoy.prophet.GetNumLeaderCards());
            Assert.Equal("Rusty_Blade", convoy.prophet.equipment[0].linkedTemplate.Asset.name);
            Assert.Equal(8, convoy.FollowerCount);
            // The cast to string selects the string overload of GetFollowers; the same call is
            // used below to list followers by name.
            Assert.All(convoy.GetFollowers((string)null), f => Assert.False(string.IsNullOrEmpty(f.name)));
            Assert.Equal(3, convoy.cargo.Count);
            Assert.Equal(10, convoy.Batteries.Value);
            Assert.Equal(15, convoy.Food.Value);
            Assert.Equal(10, convoy.Hope.Value);
        }

        [Fact]
        public void ConvoySavesAndLoadsBack()
        {
            ConvoyHolder convoy = NewConvoy();
            // 33 differs from the loadout's 15 food, so a matching value after the load proves it
            // came from the save file and not from a new game.
            convoy.Food.Value = 33;
            Assert.True(convoy.TriggerSave());
            // Object.Destroy only takes effect at the end of the frame, so the frame is run to
            // remove the old holder before the loaded one is added and claims Instance.
            Object.Destroy(convoy.gameObject);
            EngineHost.RunFrames(1);

            ConvoyHolder loaded = new GameObject("Convoy").AddComponent<ConvoyHolder>();
            Assert.True(loaded.TriggerLoad(false));

            Assert.Same(loaded, ConvoyHolder.Instance);
            Assert.Equal(33, loaded.Food.Value);
            Assert.Equal(8, loaded.FollowerCount);
            Assert.Equal(4, loaded.GetFollowers((string)null).Count(f => f.cardLink.Asset.name == "Pilgrim"));
            // Each cargo item is read as Equipment or else cast to Valuable, and the names are
            // sorted so the order of the saved list does not matter.
            Assert.Equal(new[] { "Luxury_Trinket", "Padded_Coat", "Trash_Scrap" }, loaded.cargo.Select(c => c is Equipment e ? e.linkedTemplate.Asset.name : ((Valuable)c).linkedTemplate.Asset.name).OrderBy(n => n));
            Assert.Equal("Rusty_Blade", loaded.prophet.equipment[0].linkedTemplate.Asset.name);
        }
            /// <summary>
            /// Food goes 15 + 5 = 20 and hope goes 10 - 4 = 6, so ResolveAsCost subtracts a
            /// positive amount. The two days are then expected to take 2 food and 1 hope each,
            /// giving 16 and 4.
            /// </summary>
            [Fact]
        public void StatChangesApplyAsChangesAndCosts()
        {
            ConvoyHolder convoy = NewConvoy();
            new ConvoyStatChange(ConvoyStat.Food, 5).ResolveChange();
            new ConvoyStatChange(ConvoyStat.Hope, 4).ResolveAsCost();
            convoy.ModifyStat(ConvoyStat.Days, 2);

            Assert.Equal(20 - 2 * 2, convoy.Food.Value);
            Assert.Equal(6 - 2, convoy.Hope.Value);
            Assert.Equal(2, convoy.GetDay());
            // Batteries stand at 10, so a cost equal to the stat is payable and one over it is
            // not; for operator health, though, a cost equal to the full health is refused and one
            // point less is accepted.
            Assert.True(convoy.CanPayStatCost(new ConvoyStatChange(ConvoyStat.Batteries, 10)));
            Assert.False(convoy.CanPayStatCost(new ConvoyStatChange(ConvoyStat.Batteries, 11)));
            int hp = convoy.GetStat(ConvoyStat.OperatorHealth);
            Assert.False(convoy.CanPayStatCost(new ConvoyStatChange(ConvoyStat.OperatorHealth, hp)));
            Assert.True(convoy.CanPayStatCost(new ConvoyStatChange(ConvoyStat.OperatorHealth, hp - 1)));
        }

        [Fact]
        public void ProphetLosingAllHealthEndsTheGameAsDestroyed()
        {
            ConvoyHolder convoy = NewConvoy();
            var reasons = new List<GameOverReason>();
            convoy.onEndGame += reasons.Add;

            // The negative change leaves the prophet at 1 hitpoint, which must not end the game;
            // the next -1 must raise onEndGame exactly once, with Destroyed.
            convoy.ApplyStatChange(new ConvoyStatChange(ConvoyStat.OperatorHealth, -(convoy.prophet.GetHitpoints() - 1)));
            Assert.Empty(reasons);
            convoy.ApplyStatChange(new ConvoyStatChange(ConvoyStat.OperatorHealth, -1));

            Assert.Equal(new[] { GameOverReason.Destroyed }, reasons);
        }

        [Fact]
        public void StarvingConvoyGrowsHungryAndDrainsFollowersAndProphet()
        {
            ConvoyHolder convoy = NewConvoy();
            convoy.Food.Value = 0;
            int hp = convoy.prophet.GetDamagedHitpoints();

            // With food at 0, one day makes the convoy hungry, wounds one follower and takes 1
            // prophet hitpoint; the second day is expected to leave the wound count at 1.
            convoy.ConsumeForDays(1);

            Assert.True(convoy.IsHungry());
            Assert.Equal(1, convoy.GetNumFollowerWounds());
            Assert.Equal(hp - 1, convoy.prophet.GetDamagedHitpoints());
            convoy.ConsumeForDays(1);
            Assert.Equal(1, convoy.GetNumFollowerWounds());
        }

        [Fact]
        public void ConflictRewardsOfBeastsActivateIntoCargoAndFood()
        {
            ConvoyHolder convoy = NewConvoy();
            List<RewardCard> cards = Factory<RewardFactory>.Instance.GetConflictRewards(Faction.Beast, 3, false, false);

            // Single throws unless exactly one Valuable card and one StatChange card come back, so
            // the assertions also fix the mix of the reward list.
            RewardCard trash = cards.Single(c => c.type == RewardCard.Type.Valuable);
            RewardCard meat = cards.Single(c => c.type == RewardCard.Type.StatChange);
            Assert.Equal(Valuable.ValuableType.Trash, trash.valuable.valuableType);
            Assert.Equal(ConvoyStat.Food, meat.statChange.stat);
            Assert.Equal(0, trash.GetCost());

            cards.ForEach(convoy.ActivateRewardCard);

            Assert.Contains(trash.valuable, convoy.cargo);
            Assert.Equal(15 + meat.statChange.change, convoy.Food.Value);
            // Batteries stay at their starting 10 because the trash card costs 0 and the meat card
            // is expected to be free as well.
            Assert.Equal(10, convoy.Batteries.Value);
        }

        [Fact]
        public void ShopCardsCostBatteriesWhenBought()
        {
            ConvoyHolder convoy = NewConvoy();
            // 500 batteries cover every card's price, so activating all three cards is never
            // refused and the drop in batteries equals the summed cost.
            convoy.Batteries.Value = 500;
            List<RewardCard> cards = Factory<RewardFactory>.Instance.GetShopCards(new[] { RewardType.Food, RewardType.ValuableLuxury, RewardType.Equipment }, 2, false);

            // The card types are expected in the same order as the RewardType values passed in:
            // food, luxury valuable, equipment.
            Assert.Equal(new[] { RewardCard.Type.StatChange, RewardCard.Type.Valuable, RewardCard.Type.Equipment }, cards.Select(c => c.type));
            Assert.True(cards[1].GetCost() > 0 && cards[2].GetCost() > 0);
            int cost = cards.Sum(c => c.GetCost());
            int food = convoy.Food.Value;

            cards.ForEach(convoy.ActivateRewardCard);

            Assert.Equal(food + cards[0].statChange.change, convoy.Food.Value);
            Assert.Contains(cards[1].valuable, convoy.cargo);
            Assert.Contains(cards[2].equipment, convoy.cargo);
            Assert.Equal(500 - cost, convoy.Batteries.Value);
        }

        [Fact]
        public void EventFollowerRewardRecruitsNamedWoundedFollowers()
        {
            ConvoyHolder convoy = NewConvoy();
            var reward = new GameEvents.GameEventReward
            {
                rewardType = RewardType.Followers, isDefinedRarity = true, isDefinedCard = true,
                followerCards = new[] { Resources.Load<CardFollower>("Cards/FollowerCard/Wolf"), Resources.Load<CardFollower>("Cards/FollowerCard/Hound") },
                valuableData = Resources.Load<ValuableData>("Databases/ValuableData/Followers_Beast"),
                followerWounds = 2, setFollowerName = true, followerFlag = "Fang,Claw",
            };
            // The wolf and the hound are recruited under the names Fang and Claw, in that order;
            // the test expects each to arrive with 1 wound and the follower count to go from 8 to
            // 10.
            RewardCard card = Factory<RewardFactory>.Instance.BuildDefinedRewardCard(reward, 1);

            convoy.ActivateRewardCard(card);

            Assert.Equal(10, convoy.FollowerCount);
            Follower fang = convoy.GetFollowers((string)null).Single(f => f.name == "Fang");
            Follower claw = convoy.GetFollowers((string)null).Single(f => f.name == "Claw");
            Assert.Equal("Wolf", fang.cardLink.Asset.name);
            Assert.Equal(FollowerType.Beast, fang.followerType);
            Assert.Equal(1, fang.wounds);
            Assert.Equal(1, claw.wounds);
        }

        [Fact]
        public void WoundsKillAtTheLimitAndRestHealsAndBlessingShieldsAWound()
        {
            ConvoyHolder convoy = NewConvoy();
            convoy.ModifyStat(ConvoyStat.FollowerBlessed, 1);
            Assert.Equal(1, convoy.GetStat(ConvoyStat.FollowerBlessed));

            // With one follower blessed, 8 wounds spread over 8 followers leave 7 wounded: the
            // blessing takes the eighth wound and is then used up.
            convoy.ModifyStat(ConvoyStat.FollowerWounds, 8);
            Assert.Equal(8, convoy.FollowerCount);
            Assert.Equal(0, convoy.GetNumFollowerBlessed(true));
            Assert.Equal(7, convoy.GetNumFollowerWounds());

            // A second round of 8 wounds kills the 7 followers already wounded (8 - 7 = 1 left)
            // and leaves the last one alive, since it had no wound before.
            convoy.ModifyStat(ConvoyStat.FollowerWounds, 8);
            Assert.Equal(1, convoy.FollowerCount);
            Assert.Equal(7, convoy.GetNumDeadFollowers());

            convoy.DoFollowerHeal();
            Assert.Equal(0, convoy.GetNumFollowerWounds());
        }

        [Fact]
        public void ProphetLevelsUpByTheXpTableAndLearnsForgetsCardsAndTalents()
        {
            ConvoyHolder convoy = NewConvoy();
            Operator prophet = convoy.prophet;
            Assert.False(prophet.CanLevelUp());

            // The experience for level 2 is expected to allow two level-ups from level 0, while
            // LevelUp takes only one, leaving level 1 and a battery cost for level 2.
            convoy.ModifyStat(ConvoyStat.Experience, Config.GetXpForLevel(2));
            Assert.Equal(2, prophet.GetMaxPossibleLevelUps());
            prophet.LevelUp();
            Assert.Equal(1, prophet.Level.Value);
            Assert.True(prophet.numForgetPoints > 0);
            Assert.Equal(Config.GetLevelUpBatteryCost(2), prophet.GetNextLevelCost());

            TalentOption[] talents = prophet.GetTalentsForNextLevel(7);
            Assert.NotEmpty(talents);
            prophet.LearnTalent(talents[0]);
            // Learning the first talent offered is expected to add a leader card (7 to 8);
            // forgetting a Strike then takes it back to 7.
            Assert.Equal(8, prophet.GetNumLeaderCards());

            Card strike = Resources.Load<Card>("Cards/LeaderCard/Strike");
            Assert.True(prophet.CanForgetCard());
            prophet.ForgetCard(strike);
            Assert.Equal(7, prophet.GetNumLeaderCards());
            Assert.Equal(1, prophet.numForgottenCards);
            Assert.Equal(2, prophet.GetLeaderCards(0, true).Count(c => c.name == "Strike"));
        }

        [Fact]
        public void GameScoreTotalsTheConvoyAtTheEnd()
        {
            ConvoyHolder convoy = NewConvoy();
            convoy.ModifyStat(ConvoyStat.Days, 1);
            convoy.ModifyStat(ConvoyStat.Believer, 3);
            convoy.ModifyStat(ConvoyStat.Followers, -2);

            var score = new GameScore(convoy, true);

            int resources = convoy.Food.Value + convoy.Hope.Value + convoy.Batteries.Value;
            int hp = convoy.prophet.GetDamagedHitpoints();
            // Days (1), believers (3), followers (8 - 2 = 6) and prophet hitpoints are each
            // weighted as written; the resource term is the sum of food, hope and batteries read
            // just before.
            Assert.Equal(1 * 10 + resources + 3 * 2 + 6 * 20 - 2 * 5 + hp * 5 + 1000, score.GetTotal());
        }
}
}
