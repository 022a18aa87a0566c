/*
 * Grid size defaults to 2 by 4 unless the conflict node overrides it, and both sides share that
 * size. Each side's list of special slots comes from the node's override for that side or from the
 * default rules. BuildConfig then places each non-empty entry on a random free slot, keeping at
 * least one slot open per row, and counts each type placed. Randomness comes from
 * UnityEngine.Random, not from a passed-in generator.
 */
using System.Collections.Generic;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.Travel;
using UnityEngine;

namespace NowhereProphet.Conflict
{
	// Decides the size of both grids and which of their slots start with obstacles, loot, hazards or advantages
	public class ConflictGridGenerator
	{
		public const int defaultWidth = 2;
		public const int defaultHeight = 4;

		public ConflictGridConfig[] GenerateGridConfigs(RouteTriggerData triggerData, ConflictNodeData conflictNode = null)
		{
			int width = defaultWidth;
			int height = defaultHeight;
			if (conflictNode != null && conflictNode.overrideGridSize)
			{
				width = conflictNode.gridWidth;
				height = conflictNode.gridHeight;
			}

			ConflictGridConfig[] configs = new ConflictGridConfig[2];
			for (int side = 0; side < 2; side++)
			{
				ConflictGridConfig.SlotObstacleType[] randomSlots = null;
				if (conflictNode != null && side == Side.Player && conflictNode.overridePlayerRandomSlots) randomSlots = conflictNode.playerRandomSlots;
				if (conflictNode != null && side == Side.Enemy && conflictNode.overrideEnemyRandomSlots) randomSlots = conflictNode.enemyRandomSlots;
				// With no override for this side, the default rules decide its slots.
				if (randomSlots == null) randomSlots = GetDefaultSlots(triggerData, side, width * height);

				configs[side] = BuildConfig(width, height, randomSlots);
			}
			return configs;
		}

		// Each side gets a single obstacle now and then, fortified enemies may hide behind one more, and the enemy side may hold some loot
		private ConflictGridConfig.SlotObstacleType[] GetDefaultSlots(RouteTriggerData triggerData, int side, int numSlots)
		{
			List<ConflictGridConfig.SlotObstacleType> slots = new List<ConflictGridConfig.SlotObstacleType>();
			// Grids with fewer than 4 slots get no special slots at all.
			if (numSlots < 4) return slots.ToArray();

			if (Random.value < 0.5f) slots.Add(ConflictGridConfig.SlotObstacleType.Obstacle);
			if (side == Side.Enemy)
			{
				if (triggerData != null && triggerData.isFortified) slots.Add(ConflictGridConfig.SlotObstacleType.Obstacle);
				if (Random.value < 0.3f) slots.Add(ConflictGridConfig.SlotObstacleType.Lootable);
			}
			return slots.ToArray();
		}

		private ConflictGridConfig BuildConfig(int width, int height, ConflictGridConfig.SlotObstacleType[] randomSlots)
		{
			ConflictGridConfig config = new ConflictGridConfig();
			config.width = width;
			config.height = height;
			config.slotTypes = new ConflictGridConfig.SlotObstacleType[width, height];

			// Free slots, a row is never blocked completely
			List<int> freeSlots = new List<int>(width * height);
			for (int i = 0; i < width * height; i++) freeSlots.Add(i);
			int[] blockedInRow = new int[height];

			for (int i = 0; i < randomSlots.Length; i++)
			{
				if (randomSlots[i] == ConflictGridConfig.SlotObstacleType.Empty) continue;

				List<int> options = new List<int>();
				for (int j = 0; j < freeSlots.Count; j++)
				{
					// A slot's row is slot / width; with width 2, slot 5 is row 2, column 1. A row
					// stays open while fewer than width - 1 of its slots are blocked, and a width
					// of 1 is exempt because otherwise no slot would ever qualify.
					if (blockedInRow[freeSlots[j] / width] < width - 1 || width == 1) options.Add(freeSlots[j]);
				}
				// Once every row is at its limit, any remaining entries are dropped.
				if (options.Count == 0) break;

				int slot = options[Random.Range(0, options.Count)];
				freeSlots.Remove(slot);
				blockedInRow[slot / width]++;
				// slotTypes is indexed [column, row], matching the width by height array.
				config.slotTypes[slot % width, slot / width] = randomSlots[i];

				switch (randomSlots[i])
				{
					case ConflictGridConfig.SlotObstacleType.Obstacle:		config.numObstacles++; break;
					case ConflictGridConfig.SlotObstacleType.Lootable:		config.numLootables++; break;
					case ConflictGridConfig.SlotObstacleType.Hazard:		config.numHazards++; break;
					case ConflictGridConfig.SlotObstacleType.Advantage:		config.numAdvantages++; break;
				}
			}
			return config;
		}
	}
}
