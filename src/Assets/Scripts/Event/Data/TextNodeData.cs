/*
 * Defines text event nodes: a description, text replacements, stat changes, losses and rewards
 * held by the node, and the list of options the player picks from. Each TextNodeOptionData decides
 * its own availability and presentation. IsUsable tests the enabled special, convoy and cargo
 * conditions and the option cost against the shared ConvoyHolder.Instance. IsVisible combines that
 * result with hideWhenLocked and HasConditionText, GetConditionText builds the condition hint, and
 * ResolveCost applies each cost entry.
 */
namespace NowhereProphet.GameEvents.Data
{
	using System.Collections.Generic;
	using System.Text;
	using NowhereProphet;
	using NowhereProphet.Convoy;
	using NowhereProphet.Travel;
	using Nortevik.Localization;
  using UnityEngine;

	[System.Serializable]
	public class TextNodeData : NodeData
	{
		public Sprite headerImage;
		public TextNodeDescription[] DescriptionTexts;
		public TextNodeReplaceSetting[] TextReplacements;
		public ConvoyStatChange[] DefinedChanges;
		public GameEventLossGeneric[] GenericLosses;
		public GameEventLoss[] DefinedLosses;
		public GameEventRewardGeneric[] GenericRewards;
		public GameEventReward[] DefinedRewardCards;
		[SerializeField]
		public List<TextNodeOptionData> Options = new List<TextNodeOptionData>();

		public TextNodeData()
		{
			Name = "Text";
			// Starts with one default description entry, so a new node has text to edit.
			DescriptionTexts = new TextNodeDescription[1];
			DescriptionTexts[0] = new TextNodeDescription();
		}

		public bool ChangesFollowers()
		{
			return true;
		}

		/// <summary>
		/// Finds the option by reference, not by value; an option not in Options is never the last
		/// one.
		/// </summary>
		public bool IsLastOption(TextNodeOptionData option)
		{
			for (int i = 0; i < Options.Count; i++)
			{
				if (Options[i] == option)
				{
					return IsLastOption(i);
				}
			}
			return false;
		}

		/// <summary>
		/// True only for the final index; for example, 2 with three options.
		/// </summary>
		public bool IsLastOption(int index)
		{
			return index + 1 == Options.Count;
		}
	}

	[System.Serializable]
	public class TextNodeDescription
	{
		[LocalizerKey]
		public string text = "Event Description";
	}

	[System.Serializable]
	public class TextNodeReplaceSetting
	{
		public ReplaceType type;
		public bool useFilter;
		public string followerFlag;
		
		public enum ReplaceType
		{
			RandomFollowerAlive,
			RandomFollowerDead,
			FollowerDying,
			FollowerWounded,
			ProphetName,
			RandomName,
			TempFollower0,
			TempFollower1,
			TempFollower2,
			FollowerHealed
		}
	}

	[System.Serializable]
	public class TextNodeOptionData
	{
		[LocalizerKey]
		public string DisplayName;
		public BasicOptionNames basicDisplayName;
		public ConvoyStatChange[] OptionCost;
		public bool useConvoyCondition;
		public GameEventConditionConvoy conditionConvoy;
		public bool useCargoCondition;
		public GameEventConditionCargo conditionCargo;
		public bool useSpecialCondition;
		public GameEventConditionSpecial conditionSpecial;
		public bool hideWhenLocked;
		public bool showAsNormal;

		/// <summary>
		/// A non-empty DisplayName is treated as a localisation key; otherwise the built-in name
		/// for basicDisplayName is used.
		/// </summary>
		public string GetDisplayName()
		{
			if (HasCustomDisplayName())
				return Localizer.Get(DisplayName, true);
			return LocaStrings.GetEventOption(basicDisplayName);
		}

		public bool HasCustomDisplayName()
		{
			return !string.IsNullOrEmpty(DisplayName);
		}

