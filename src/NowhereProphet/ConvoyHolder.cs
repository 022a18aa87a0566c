/*
 * Keeps one run's convoy state (resources, followers, cargo, the prophet, event flags, mindsets
 * and perk counters) in a single ConvoyData object, and is the only place that changes it, so the
 * whole run saves and loads as one unit. A run starts either through CreateNewGameData or through
 * TriggerLoad, and either path sets the initialized flag that TriggerSave needs. Travel steps
 * drain food and hope into Hunger and Despair counters, which wound followers and damage the
 * prophet. Follower changes go through a few helpers that move dead followers to a separate list
 * and raise the change events listeners subscribe to. A lazily found static instance lets other
 * code read difficulty, mutators and loadout IDs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Nortevik.Stats;
using NowhereProphet.StateMachine;
using NowhereProphet.Save;
using NowhereProphet.Travel;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Progress;
using NowhereProphet.Conflict;
using NowhereProphet.GameEvents;
using NowhereProphet.Convoy;

using Card = NowhereProphet.AssetPrototypes.Card;

using ValuableType = NowhereProphet.Convoy.Valuable.ValuableType;

namespace NowhereProphet
{
    public class ConvoyHolder : MonoBehaviour
    {
        /// <summary>
        /// Reads the static field rather than the Instance property, so it returns Normal until
        /// something has set that field, even if a holder exists in the scene.
        /// </summary>
        public static Difficulty Difficulty
        {
            get {
                if (instance != null)
                    return instance.data.difficulty;

                return Difficulty.Normal;
            }
        }

        /// <summary>
        /// A linear scan of the run's mutator array that returns false when there is no instance or
        /// no mutators.
        /// </summary>
        public static bool HasMutator(Mutator mut)
        {
            if (instance == null || instance.data.mutators == null || instance.data.mutators.Length == 0)
                return false;

            for (int i = 0; i < instance.data.mutators.Length; ++i)
            {
                if (instance.data.mutators[i] == mut)
                    return true;
            }

            return false;
        }

        public IntContainer Batteries { get { return data.Batteries; } }
        public int FollowerCount { get { return data.followers.Count; } }
        public IntContainer Food { get { return data.Food; } }
        public IntContainer Hope { get { return data.Hope; } }

        /// <summary>
        /// Counts consecutive travel steps on which food ran short. ConsumeFood resets it to zero
        /// and so does entering crypt travel. DoDrainDamage, GetDrainingEvent and
        /// GetEndOfGameReason read it.
        /// </summary>
        public int Hunger {
            get { return data.hunger; }
            private set { data.hunger = value; }
        }

        /// <summary>
        /// Counts consecutive travel steps on which hope ran short, in the same way as Hunger. Only
        /// ConsumeHope and ResetDespair change it.
        /// </summary>
        public int Despair {
            get { return data.despair; }
            private set { data.despair = value; }
        }


        public Operator prophet { get { return data.prophet; } }

        /// <summary>
        /// Returns the live list from data, so callers that add or remove items change the saved
        /// cargo directly.
        /// </summary>
        public List<Cargo> cargo { get { return data.cargo; } }

        //--------------------------------------------------------------------

        bool initialized = false;
        /// <summary>
        /// Set lazily by the Instance getter. The static members and the two loadout ID getters
        /// read it directly.
        /// </summary>
        static ConvoyHolder instance = null;

        // ---------------------------------------------------------------------

        ConvoyData data = new ConvoyData();
        /// <summary>
        /// Raised after any change to wounds, blessings or the follower list, with no details.
        /// Listeners are expected to re-read the state.
        /// </summary>
        public event Action onFollowerStatusChanged;
        /// <summary>
        /// Passes the new follower count and the change. Additions pass the number added, and
        /// deaths pass a negative number such as -1 or -num.
        /// </summary>
        public event Action<int, int> onFollowersChanged;
        /// <summary>
        /// Passes the mindset, its value after clamping, and the change that was requested. The
        /// requested change can differ from the change actually applied.
        /// </summary>
        public event Action<FollowerMindset, int, int> onMindsetChanged;
        public event Action<GameOverReason> onEndGame;

        // -------------------------------------------------------------------

        public enum FollowerDraining
        {
            None,
            Hunger,
            Despair
        }

        // ------------------------------------------------------------------------------

        public bool TriggerLoad(bool loadBackup)
        {
            // The && short-circuits, so assets are relinked and stats tracking starts only when
            // the save manager actually filled data.
            bool success = SaveManager.Load<ConvoySaveGame, ConvoyData>(data, loadBackup);
            success = success && InitLoadedData();
            return success;
        }

        public bool TriggerSave()
        {
            // Saving stays blocked until a new game is created or a load has relinked its assets,
            // so a partly built ConvoyData is never written.
            if (!initialized)
                return false;

            return SaveManager.Save<ConvoySaveGame, ConvoyData>(data);
        }

        public bool TriggerDeleteSave()
        {
            return SaveManager.Delete<ConvoySaveGame, ConvoyData>();
        }

        public void SetGameStateName(GameStateName stateName)
        {
            data.currentState = stateName;
        }

        //---------------------------------------------------------------------------
        // CREATE / LOAD

        public void CreateNewGameData(LoadoutClassData classLoadout, LoadoutConvoyData convoyLoadout, GameMode gameMode, Difficulty difficulty)
        {
            // The loadouts are stored only by unlock ID. The perk getters and GetPerkValue-based
            // logic later read these IDs.
            data.classLoadout = classLoadout.unlockID;

            data.convoyLoadout = convoyLoadout.unlockID;

            data.difficulty = difficulty;

            // The starting resources are set first, because ActivateRewardCard, called from
            // ResolveRewards, deducts each reward card's cost from Batteries.
            data.Batteries.Value = classLoadout.batteries + convoyLoadout.batteries;
            data.Hope.Value = classLoadout.hope + convoyLoadout.hope;
            data.Food.Value = classLoadout.food + convoyLoadout.food;

            // The prophet is built from the class loadout's leader. The second argument is passed
            // as zero here.
            data.prophet = Factory<OperatorFactory>.Instance.BuildOperator(classLoadout.leader, 0);

            // A name handed over through DataTransfer, for example from a naming screen, replaces
            // the generated name only when the key exists.
            if (DataTransfer.ExistsString("startProphetName"))
                data.prophet.SetName(DataTransfer.GetString("startProphetName"));

            ResolveRewards(convoyLoadout.DefinedCargo);
            ResolveRewards(classLoadout.DefinedCargo);

            // Starting followers skip the "new" marker, and initial=true keeps them from unlocking
            // the mythic recruit achievement.
            AddFollowers(convoyLoadout.GetFollowerCards(), null, true, true);

            // Perks receive this holder and can change any state set up above.
            ApplyPerks(convoyLoadout.unlockID, convoyLoadout.GetPerks());

            // Runs after perks, so deck membership and the percentage-based flags are based on
            // whatever follower count exists at this point.
            SetInitialFollowerData(convoyLoadout);

            // Passing true records the starting battery amount as earned once. Later gains are
            // counted through the onValueChanged hook.
            StartStatsTracking(true);

            initialized = true;
        }

        /// <summary>
        /// Each defined reward is built at level 1 and applied exactly as a picked reward would be,
        /// with its cost taken from Batteries. Cards that fail to build are skipped.
        /// </summary>
        private void ResolveRewards(GameEventReward[] definedCargo)
        {
            for(int i = 0; i < definedCargo.Length; ++i)
            {
                RewardCard card =  Factory<RewardFactory>.Instance.BuildDefinedRewardCard(definedCargo[i], 1);
                if(card != null)
                    ActivateRewardCard(card);
            }
        }

        /// <summary>
        /// Perk i is applied when the loadout progress reports slot i as unlocked. Perks beyond the
        /// length of the unlock array are always applied.
        /// </summary>
        private void ApplyPerks(string unlockID, LoadoutPerk[] perks)
        {
            if (perks == null)
                return;

            // Looks up the unlock state for this loadout ID. The returned bool array is indexed in
            // the same order as the perks array.
            GameProgress.LoadoutProgress progress = GameProgress.GetLoadoutProgress(unlockID);
            bool[] activePerks = progress.GetUnlocks();

            for (int i = 0; i < perks.Length; ++i)
            {
                if (perks[i] == null)
                    continue;

                if (i >= activePerks.Length || activePerks[i])
                    perks[i].ApplyPerk(this);
            }
        }

        /// <summary>
        /// After a shuffle, the first GetMaxConvoyDeckSize followers form the conflict deck and the
        /// rest stay in reserve. The loadout's definitions then give flags to consecutive runs of
        /// followers.
        /// </summary>
        private void SetInitialFollowerData(LoadoutConvoyData loadout)
        {
            data.followers.Shuffle();

            for (int i = 0; i < data.followers.Count; ++i)
            {
                data.followers[i].isNew = false;
                // For example, with a deck limit of 8 and 12 followers, indices 0–7 are in the
                // deck and 8–11 are not. The selection is random because of the shuffle above.
                data.followers[i].isInDeck = i < Config.GetMaxConvoyDeckSize();
            }

            // A cursor shared by all definitions, so each definition flags the followers that come
            // after those flagged by the previous one.
            int followed = 0;

            if (loadout != null && loadout.followerDefinitions != null)
            {
                for (int i = 0; i < loadout.followerDefinitions.Length; ++i)
                {
                    FollowerLoadoutDefinition definition = loadout.followerDefinitions[i];
                    // Definitions that ask for nothing, meaning no positive percentage and a count
                    // of zero, are skipped, and so are definitions without a flag.
                    if (definition.percentage <= 0f && definition.count == 0)
                        continue;

                    if (definition.followerFlag == string.Empty)
                        continue;

                    int defNum;
                    // An explicit count takes precedence over the percentage. A percentage of 0.3
                    // with 10 followers gives RoundToInt(3.0) = 3, and percentages are clamped to
                    // 0–1 first.
                    if (definition.count > 0)
                    {
                        defNum = definition.count;
                    }
                    else
                    {
                        defNum = Mathf.RoundToInt(FollowerCount * Mathf.Clamp01(definition.percentage));
                    }

                    for (int j = 0; j < defNum; ++j)
                    {
                        // Stops assigning flags entirely, including for any later definitions,
                        // once every follower already has a flag from this pass.
                        if (followed >= data.followers.Count)
                        {
                            Debug.LogWarning("Trying to set more initial follower info than there are followers!");
                            return;
                        }

                        if (definition.followerFlag != string.Empty)
                            data.followers[followed].flag = definition.followerFlag;

                        ++followed;
                    }
                }
            }
        }

        /// <summary>
        /// Relinking restores the asset references after deserialization. Its result decides
        /// whether saving is allowed.
        /// </summary>
        public bool InitLoadedData()
        {
            initialized = data.RelinkAssetsAfterLoad();

            // Passing false keeps the loaded battery total from being counted as earned a second
            // time.
            StartStatsTracking(false);

            return initialized;
        }

        /// <summary>
        /// Removes the battery handler so that the container no longer calls back into a destroyed
        /// holder.
        /// </summary>
        private void OnDestroy()
        {
            StopStatsTracking();
        }

        //----------------------------------------------------------

        public ConvoyData GetData()
        {
            return data;
        }

        public int GetDay()
        {
            return data.daysTravelled;
        }

        public GameMode GetGameMode()
        {
            return data.gameMode;
        }

        public void SetGameMode(GameMode gameMode)
        {
            data.gameMode = gameMode;
        }

        public bool HasRandomSeed()
        {
            return data.randomSeedSet;
        }

        public int GetRandomSeed()
        {
            return data.randomSeed;
        }

        /// <summary>
        /// Setting a seed also marks it as set, which is what HasRandomSeed reports. The two values
        /// are never cleared here.
        /// </summary>
        public void SetRandomSeed(int seed)
        {
            data.randomSeed = seed;
            data.randomSeedSet = true;
        }

        public Mutator[] GetMutators()
        {
            return data.mutators;
        }

        public void SetMutators(Mutator[] muts)
        {
            data.mutators = muts;
        }

        /// <summary>
        /// Raises onEndGame only when there are subscribers. Without listeners, a game over has no
        /// effect.
        /// </summary>
        protected void SendEndGame(GameOverReason reason = GameOverReason.UNKNOWN)
        {
            if (onEndGame != null)
                onEndGame(reason);
        }

        private void StartStatsTracking(bool setInitial)
        {
            if(setInitial)
                GameStats.Increment(GameStatsScope.Game, "BatteriesEarned", Batteries.Value);

            // From this point on, every change to Batteries reaches IncrementBatteries.
            Batteries.onValueChanged += IncrementBatteries;
        }

        private void StopStatsTracking()
        {
            Batteries.onValueChanged -= IncrementBatteries;
        }

        /// <summary>
        /// Only gains are counted, so spending 5 batteries and later gaining 3 adds 3 to
        /// BatteriesEarned.
        /// </summary>
        private void IncrementBatteries(int value, int change)
        {
            if(change > 0)
            {
                GameStats.Increment(GameStatsScope.Game, "BatteriesEarned", change);
            }
        }

        //------------------------------------------------------------------------------
        // GENERIC STAT

        public int GetStat(ConvoyStat stat)
        {
            //data
            if (GetStatContainer(stat) != null)
                return GetStatContainer(stat).Value;

            //other
            switch (stat)
            {
                case ConvoyStat.OperatorHealth:
                    return prophet.GetDamagedHitpoints();

                case ConvoyStat.FollowerWounds:
                    // Returns the number of wounded followers, not the sum of their wounds.
                    return GetNumFollowerWounds();

                case ConvoyStat.FollowerBlessed:
                    // Returns the count of followers who are currently blessed.
                    return GetNumFollowerBlessed(true);

                case ConvoyStat.Followers:
                    return FollowerCount;

                case ConvoyStat.Altruist:
                    return data.numAltruists;

                case ConvoyStat.Believer:
                    return data.numBelievers;

                case ConvoyStat.Scholar:
                    return data.numScholars;

                case ConvoyStat.Focus:
                    return prophet.numForgetPoints;
            }

            return 0;
        }

        private IntContainer GetStatContainer(ConvoyStat stat)
        {
            switch(stat)
            {
                case ConvoyStat.Food:
                    return Food;

                case ConvoyStat.Batteries:
                    return Batteries;

                case ConvoyStat.Hope:
                    return Hope;
            }

            return null;
        }


        //---------------------------------------------------------------------------
        // STAT CHANGE

        public bool CanPayStatCost(ConvoyStatChange change)
        {
            // Health must stay above the cost, so a cost of 5 against a reported 5 is refused
            // while a cost of 4 is allowed. Other stats may be spent down to exactly zero.
            if (change.stat == ConvoyStat.OperatorHealth)
                return GetStat(change.stat) > change.change;

            return GetStat(change.stat) >= change.change;
        }

        public void ApplyStatCost(ConvoyStatChange change)
        {
            // A cost is the stat change with its sign flipped, so a Food cost of 3 becomes
            // ModifyStat(Food, -3).
            ModifyStat(change.stat, -change.change);
        }

        public void ApplyStatChange(ConvoyStatChange change)
        {
            ModifyStat(change.stat, change.change);
        }

        /// <summary>
        /// Applies a signed change. Stats that need more than an addition are handled in the switch
        /// and return early. Food, Batteries and Hope fall through to plain addition on their
        /// containers, and any other stat is ignored.
        /// </summary>
        public void ModifyStat(ConvoyStat stat, int change)
        {
            switch(stat)
            {
                case ConvoyStat.Followers:
                    // A gain recruits that many random followers, and a loss kills from the front
                    // of the current follower order. A change of zero does nothing.
                    if (change > 0)
                        AddFollowers(change);
                    else if (change < 0)
                        KillFollowers(Mathf.Abs(change));
                    return;

                case ConvoyStat.Altruist:
                    ChangeMindset(FollowerMindset.Altruist, change);
                    return;

                case ConvoyStat.Believer:
                    ChangeMindset(FollowerMindset.Believer, change);
                    return;

                case ConvoyStat.Scholar:
                    ChangeMindset(FollowerMindset.Scholar, change);
                    return;

                case ConvoyStat.Focus:
                    prophet.numForgetPoints += change;
                    return;

                case ConvoyStat.OperatorHealth:
                    // The sign is inverted, so a positive health change is passed as negative
                    // damage and heals the prophet.
                    prophet.TakeDamage(-change, true);
                    return;

                case ConvoyStat.FollowerWounds:
                    // A positive value wounds and any other value heals, so zero leads to
                    // HealFollowers(0).
                    if (change > 0)
                        WoundFollowers(change);
                    else
                        HealFollowers(-change);
                    return;

                case ConvoyStat.FollowerBlessed:
                    // The sign selects the direction: positive blesses unblessed followers and
                    // negative removes blessings.
                    BlessFollowers(change);
                    return;

                case ConvoyStat.Experience:
                    prophet.Experience.Value += change;
                    return;

                case ConvoyStat.Days:
                    // Each day eats food and hope and can drain, exactly like normal travel.
                    ConsumeForDays(change);
                    return;
            }

            IntContainer container = GetStatContainer(stat);

            if (container != null)
                container.Value += change;
        }

        //------------------------------------------------------------------------------
        // REWARD CARDS

        public bool CanActivateRewardCard(RewardCard card)
        {
            // Only the battery cost is checked. The reward's own effect is not validated.
            return Batteries.Value >= card.GetCost();
        }

        public void ActivateRewardCard(RewardCard card)
        {
            // The cost is deducted before the effect. Nothing here stops Batteries from going
            // below the cost if CanActivateRewardCard was skipped.
            Batteries.Value -= card.GetCost();
            switch (card.type)
            {
                case RewardCard.Type.Valuable:
                    AddCargo(card.valuable);
                    break;

                case RewardCard.Type.Equipment:
                    AddCargo(card.equipment);
                    break;

                case RewardCard.Type.Follower:
                    // The follower cards are stored as asset links, so each one is cast to
                    // CardFollower before recruiting. The spawn definitions pair with them by
                    // index.
                    CardFollower[] cards = new CardFollower[card.followerCards.Length];
                    for (int i = 0; i < card.followerCards.Length; ++i)
                        cards[i] = (CardFollower)card.followerCards[i].Asset;

                    // isOpened decides whether the recruits skip the "new" marker.
                    AddFollowers(cards, card.followersDefs, card.isOpened, false);
                    break;

                case RewardCard.Type.StatChange:
                    ModifyStat(card.statChange.stat, card.statChange.change);
                    break;
            }
        }

        //--------------------------------------------------------------------------------------
        // EVENTS

        public bool ResolveWound(int followerUID, int targetWounds)
        {
            Follower follower = GetFollowerByUID(followerUID, false);

            if (follower == null)
                return false;

            int cappedWounds = follower.GetCappedWounds();

            if (cappedWounds != targetWounds)
            {
                AddWound(follower, targetWounds - cappedWounds);
                return true;
            }

            return false;
        }

        public bool ResolveDefinedEventLoss(GameEventLoss loss)
        {
            Debug.Log("Resolving Loss " + loss.followerAmount + " TAG: " + loss.followerTag);
            // The tag is trimmed, and the matches are copied so that the kills below can change
            // data.followers without disturbing this list.
            List<Follower> taggedFollowers = new List<Follower>(GetFollowers(loss.followerTag.Trim()));
            if (taggedFollowers.Count == 0)
                return false;

            // The shuffle makes the first N entries a random choice of victims.
            taggedFollowers.Shuffle();
            int lostFollowers = taggedFollowers.Count;
            // Without affectAllFollowers, at most followerAmount followers are hit. Asking for 5
            // with 3 tagged hits 3.
            if(!loss.affectAllFollowers)
                lostFollowers = Mathf.Min(taggedFollowers.Count, loss.followerAmount);

            for (int i = 0; i < lostFollowers; ++i)
            {
                // A loss with zero wounds kills outright, and any other value wounds instead,
                // which AddWound can still turn into a death.
                if (loss.wounds == 0)
                    KillFollower(taggedFollowers[i]);
                else
                    AddWound(taggedFollowers[i], loss.wounds);
            }

            // Returns true whenever at least one tagged follower existed, even though the deaths
            // here go through KillFollower and raise no follower events.
            return true;
        }

        //---------------------------------------------------------------------------------------
        // CONSUME

        public void ConsumeForDays(int numDays)
        {
            for (int i = 0; i < numDays; ++i)
            {
                ConsumeFood();
                ConsumeHope();
                DoDrainDamage();
            }

            AddDays(numDays);
        }

        /// <summary>
        /// Crypt travel costs hope only. Hunger is cleared first, so the drain rules see only
        /// despair, and no days are counted.
        /// </summary>
        public void ConsumeCryptTravel(int numSteps)
        {
            Hunger = 0;
            for (int i = 0; i < numSteps; ++i)
            {
                ConsumeHope();
                DoDrainDamage();
            }
        }

        private void AddDays(int numDays)
        {
            data.daysTravelled += numDays;
            GameStats.Increment(GameStatsScope.Journey, "DaysTravelled", numDays);
        }

        /// <summary>
        /// The shortfall is measured before the deduction, and the full cost is always subtracted.
        /// With a cost of 3 and 2 food, the shortfall is 1 and Hunger rises. With exactly 3 food,
        /// Hunger resets to 0.
        /// </summary>
        private void ConsumeFood()
        {
            int foodCost = Config.GetFoodTravelCost(1);
            int starvDif = Mathf.Max(0, foodCost - Food.Value);

            Food.Value -= foodCost;

            if (starvDif > 0)
                ++Hunger;
            else
                Hunger = 0;
        }

        /// <summary>
        /// Works the same way as ConsumeFood, with Hope feeding the Despair counter.
        /// </summary>
        private void ConsumeHope()
        {
            int hopeCost = Config.GetHopeTravelCost(1);
            int despairDif = Mathf.Max(0, hopeCost - Hope.Value);

            Hope.Value -= hopeCost;

            if (despairDif > 0)
                ++Despair;
            else
                Despair = 0;
        }

        private void DoDrainDamage()
        {
            //Do once every two days if hungry OR every two days if despairing
            if (Hunger == 0 && Despair == 0)
                return;

            // With only one shortage active, even counter values skip the drain, so damage falls
            // on counts 1, 3, 5 and so on. With both shortages active, every step drains.
            if (Hunger > 0 && Despair == 0 && Hunger % 2 == 0)
                return;

            if (Despair > 0 && Hunger == 0 && Despair % 2 == 0)
                return;

            // One wound is spread to a follower through the same ordering ShiftFollowerWounds
            // uses.
            WoundFollowers(1);

            int hp = prophet.GetDamagedHitpoints();
            int dmg = 1;
            // The prophet's damage is capped so the reported hitpoints never drop below 5. At 6
            // one point is taken, at 5 none, and below 5 the negative result is skipped.
            if ((hp - dmg) < 5)
                dmg = hp - 5;

            if (dmg > 0)
                prophet.TakeDamage(dmg, true);
        }

        public bool IsHungry()
        {
            return Hunger > 0;
        }

        /// <summary>
        /// Counts as starved only when hungry with no followers left and no food, the condition
        /// that ends a run.
        /// </summary>
        public bool IsStarved()
        {
            return Hunger > 0 && FollowerCount == 0 && Food.Value == 0;
        }

        public bool IsDesperate()
        {
            return Despair > 0;
        }

        public bool IsDeserted()
        {
            return Despair > 0 && FollowerCount == 0 && Hope.Value == 0;
        }

        /// <summary>
        /// Hunger is rolled first, with a chance taken from the Hunger counter. The despair roll
        /// happens only if that roll fails, so hunger events take precedence when both shortages
        /// are active.
        /// </summary>
        public FollowerDraining GetDrainingEvent()
        {
            if (IsHungry() == false && IsDesperate() == false)
                return FollowerDraining.None;

            if (UnityEngine.Random.value < Config.GetDrainingEventChance(Hunger))
                return FollowerDraining.Hunger;

            if (UnityEngine.Random.value < Config.GetDrainingEventChance(Despair))
                return FollowerDraining.Despair;

            return FollowerDraining.None;
        }

        public void ResetHunger()
        {
            Hunger = 0;
        }

        public void ResetDespair()
        {
            Despair = 0;
        }

        //--------------------------------------------------------------------------

        public bool ShareSelectedCargo(Cargo item)
        {
            // Only valuables can be shared. Food feeds the Food stat, Luxury feeds Hope, and other
            // valuable types return false and stay in cargo.
            Valuable valuable = item as Valuable;
            bool useItem = false;

            if (valuable == null)
                return false;

            if (valuable.valuableType == ValuableType.Food)
            {
                useItem = AddToStat(valuable, Food);
            }

            else if (valuable.valuableType == ValuableType.Luxury)
            {
                // The buff is applied only when the share actually raised Hope, and its duration
                // depends on the valuable's level.
                useItem = AddToStat(valuable, Hope);

                // Luxury also potentially has a buff attached
                ValuableDataLuxury lux = valuable.linkedTemplate.Asset as ValuableDataLuxury;
                if (useItem && lux.HasBuff())
                {
                    prophet.SetTemporaryBuff(lux.buff.buff, lux.buff.GetDurationForLevel(valuable.level));
                }
            }

            // The item is consumed only when it raised its stat, so sharing into a full stat keeps
            // the item.
            if (useItem)
                RemoveCargo(valuable);

            return useItem;
        }

        private bool AddToStat(Valuable valuable, IntContainer stat)
        {
            int val = GetShareEffectForStat(valuable, stat);
            stat.Value += val;

            return val > 0;
        }

        /// <summary>
        /// Returns the amount a share would add, capped at the stat's remaining room. With max 10,
        /// value 8 and a share value of 5, the result is 2. A stat already at max, or a null
        /// valuable, gives 0.
        /// </summary>
        public int GetShareEffectForStat(Valuable valuable, IntContainer stat)
        {
            if (stat.IsAtMax() || valuable == null)
                return 0;

            int shareVal = valuable.GetShareValue();

            if (stat.useMaxValue)
                return Mathf.Min(shareVal, stat.maxValue - stat.Value);
            else
                return shareVal;
        }

        //---------------------------------------------------------------------------

        public void ResetHope()
        {
            Hope.Value = 0;
        }

        //---------------------------------------------------------------------------
        // FOLLOWERS

        public void DoFollowerHeal()
        {
            AddDays(1);
            HealFollowers(Config.GetRestHealAmount(false));
        }

        public void DoProphetHeal()
        {
            AddDays(1);
            // Healing the prophet is done by lowering the Damage container, not through
            // TakeDamage.
            prophet.Damage.Value -= Config.GetRestHealAmount(true);
        }

        public bool HasNewFollower()
        {
            for (int i = data.followers.Count - 1; i >= 0; --i)
            {
                if (data.followers[i].isNew)
                    return true;
            }

            return false;
        }

        public bool HasWoundedFollowers()
        {
            for (int i = data.followers.Count - 1; i >= 0; --i)
            {
                if (data.followers[i].wounds > 0)
                    return true;
            }

            return false;
        }

        public bool HasBlessedFollowers()
        {
            for (int i = data.followers.Count - 1; i >= 0; --i)
            {
                if (data.followers[i].IsBlessed())
                    return true;
            }

            return false;
        }

        public int GetNumFollowerWounds()
        {
            int count = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].wounds > 0)
                    count += 1;
            }

            return count;
        }

        /// <summary>
        /// Counts blessed followers when passed true and unblessed followers when passed false.
        /// </summary>
        public int GetNumFollowerBlessed(bool isBlessed)
        {
            int count = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].IsBlessed() == isBlessed)
                    count += 1;
            }

            return count;
        }

        public int GetNumFollowers(FollowerType type)
        {
            int count = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].followerType == type)
                    count += 1;
            }

            return count;
        }

        public int GetNumFollowers(Faction faction)
        {
            int count = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                CardFollower card = data.followers[i].cardLink.Asset as CardFollower;
                if (card != null && card.primaryFaction == faction)
                    count += 1;
            }

            return count;
        }

        /// <summary>
        /// A blank or whitespace flag matches every follower.
        /// </summary>
        public int GetNumFollowers(string flag)
        {
            if (string.IsNullOrEmpty(flag.Trim()))
                return FollowerCount;

            int count = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].HasFlag(flag))
                    count += 1;
            }

            return count;
        }

        public int GetNumDeadFollowers()
        {
            return data.deadFollowers.Count;
        }

        /// <summary>
        /// Returns the live follower list itself when there is no active filter, so callers must
        /// not modify the result. Filtered results are new lists.
        /// </summary>
        public List<Follower> GetFollowers(FollowerDefinition definition = null)
        {
            if (definition == null || !definition.HasActiveFilter())
                return data.followers;

            return data.followers.FindAll(item => definition.Matches(item));
        }


        public List<Follower> GetFollowers(string flag)
        {
            if(string.IsNullOrEmpty(flag))
                return data.followers;

            return data.followers.FindAll(item => item.HasFlag(flag));
        }

        public List<Follower> GetFollowers(FollowerFilter filter, bool matchHard = true)
        {
            if (filter == null || !filter.HasActiveFilter())
                return data.followers;

            return data.followers.FindAll(item => filter.Matches(item, matchHard));
        }


        private List<Follower> GetLivingFollowersOfType(FollowerType followerType, string flag)
        {
            if(string.IsNullOrEmpty(flag))
                return data.followers.FindAll(item => item.followerType == followerType);

            return data.followers.FindAll(item => item.followerType == followerType && item.HasFlag(flag));
        }

        /// <summary>
        /// Only null returns every dead follower. An empty string is passed on to HasFlag.
        /// </summary>
        private List<Follower> GetDeadFollowers(string flag)
        {
            if(flag == null)
                return data.deadFollowers;

            return data.deadFollowers.FindAll(item => item.HasFlag(flag));
        }

        private List<Follower> GetDeadFollowersOfType(FollowerType followerType, string flag)
        {
            if(string.IsNullOrEmpty(flag))
                return data.deadFollowers.FindAll(item => item.followerType == followerType);

            return data.deadFollowers.FindAll(item => item.followerType == followerType && item.HasFlag(flag));
        }

        /// <summary>
        /// A new list with the living followers first, then the dead. Changing it leaves data
        /// untouched.
        /// </summary>
        public List<Follower> GetLivingAndDeadFollowers()
        {
            List<Follower> followers = new List<Follower>(data.followers);
            followers.AddRange(data.deadFollowers);
            return followers;
        }

        /// <summary>
        /// Each card becomes a Follower with the next UID, which increases with every recruit and
        /// is never reused. The spawn definition at the same index applies when it exists. The
        /// whole list is reshuffled afterwards, which changes which followers GetNextFollowerToDie
        /// and KillFollowers pick.
        /// </summary>
        public void AddFollowers(CardFollower[] cards, FollowerSpawnDefinition[] definitions = null, bool turnOffNew = false, bool initial = false)
        {
            for (int i = 0; i < cards.Length; ++i)
            {
                Follower follower = new Follower(data.nextFollowerUID++);
                FollowerSpawnDefinition def = (definitions != null && i < definitions.Length) ? definitions[i] : null;
                follower.InitFollower(cards[i], def);
                if (turnOffNew)
                    follower.isNew = false;

                data.followers.Add(follower);
                // Marks the card as seen in the conflict stats, keyed by card.
                GameStats.SetStat(GameStatsScope.Conflict, StatKeys.GetCardKey(cards[i]), true);

                if (!initial && cards[i].rarity == Rarity.Mythic)
                {
                    GameAchievements.UnlockAchievement("followerrecruit_mythic");
                }
            }

            data.followers.Shuffle();

            if (onFollowersChanged != null)
                onFollowersChanged(FollowerCount, cards.Length);

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        private void AddFollowers(int num)
        {
            CardFollower[] cards = GetRandomFollowerCards(num).ToArray();
            AddFollowers(cards);
        }

        /// <summary>
        /// With a path, every card is drawn from that path. Without one, the factory's default pool
        /// is used.
        /// </summary>
        private List<CardFollower> GetRandomFollowerCards(int num, string path = null)
        {
            List<CardFollower> cards = new List<CardFollower>();
            if (path != null)
            {
                for (int i = 0; i < num; ++i)
                {
                    cards.Add(Factory<FollowerFactory>.Instance.GetRandomFollower(path));
                }
            }
            else
            {
                for (int i = 0; i < num; ++i)
                {
                    cards.Add(Factory<FollowerFactory>.Instance.GetRandomFollower());
                }
            }

            return cards;
        }

        /// <summary>
        /// Both helpers return before ShiftFollowerWounds when no followers exist, because that
        /// method indexes the list without checking it is empty.
        /// </summary>
        private void HealFollowers(int num)
        {
            if (FollowerCount == 0)
                return;

            ShiftFollowerWounds(num, -1);

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        private void WoundFollowers(int num)
        {
            if (FollowerCount == 0)
                return;

            ShiftFollowerWounds(num, 1);

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        /// <summary>
        /// A positive num draws from unblessed followers and blesses them. A negative num draws
        /// from blessed followers and removes their blessing. The count is limited by how many
        /// qualify, and the status event fires even when nothing changed.
        /// </summary>
        private void BlessFollowers(int num)
        {
            if (FollowerCount == 0)
                return;

            List<Follower> followers = GetFollowersIsBlessed(num < 0);

            int numChanges = Mathf.Min(followers.Count, Mathf.Abs(num));
            bool becomeBlessed = num > 0;
            for (int i = 0; i < numChanges; ++i)
            {
                followers[i].Bless(becomeBlessed);
            }

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        /// <summary>
        /// Spreads num single-wound steps in rounds over the sorted followers, one per eligible
        /// follower per round. With 3 followers and num 5, the first round gives 3 and the second
        /// gives 2 to the first two. The loop ends when num runs out or a full round changes
        /// nothing.
        /// </summary>
        private void ShiftFollowerWounds(int num, int woundChange)
        {
            List<Follower> followers = GetFollowersByWounds(woundChange > 0);
            bool changed = false;
            int curIndex = 0;

            List<Follower> mortGoons = new List<Follower>();

            while (num > 0)
            {
                // Followers that refuse this change, because they are already at a limit, are
                // skipped without using up one of the steps.
                if (followers[curIndex].CanChangeWounds(woundChange))
                {
                    followers[curIndex].ChangeWounds(woundChange);
                    num--;
                    changed = true;

                    // Deaths are delayed until the loop ends, because killing would reshuffle
                    // data.followers while the sorted copy is being walked.
                    if (woundChange > 0 && followers[curIndex].IsMortallyWounded())
                        mortGoons.Add(followers[curIndex]);
                }

                curIndex++;
                if (curIndex >= followers.Count)
                {
                    if (changed == false)
                        break;

                    curIndex = 0;
                    changed = false;
                }
            }

            // Healing cannot kill, so it returns here. The status event is raised by the caller.
            if (woundChange < 0)
                return;

            int prevCount = data.followers.Count;

            for (int i = 0; i < mortGoons.Count; ++i)
                KillFollower(mortGoons[i]);

            // The list shrank, so this value is negative. Two deaths give -2, matching the
            // negative-count convention of KillFollowers.
            int numKilled = data.followers.Count - prevCount;

            if (numKilled != 0 && onFollowersChanged != null)
                onFollowersChanged(FollowerCount, numKilled);
        }

        /// <summary>
        /// Shuffling before sorting breaks ties at random. Ascending order puts followers with the
        /// fewest wounds first, then those outside the deck (false sorts before true), then lower
        /// rarity. This is the order wounds are handed out in, and healing uses the reverse.
        /// </summary>
        public List<Follower> GetFollowersByWounds(bool ascending)
        {
            List<Follower> followers = data.followers.ShallowCopy();
            followers.Shuffle();

            if (ascending)
                followers.Sort((a, b) => CompareFollowersForWoundSort(a, b));
            else
                followers.Sort((a, b) => CompareFollowersForWoundSort(b, a));

            return followers;
        }

        public List<Follower> GetFollowersIsBlessed(bool isBlessed)
        {
            List<Follower> followers = new List<Follower>();
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].IsBlessed() == isBlessed)
                    followers.Add(data.followers[i]);
            }

            followers.Shuffle();
            return followers;
        }

        /// <summary>
        /// Compares followers by capped wounds, then deck membership, then rarity value.
        /// </summary>
        private int CompareFollowersForWoundSort(Follower a, Follower b)
        {
            int aWV = a.GetCappedWounds();
            int bWV = b.GetCappedWounds();

            if (aWV != bWV)
                return aWV.CompareTo(bWV);

            if (a.isInDeck != b.isInDeck)
                return a.isInDeck.CompareTo(b.isInDeck);

            return RarityHelper.GetRarityValue(a.cardLink.Asset.rarity).CompareTo(RarityHelper.GetRarityValue(b.cardLink.Asset.rarity));
        }

        /// <summary>
        /// Wounds a follower directly and kills them at once if they become mortally wounded,
        /// raising a count event of -1. Negative numWounds heals and never kills.
        /// </summary>
        public void AddWound(Follower follower, int numWounds = 1)
        {
            follower.ChangeWounds(numWounds);

            if(numWounds > 0 && follower.IsMortallyWounded())
            {
                KillFollower(follower);
                if (onFollowersChanged != null)
                    onFollowersChanged(FollowerCount, -1);
            }

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        /// <summary>
        /// Moves a follower from the living list to the dead list and reshuffles. It raises no
        /// events, so callers that need listeners notified must raise them.
        /// </summary>
        private void KillFollower(Follower follower)
        {
            follower.Kill();
            data.deadFollowers.Add(follower);
            data.followers.Remove(follower);

            data.followers.Shuffle();

            GameStats.Increment(GameStatsScope.Conflict, "FollowersLost", 1);
        }


        public void BlessFollower(Follower follower)
        {
            follower.Bless(true);

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        /// <summary>
        /// Kills the first num followers in the current order, which is the order
        /// GetNextFollowerToDie exposes, and caps num at the follower count.
        /// </summary>
        private void KillFollowers(int num)
        {
            if (FollowerCount == 0 || num == 0)
                return;

            num = Mathf.Min(num, FollowerCount);

            for (int i = 0; i < num; ++i)
            {
                Follower follower = data.followers[i];
                follower.Kill();
                data.deadFollowers.Add(follower);
            }

            data.followers.RemoveRange(0, num);

            data.followers.Shuffle();

            GameStats.Increment(GameStatsScope.Conflict, "FollowersLost", num);

            if (onFollowersChanged != null)
                onFollowersChanged(FollowerCount, -num);

            if (onFollowerStatusChanged != null)
                onFollowerStatusChanged();
        }

        /// <summary>
        /// Negative UIDs are rejected at once, since UIDs start at the counter in data and only
        /// increase. Living followers are searched first, then the dead ones only when includeDead
        /// is set.
        /// </summary>
        public Follower GetFollowerByUID(int uid, bool includeDead = false)
        {
            if(uid < 0)
            {
                Debug.Log("No Follower with UID " + uid + " (Include Dead: " + includeDead + ") possible!");
                return null;
            }

            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].uid == uid)
                    return data.followers[i];
            }

            if(includeDead)
            {
                for (int i = 0; i < data.deadFollowers.Count; ++i)
                {
                    if (data.deadFollowers[i].uid == uid)
                        return data.deadFollowers[i];
                }
            }

            Debug.Log("No Follower with UID " + uid + " (Include Dead: " + includeDead + ") found!");
            return null;
        }

        /// <summary>
        /// Prefers a living follower of the requested type that carries the flag. Failing that, any
        /// living follower with the flag is chosen, where a null or empty flag means any follower.
        /// Returns null only when that set is also empty.
        /// </summary>
        public Follower GetRandomLivingFollower(FollowerType followerType, string flag = null)
        {
                List<Follower> followers = GetLivingFollowersOfType(followerType, flag);

                if (followers.Count > 0)
                    return followers.GetRandom();

                followers = GetFollowers(flag);
                if (followers.Count > 0)
                    return followers.GetRandom();

            return null;
        }

        /// <summary>
        /// Uses the same fallback as the living version over the dead list. Here a null flag widens
        /// the fallback to every dead follower.
        /// </summary>
        public Follower GetRandomDeadFollower(FollowerType followerType, string flag = null)
        {
            List<Follower> followers = GetDeadFollowersOfType(followerType, flag);
            if (followers.Count > 0)
                return followers.GetRandom();

            followers = GetDeadFollowers(flag);
            if (followers.Count > 0)
                return followers.GetRandom();

            return null;
        }

        /// <summary>
        /// Index 0 is the follower KillFollowers would take first, and the prediction holds until
        /// the next reshuffle.
        /// </summary>
        public Follower GetNextFollowerToDie(int index = 0)
        {
            if (FollowerCount < index + 1)
                return null;

            return data.followers[index];
        }

        // -----------------------------------------------------

        public string GetOperatorName()
        {
            return data.prophet.name;
        }

        public string GetRandomFollowerName()
        {
            return NameGenerator.GetFollowerName();
        }

        public bool HasMindset(FollowerMindset mindset, int targetValue = 1)
        {
            return GetMindsetValue(mindset) >= targetValue;
        }

        public int GetMindsetValue(FollowerMindset mindset)
        {
            switch (mindset)
            {
                case FollowerMindset.Believer:
                    return data.numBelievers;
                case FollowerMindset.Scholar:
                    return data.numScholars;
                case FollowerMindset.Altruist:
                    return data.numAltruists;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A zero change, or a decrease from zero, does nothing and raises no event. The Altruist
        /// value cannot rise while the convoy is tainted. Every value is clamped to 0–100, so 98
        /// plus 5 gives 100, but listeners receive the requested change of 5.
        /// </summary>
        private void ChangeMindset(FollowerMindset mindset, int change)
        {
            if (change == 0 || (GetMindsetValue(mindset) == 0 && change < 0))
                return;

            if(mindset == FollowerMindset.Altruist)
            {
                if (IsTainted() && change > 0)
                    return;

                data.numAltruists = Mathf.Clamp(data.numAltruists + change, 0, 100);
            }
            else if (mindset == FollowerMindset.Believer)
            {
                data.numBelievers = Mathf.Clamp(data.numBelievers + change, 0, 100);
            }
            else if (mindset == FollowerMindset.Scholar)
            {
                data.numScholars = Mathf.Clamp(data.numScholars + change, 0, 100);
            }

            int newVal = GetMindsetValue(mindset);
            if (onMindsetChanged != null)
                onMindsetChanged(mindset, newVal, change);
        }

        public bool IsProphetDamaged()
        {
            return prophet.Damage.Value > 0;
        }

        public void TriggerGameOver(Operator ops)
        {
            SendEndGame(GetEndOfGameReason());
        }

        /// <summary>
        /// Destruction takes precedence. During travel, hunger counts as the cause only when it is
        /// strictly greater than despair, so equal counters such as 2 and 2 report Depressed. Any
        /// other case is UNKNOWN.
        /// </summary>
        private GameOverReason GetEndOfGameReason()
        {
            if (data.prophet.Damage.Value >= data.prophet.GetHitpoints())
            {
                return GameOverReason.Destroyed;
            }
            else if (data.currentState == GameStateName.Travel)
            {
                if (Hunger > 0 && Hunger > Despair)
                    return GameOverReason.Starved;
                else if (Despair > 0)
                    return GameOverReason.Depressed;
            }

            return GameOverReason.UNKNOWN;
        }

        //-------------------------------------------------------
        // CARGO

        public void AddCargo(Cargo newItem)
        {
            cargo.Add(newItem);
        }

        /// <summary>
        /// Equipment is compared by reference to the prophet's slots. A match empties the first
        /// matching slot and returns without also searching cargo. Everything else is removed from
        /// the cargo list.
        /// </summary>
        public bool RemoveCargo(Cargo item)
        {
            if(item is Equipment)
            {
                for(int i = 0; i < prophet.equipment.Length; ++i)
                {
                    if((object)prophet.equipment[i] == (object)item)
                    {
                        prophet.equipment[i] = null;
                        return true;
                    }
                }
            }

            return cargo.Remove(item);
        }

        /// <summary>
        /// Trashing equipment pays its trash value in batteries and teaches the prophet its linked
        /// cards. Other cargo is removed with no gain. The result is always true.
        /// </summary>
        public bool TrashCargo(Cargo item)
        {
            Equipment equipment = item as Equipment;
            if(equipment != null)
            {
                Batteries.Value += item.GetTrashValue();
                if (equipment.linkedCards != null)
                {
                    for (int i = 0; i < equipment.linkedCards.Count; ++i)
                    {
                        prophet.LearnCard(equipment.linkedCards[i].Asset);
                    }
                }
            }
            RemoveCargo(item);

            return true;
        }

        public bool SellCargo(Cargo item)
        {
            // Pays the sell value before removing the item, and reports true even if RemoveCargo
            // found nothing to remove.
            Batteries.Value += item.GetSellValue();
            RemoveCargo(item);

            return true;
        }

        public bool HasEquipment()
        {
            for(int i = 0; i < cargo.Count; ++i)
            {
                if(cargo[i] is Equipment)
                    return true;
            }
            return false;
        }

        public bool HasValuables(ValuableType valuableType)
        {
            for(int i = 0; i < cargo.Count; ++i)
            {
                Valuable valuable = cargo[i] as Valuable;
                if (valuable != null && valuable.valuableType == valuableType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With includeEquipment false, new equipment is ignored, so only new non-equipment cargo
        /// counts.
        /// </summary>
        public bool HasNewCargo(bool includeEquipment = true)
        {
            for(int i = cargo.Count - 1; i >= 0; --i)
            {
                if(cargo[i].isNew)
                {
                    if(includeEquipment || !(cargo[i] is Equipment))
                        return true;
                }
            }
            return false;
        }

        public bool HasNewEquipment()
        {
            for (int i = cargo.Count - 1; i >= 0; --i)
            {
                if (cargo[i].isNew && cargo[i] is Equipment)
                    return true;
            }
            return false;
        }

        public int GetNewEquipmentCount()
        {
            int num = 0;
            for (int i = 0; i < cargo.Count; ++i)
            {
                if (cargo[i].isNew && cargo[i] is Equipment)
                    num += 1;
            }
            return num;
        }

        public void MarkAllCargoAsSeen()
        {
            for (int i = 0; i < cargo.Count; ++i)
            {
                cargo[i].isNew = false;
            }
        }

        //---------------------------------------------------------------------
        // EVENT FLAGS

        public void AddEventFlag(string flag)
        {
            data.eventFlags.Add(flag);

            if(IsTaintedFlag(flag))
            {
                int numAlt = GetMindsetValue(FollowerMindset.Altruist);
                if(numAlt > 0)
                    ChangeMindset(FollowerMindset.Altruist, -numAlt);
                else if (onMindsetChanged != null)
                    onMindsetChanged(FollowerMindset.Altruist, 0, 0);
            }
        }

        public void RemoveEventFlag(string flag)
        {
            data.eventFlags.Remove(flag);
        }

        public bool HasEventFlag(string flag)
        {
            return data.eventFlags.Contains(flag);
        }

        public bool IsSlaver()
        {
            return HasEventFlag("SLAVER");
        }

        public bool IsCannibal()
        {
            return HasEventFlag("CANNIBAL");
        }

        /// <summary>
        /// Only these two flag strings count as tainting. IsTainted scans for either of them.
        /// </summary>
        private bool IsTaintedFlag(string flag)
        {
            return flag == "SLAVER" || flag == "CANNIBAL";
        }

        public bool IsTainted()
        {
            for (int i = 0; i < data.eventFlags.Count; ++i)
            {
                if (IsTaintedFlag(data.eventFlags[i]))
                    return true;
            }

            return false;
        }

        //--------------------------------------------------------
        // PERKS

        public string GetClassLoadoutID()
        {
            return instance.data.classLoadout;
        }

        public string GetConvoyLoadoutID()
        {
            return instance.data.convoyLoadout;
        }

        /// <summary>
        /// Perk counters live in two parallel lists, matched by index. A name that has no entry
        /// reads as 0.
        /// </summary>
        public int GetPerkValue(string perkName)
        {
            for (int i = 0; i < data.perkNames.Count; ++i)
            {
                if (data.perkNames[i] == perkName)
                    return data.perkValues[i];
            }

            return 0;
        }

        /// <summary>
        /// Adds to an existing counter and removes the pair once it reaches exactly 0, so +2
        /// followed by -2 leaves no entry. A name that has no entry is appended with the change as
        /// its value.
        /// </summary>
        public void ChangePerkValue(string perkName, int valueChange)
        {
            if (valueChange == 0)
                return;

            for (int i = 0; i < data.perkNames.Count; ++i)
            {
                if (data.perkNames[i] != perkName)
                    continue;

                data.perkValues[i] += valueChange;

                if (data.perkValues[i] == 0)
                {
                    data.perkNames.RemoveAt(i);
                    data.perkValues.RemoveAt(i);
                }

                return;
            }

            data.perkNames.Add(perkName);
            data.perkValues.Add(valueChange);
        }

        //----------------------------------------------------------------

        public static ConvoyHolder Instance
        {
            get {
                if(instance == null)
                    instance = FindObjectOfType<ConvoyHolder>();

                return instance;
            }
        }

        //----------------------------------------------
        // CONFLICT

        public int GetConvoyDeckSize()
        {
            int num = 0;
            for(int i = 0; i < data.followers.Count; ++i)
            {
                if(data.followers[i].isAlive && data.followers[i].isInDeck)
                {
                    num++;
                }
            }

            return num;
        }

        public int GetNumNewFollowers()
        {
            int num = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].isAlive && data.followers[i].isNew)
                {
                    num++;
                }
            }

            return num;
        }

        public int GetNumWoundedInDeck()
        {
            int num = 0;
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].isAlive && data.followers[i].isInDeck && data.followers[i].wounds > 0)
                {
                    num++;
                }
            }

            return num;
        }

        public List<Card> GetConvoyDeck()
        {
            List<Card> deck = new List<Card>();
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].isAlive && data.followers[i].isInDeck)
                {
                    deck.Add(data.followers[i].cardLink.Asset);
                }
            }

            return deck;
        }

        /// <summary>
        /// Wraps every living deck follower in a BoardCard for the given side, tagged as a Convoy
        /// deck and linked to its Follower record, in the current list order.
        /// </summary>
        public List<BoardCard> GetConvoyCards(int side)
        {
            List<BoardCard> deck = new List<BoardCard>();
            for (int i = 0; i < data.followers.Count; ++i)
            {
                if (data.followers[i].isAlive && data.followers[i].isInDeck)
                {
                    deck.Add(new BoardCard(data.followers[i].cardLink.Asset, data.followers[i], side, DeckType.Convoy));
                }
            }

            return deck;
        }
    }
}
