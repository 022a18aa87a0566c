/*
 * Inspector settings for launching a debug combat: faction, enemy level or a custom enemy, an
 * optional forced terrain, fortification, weather and a fixed grid size.
 */
using System;
using UnityEngine;
using NowhereProphet.StateMachine;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Travel;

namespace NowhereProphet.Temp
{
    public class DebugStartCombat : MonoBehaviour
    {
        public static event Action<GameStateCommand, GameStateParams> onSentStateCommand;

        public Faction faction;

        public int enemyLevel = 1;

        public EnemyPrototype customEnemy;

        public bool forceTerrain = false;
        public TerrainType terrain;

        public bool isFortified = false;
        public string weather;

        public bool fixedGridSize = false;
        public int fixedWidth = 3;
        public int fixedHeight = 3;
    }
}
