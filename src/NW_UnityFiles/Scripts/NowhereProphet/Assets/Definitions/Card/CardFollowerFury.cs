/*
 * Follower card that also evaluates an after-spawn effect list, with the new follower as source
 * and the slot as target, and reports itself as a Fury follower.
 */
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	[CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower Fury")]
	public class CardFollowerFury : CardFollower {

		[HideInInspector]
		public List<Effect> effectsAfterSpawn;

		public override CardFollower.TriggerType GetFollowerTriggerType (){
			return TriggerType.Fury;
		}

		public override List<Command> GetCommands(ConflictData data, Leader source, BoardCard boardCard, BoardToken target) {
			GridSlot gridSlot = target as GridSlot;
			CardFollower followerCard = boardCard.cardLink.Asset as CardFollower;
			if( gridSlot == null || followerCard == null || source == null){
				return new List<Command>();
			}
			// Unlike the base card, the side comes from the playing leader, not the target slot.
			BoardFollower newFollower = new BoardFollower( followerCard, boardCard, source.ownerSide );

			List<Command> commands = new List<Command>();
			commands.Add( new ActionSpawnFollower( newFollower , gridSlot.Pos ) );
			// The effects are evaluated while the commands are built, using the same follower
			// object the spawn command will place.
			commands.AddRange( EffectStack.EvaluateEffectStack( data, effectsAfterSpawn, source, newFollower, gridSlot ) );
			return commands;
		}
	}
}
