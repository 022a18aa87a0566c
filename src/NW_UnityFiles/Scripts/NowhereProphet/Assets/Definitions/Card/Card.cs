/*
 * Base for card assets: localized name, description and keyword hints, momentum cost, art, deck,
 * tag, rarity and a targeting rule. Subclasses implement GetCommands to turn a play into Commands.
 * They override the virtual queries that tell whether a card attacks or summons a follower, and
 * with what numbers. The defaults here answer false or 0.
 */
using System;
using System.Collections.Generic;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using Nortevik.Localization;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class Card : LinkableAsset
	{
		public static class UnitType
		{
			/// <summary>
			/// Zero value of the Conflict UnitType, reachable through the Card name.
			/// </summary>
			public const NowhereProphet.Conflict.UnitType UNITTYPE_NONE = 0;
		}

		[LocalizerKey(1)]
		public string displayName;

		public int momentumCost;

		[LocalizerKey(5)]
		public string description;
		[LocalizerKey(3)]
		public string[] keywordHints;

		public Sprite image;
		public Color imageColor = Color.white;
		public DeckType deckType = DeckType.Convoy;

		public CardTag cardTag;

		public Rarity rarity;

		public int valueBonus;

		public TargetDefinition targetDefinition;

		public ViewTargetInfo GetTargetInfo(ConflictData state, Leader actor, BoardCard boardCard){
			return state.GetTargetInfo(state, boardCard, targetDefinition, true, boardCard);
		}

		public string GetDisplayName(){
			return Localizer.Get( displayName, true );
		}

		public virtual bool   HasDescription(){
			// Checks the raw key, not the localized text, so an unset key means no description.
			return !String.IsNullOrEmpty(description);
		}

		/// <summary>
		/// The base ignores damageModifier; attack subclasses use it to rewrite the numbers in the
		/// text.
		/// </summary>
		public virtual string GetDescription(int damageModifier = 0){
			return Localizer.Get( this.description, true );
		}

		public abstract List<Command> GetCommands(ConflictData data, Leader source, BoardCard boardCard, BoardToken target);

		public virtual bool IsAttackCard(){ return false; }
		public virtual int  GetBaseDamage()    { return 0; 	}
		public virtual bool IsFollowerCard()   { return false; }
		public virtual int 	GetFollowerAttack() { return 0; 	}
		public virtual int 	GetFollowerHealth() { return 0; 	}
	}
}
