/*
 * Attack card that deals its main damage to the chosen target and pattern damage to the other
 * tokens reached by the target definition's pattern. Both amounts add the board card's
 * attackModifier. The description substitutes the card's damage numbers, each shifted by a
 * caller-given modifier.
 */
using System;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	[CreateAssetMenu(fileName = "New Card", menuName = "Cards/Attack")]
	public class CardAttack : Card
	{
		public int 	damage;
		public int  patternDamage;
		public DamageType damageType;

		public override List<Command> GetCommands (ConflictData data, Leader source, BoardCard boardCard, BoardToken target)
		{
			List<Command> commands = new List<Command>();

			// Assumes the leader is also a BoardToken; the cast throws otherwise.
			BoardToken actor = (BoardToken)source;
			if(damage > 0){
				commands.Add( GetAttackCommand(source, boardCard, target ) );
			}

			// Pattern targets are gathered even when main damage is 0.
			List<BoardToken> patternTargets = data.GetPatternTargets(actor, target.Pos, targetDefinition, null);
			// With main damage, the chosen target is dropped from the pattern list so it is not
			// hit twice; with damage 0 it stays and takes only pattern damage. Example: damage 4
			// and patternDamage 2, with a pattern covering the target and one neighbour, give a 4
			// hit on the target and a 2 hit on the neighbour.
			if(damage > 0 && patternTargets.Contains(target)){
				patternTargets.Remove(target);
			}
			for(int i = 0; i < patternTargets.Count; ++i){
				commands.Add( GetAttackPatternCommand( source, boardCard, patternTargets[i]) );
			}

			return commands;
		}

		private Command GetAttackCommand(Leader source, BoardCard boardCard, BoardToken target){
			Attack attack = new Attack();
			attack.damage = damage + boardCard.attackModifier;
			attack.damageType = damageType;
			attack.source = source;

			return new ActionStartAttack(boardCard, target, attack);
		}

		private Command GetAttackPatternCommand(Leader source, BoardCard boardCard, BoardToken target){
			Attack attack = new Attack();
			attack.damage = patternDamage + boardCard.attackModifier;
			// Blast is not carried to pattern hits, which become DamageType.None; other types
			// carry over.
			attack.damageType = (damageType == DamageType.Blast) ? DamageType.None : damageType;
			attack.source = source;

			return new ActionStartAttack(boardCard, target, attack);
		}

		public override string GetDescription(int damageModifier = 0)
		{
			// Passes main then pattern damage, each shifted. Example: damage 3, patternDamage 1
			// and modifier 2 give {5, 3}.
			return LocaStrings.GetDescriptionDamageReplaced(description, damageModifier, new int[]{ damage + damageModifier, patternDamage + damageModifier } );
		}

		public override bool IsAttackCard(){ return true; }

		public override int GetBaseDamage() {
			return damage;
		}
	}
}
