/*
 * Loads every OperatorClass asset under "Classes/" into a name-keyed dictionary at Init, which
 * also registers the singleton. Each build links the class, copies its gender, draws a simple
 * name, clamps the level to 0–10 with matching XP, and learns one random talent per level. Builds
 * from an OperatorDefinition also apply starting damage, equipment and deck. NameGenerator must
 * already be initialized.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;

namespace NowhereProphet
{
	public class OperatorFactory : Factory<OperatorFactory>
	{
		private Dictionary<string, OperatorClass> classDict = new Dictionary<string, OperatorClass>();

		public OperatorFactory()
		{ }

		public override void Init()
		{
			SetSingleton(this);

			//Build operator Class Dictionary from Resources
			OperatorClass[] classes = Resources.LoadAll<OperatorClass>("Classes/");

			for (int i = 0; i < classes.Length; i++)
			{
				// Dictionary.Add throws if two class assets share a name.
				classDict.Add(classes[i].name, classes[i]);
			}
		}

		public string GetOperatorClassName(string className)
		{
			OperatorClass opc;
			// An unknown key leaves opc null, so the warning path returns "TEXT_UNKNOWN".
			classDict.TryGetValue(className, out opc);

			if (opc == null)
			{
				Debug.LogWarning("[OperatorFactory] OperatorClass is null!");
				return "TEXT_UNKNOWN";
			}

			return opc.className;
		}

		public Operator BuildRandomOperator()
		{
			return BuildOperator(GetRandomOperatorClass(), 0);
		}

		public Operator BuildOperator(OperatorClass operatorClass, int level)
		{
			if (operatorClass == null)
			{
				Debug.LogWarning("[OperatorFactory] OperatorClass is null!");
				return null;
			}

			// Out-of-range levels are clamped, so 12 becomes 10 and -1 becomes 0.
			level = Mathf.Clamp(level, 0, 10);

			Operator ops = new Operator();
			ops.operatorClass = new AssetLink<OperatorClass>(operatorClass);
			ops.gender = ops.operatorClass.Asset.gender;

			ops.name = NameGenerator.GetSimpleFollowerName(ops.gender); //Vague names only, for now.

			ops.Level.Value = level;
			ops.Experience.Value = Config.GetXpForLevel(level);

			UnlockOperatorTalents(ops);

			return ops;
		}

		public Operator BuildOperator(OperatorDefinition definition, int level = -1)
		{
			// A null definition falls back to a random class at the requested level.
			if(definition == null)
            {
				return BuildOperator(GetRandomOperatorClass(), level);
            }

			// The default level of -1 takes the definition's level when that is within 0–10.
			// Otherwise the clamp below turns a negative level into 0.
			if (level < 0 && definition.level >= 0 && definition.level <= 10)
			{
				level = definition.level;
			}

			level = Mathf.Clamp(level, 0, 10);

			Operator ops = new Operator();
			ops.operatorClass = new AssetLink<OperatorClass>(definition.opsClass);
			ops.gender = ops.operatorClass.Asset.gender;

			ops.name = NameGenerator.GetSimpleFollowerName(ops.gender); //Vague names only, for now.

			ops.Level.Value = level;
			ops.Experience.Value = Config.GetXpForLevel(level);

			if (definition.damagePercentage > 0)
			{
				// Damage is a fraction of hitpoints: 20 hitpoints × 0.25 gives 5.
				ops.Damage.Value = Mathf.RoundToInt(ops.GetHitpoints() * definition.damagePercentage);
			}

			if(definition.startingEquipment != null && definition.startingEquipment.Length > 0)
            {
				EquipOperator(ops, definition.startingEquipment, level);
            }

			BuildStartingDeck(ops, definition.startingDeck);

			UnlockOperatorTalents(ops);

			return ops;
		}

		private void EquipOperator(Operator ops, AssetPrototypes.EquipmentTemplate[] equipment, int level)
		{
			Equipment item = null;

			// Only the first four templates are built, each into the slot matching its array
			// index. Extra templates are ignored, and items that fail to build leave their slot
			// untouched.
			for (int i = 0; i < 4; i++)
			{
				//Additional items do not get equipped
				if (i < equipment.Length)
				{
					item = Factory<EquipmentFactory>.Instance.BuildItemFromTemplate(equipment[i], level);
				}
				else
				{
					continue;
				}

				if (item != null)
				{
					ops.EquipItem(item, i);
				}
			}
		}

		private void BuildStartingDeck(Operator ops, Card[] startingDeck)
		{
			if (startingDeck == null)
			{
				return;
			}

			for (int i = 0; i < startingDeck.Length; i++)
			{
				if(startingDeck[i] != null)
                {
					ops.LearnCard(startingDeck[i]);
				}
			}

		}

		private void UnlockOperatorTalents(Operator ops)
		{
			// Rolls one talent for each level from 1 up to the operator's level, so level 3 learns
			// up to three and level 0 learns none. Levels with no options are skipped.
			for (int i = 1; i <= ops.Level.Value; i++)
			{
				TalentOption[] talents = ops.operatorClass.Asset.GetTalentsForLevel(i);

				if (talents.Length == 0)
				{
					continue;
				}

				ops.LearnTalent(talents.GetRandom());
			}
		}

		public OperatorClass GetRandomOperatorClass()
		{
			return classDict.GetRandomValue();
		}

		public OperatorClass GetRandomOperatorClass(System.Random rnd)
		{
			// Same pick, but driven by the supplied generator instead of the default random
			// source.
			return classDict.GetRandomValue(rnd);
		}
	}
}
