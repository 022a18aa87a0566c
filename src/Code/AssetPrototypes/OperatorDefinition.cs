/*
 * Serializable starting operator: its class, level, damage percentage, starting equipment
 * templates and starting deck.
 */
using System;

namespace NowhereProphet.AssetPrototypes
{
	[Serializable]
	public class OperatorDefinition
	{
		public OperatorClass opsClass;
		public int level;
		public float damagePercentage;
		public EquipmentTemplate[] startingEquipment;
		public Card[] startingDeck;
	}
}
