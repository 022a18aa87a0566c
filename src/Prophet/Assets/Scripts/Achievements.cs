/*
 * Defines the game's achievement list and keeps it in step with a game service.
 * GameAchievements.Init must run first: it fetches the service manager, asks the service which
 * entries are already unlocked, and calls Init on each of the rest. A plain Achievement does
 * nothing on Init and unlocks only through an explicit UnlockAchievement call. An AchievementStat
 * compares a GameStats counter with its target and, until the target is reached, listens to
 * GameStats.onStatIncremented. Every unlock in the shown code ends in
 * manager.Service.SetAchievement.
 */
using UnityEngine;
using Nortevik.Stats;

using System.Xml.Serialization;
using System;

namespace NowhereProphet.Progress{
    /// <summary>
    /// Base entry with no progress tracking: Init and SetAsUnlocked are empty, so it is unlocked
    /// only by explicit UnlockAchievement calls.
    /// </summary>
    [System.Serializable]
    public class Achievement{
        /// <summary>
        /// Key for the localized name and description and for GetAchievement lookups by id.
        /// </summary>
        public string internalId;
        public string gameServiceId;

        public virtual void Init(){}
        public virtual void SetAsUnlocked(){}

        public string GetDisplayName(){
           return LocaStrings.GetAchievementName(internalId);
        }

        /// <summary>
        /// Passes 0 as the value argument; AchievementStat overrides this to pass its target
        /// instead.
        /// </summary>
        public virtual string GetDescription(){
            return LocaStrings.GetAchievementDescription(internalId, 0);
        }
    }

    /// <summary>
    /// Unlocks itself once GameStats reports statName in statScope at or above targetValue;
    /// currentValue keeps the highest progress seen, capped at targetValue.
    /// </summary>
    [System.Serializable]
    public class AchievementStat : Achievement{

        public string statName;
        public GameStatsScope statScope = GameStatsScope.Game;
        public int targetValue;
        public int currentValue;


        /// <summary>
        /// If the stat already meets the target, as with totals carried over from earlier play, it
        /// unlocks quietly; otherwise it subscribes so later increments get checked.
        /// GameAchievements.Init calls this only for entries the service reports as still locked.
        /// </summary>
        public override void Init() {
            bool isUnlocked = DoCheck();
            if(isUnlocked) {
                Unlock(true);
            }else{
                GameStats.onStatIncremented += HandleStatIncrement;
            }
        }

