/*
 * Builds Unity Analytics custom events for game over, milestones, conflict ends, level-ups, card
 * actions, loadout unlocks and triggered events. Each method collects values from its arguments,
 * ConvoyHolder and GameStats counters into a string-keyed dictionary. It then hands that
 * dictionary to Analytics.CustomEvent under a fixed event name. Init sets Analytics.enabled to
 * false, and nothing in this class sets it back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using Nortevik.Stats;

using NowhereProphet.Conflict;
using NowhereProphet.Travel;
using NowhereProphet.Convoy;

using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Progress{
    public static class GameAnalytics
    {
        public static void Init(){
            Analytics.enabled = false;
        }

        /// <summary>
        /// Mixes scopes: followers lost, nodes visited and conflicts won are read from the Game
        /// scope, while games started comes from the Total scope.
        /// </summary>
        public static void SendEndGame(ConvoyHolder convoy, bool isVictory, int score, GameOverReason reason){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "hasWon", isVictory},
                { "daysTravelled", convoy.GetDay()},
                { "followers", convoy.FollowerCount},
                { "followersLost", GameStats.GetInt(GameStatsScope.Game, "FollowersLost")},
                { "nodesVisited", GameStats.GetInt(GameStatsScope.Game, "NodesVisited")},
                { "conflictWon", GameStats.GetInt(GameStatsScope.Game, "ConflictsWon")},
                { "gamesStarted", GameStats.GetInt(GameStatsScope.Total, "GamesStarted")}
            };
            Analytics.CustomEvent("GameOver", analytics);
        }

        /// <summary>
        /// nodeReached uses the location's display type when the node has a location, otherwise the
        /// name of its node type. daysMap is sent as a string, while daysTotal stays numeric.
        /// </summary>
        public static void SendMilestoneReached(ConvoyHolder convoy, RouteNode endNode){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "nodeReached", endNode.HasLocation() ? endNode.location.linkedData.Asset.displayType : endNode.nodeType.ToString() },
                { "nodesVisited", GameStats.GetInt(GameStatsScope.Game, "NodesVisited")},
                { "conflictWon", GameStats.GetBool(GameStatsScope.Game, "ConflictsWon")},
                { "prophetHealth", convoy.prophet.GetDamagedHitpoints()},
                { "prophetExperience", convoy.prophet.Experience.Value},
                { "followers", convoy.FollowerCount},
                { "batteriesEarned", GameStats.GetInt(GameStatsScope.Game, "BatteriesEarned")},
                { "daysMap", GameStats.GetInt(GameStatsScope.Journey, "DaysTravelled").ToString()},
                { "daysTotal", convoy.GetDay()}
            };
            Analytics.CustomEvent("MilestoneReached", analytics);
        }

        /// <summary>
        /// Treats the leader at index 1 of the conflict data as the enemy.
        /// </summary>
        public static void SendEndConflict(ConflictData data){
            Leader enemy = data.GetLeader(1);
            // Every outcome except Loss counts as a win. Surrender is true only for WinFlee,
            // WinRecruit or WinSurrender, so WinFlee gives won and surrender both true, and Loss
            // gives both false.
            bool won = data.CurrentOutcome != ConflictOutcome.Loss;
            bool surrender = won && (data.CurrentOutcome == ConflictOutcome.WinFlee || data.CurrentOutcome == ConflictOutcome.WinRecruit || data.CurrentOutcome == ConflictOutcome.WinSurrender);

            // enemyType is cast to int, so the enum's numeric value is sent, not its name.
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "hasWon", won},
                { "hasEnemySurrendered", surrender},
                { "enemyName", enemy.name},
                { "enemyLevel", enemy.level},
                { "enemyType", (int)enemy.enemyType},
                { "turnsTaken", data.TurnsTaken},
                { "timeSpent", data.TimePlayed}
            };
            Analytics.CustomEvent("ConflictEnd", analytics);
        }

        /// <summary>
        /// Only the talent comes in as an argument; level and class are read from
        /// ConvoyHolder.Instance's prophet at the moment of the call.
        /// </summary>
        public static void SendLevelUp(TalentOption talent){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "talentPicked", talent.GetDisplayName()},
                { "prophetLevel", ConvoyHolder.Instance.prophet.Level.Value},
                { "prophetClass", ConvoyHolder.Instance.prophet.operatorClass.Asset.name }
            };
            Analytics.CustomEvent("LevelUp", analytics);
        }

        /// <summary>
        /// This and the two card methods below send only the card's name, each under its own event
        /// name.
        /// </summary>
        public static void CardRecruited(CardFollower card){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "cardName", card.name}
            };
            Analytics.CustomEvent("RecruitingCard", analytics);
        }

        public static void CardScrapped(Card card){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "cardName", card.name}
            };
            Analytics.CustomEvent("ScrappingCard", analytics);
        }

        public static void CardForgotten(Card card){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "cardName", card.name}
            };
            Analytics.CustomEvent("ForgettingCard", analytics);
        }

        public static void LoadoutUnlocked(string name){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "loadout", name},
                { "gamesPlayed", GameStats.GetBool(GameStatsScope.Total, "GamesStarted")}
            };
            Analytics.CustomEvent("LoadoutUnlocked", analytics);
        }

        /// <summary>
        /// rarity goes into the dictionary as the enum value itself, not a string or number.
        /// </summary>
        public static void EventTriggered(string name, Rarity rarity){
            Dictionary<string, object> analytics = new Dictionary<string, object>
            {
                { "eventName", name},
                { "rarity", rarity }
            };
            Analytics.CustomEvent("EventTriggered", analytics);
        }
    }
}
