/*
 * Condition that the convoy carries a given equipment template or valuable. IsLegal passes when no
 * usable requirement remains. Otherwise it passes when any cargo item, or for equipment any
 * prophet equipment slot, links to the required template; with both enabled, one match suffices.
 */
using System;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using UnityEngine;

namespace NowhereProphet.GameEvents
{
	[Serializable]
	public class GameEventConditionCargo
	{
		public bool useEquipment;
		public EquipmentTemplate hasEquipment;
		public bool useValuable;
		public ValuableData hasValuable;

		public bool IsLegal(ConvoyHolder convoy)
		{
			// A missing asset switches its use flag off on this instance, so an unset requirement
			// is ignored rather than failing.
			if (hasEquipment == null)
			{
				useEquipment = false;
			}
			if (hasValuable == null)
			{
				useValuable = false;
			}
			if (!useEquipment && !useValuable)
			{
				return true;
			}
			for (int i = 0; i < convoy.cargo.Count; i++)
			{
				if (useEquipment)
				{
					Equipment cargoEv = convoy.cargo[i] as Equipment;
					if (cargoEv != null && cargoEv.linkedTemplate.Asset == hasEquipment)
					{
						return true;
					}
				}
				if (useValuable)
				{
					Valuable cargoVa = convoy.cargo[i] as Valuable;
					if (cargoVa != null && cargoVa.linkedTemplate.Asset == hasValuable)
					{
						return true;
					}
				}
			}
			if (useEquipment)
			{
				for (int i = 0; i < convoy.prophet.equipment.Length; i++)
				{
					if (convoy.prophet.equipment[i] != null && convoy.prophet.equipment[i].linkedTemplate.Asset == hasEquipment)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