        /// <summary>
        /// Ignores other stats, zero or negative changes, and scopes ordered below statScope in
        /// GameStatsScope. Each matching increment rereads the stored value rather than adding
        /// change to currentValue.
        /// </summary>
        void HandleStatIncrement(GameStatsScope scope, string name, int change){
            if(name == statName && change > 0 && scope >= statScope){
                bool isUnlocked = DoCheck();
                if(isUnlocked) {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// With targetValue 10, a stored value of 7 sets currentValue to 7 and returns false. A
        /// later value of 5 leaves it at 7. A value of 12 sets it to 10 and returns true.
        /// </summary>
        bool DoCheck() {
            int value = GameStats.GetInt(statScope, statName);

            if(value >= targetValue) {
                currentValue = targetValue;
                return true;
            }
            else{
                if(value > currentValue){
                    currentValue = value;
                }
                return false;
            }
        }

        /// <summary>
        /// SetAsUnlocked runs first so currentValue is final and the handler is removed before the
        /// service is told.
        /// </summary>
        void Unlock(bool quiet = false){
            SetAsUnlocked();

            GameAchievements.UnlockAchievement(this, quiet);
        }

        /// <summary>
        /// GameAchievements.Init also calls this for entries the service already lists as unlocked,
        /// so their progress shows as complete without reading the stat.
        /// </summary>
        public override void SetAsUnlocked() {
            currentValue = targetValue;
            GameStats.onStatIncremented -= HandleStatIncrement;
        }

        public override string GetDescription(){
            return LocaStrings.GetAchievementDescription(internalId, targetValue);
        }
    }
    

    public static class GameAchievements
    {

        /// <summary>
        /// Set only in Init; the lookup and unlock methods below all go through it, so Init must
        /// run before them.
        /// </summary>
        static GameServiceManager manager;

        /// <summary>
        /// Fixed list of every achievement. Stat entries mostly read the Total scope, but
        /// killed_obstacles reads the Game scope. Entries built with the base type have no
        /// automatic check.
        /// </summary>
        static Achievement[] achievements = new Achievement[]{
            //Milestone
            new Achievement(){internalId = "campaign_won", gameServiceId = "campaign_won"},
            //Conflict
            new AchievementStat(){internalId = "conflict_win1", gameServiceId = "conflict_win1", statScope = GameStatsScope.Total, statName = "ConflictsWon", targetValue = 10},
            new AchievementStat(){internalId = "conflict_win2", gameServiceId = "conflict_win2", statScope = GameStatsScope.Total, statName = "ConflictsWon", targetValue = 200},
            new AchievementStat(){internalId = "conflict_win3", gameServiceId = "conflict_win3", statScope = GameStatsScope.Total, statName = "ConflictsWon", targetValue = 500},
            new AchievementStat(){internalId = "killed_bosses", gameServiceId = "killed_bosses", statScope = GameStatsScope.Total, statName = "ConflictBossesDefeated", targetValue = 10},
            new AchievementStat(){internalId = "travel_days", gameServiceId = "travel_days", statScope = GameStatsScope.Total, statName = "DaysTravelled", targetValue = 14600},
            new AchievementStat(){internalId = "cards_forgotten", gameServiceId = "cards_forgotten", statScope = GameStatsScope.Total, statName = "LeaderCardsForgotten", targetValue = 25},
            new AchievementStat(){internalId = "cards_scrapped", gameServiceId = "cards_scrapped", statScope = GameStatsScope.Total, statName = "ConflictCardsScrapped", targetValue = 100},
            new AchievementStat(){internalId = "killed_enemies", gameServiceId = "killed_enemies", statScope = GameStatsScope.Total, statName = "ConflictEnemiesKilled", targetValue = 1250},
            new Achievement(){internalId = "followerrecruit_mythic", gameServiceId = "followerrecruit_mythic"},
            new AchievementStat(){internalId = "followerspawn_beast", gameServiceId = "followerspawn_beast", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Beast), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_bandit", gameServiceId = "followerspawn_bandit", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Bandit), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_drone", gameServiceId = "followerspawn_drone", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Drone), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_hilltribe", gameServiceId = "followerspawn_hilltribe", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Hilltribe), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_leper", gameServiceId = "followerspawn_leper", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Leper), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_machinist", gameServiceId = "followerspawn_machinist", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Machinist), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_royalguard", gameServiceId = "followerspawn_royalguard", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.RoyalGuard), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_crusader", gameServiceId = "followerspawn_crusader", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Crusader), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_cultist", gameServiceId = "followerspawn_cultist", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Cultist), targetValue = 100},
            new AchievementStat(){internalId = "followerspawn_workers", gameServiceId = "followerspawn_workers", statScope = GameStatsScope.Total, statName = StatKeys.GetCardFactionPlayed(Faction.Workers), targetValue = 100},
            new AchievementStat(){internalId = "killed_obstacles", gameServiceId = "killed_obstacles", statScope = GameStatsScope.Game, statName = "ConflictObstaclesDestroyed", targetValue = 50},
            //General
            new Achievement(){internalId = "leader_maxlevel", gameServiceId = "leader_maxlevel"},
            //Special conditions
            new Achievement(){internalId = "conflictwin_nodamage", gameServiceId = "conflictwin_nodamage"},
            new Achievement(){internalId = "conflictwin_overkill", gameServiceId = "conflictwin_overkill"},
            new Achievement(){internalId = "campaign_wonquick", gameServiceId = "campaign_wonquick"},
            new Achievement(){internalId = "dailychallenge_highscore", gameServiceId = "dailychallenge_highscore"},
            new Achievement(){internalId = "follower_rename", gameServiceId = "follower_rename"}
        };

        /// <summary>
        /// Fetches the manager, then for each entry either starts tracking or marks it unlocked,
        /// depending on the service's state.
        /// </summary>
        public static void Init(){
            manager = SbManagerProvider.Get<GameServiceManager>();

            for(int i = 0; i < achievements.Length; i++ ){
                if(!IsAchivementUnlocked(achievements[i])){
                    achievements[i].Init();
                }else{
                    achievements[i].SetAsUnlocked();
                }
            }
        }
        
        public static bool IsAchivementUnlocked(Achievement cheevo){
            return manager.Service.IsAchievementUnlocked(cheevo);
        }

        /// <summary>
        /// Looks the entry up by internalId; an unknown id only logs a warning. quiet is left
        /// false, and SetAsUnlocked is not called on the entry.
        /// </summary>
        public static void UnlockAchievement(string achievementID){
            Achievement cheevo = GetAchievement(achievementID);
            if(cheevo != null){
                UnlockAchievement(cheevo);
            }else{
                Debug.LogWarning("Trying to unlock achievement " + achievementID + " but not found!");
            }
        }


        /// <summary>
        /// Linear scan that returns the first entry whose internalId matches, or null.
        /// </summary>
        static Achievement GetAchievement(string id){
            for(int i = 0; i < achievements.Length; i++){
                if(achievements[i].internalId == id){
                    return achievements[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards straight to the service; stat entries found complete during Init pass quiet as
        /// true.
        /// </summary>
        public static void UnlockAchievement(Achievement cheevo, bool quiet = false) {
            manager.Service.SetAchievement(cheevo, quiet);
        }

        /// <summary>
        /// Returns the shared static array itself, so changes to its elements affect the live list.
        /// </summary>
        public static Achievement[] GetAchievements(){
            return achievements;
        }
    }

}
