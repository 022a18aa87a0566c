/*
 * A card held in a deck during a conflict, linked to its Card asset and optionally to a convoy
 * follower whose wounds shift cost, attack and health. Most queries forward to the asset and then
 * add the stored modifiers. Cost is clamped to 0–9, and health values never drop below 1. As a
 * trigger responder it matches events from assets that implement IResponderAsset and builds an
 * ActionTriggerCard acted by the leader of its own side. Like buffs, it is never placed in the
 * grid.
 */
using System.Collections.Generic;
using UnityEngine;

using Nortevik.Localization;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Convoy;

namespace NowhereProphet.Conflict
{
	/// <summary>
	/// Represents a Card in an allied card deck that is placed on the battlefield.
	/// </summary>
	[System.Serializable]
	public class BoardCard : BoardToken, IEffectSource, ICommandResponder
	{
		public DeckType deckType;

		/// <summary>
		/// Only the follower constructor sets this, so -1 means the card is not tied to a follower.
		/// </summary>
		public int followerUID = -1; // has to be after deck type for wicked backwards-compatibility reasons

		public string followerName;

		public bool followerFavorite;
		public int followerWounds;
		public int costModifier;
		public int attackModifier;
		public int healthModifier;
		public CardAssetLink cardLink;

		[System.NonSerialized]
		public BoardCardView view;

		public BoardCard() { }
		public BoardCard(Card card, int ownerSide, DeckType deckType)
		{
			cardLink = new CardAssetLink(card);
			this.ownerSide = ownerSide;
			this.deckType = deckType;
		}

		public BoardCard(Card card, Follower follower, int ownerSide, DeckType deckType)
		{
			cardLink = new CardAssetLink(card);
			this.ownerSide = ownerSide;
			this.deckType = deckType;
			followerUID = follower.uid;
			followerName = follower.name;
			followerWounds = follower.wounds;
			followerFavorite = follower.isFavorite;
			// Must run after followerWounds is copied, because the modifiers are derived from it.
			InitFollowerWoundMods();
		}

		public override BoardTokenView baseView {  get { return view; } }

		public override bool isInGrid {  get { return false; } }
		public override GridPos Pos { get { return new GridPos(ownerSide, -1, -1); } set { } }

		public void InitFollowerWoundMods()
		{
			// Positive wounds cost one health and lower the cost by one, and negative wounds grant
			// one attack. Each branch overwrites all three modifiers, while zero wounds leaves
			// them unchanged.
			if (followerWounds > 0)
			{
				attackModifier = 0;
				healthModifier = -1;
				costModifier = -1;
			}
			else if (followerWounds < 0)
			{
				attackModifier = 1;
				healthModifier = 0;
				costModifier = 0;
			}
		}

		#region ICommandResponder
		public Card GetCard()
		{
			return cardLink.Asset;
		}

		public CardTag GetTag()
		{
			return cardLink.Asset.cardTag;
		}

		public int GetCost()
		{
			// For example, momentumCost 0 with costModifier -1 clamps to 0, and a total of 12
			// clamps to 9.
			return Mathf.Clamp(cardLink.Asset.momentumCost + costModifier, 0, 9);
		}

		public Rarity GetRarity()
		{
			return cardLink.Asset.rarity;
		}

		public List<Command> GetCommands(ConflictData state, Leader actor, BoardToken target)
		{
			return cardLink.Asset.GetCommands(state, actor, this, target);
		}

		public ViewTargetInfo GetTargetInfo(ConflictData state, Leader actor)
		{
			return cardLink.Asset.GetTargetInfo(state, actor, this);
		}

		public bool IsAttackCard()
		{
			return cardLink.Asset.IsAttackCard();
		}

		public int GetBaseDamage()
		{
			return cardLink.Asset.GetBaseDamage();
		}

		public int GetDamage()
		{
			// The attack modifier also raises damage, so the wound bonus applies to attack cards
			// as well.
			return cardLink.Asset.GetBaseDamage() + attackModifier;
		}

		public bool IsFollowerCard()
		{
			// A card without an asset link counts as not a follower card instead of being
			// dereferenced.
			if (cardLink == null) return false;

			return cardLink.Asset.IsFollowerCard();
		}

		public int GetBaseAttack()
		{
			return cardLink.Asset.GetFollowerAttack();
		}

		public int GetAttack()
		{
			return GetBaseAttack() + attackModifier;
		}

		public int GetBaseHealth()
		{
			// A base health of 0 becomes 1. A -1 modifier then gives Max(1, 0) = 1 in GetHealth.
			return Mathf.Max(1, cardLink.Asset.GetFollowerHealth());
		}

		public int GetHealth()
		{
			return Mathf.Max(1, GetBaseHealth() + healthModifier);
		}

		public BoardToken GetBoardToken()
		{
			return this;
		}

		public bool HasNoManualTarget()
		{
			return cardLink.Asset.targetDefinition.HasNoPrimaryTarget();
		}

		public TargetDefinition GetTargetDefinition()
		{
			return cardLink.Asset.targetDefinition;
		}

		public int GetDamageModifier()
		{
			return attackModifier;
		}

		// triggering

		public Command GetTriggerCommand(ConflictData data, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand)
		{
			if (!CanTriggerOnEvent(data, triggerEvent))
			{
				return null;
			}

			// The actor is always the leader of the card's side, whoever raised the event.
			return new ActionTriggerCard(data, data.GetLeader(ownerSide), this, triggerEvent, triggerCommand, null);
		}

		public bool CanTriggerOnEvent(ConflictData data, TriggerEvent triggerEvent)
		{
			var triggers = GetTriggerEvents();
			if (triggers != null)
			{
				foreach (var trigger in triggers)
				{
					if (trigger == triggerEvent)
					{
						return true;
					}
				}
			}
			return false;
		}

		public TriggerEvent[] GetTriggerEvents()
		{
			// Non-responder assets return null, and CanTriggerOnEvent treats that as no match, so
			// such cards never trigger.
			var card = cardLink.Asset as IResponderAsset;
			if (card != null)
			{
				return card.GetTriggerEvents();
			}
			return null;
		}
		#endregion

		#region IWorldItem

		public override string GetDisplayName()
		{
			return cardLink.Asset.GetDisplayName();
		}

		public bool HasDescription()
		{
			return cardLink.Asset.HasDescription();
		}

		public string GetDescription()
		{
			// Passing the damage modifier lets the description show damage that includes wound
			// adjustments.
			return cardLink.Asset.GetDescription(GetDamageModifier());
		}

		public Sprite GetImage()
		{
			return cardLink.Asset.image;
		}

		public Color GetImageColor()
		{
			return cardLink.Asset.imageColor;
		}
		#endregion
	}
}
