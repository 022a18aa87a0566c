/*
 * Decides whether a game event's special conditions hold for the current convoy, and keeps the
 * temporary followers an event has stored. IsLegal runs each enabled check in turn and returns
 * false at the first unmet one. GameEventContextData keeps follower UIDs as its persisted state
 * and resolves them on demand into a cached Follower array, rebuilt whenever its length differs
 * from the UID array.
 */
using System;
using UnityEngine;
using NowhereProphet.Convoy;

namespace NowhereProphet.GameEvents
{
    /* GameEventConditionSpecial.cs
     * Allows game events to imply conditions based on various elements.
     * This includes, for example, if a temp follower is required to
     * complete the event, or if a different option is required based on the difficulty.
     */
    [Serializable]
    public class GameEventConditionSpecial
    {
        public string eventFlagName = string.Empty;
        /// <summary>
        /// When checkFlag is set, true requires the flag to be present and false requires it to be
        /// absent.
        /// </summary>
        public bool eventFlagExists = true;

        public GameMode gameMode = GameMode.DailyChallenge;
        /// <summary>
        /// Only maxDifficulty is initialised to Hard; minDifficulty takes the enum's default value.
        /// </summary>
        public Difficulty minDifficulty, maxDifficulty = Difficulty.Hard;

        public int tempFollowerSlot;
        public Rarity tempFollowerMinRarity;
        public Faction tempFollowerFaction;
        public FollowerType tempFollowerType;

        public string loadoutName;

        /// <summary>
        /// Each check runs only when its switch is set, so with all of them false IsLegal returns
        /// true.
        /// </summary>
        public bool checkFlag, checkGameMode, checkDifficulty, checkTempFollower, checkLoadout;

        public bool IsLegal(ConvoyHolder convoy, Follower[] tempFollowers)
        {
            if (checkFlag && !string.IsNullOrEmpty(eventFlagName)
                && convoy.HasEventFlag(eventFlagName.Trim()) != eventFlagExists)
                return false;

            if (checkDifficulty)
            {
                if (ConvoyHolder.Difficulty < minDifficulty || ConvoyHolder.Difficulty > maxDifficulty)
                    return false;
            }

            if (checkGameMode && ConvoyHolder.Instance.GetGameMode() != gameMode)
                return false;

            // Fails only when the array is non-null, the slot is in range and that slot is empty;
            // a null array or an out-of-range slot passes.
            if (checkTempFollower && tempFollowers != null
                && tempFollowerSlot >= 0 && tempFollowerSlot < tempFollowers.Length
                && tempFollowers[tempFollowerSlot] == null)
                return false;

            // Passes if loadoutName matches either the class loadout ID or the convoy loadout ID,
            // with the class loadout checked first.
            if (checkLoadout && !string.IsNullOrEmpty(loadoutName))
            {
                string id = ConvoyHolder.Instance.GetClassLoadoutID();
                bool loadoutOK = id == loadoutName;
                if (!loadoutOK)
                {
                    id = ConvoyHolder.Instance.GetConvoyLoadoutID();
                    loadoutOK = id == loadoutName;
                }
                if (!loadoutOK) return false;
            }

            return true;
        }
    }

    public class GameEventContextData
    {
        public NowhereProphet.GameEvents.Data.NodeData currentEventNode;
        public GameEvent currentEvent;
        public int[] savedFollowerUID;
        /// <summary>
        /// Not serialized, so after loading it is null and gets rebuilt from savedFollowerUID.
        /// </summary>
        [JsonFx.Json.JsonIgnore]
        Follower[] savedFollowers;

        public Follower GetTempFollower(int slot)
        {
            if (savedFollowers == null || savedFollowers.Length != savedFollowerUID.Length)
                savedFollowers = new Follower[savedFollowerUID.Length];

            if (slot < 0 || slot >= savedFollowers.Length)
                return null;
            // A UID of -1 marks an empty slot, the value SetTempFollower writes when given null.
            if (savedFollowerUID[slot] == -1)
                return null;
            if (savedFollowers[slot] == null)
                savedFollowers[slot] = ConvoyHolder.Instance.GetFollowerByUID(savedFollowerUID[slot], false);
            return savedFollowers[slot];
        }

        public void SetTempFollower(int slot, Follower follower)
        {
            // An out-of-range slot is ignored with no error, leaving both arrays unchanged.
            if (slot < 0 || slot >= savedFollowerUID.Length)
                return;

            if (savedFollowers == null || savedFollowers.Length != savedFollowerUID.Length)
                savedFollowers = new Follower[savedFollowerUID.Length];

            savedFollowers[slot] = follower;
            savedFollowerUID[slot] = follower != null ? follower.uid : -1;
        }
    }
}
