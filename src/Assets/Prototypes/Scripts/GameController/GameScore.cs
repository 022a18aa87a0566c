/*
 * Takes a snapshot of a run at construction, from the convoy and the game-scope stats, and turns
 * it into a weighted score in GetTotal. GetTotal only reads the public fields, so a value changed
 * in between counts as changed.
 */
using UnityEngine;
using Nortevik.Stats;
using NowhereProphet.Convoy;

namespace NowhereProphet
{
    public class GameScore
    {
        private const int pointsPerDay = 10;
        private const int pointsPerResource = 1;
        private const int pointsPerMindset = 2;
        private const int pointsPerUnitKilled = 5;
        private const int pointsPerFightWon = 25;
        private const int pointsPerBossDefeated = 100;
        private const int pointsPerFollowerSurvived = 20;
        private const int pointsPerFollowerLost = -5;
        private const int pointsPerProphetLevel = 50;
        private const int pointsPerProphetHealth = 5;
        private const int pointsForCompletedGame = 1000;

        public bool completedGame;

        public int days;
        public int resourcesRemaining;
        public int mindsetRemaining;

        public int unitsKilled;
        public int fightsWon;
        public int bossesDefeated;

        public int followersSurvived;
        public int followersLost;

        public int prophetLevel;
        public int prophetHealth;

        public GameScore(ConvoyHolder convoy, bool completedGame)
        {
            this.completedGame = completedGame;

            days = convoy.GetDay();
            // Food, hope and batteries count alike, one point each.
            resourcesRemaining = convoy.Food.Value + convoy.Hope.Value + convoy.Batteries.Value;
            // Only these three mindsets are summed, and each point of them is worth 2 in the
            // total.
            mindsetRemaining = convoy.GetMindsetValue(FollowerMindset.Altruist)
                             + convoy.GetMindsetValue(FollowerMindset.Believer)
                             + convoy.GetMindsetValue(FollowerMindset.Scholar);

            unitsKilled = GameStats.GetInt(GameStatsScope.Game, "ConflictEnemiesKilled");
            fightsWon = GameStats.GetInt(GameStatsScope.Game, "ConflictsWon");
            bossesDefeated = GameStats.GetInt(GameStatsScope.Game, "ConflictBossesDefeated");

            followersSurvived = convoy.FollowerCount;
            followersLost = convoy.GetNumDeadFollowers();

            prophetLevel = convoy.prophet.Level.Value;
            // Negative damaged hitpoints count as 0 health.
            prophetHealth = Mathf.Max(0, convoy.prophet.GetDamagedHitpoints());
        }

        public int GetTotal()
        {
            // Example: 12 days, 30 resources, 2 fights won, 4 survivors, 3 losses, prophet level 2
            // and 10 health give 120 + 30 + 50 + 80 - 15 + 100 + 50 = 415, plus 1000 for a
            // completed game.
            int total = days * pointsPerDay
                      + resourcesRemaining * pointsPerResource
                      + mindsetRemaining * pointsPerMindset
                      + unitsKilled * pointsPerUnitKilled
                      + fightsWon * pointsPerFightWon
                      + bossesDefeated * pointsPerBossDefeated
                      + followersSurvived * pointsPerFollowerSurvived
                      + followersLost * pointsPerFollowerLost
                      + prophetLevel * pointsPerProphetLevel
                      + prophetHealth * pointsPerProphetHealth;

            if (completedGame)
                total += pointsForCompletedGame;

            // Lost followers are the only negative weight, and the result is floored at 0.
            return Mathf.Max(0, total);
        }
    }
}
