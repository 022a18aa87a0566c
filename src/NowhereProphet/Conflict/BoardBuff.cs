/*
 * A temporary buff that sits on another board token, tracked by that token's UID, and carries its
 * remaining duration and per-turn trigger count. As a command responder, GetTriggerCommand first
 * checks the requested event against the events supplied by the buff asset. It then looks up the
 * owner through ConflictData by ownerUID and wraps both in an ActionTriggerBuff. ownerUID and
 * ownerSide are only set by SetOwner, so the owner lookup depends on that call. The text methods
 * build localized tooltip strings from the asset, and the duration wording depends on the asset's
 * deplete condition.
 */
using System.Text;
using UnityEngine;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict
{
	/// <summary>
	/// Represents a temporary buff that is stored on its' owner. Can trigger itself on events
	/// </summary>
	[System.Serializable]
	public class BoardBuff : BoardToken, IEffectSource, ICommandResponder
	{
		public BuffAssetLink buffLink;

		public int ownerUID;

		/// <summary>
		/// Runtime-only link to the scene view; it is excluded from both JSON and Unity
		/// serialization.
		/// </summary>
		[JsonFx.Json.JsonIgnore, System.NonSerialized]
		public BoardBuffView view;

		public int duration; // turns or battles depending on Asset
		/// <summary>
		/// Stays -1 unless the template is a BuffTriggerable with a positive numTriggersPerTurn.
		/// </summary>
		public int numTriggersLeft = -1;

		public bool IsPositive { get { return buffLink.Asset.isPositive; } }
		/// <summary>
		/// A missing asset falls back to not destructible, and DepleteOn falls back to InBattle.
		/// </summary>
		public bool IsDestructable { get { return buffLink.Asset == null ? false : buffLink.Asset.isDestructible; } }
		public Buff.DepleteCondition DepleteOn { get { return buffLink.Asset == null ? Buff.DepleteCondition.InBattle : buffLink.Asset.depleteOn; } }

		public BoardBuff() { }

		public BoardBuff(Buff template, int duration)
		{
			buffLink = new BuffAssetLink(template);
			// Non-positive durations are normalized to -1, so 0 or -3 both become -1, and
			// GetDurationDescription then reports the buff as permanent.
			this.duration = duration > 0 ? duration : -1;
			if (template is BuffTriggerable && ((BuffTriggerable)template).numTriggersPerTurn > 0)
			{
				numTriggersLeft = ((BuffTriggerable)template).numTriggersPerTurn;
			}
			else
			{
				numTriggersLeft = -1;
			}
		}

		public void SetOwner(BoardToken owner)
		{
			ownerUID = owner.UID;
			ownerSide = owner.ownerSide;
		}

		public void AddDuration(int change)
		{
			duration += change;
		}

		#region ICommandResponder

		public override bool isInGrid { get { return false; } }
		/// <summary>
		/// Buffs are not placed on the grid, so Pos reports the owner's side with x and y of -1 and
		/// the setter discards assignments.
		/// </summary>
		public override GridPos Pos { get { return new GridPos(ownerSide, -1, -1); } set { } }

		public override BoardTokenView baseView {  get { return view; } }

		public BoardToken GetBoardToken()
		{
			return this;
		}

		public TargetDefinition GetTargetDefinition()
		{
			return null;
		}

		public int GetDamageModifier()
		{
			return 0;
		}

		public Command GetTriggerCommand(ConflictData data, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand)
		{
			if (!CanTriggerOnEvent(data, triggerEvent))
			{
				return null;
			}

			// The owner is resolved at trigger time, and the as-cast passes null to
			// ActionTriggerBuff if the owner is not IBoardTokenBuffable.
			var owner = data.GetTokenByUID(ownerUID);
			var buffable = owner as IBoardTokenBuffable;
			return new ActionTriggerBuff(data, buffable, this, triggerEvent, triggerCommand);
		}

		public bool CanTriggerOnEvent(ConflictData data, TriggerEvent triggerEvent)
		{
			foreach (var trigger in GetTriggerEvents())
			{
				if (trigger == triggerEvent)
				{
					return true;
				}
			}
			return false;
		}

		public TriggerEvent[] GetTriggerEvents()
		{
			// An asset that is not an IResponderAsset yields a single Before/None event, so
			// CanTriggerOnEvent matches only that event.
			var buff = buffLink.Asset as IResponderAsset;
			if (buff != null) return buff.GetTriggerEvents();
			else return new TriggerEvent[] { new TriggerEvent(TriggerEventModifier.Before, TriggerEventType.None) };
		}

		public override string GetDisplayName()
		{
			return Nortevik.Localization.Localizer.Get(buffLink.Asset.buffName, true);
		}

		public string GetDescription()
		{
			if (buffLink.Asset != null)
				return Nortevik.Localization.Localizer.Get(buffLink.Asset.description, true);
			else return null;
		}

		public string GetDurationDescription(bool inBattle = true)
		{
			var depleteOn = DepleteOn;
			// For example, duration 3 with OnTrigger gives NumUsesLeft(3) in battle and
			// NumUsesTotal(3) outside it. A positive duration with any other condition falls
			// through to permanent.
			if (duration > 0 && depleteOn != Buff.DepleteCondition.None)
			{
				if (depleteOn == Buff.DepleteCondition.OnTrigger) return inBattle ? LocaStrings.NumUsesLeft(duration) : LocaStrings.NumUsesTotal(duration);
				if (depleteOn == Buff.DepleteCondition.InBattle || depleteOn == Buff.DepleteCondition.OnTurnEnd) return inBattle ? LocaStrings.NumTurnsLeft(duration) : LocaStrings.NumTurnsTotal(duration);
			}
			return LocaStrings.permanent;
		}

		public string GetDurationDescriptionShort()
		{
			var depleteOn = DepleteOn;
			// Returns an empty string for a non-positive duration or None. Duration 2 gives "x2"
			// for OnTrigger and "2" for InBattle or OnTurnEnd.
			if (duration < 1 || depleteOn == Buff.DepleteCondition.None) return string.Empty;
			if (depleteOn == Buff.DepleteCondition.OnTrigger) return "x" + duration;
			if (depleteOn == Buff.DepleteCondition.InBattle || depleteOn == Buff.DepleteCondition.OnTurnEnd) return duration.ToString();
			return string.Empty;
		}

		public string GetTooltipDescription(bool showDuration, bool inBattle = true, Buff.Source buffSource = Buff.Source.Innate)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<b>");
			sb.Append(GetDisplayName());
			sb.AppendLine("</b>");

			sb.AppendLine(GetDescription());

			if (buffLink.Asset is BuffTriggerable && ((BuffTriggerable)buffLink.Asset).numTriggersPerTurn > 0)
			{
				sb.AppendLine(LocaStrings.BuffSourceHintTriggersPerTurn(((BuffTriggerable)buffLink.Asset).numTriggersPerTurn));
			}

			if (showDuration)
			{
				// The alpha rich-text tags draw the duration line at half opacity and then restore
				// full opacity for the text after it.
				sb.Append("<alpha=#80>");
				sb.AppendLine(GetDurationDescription(inBattle));
				sb.Append("<alpha=#ff>");
			}

			// The source hint goes after a blank line. A non-innate source other than Scenario or
			// Temporary produces empty bold tags.
			if (buffSource != Buff.Source.Innate)
			{
				sb.AppendLine();
				sb.Append("<b>");
				if (buffSource == Buff.Source.Scenario)
				{
					sb.Append(LocaStrings.buffSourceHintScenario);
				}
				else if (buffSource == Buff.Source.Temporary)
				{
					sb.Append(LocaStrings.buffSourceHintTemporary); // consumable "temporary" buff
				}
				sb.Append("</b>");
			}

			return sb.ToString();
		}

		public Sprite GetImage()
		{
			return buffLink.Asset.image;
		}
		#endregion
	}
}