		public bool HasOptionCost()
		{
			if (OptionCost != null && OptionCost.Length > 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Applies every cost entry in order; does nothing when there is no cost.
		/// </summary>
		public void ResolveCost()
		{
			if (!HasOptionCost())
			{
				return;
			}
			for (int i = 0; i < OptionCost.Length; i++)
			{
				OptionCost[i].ResolveAsCost();
			}
		}

		/// <summary>
		/// Every entry must be payable; an option with no cost counts as payable.
		/// </summary>
		public bool CanPayCost()
		{
			if (!HasOptionCost())
			{
				return true;
			}
			for (int i = 0; i < OptionCost.Length; i++)
			{
				if (!OptionCost[i].CanPayCost())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks run in the order special, convoy, cargo, cost and stop at the first failure; a
		/// condition whose use flag is off is skipped.
		/// </summary>
		public bool IsUsable(RouteTriggerData triggerData, Follower[] tempFollowers = null)
		{
			if (useSpecialCondition && !conditionSpecial.IsLegal(ConvoyHolder.Instance, tempFollowers))
			{
				return false;
			}
			if (useConvoyCondition && !conditionConvoy.IsLegal(triggerData, ConvoyHolder.Instance))
			{
				return false;
			}
			if (useCargoCondition && !conditionCargo.IsLegal(ConvoyHolder.Instance))
			{
				return false;
			}
			if (HasOptionCost() && !CanPayCost())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Usable options always show. Locked options show unless hideWhenLocked is set, and if
		/// they have a condition they also need text describing it, so a locked option with an
		/// indescribable condition stays hidden.
		/// </summary>
		public bool IsVisible(bool isUsable)
		{
			if (isUsable)
			{
				return true;
			}
			if (HasCondition())
			{
				return !hideWhenLocked && HasConditionText(isUsable);
			}
			return !hideWhenLocked;
		}

		public bool HasCondition()
		{
			return useSpecialCondition || useCargoCondition || useConvoyCondition;
		}

		/// <summary>
		/// Only the first enabled group is inspected, in the order convoy, cargo, special, so an
		/// enabled cargo or special condition adds no text while the convoy condition is on. Max
		/// stat, follower type and follower flag checks never count as text.
		/// </summary>
		public bool HasConditionText(bool isUsable)
		{
			if (useConvoyCondition)
			{
				if (conditionConvoy.useFollowerMindset)
				{
					return true;
				}
				if (conditionConvoy.useOperatorClass)
				{
					return true;
				}
				if (conditionConvoy.useMinConvoyStat)
				{
					return true;
				}
			}
			else if (useCargoCondition)
			{
				if (conditionCargo.useEquipment)
				{
					return true;
				}
				if (conditionCargo.useValuable)
				{
					return true;
				}
			}
			else if (useSpecialCondition)
			{
				if (conditionSpecial.checkTempFollower && !isUsable)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same convoy, cargo, special priority. A mindset condition yields the target
		/// value and the mindset name, for example 12 followed by the name. Minimum stat, equipment
		/// and valuable conditions return their text directly, and the temp follower hint is built
		/// only while the option is locked. Anything else yields an empty string.
		/// </summary>
		public string GetConditionText(RouteTriggerData triggerData, bool isUsable)
		{
			StringBuilder sb = new StringBuilder();
			if (useConvoyCondition && conditionConvoy != null)
			{
				if (conditionConvoy.useFollowerMindset)
				{
					sb.Append(Config.GetMindsetTargetValue(triggerData.level, conditionConvoy.mindsetDiff, ConvoyHolder.Difficulty).ToString());
					sb.Append(" ");
					sb.Append(LocaStrings.GetNameForFollowerMindset(conditionConvoy.mindset));
				}
				else if (conditionConvoy.useMinConvoyStat)
				{
					return LocaStrings.GetNumIconForConvoyStatChange(conditionConvoy.minConvoyStat);
				}
			}
			else if (useCargoCondition && conditionCargo != null)
			{
				if (conditionCargo.useEquipment)
				{
					return Localizer.Get(conditionCargo.hasEquipment.itemName, true);
				}
				else if (conditionCargo.useValuable)
				{
					return Localizer.Get(conditionCargo.hasValuable.valuableName, true);
				}
			}
			else if (useSpecialCondition && conditionSpecial != null && !isUsable)
			{
				if (conditionSpecial.checkTempFollower)
				{
					// Faction takes precedence over type; a Cat type is named only when a minimum
					// rarity is set.
					if (conditionSpecial.tempFollowerFaction != Faction.None)
					{
						sb.Append(LocaStrings.FollowerFaction(conditionSpecial.tempFollowerFaction));
					}
					else if (conditionSpecial.tempFollowerType != FollowerType.Cat)
					{
						sb.Append(LocaStrings.FollowerType(conditionSpecial.tempFollowerType));
					}
					else if (conditionSpecial.tempFollowerMinRarity != Rarity.Null)
					{
						sb.Append(LocaStrings.FollowerType(FollowerType.Cat));
					}
					// Rarity is appended only above Common, wrapped in its colour style tag and in
					// brackets.
					bool hasRarity = conditionSpecial.tempFollowerMinRarity != Rarity.Null && conditionSpecial.tempFollowerMinRarity != Rarity.Common;
					if (hasRarity)
					{
						sb.Append(" [");
						sb.Append(LocaStrings.GetRarityTextColor(conditionSpecial.tempFollowerMinRarity));
						sb.Append(LocaStrings.GetRarity(conditionSpecial.tempFollowerMinRarity));
						sb.Append("</style>");
						sb.Append("]");
					}
				}
			}
			return sb.ToString();
		}
		
		
		public enum BasicOptionNames
		{
			MoveOn,
			Attack,
			Purchase,
			Rest,
			Continue,
			Return,
			Leave,
			Trade,
			Threaten,
			Accept,
			Decline,
			Enter,
			Investigate,
			Fight
		}
	}
}
