/*
 * Card whose play runs its effect list through EffectStack. Its damage queries read the damage of
 * the EffectAttack entries in list order. GetBaseDamage takes the first, and the description uses
 * the first two.
 */
using System.Collections.Generic;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	[CreateAssetMenu(fileName = "New Card", menuName = "Cards/Effect")]
	public class CardEffect : Card
	{
		[HideInInspector]
		public List<Effect> effects = new List<Effect>();

		public override List<Command> GetCommands(ConflictData data, Leader owner, BoardCard source, BoardToken target){
			return EffectStack.EvaluateEffectStack(data, effects, owner, source, target);
		}

		public override string GetDescription(int damageModifier = 0)
		{
			int[] damages = this.GetNumAttackDamages(2);
			return LocaStrings.GetDescriptionDamageReplaced(description, damageModifier, new int[]{ damages[0] + damageModifier, damages[1] + damageModifier } );
		}

		public override bool IsAttackCard(){
			for (int i = 0; i < effects.Count; i++) {
				// True as soon as any effect is an EffectAttack.
				if (effects[i] is EffectAttack) return true;
			}

			return false;
		}

		public override int GetBaseDamage() {
			return this.GetNumAttackDamages(1)[0];
		}

		/// <summary>
		/// Fills up to numCommands slots with EffectAttack damages in list order, stops once full,
		/// and leaves unfilled slots at 0. Example: [heal, attack 3, attack 5, attack 7] with 2
		/// gives {3, 5}; a list with no attacks gives {0, 0}.
		/// </summary>
		private int[] GetNumAttackDamages(int numCommands){
			int[] results = new int[numCommands];
			EffectAttack effectAttack;
			int attackIndex = 0;

			for(int i = 0; i < this.effects.Count; i++){
				effectAttack = this.effects[i] as EffectAttack;
				if(effectAttack != null){
					results[attackIndex] = effectAttack.damage;
					attackIndex++;
					if(attackIndex == numCommands){
						return results;
					}
				}
			}
			return results;
		}
	}
}
