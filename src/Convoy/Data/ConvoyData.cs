/*
 * Serializable save state of a run: game state, seed, mode and difficulty, travel counters,
 * bounded resources, the prophet, living and dead followers, cargo, perks and event flags. After
 * loading, RelinkAssetsAfterLoad reconnects the saved objects to their assets, first the prophet,
 * then the followers, then the cargo, and reports whether every step succeeded.
 */
using System;
using System.Collections.Generic;
using NowhereProphet.StateMachine;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class ConvoyData
    {
        public GameStateName currentState;

        public bool randomSeedSet;
        public int randomSeed;

        public GameMode gameMode;
        public Difficulty difficulty;
        public Mutator[] mutators;

        public string convoyLoadout;
        public string classLoadout;

        public int daysTravelled;
        public int hunger;
        public int despair;

        /// <summary>
        /// A run starts with 20 batteries, 100 food and 100 hope, each bounded to 0..999.
        /// </summary>
        public IntContainer Batteries = new IntContainer(val: 20, min: 0, max: 999);
        public IntContainer Food = new IntContainer(val: 100, min: 0, max: 999);
        public IntContainer Hope = new IntContainer(val: 100, min: 0, max: 999);
        public int nextFollowerUID = 1;

        public int numBelievers;
        public int numScholars;
        public int numAltruists;

        public Operator prophet;
        public List<Follower> followers = new List<Follower>();
        public List<Follower> deadFollowers = new List<Follower>();

        public List<Cargo> cargo = new List<Cargo>();

        public List<string> perkNames = new List<string>();
        public List<int> perkValues = new List<int>();

        public List<string> eventFlags = new List<string>();

        public bool RelinkAssetsAfterLoad()
        {
            bool success = true;
            // Each && short-circuits: once a step fails, the later steps and items are not
            // attempted and the result stays false.
            success = success && RelinkProphet();
            success = success && RelinkFollowers();
            success = success && RelinkCargo();
            return success;
        }

        private bool RelinkProphet()
        {
            bool success = true;

            for (int i = 0; i < prophet.equipment.Length; i++)
            {
                // Empty equipment slots are skipped rather than counted as failures.
                if (prophet.equipment[i] != null)
                    success = success && prophet.equipment[i].RelinkAsset();
            }

            for (int i = 0; i < prophet.learnedCards.Count; i++)
                success = success && prophet.learnedCards[i].RelinkAsset(true);

            for (int i = 0; i < prophet.learnedBuffs.Count; i++)
                success = success && prophet.learnedBuffs[i].RelinkAsset(true);

            return success;
        }

        private bool RelinkCargo()
        {
            bool success = true;

            for (int i = 0; i < cargo.Count; i++)
                success = success && cargo[i].RelinkAsset();

            return success;
        }

        private bool RelinkFollowers()
        {
            bool success = true;

            // Relinks through each follower's cardLink, for dead followers as well as living ones.
            for (int i = 0; i < followers.Count; i++)
                success = success && followers[i].cardLink.RelinkAsset(true);

            for (int i = 0; i < deadFollowers.Count; i++)
                success = success && deadFollowers[i].cardLink.RelinkAsset(true);

            return success;
        }
    }
}
