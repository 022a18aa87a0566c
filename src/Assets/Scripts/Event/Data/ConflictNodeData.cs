/*
 * Configures a scripted fight in an event graph and turns it into a ConflictData for the conflict
 * system. BuildConflictData first derives a new RouteTriggerData from the route's trigger and this
 * node's overrides. It then sets scrap, surrender and starting side, builds the grids, and picks
 * and initialises the enemy on side 1. Buffs, wounds and rewards are applied last, and all of them
 * read the derived level, faction and fortification. After the fight, GetOutgoingNodeId maps the
 * outcome to the id of the next node.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;
using Nortevik.Localization;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
	[System.Serializable]
	public class ConflictNodeData : NodeData
	{
		/// <summary>
		/// DoNotModify keeps the value the ConflictData starts with; ForceOff and ForceOn replace
		/// it (see GetBoolModified).
		/// </summary>
		public ModifyBool modifyScrap = ModifyBool.DoNotModify;
		/// <summary>
		/// When set, it is used as the enemy instead of a random pick, and unless overrideFaction
		/// is on it also supplies the conflict's faction.
		/// </summary>
		public EnemyPrototype customEnemy;
		public bool overrideLevel;
		/// <summary>
		/// With overrideLevel this is the absolute level; otherwise it is added to the trigger's
		/// level. Either way, the difficulty modifier from Config is added afterwards.
		/// </summary>
		public int modifyLevel = 0;
		public ModifyBool modifyFortification = ModifyBool.DoNotModify;
		public bool overrideFaction;
		public Faction conflictFaction;
		public bool overrideStartingSide;
		public StartingSide startingSide = StartingSide.Enemy;
		/// <summary>
		/// Fraction of the enemy draw pile to wound, from 0 to 1; 0 skips wounding.
		/// </summary>
		[Range(0, 1)] public float woundedEnemyUnits;
		public GearBuffEffect[] playerBuffs;
		public GearBuffEffect[] enemyBuffs;
		[Tooltip("If FALSE: Even if opponents surrender, all results will use the default Win output")]
		public bool useForefeitOutput;
		[Tooltip("if TRUE: Opponents will never surrender")]
		public bool disableSurrender;
		public GameEvent customSurrenderEvent;
		public bool overrideTerrain;
		public TerrainType conflictTerrain;
		public bool overrideGridSize;
		[Range(1, 3)] public int gridWidth;
		[Range(2, 5)] public int gridHeight;
		public GridSetupData customGridData;
		public bool overridePlayerRandomSlots;
		public ConflictGridConfig.SlotObstacleType[] playerRandomSlots;
		public bool overrideEnemyRandomSlots;
		public ConflictGridConfig.SlotObstacleType[] enemyRandomSlots;
		public bool overridePlayerGrid;
		public ConflictSlotDef[] playerGrid;
		public bool overrideEnemyGrid;
		public ConflictSlotDef[] enemyGrid;
		
		public ConflictNodeData()
		{
			Name = "Conflict";
		}

		/// <summary>
		/// Loss yields an empty id. With useForefeitOutput, OutGoingNodes needs four entries in the
		/// order kill, recruit, surrender, flee. Otherwise every win, and any outcome not listed in
		/// the switch, goes to entry 0.
		/// </summary>
		public string GetOutgoingNodeId(ConflictOutcome fightOutcome)
		{
			if (fightOutcome == ConflictOutcome.Loss)
			{
				return string.Empty;
			}
			if (useForefeitOutput)
			{
				switch (fightOutcome)
				{
					case ConflictOutcome.WinKill:
						return OutGoingNodes[0];
					case ConflictOutcome.WinRecruit:
						return OutGoingNodes[1];
					case ConflictOutcome.WinSurrender:
						return OutGoingNodes[2];
					case ConflictOutcome.WinFlee:
						return OutGoingNodes[3];
				}
			}
			return OutGoingNodes[0];
		}
		
		public ConflictData BuildConflictData(RouteTriggerData triggerData)
		{
			ConflictData conflictData = new ConflictData(false);
			conflictData.CurrentState = ConflictState.ConflictSetup;
			// Must come first: every later step reads the level, faction and fortification derived
			// here.
			conflictData.TriggerData = GetTriggerData(triggerData);
			conflictData.CanScrap = GetBoolModified(conflictData.CanScrap, modifyScrap);
			conflictData.CanSurrender = !disableSurrender;
			conflictData.CustomSurrenderEvent = customSurrenderEvent != null ? customSurrenderEvent.Id : null;
			// Without an override, GetStartingSide gives 0; with one, Enemy maps to 1 and Player
			// to 0, matching side index 1 used for the enemy below.
			conflictData.SetStartingSide(!overrideStartingSide ? GetStartingSide() : startingSide == StartingSide.Enemy ? 1 : 0);
			conflictData.BuildGrids(conflictData.TriggerData, this);
			EnemyPrototype enemy = GetEnemy(conflictData);
			conflictData.InitSide(enemy, 1, conflictData.TriggerData.level, conflictData.TriggerData.isFortified);
			// Recorded before AddEnemyBuffs, so the count covers only the buffs the leader got
			// from InitSide, not this node's extra buffs.
			conflictData.SetDefaultEnemyBuffCount((ushort) conflictData.GetLeader(1).boardBuffs.Count);
			AddEnemyBuffs(conflictData);
			WoundEnemyFollowers(conflictData);
			AddPlayerBuffs(conflictData);
			AddRewards(conflictData, enemy.isBoss);
			Debug.LogFormat("[ConflictNode] Starting combat against {0} (Level {1} {2} {3})",
				enemy.name,
				conflictData.TriggerData.level,
				conflictData.GetLeader(1).enemyType,
				conflictData.TriggerData.faction);
			return conflictData;
		}

		/// <summary>
		/// Default side when no override is set; always 0.
		/// </summary>
		private int GetStartingSide()
		{
			return 0;
		}

		/// <summary>
		/// Builds a fresh copy rather than editing the route's trigger. Faction precedence is
		/// conflictFaction if overridden, else the custom enemy's faction, else the trigger's.
		/// Example: trigger level 3 and modifyLevel 2 with no override give 5, and then Config's
		/// modifier for the fortification and game difficulty is added.
		/// </summary>
		private RouteTriggerData GetTriggerData(RouteTriggerData triggerData)
		{
			RouteTriggerData triggerResult = new RouteTriggerData();
			triggerResult.faction = overrideFaction
				? conflictFaction
				: customEnemy != null
					? customEnemy.faction
					: triggerData.faction;
			triggerResult.isFortified = GetBoolModified(triggerData.isFortified, modifyFortification);
			triggerResult.rewardType = triggerData.rewardType;
			triggerResult.terrainType = overrideTerrain
				? conflictTerrain
				: triggerData.terrainType;
			triggerResult.quality = triggerData.quality;
			triggerResult.level = overrideLevel
				? modifyLevel
				: triggerData.level + modifyLevel;
			triggerResult.routeNum = triggerData.routeNum;
			triggerResult.level += Config.GetEnemyLevelModifier(triggerResult.isFortified, triggerResult.level, ConvoyHolder.Difficulty);
			return triggerResult;
		}

		/// <summary>
		/// Example: ForceOn returns true even when baseState is false.
		/// </summary>
		private bool GetBoolModified(bool baseState, ModifyBool modify)
		{
			switch (modify)
			{
				case ModifyBool.ForceOff:
					return false;
				case ModifyBool.ForceOn:
					return true;
				case ModifyBool.DoNotModify:
				default:
					return baseState;
			}
		}

		/// <summary>
		/// Random enemies are drawn from the factory by the derived faction, level and
		/// fortification.
		/// </summary>
		private EnemyPrototype GetEnemy(ConflictData data)
		{
			if (customEnemy != null)
			{
				return customEnemy;
			}
			return Factory<EnemyFactory>.Instance.GetRandomEnemy(data.TriggerData.faction, data.TriggerData.level, data.TriggerData.isFortified);
		}

		/// <summary>
		/// Adds each configured buff, scaled to the derived level, to the enemy leader; null or
		/// empty entries are skipped with an error log.
		/// </summary>
		private void AddEnemyBuffs(ConflictData data)
		{
			if (enemyBuffs.Length == 0)
			{
				return;
			}
			Leader enemy = data.GetLeader(1);
			for (int i = 0; i < enemyBuffs.Length; i++)
			{
				if (enemyBuffs[i] != null && enemyBuffs[i].HasBuff())
				{
					data.AddBuff(enemyBuffs[i].GetBoardBuff(data.TriggerData.level), enemy);
				}
				else
				{
					Debug.LogError("[ConflictNodeData]: Pre-defined Enemy Buff " + i + " is EMPTY");
				}
			}
		}
		
		private void WoundEnemyFollowers(ConflictData data)
		{
			if (woundedEnemyUnits <= 0)
			{
				return;
			}
			CardDeck enemyAssets = data.GetConvoyDeck(1);
			// Example: 10 cards in the draw pile and 0.3 give 3 wounded cards.
			int numWounded = Mathf.RoundToInt(enemyAssets.drawPile.Count * woundedEnemyUnits);
			List<BoardCard> woundedCards = enemyAssets.drawPile.GetRandomPicks(numWounded);
			for (int i = 0; i < woundedCards.Count; i++)
			{
				// Each picked card gets one wound and then rebuilds its wound modifiers.
				woundedCards[i].followerWounds = 1;
				woundedCards[i].InitFollowerWoundMods();
			}
		}

		private void AddPlayerBuffs(ConflictData data)
		{
			if (playerBuffs.Length==0)
			{
				return;
			}
			// The array keeps one slot per configured buff; slots for null or empty entries stay
			// null when handed to PreloadPlayerBuffs.
			BoardBuff[] preloadedBuffs = new BoardBuff[playerBuffs.Length];
			for (int i = 0; i < playerBuffs.Length; i++)
			{
				if (playerBuffs[i] != null && playerBuffs[i].HasBuff())
				{
					preloadedBuffs[i] = playerBuffs[i].GetBoardBuff(data.TriggerData.level);
				}
				else
				{
					Debug.LogError("[ConflictNodeData]: Pre-defined Player Buff " + i + " is EMPTY");
				}
			}
			data.PreloadPlayerBuffs(preloadedBuffs);
		}
		
		/// <summary>
		/// Rewards depend on the derived faction, level and fortification, plus whether the chosen
		/// enemy is a boss.
		/// </summary>
		private void AddRewards(ConflictData data, bool isBoss)
		{
			data.ConflictRewards = Factory<RewardFactory>.Instance.GetConflictRewards(data.TriggerData.faction, data.TriggerData.level, data.TriggerData.isFortified, isBoss);
		}
		
		public enum ModifyBool
		{
			DoNotModify,
			ForceOff,
			ForceOn,
		}

		public enum StartingSide
		{
			Player,
			Enemy
		}
		
		/// <summary>
		/// One slot of a hand-defined grid, with an obstacle type and an optional unit.
		/// </summary>
		[System.Serializable]
		public class ConflictSlotDef
		{
			public bool overrideSlot;
			public ConflictGridConfig.SlotObstacleType slotType;
			public CardFollower unit;
		}
	}
}
