/*
 * Loads every EnemyPrototype under the Resources "Enemies/" folder when Init runs and hands out
 * random prototypes that match a faction. GetRandomEnemy gathers the prototypes that pass
 * IsPrototypeLegal and picks one at random. When there are none, it retries with the Beast
 * faction, and for Beast it retries with the default faction and no fortification.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;

namespace NowhereProphet
{
    public class EnemyFactory : Factory<EnemyFactory>
    {
        EnemyPrototype[] enemyPrototypes;

        public override void Init()
        {
            // Registers this instance as the singleton, so it must run before any lookup.
            SetSingleton(this);

            enemyPrototypes = Resources.LoadAll<EnemyPrototype>("Enemies/");
        }

        public EnemyPrototype GetRandomEnemy(Faction faction, int level)
        {
            return GetRandomEnemy(faction, level, false);
        }

        public EnemyPrototype GetRandomEnemy(Faction faction, int level, bool isFortified)
        {
            var candidates = new List<EnemyPrototype>();
            for (int i = 0; i < enemyPrototypes.Length; i++)
            {
                if (IsPrototypeLegal(enemyPrototypes[i], faction, level, isFortified))
                {
                    candidates.Add(enemyPrototypes[i]);
                }
            }

            if (candidates.Count == 0)
            {
                if (faction != Faction.Beast)
                {
                    Debug.LogWarning($"Couldn't find enemy of faction {faction}, for level {level}! Returning random beast instead");
                    return GetRandomEnemy(Faction.Beast, level, isFortified);
                }
                else
                {
                    Debug.LogWarning($"Couldn't find enemy of faction {faction}, for level {level}! Returning random enemy instead");
                    // default(Faction) has the value 0, which the faction > 0 test in
                    // IsPrototypeLegal treats as no faction filter.
                    return GetRandomEnemy(default(Faction), -1, false);
                }
            }

            return candidates.GetRandom();
        }

        bool IsPrototypeLegal(EnemyPrototype prototype, Faction faction, int targetLevel, bool isFortified)
        {
            // A faction of 0 or below lets any faction through; above that, the faction must match
            // exactly.
            if (faction > 0 && faction != prototype.faction)
            {
                return false;
            }

            // Only prototypes flagged for random drops can be picked.
            if (!prototype.canDropRandomly)
            {
                return false;
            }

            return true;
        }
    }
}
