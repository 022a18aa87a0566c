/*
 * Follower card: playing it on a grid slot spawns a BoardFollower built from the card and its
 * board card. It also holds faction, gender, entry text, keyword flags, base stats, and movement
 * and attack permissions. Its description lists its keywords ahead of the localized text, and it
 * reports itself as a follower card with its attack and health.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using Nortevik.Localization;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	[CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower")]
	public class CardFollower : Card
	{
		public Faction primaryFaction;
		public Faction secondaryFaction;
		public Gender gender;

		public string[] enterText;

		[Header("Special")]
		[EnumFlags]
		public Keywords keywords;
		/// <summary>
		/// Bit flags that classify followers; subclasses report one through GetFollowerTriggerType.
		/// </summary>
		public enum TriggerType{
			None = 0,
			Fury = 1 << 0,
			Incite = 1 << 1,
			Revenge = 1 << 2,
			Misc = 1 << 3,
		}

		[Header("Meta")]
		public bool canDrop = true;

		[Header("Stats")]
		public int attack = 3;
		public int health = 3;
		public bool canAttack = true;
		public bool canMove = true;


		public override List<Command> GetCommands(ConflictData data, Leader source, BoardCard boardCard, BoardToken target) {
			GridSlot gridSlot = target as GridSlot;
			// Uses the asset behind the board card's link, which may be reloaded by name, rather
			// than this object.
			CardFollower followerCard = boardCard.cardLink.Asset as CardFollower;
			// A target that is not a slot, a linked card that is not a follower, or no source
			// yields an empty list.
			if( gridSlot == null || followerCard == null || source == null){
				return new List<Command>();
			}
			// The new follower's side comes from the target slot.
			BoardFollower newFollower = new BoardFollower( followerCard, boardCard, target.ownerSide );

			List<Command> commands = new List<Command>(1);
			commands.Add( new ActionSpawnFollower( newFollower , gridSlot.Pos ) );
			return commands;
		}

		public override bool HasDescription()
		{
			// Keywords alone count as a description even when the text key is empty.
			return this.keywords != Keywords.None || base.HasDescription();
		}

		public override string GetDescription(int damageModifier = 0){
			if( String.IsNullOrEmpty( this.description ) ){
				// With no text key the result is only the keyword list, which is null when there
				// are no keywords.
				return GetKeywordDescription();
			} else {
				// With keywords but no description text, the keyword part is null, and
				// concatenating null leaves just the localized description.
				return GetKeywordDescription(true) + Localizer.Get( this.description, true );
			}
		}

		/// <summary>
		/// Walks every Keywords value and appends the localized name of each flag set on the card,
		/// joined by ". ". Appending a second keyword forces the trailing separator on. Example:
		/// two keywords give "A. B. ". One keyword gives "A", or "A. " when description text
		/// follows.
		/// </summary>
		private string GetKeywordDescription(bool addEndSeparator = false){
			if (this.keywords == Keywords.None) {
				return null;
			}

			Keywords[] allKeywords = (Keywords[])Enum.GetValues (typeof(Keywords));
			StringBuilder keywordSB = new StringBuilder ();
			bool appended = false;

			for (int i = 0; i < allKeywords.Length; i++) {
				if ((this.keywords & allKeywords [i]) != 0) {
					if (appended) {
						keywordSB.Append (". ");
						addEndSeparator = true;
					}
					keywordSB.Append (LocaStrings.GetKeyword (allKeywords [i]));
					appended = true;
				}
			}

			if(addEndSeparator){
				keywordSB.Append( ". " );
			}

			return keywordSB.ToString ();
		}

		public override int GetFollowerAttack(){
			return this.attack;
		}

		public override int GetFollowerHealth(){
			return this.health;
		}

		public override bool IsFollowerCard(){
			return true;
		}

		public virtual TriggerType GetFollowerTriggerType (){
			return TriggerType.None;
		}
	}
}
