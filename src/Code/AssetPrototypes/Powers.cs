/*
 * Defines powers as assets that turn one use on the board into a list of commands for a conflict.
 * The abstract base holds the localized name, description, image and targeting rule. Subclasses
 * build commands for a direct attack with pattern hits, for an effect stack, or for scrapping a
 * card with draws and a momentum change. The caller supplies the conflict data, the acting leader,
 * the board power and the chosen target.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using Nortevik.Localization;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class Power : LinkableAsset
	{
		[LocalizerKey(1)]
		public string displayName;
		[LocalizerKey(2)]
		public string description;
		public Sprite image;
		public TargetDefinition targetDefinition;

		public abstract List<Command> GetCommands(ConflictData data, Leader source, BoardPower boardPower, BoardToken target);

		public ViewTargetInfo GetTargetInfo(ConflictData state, Leader actor, BoardPower boardPower)
		{
			return state.GetTargetInfo(state, boardPower, targetDefinition, true, boardPower);
		}

		public string GetDisplayName()
		{
			return Localizer.Get(displayName, true);
		}

		public virtual bool HasDescription()
		{
			return !string.IsNullOrEmpty(description);
		}

		public virtual string GetDescription()
		{
			return Localizer.Get(description, true);
		}

		/// <summary>
		/// The tooltip is the display name in bold on its own line, followed by the description on
		/// the next line.
		/// </summary>
		public virtual string GetTooltip()
		{
			StringBuilder str = new StringBuilder();
			str.Append("<b>");
			str.Append(GetDisplayName());
			str.AppendLine("</b>");
			str.AppendLine(GetDescription());

			return str.ToString();
		}
	}

	[CreateAssetMenu(fileName = "New Power", menuName = "Powers/Attack")]
	public class PowerAttack : Power
	{
		public int damage = 2;
		public int patternDamage;
		public DamageType damageType;
		public bool takeRetaliation;

		/// <summary>
		/// The main target gets the full attack only when damage is above zero, and it is then
		/// removed from the pattern targets so it is not hit twice. With damage 0 the main target
		/// stays in the pattern and takes only pattern damage.
		/// </summary>
		public override List<Command> GetCommands(ConflictData data, Leader source, BoardPower boardPower, BoardToken target)
		{
			// This accounts for any other modifiers
			List<Command> commands = new List<Command>();

			if (damage > 0)
				commands.Add(GetAttackCommand(source, boardPower, target));

			List<BoardToken> patternTargets = data.GetPatternTargets(source, target.Pos, targetDefinition);
			if (damage > 0 && patternTargets.Contains(target))
				patternTargets.Remove(target);

			for (int i = 0; i < patternTargets.Count; i++)
				commands.Add(GetAttackPatternCommand(source, boardPower, patternTargets[i]));

			return commands;
		}

		private Command GetAttackCommand(Leader source, BoardPower boardPower, BoardToken target)
		{
			Attack a = new Attack();
			// Both kinds of attack add the board power's damage modifier, so damage 2 with a
			// modifier of 1 gives 3. Only the main attack sets sufferRetaliation.
			a.damage = damage + boardPower.GetDamageModifier();
			a.damageType = damageType;
			a.source = source;
			a.sufferRetaliation = takeRetaliation;

			return new ActionStartAttack(source, target, a);
		}

		private Command GetAttackPatternCommand(Leader source, BoardPower boardPower, BoardToken target)
		{
			Attack a = new Attack();
			a.damage = patternDamage + boardPower.GetDamageModifier();
			// Pattern hits turn Blast into None, and every other damage type carries over
			// unchanged.
			a.damageType = damageType == DamageType.Blast ? DamageType.None : damageType;
			a.source = source;

			return new ActionStartAttack(source, target, a);
		}

		public override string GetDescription()
		{
			// The replacements must be set before the lookup. They show the base values, without
			// any board power modifier.
			Localizer.SetReplacement("dmg", damage.ToString());
			Localizer.SetReplacement("dmg2", patternDamage.ToString());
			return Localizer.Get(description, true);
		}
	}

	[CreateAssetMenu(fileName = "New Power", menuName = "Powers/Effect")]
	public class PowerEffect : Power
	{
		[HideInInspector]
		public List<Effect> effects = new List<Effect>();

		public override List<Command> GetCommands(ConflictData data, Leader owner, BoardPower source, BoardToken target)
		{
			return EffectStack.EvaluateEffectStack(data, effects, owner, source, target);
		}
	}

	[CreateAssetMenu(fileName = "New Power", menuName = "Powers/Scrap")]
	public class PowerScrap : Power 
	{
		[Header("Card Draw")]
		public bool drawSingleCard = true;
		public bool affectSameHand = true;
		public bool redrawHand;

		[Header("Momentum")]
		public int regainMomentum;

		public override List<Command> GetCommands(ConflictData data, Leader owner, BoardPower source, BoardToken target)
		{
			BoardCard bc = target as BoardCard;
			List<Command> commands = new List<Command>(3);
			if (bc == null)
				return commands;

			DeckType deckType;
			// The target deck is either the scrapped card's own deck or the other one: Convoy
			// swaps to Explore, and any other deck swaps to Convoy.
			if (affectSameHand)
				deckType = bc.deckType;
			else
				deckType = bc.deckType == DeckType.Convoy ? DeckType.Explore : DeckType.Convoy;

			commands.Add(new ActionScrapCard(owner, bc));

			// drawSingleCard takes precedence, so redrawHand is checked only when drawSingleCard
			// is off.
			if (drawSingleCard)
				commands.Add(new ActionDrawCard(owner, deckType));
			else if (redrawHand)
			{
				CardDeck deck = data.GetDeck(deckType, bc.ownerSide);
				int num = deck.handCards.Count;
				// The hand size is read while the commands are built, and with affectSameHand one
				// card fewer is replaced. For example, 4 cards in hand queue 3 discards, then 3
				// draws.
				if (affectSameHand && num > 0)
					num--;
				for (int i = 0; i < num; i++)
					commands.Add(new ActionDiscardCard(owner, deckType));
				for (int i = 0; i < num; i++)
					commands.Add(new ActionDrawCard(owner, deckType));
			}
			if (regainMomentum != 0)
				commands.Add(new ActionChangeMomentum(owner, regainMomentum));

			return commands;
		}
	}
}
