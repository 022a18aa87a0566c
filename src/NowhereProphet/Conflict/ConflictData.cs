/*
 * Holds the whole state of one board conflict between two sides, side 0 being the player, in a
 * serializable raw record, and answers rule and targeting queries over that state. Setup runs
 * through BuildGrids and the InitSide overloads, which create grids, obstacles, leaders, decks and
 * buffs and register new leaders, followers and buffs in a UID lookup. SpawnFollower,
 * RemoveFollower and PutFollowerIntoPos keep the follower lists, slot occupancy and per-row
 * frontline flags in step. Targeting queries either fill one reused ViewTargetInfo or build fresh
 * token lists from positions and patterns, optionally narrowed by filter lists. GetSerializedState
 * and DeserializeState round-trip the raw record through Unity's JsonUtility, after which the UID
 * lookup is rebuilt and RelinkAssetsAfterLoad restores asset links.
 */
using JsonFx.Json;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Conflict.AI;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.Travel;
using Nortevik;
using Nortevik.ScriptableObjectDatabase;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Conflict
{
	/*
	 * ConflictData stores state for Conflict informed by the Model-View-Controller (MVC) pattern. The ConflictData represents the current state comprising
	 * the units on the boards and relevant information (state) about them that is relevant to the game. ConflictData is agnostic of the controller, and
	 * does not in any way know anything about how this state is manipulated in detail.
	 * 
	 * The classes BoardToken and derivecollections (e.g. BoardFollower, Leader, GridSlot) store relevant data for the different parts of the game state.
	 */
	public class ConflictData
	{
		// Dynamic part of level data that is (de-)serializable
		private ConflictDataRaw conflictData;
		/// <summary>
		/// Fixed-length log of recent actions, newest first once it is full; left null on
		/// simulation copies, so LogAction does nothing there.
		/// </summary>
		private ConflictAction[] actionLog;
		public	int savedEffectValue;
		public	BoardToken savedEffectTarget;

		// Client side-only members:
		public event Action<int> onTurnChanged;
		public event Action<int> onActiveSideChanged;
		/// <summary>
		/// Unseeded generator used to pick random free slots and random followers; it lives outside
		/// the serialized raw record.
		/// </summary>
		public System.Random	rnd { get; private set; }  // random number generator
		/// <summary>
		/// Single buffer shared by GetFollowerAttackMoveTargets and GetTargetInfo: each call resets
		/// it and returns it, so a caller still holding an earlier result sees it overwritten by
		/// the next query.
		/// </summary>
		private ViewTargetInfo  tempTargetInfo = new ViewTargetInfo();

		/// <summary>
		/// Maps token UID to token for GetTokenByUID; it is not part of the serialized raw record
		/// and is rebuilt by InitTokenDict after loading.
		/// </summary>
		private Dictionary<int, BoardToken>	tokenDict = new Dictionary<int, BoardToken>();
		/// <summary>
		/// Fixed at construction; a simulation copy never gets an action log.
		/// </summary>
		public readonly bool isSimCopy;


		//
		// ConflictData
		//

		// Constructor
		public ConflictData(bool isSimCopy = false)
		{
			// Each instance starts with a fresh raw record and generator, and the action log holds
			// ten entries.
			conflictData = new ConflictDataRaw();
			rnd = new System.Random();
			this.isSimCopy = isSimCopy;
			if (!isSimCopy) actionLog = new ConflictAction[10];
		}


		/// <summary>
		/// These properties read and write straight through to the raw record, so their values
		/// travel with serialization.
		/// </summary>
		public RouteTriggerData	TriggerData
		{
			get { return conflictData.triggerData; }
			set { conflictData.triggerData = value; }
		}
		/// <summary>
		/// BuildGrids treats a null weather as not yet chosen and replaces it with a random pick
		/// from the grid setup.
		/// </summary>
		public string			CurrentWeather
		{
			get { return conflictData.currentWeather;  }
			set { conflictData.currentWeather = value; }
		}
		public ConflictState	CurrentState
		{
			get { return conflictData.currentState; }
			set { conflictData.currentState = value; }
		}
		public ConflictOutcome	CurrentOutcome
		{
			get { return conflictData.currentOutcome; }
			set { conflictData.currentOutcome = value; }
		}
		public bool				CanScrap
		{
			get { return conflictData.canScrap; }
			set { conflictData.canScrap = value; }
		}
		public bool				CanSurrender
		{
			get { return conflictData.canSurrender; }
			set { conflictData.canSurrender = value; }
		}
		public string			CustomSurrenderEvent
		{
			get { return conflictData.customSurrenderEvent; }
			set { conflictData.customSurrenderEvent = value; }
		}
		public Config.MusicType	CurrentMusicType
		{
			get { return conflictData.currentMusicType; }
			set { conflictData.currentMusicType = value; }
		}
		/// <summary>
		/// Setting the turn count always raises onTurnChanged with the new value, even when the
		/// value is unchanged.
		/// </summary>
		public int				TurnsTaken
		{
			get { return conflictData.turnsTaken; }
			set
			{
				conflictData.turnsTaken = value;
				if (onTurnChanged != null) onTurnChanged(conflictData.turnsTaken);
			}
		}
		public float			TimePlayed
		{
			get { return conflictData.timePlayed; }
			set { conflictData.timePlayed = value; }
		}


		/// <summary>
		/// Returns the raw record's own list; AddStatChange merges new entries into it by stat.
		/// </summary>
		public List<ConvoyStatChange>	ConflictStatChanges { get { return conflictData.conflictStatChanges; } }
		public List<RewardCard>			ConflictRewards
		{
			get { return conflictData.conflictRewards; }
			set { conflictData.conflictRewards = value; }
		}
		public AIConfig					AIConfig { get { return conflictData.aiConfig; } }

		public double	initialScore
		{
			get { return conflictData.initialScore;  }
			set { conflictData.initialScore = value;  }
		}
		public double	lastTurnScore
		{
			get { return conflictData.lastTurnScore; }
			set { conflictData.lastTurnScore = value; }
		}
		public List<double>	lastDeltaScores
		{
			get { return conflictData.lastDeltaScores; }
			set { conflictData.lastDeltaScores = value; }
		}
		/// <summary>
		/// True as soon as any leader's health is exactly zero; every leader slot must be filled,
		/// since a null leader would throw here.
		/// </summary>
		public bool		IsGameOver()
		{
			for (int side = 0; side < conflictData.leaders.Length; side++)
			{
				if (conflictData.leaders[side].Health == 0) return true;
			}
			return false;
		}
		/// <summary>
		/// Side 1 is checked first, so when both leaders are at zero health side 0 is reported as
		/// the winner; -1 means neither leader has reached zero.
		/// </summary>
		public int		GetWinningSide()
		{
			if (conflictData.leaders[1].Health == 0) return 0;
			if (conflictData.leaders[0].Health == 0) return 1;
			return -1;
		}
		/// <summary>
		/// Keeps at most one entry per stat: a change for a stat already listed is added onto that
		/// entry and the passed object is dropped, so +2 then -1 on the same stat leaves one entry
		/// of +1. Null is ignored.
		/// </summary>
		public void		AddStatChange(ConvoyStatChange statChange)
		{
			if (statChange == null) return;

			// See if this stat change is already in the change list
			for (int i = 0; i < ConflictStatChanges.Count; i++)
			{
				if (ConflictStatChanges[i].stat == statChange.stat)
				{
					ConflictStatChanges[i].change += statChange.change;
					return;
				}
			}

			// No similar stat change already exists, so just add this one
			ConflictStatChanges.Add(statChange);
		}
		/// <summary>
		/// Sets the active side without raising onActiveSideChanged, unlike SetActiveSide.
		/// BuildLeader reads the active side to choose each leader's momentum cap, so this should
		/// run before InitSide.
		/// </summary>
		public void		SetStartingSide(int side)
		{
			conflictData.activeSide = side;
		}



		//
		// FIELD AND PIECES
		//

		public void		BuildGrids(RouteTriggerData triggerData, ConflictNodeData conflictNode = null)
		{
			// Get grid and weather
			GridSetupData gridData;
			// A node's custom grid takes precedence over the database lookup by faction, terrain
			// type and level.
			if (conflictNode != null && conflictNode.customGridData != null)
			{
				gridData = conflictNode.customGridData;
			}
			else
			{
				var gridDatabase = DatabaseFactory.Instance.GetForGame<GridSetupDatabase>();
				gridData = gridDatabase.GetRandomGridSetup(triggerData.faction, triggerData.terrainType, triggerData.level);
			}
			if (CurrentWeather == null)
			{
				CurrentWeather = gridData.GetRandomWeather();
			}

			// Generate slot data
			var generator = new ConflictGridGenerator();
			// Grids are built only when the generator yields exactly two configs, one per side;
			// any other count leaves the grids untouched.
			ConflictGridConfig[] configs = generator.GenerateGridConfigs(triggerData, conflictNode);
			// Slot overrides apply only when the node sets the matching override flag for that
			// side.
			if (configs.Length == 2)
			{
				InitGrid(0, configs[0], gridData, (conflictNode != null && conflictNode.overridePlayerGrid) ? conflictNode.playerGrid : null);
				InitGrid(1, configs[1], gridData, (conflictNode != null && conflictNode.overrideEnemyGrid) ? conflictNode.enemyGrid : null);
			}
		}
		/// <summary>
		/// Replaces the side's grid with an empty one of the config size, then walks every cell and
		/// spawns an obstacle where an override unit or the slot type supplies one, attaching and
		/// registering that obstacle's board buffs through AddBuff.
		/// </summary>
		private void	InitGrid(int side, ConflictGridConfig config, GridSetupData gridData, ConflictNodeData.ConflictSlotDef[] slotOverrides = null)
		{
			// Create slots
			conflictData.grids[side] = new Grid(side, config.width, config.height);

			// Add obstacles
			int slotID = 0;
			{
				for (int i = 0; i < config.width; i++)
				{
					for (int j = 0; j < config.height; j++)
					{
						// Override indices run row by row: with width 3, cell i = 1, j = 2 reads
						// entry 1 + 2 * 3 = 7, so an override array needs width * height entries.
						slotID = i + j * config.width;

						CardFollower obstacle;
						// A per-slot override unit beats the grid setup's obstacle for that slot
						// type; a null override unit falls back to the slot type.
						if (slotOverrides != null && slotOverrides[slotID].unit != null)
						{
							obstacle = slotOverrides[slotID].unit;
						}
						else
						{
							obstacle = gridData.GetObstacleOfType(config.slotTypes[i, j]);
						}
						// Each obstacle is owned by the side of the grid it stands on.
						if (obstacle != null)
						{
							// Spawn obstacle
							BoardFollower boardFollower = new BoardFollower(obstacle, side);
							SpawnFollower(boardFollower, new GridPos(side, i, j));

							// Execute effect if defined
							for (int bff = 0; bff < boardFollower.boardBuffs.Count; bff++) AddBuff(boardFollower.boardBuffs[bff], boardFollower);
						}
					}
				}
			}
		}

		public ushort	GetDefaultEnemyBuffCount()
		{
			return conflictData.numDefaultEnemyBuffs;
		}
		public void		SetDefaultEnemyBuffCount(ushort count)
		{
			conflictData.numDefaultEnemyBuffs = count;
		}
		public void		PreloadPlayerBuffs(BoardBuff[] boardBuffs)
		{
			conflictData.preloadedPlayerBuffs = boardBuffs;
		}
		public BoardBuff[]	GetPreloadedPlayerBuffs()
		{
			return conflictData.preloadedPlayerBuffs;
		}

		//
		// SIDES AND DECKS
		//

		public void		InitSide(Operator ops, int side)
		{
			// Initialize leader
			if (conflictData.leaders[side] != null) TearDownLeader(conflictData.leaders[side]);
			// The old leader and its buffs were removed from the UID lookup above, so no stale
			// tokens stay reachable by UID; decks are then built from the operator's cards for
			// this side.
			conflictData.leaders[side]		= BuildLeader(ops, side);
			conflictData.convoyDecks[side]	= BuildDeck(DeckType.Convoy, side, ops.GetConvoyCards(side));
			conflictData.leaderDecks[side]	= BuildDeck(DeckType.Leader, side, ops.GetLeaderCards(side));
		}
		/// <summary>
		/// Enemy setup: the leader keeps the given level, but both decks are drawn at a level
		/// shifted by a modifier derived from boss status, fortification, level and difficulty, and
		/// an empty deck forces its starting hand to zero.
		/// </summary>
		public void		InitSide(EnemyPrototype enemy, int side, int level, bool isFortfied = false)
		{
			// Build new leader, AFTER tearing down previous leader
			if (conflictData.leaders[side] != null) TearDownLeader(conflictData.leaders[side]);
			conflictData.leaders[side] = BuildLeader(enemy, side, level, isFortfied);

			// Build deck, AFTER setting up leader (so that factoid info will be set up)
			level += Config.GetEnemyCardLevelModifier(enemy.isBoss, isFortfied, level, ConvoyHolder.Difficulty);
			// From here on level is the modified card level; for example a base of 4 with a
			// modifier of +1 draws level-5 cards while the leader stays at level 4.
			conflictData.convoyDecks[side]	= BuildDeck(DeckType.Convoy, side, enemy.GetCombatCards(DeckType.Convoy, level, ConvoyHolder.Difficulty));
			conflictData.leaderDecks[side]	= BuildDeck(DeckType.Leader, side, enemy.GetCombatCards(DeckType.Leader, level, ConvoyHolder.Difficulty));
			// A side with an empty draw pile starts with no cards from that deck instead of the
			// default hand size.
			if (conflictData.convoyDecks[side].drawPile.Count == 0) conflictData.leaders[side].startingConvoyHand = 0;
			if (conflictData.leaderDecks[side].drawPile.Count == 0) conflictData.leaders[side].startingLeaderHand = 0;

			// Setup AI
			conflictData.aiConfig = enemy.aiConfig;
			// The AI config is taken from the prototype as given, and its cleverness is raised
			// using the modified card level rather than the base level.
			conflictData.aiConfig.cleverness += Config.GetAIClevernessModifier(level, ConvoyHolder.Difficulty);
		}
		/// <summary>
		/// Only removes the leader and its buffs from the UID lookup; replacing the leader object
		/// is left to the caller.
		/// </summary>
		private void	TearDownLeader(Leader leader)
		{
			DeRegisterToken(leader);
			for (int i = 0; i < leader.boardBuffs.Count; i++)
			{
				DeRegisterToken(leader.boardBuffs[i]);
			}
		}
		/// <summary>
		/// Builds the player's leader from the operator: damaged hitpoints as current health with
		/// full hitpoints as maximum, armor clamped to 0..99, starting hands of 3 convoy and 2
		/// leader cards plus perk bonuses, then powers, operator buffs and any preloaded buffs.
		/// Logs and returns null when no operator is given.
		/// </summary>
		private Leader	BuildLeader(Operator ops, int side)
		{
			if (ops == null)
			{
				Debug.LogError("Trying to build Leader, but no Operator given!");
				return null;
			}

			Leader newLeader = new Leader(side);
			newLeader.level = ops.Level.Value;
			newLeader.name					= ops.name;
			newLeader.description			= ops.operatorClass.Asset.description;
			newLeader.portraitData			= new PortraitAssetLink(ops.operatorClass.Asset.portraitData) ;
			newLeader._health.Value			= ops.GetDamagedHitpoints();
			newLeader._health.SetMaxValue	(ops.GetHitpoints());
			newLeader.startingHealth		= newLeader._health.Value;
			newLeader._armor.Value			= Mathf.Clamp(ops.GetArmor(), 0, 99);
			// For example a convoy start-hand perk value of 1 gives a starting convoy hand of 4.
			newLeader.startingConvoyHand	= 3 + ConvoyHolder.Instance.GetPerkValue("PERK_CONFLICT_STARTHAND_CONVOY");
			newLeader.startingLeaderHand	= 2 + ConvoyHolder.Instance.GetPerkValue("PERK_CONFLICT_STARTHAND_LEADER");
			// The leader of the currently active side gets the starting side's momentum cap, so
			// the active side must already be set when this runs.
			newLeader.MomentumCap			= Config.GetStartingMomentumMax(GetActiveSide() == side);
			RegisterToken(newLeader);

			// Add Powers
			newLeader.boardPowers = ops.GetBoardPowers(side);

			// Add Board Buffs
			List<BoardBuff> buffs = ops.GetConflictBoardBuffs();
			// Each buff is owned by the new leader and registered for a UID.
			for (int i = 0; i < buffs.Count; i++) AddBuff(buffs[i], newLeader);

			// Add any manually preloaded buffs
			if (conflictData.preloadedPlayerBuffs != null)
			{
				for (int i = 0; i < conflictData.preloadedPlayerBuffs.Length; i++)
				{
					if (conflictData.preloadedPlayerBuffs[i] != null) AddBuff(conflictData.preloadedPlayerBuffs[i], newLeader);
				}
				// Preloaded buffs are consumed: the array is cleared after use, so they reach only
				// the next operator leader built.
				conflictData.preloadedPlayerBuffs = null;
			}
			
			return newLeader;
		}
		/// <summary>
		/// Builds an enemy leader: the prototype's stats for this side, level, fortification and
		/// difficulty give health at index 0 (also the starting health) and armor at index 1;
		/// maximum health is fixed at 99 and hands at 3 and 2 with no perks. Boss status wins over
		/// fortified for the enemy type.
		/// </summary>
		private Leader	BuildLeader(EnemyPrototype enemy, int side, int level, bool isFortified = false)
		{
			if (enemy == null)
			{
				Debug.LogError("Trying to build Leader, but no EnemyPrototype given!");
				return null;
			}

			// Setup enemy params
			Leader newLeader = new Leader(side);
			newLeader.level					= level;
			newLeader.name					= enemy.enemyName;
			newLeader.description			= enemy.description;
			newLeader.enemyType				= enemy.isBoss ? EnemyType.Boss : (isFortified ? EnemyType.Fortified : EnemyType.Normal);
			newLeader.portraitData			= new PortraitAssetLink(enemy.portraitData);

			// Set up stats
			int[] stats = enemy.GetStats(side, level, isFortified, ConvoyHolder.Difficulty);
			newLeader._health.Value			= stats[0];
			newLeader._health.SetMaxValue	(99);
			newLeader.startingHealth		= stats[0];
			newLeader._armor.Value			= stats[1];
			newLeader.startingConvoyHand	= 3;
			newLeader.startingLeaderHand	= 2;
			newLeader.MomentumCap			= Config.GetStartingMomentumMax(GetActiveSide() == side);
			RegisterToken(newLeader);

			// Add Board Buffs
			List<BoardBuff> buffs = enemy.GetBoardBuffs(level, isFortified, ConvoyHolder.Difficulty);
			for (int i = 0; i < buffs.Count; i++) AddBuff(buffs[i], newLeader);
			
			return newLeader;
		}
		/// <summary>
		/// Wraps each card in a BoardCard tagged with side and deck type, keeping the order, before
		/// building the deck.
		/// </summary>
		private CardDeck	BuildDeck(DeckType deckType, int side, List<Card> cards)
		{
			List<BoardCard> boardCards = new List<BoardCard>(cards.Count);
			for (int i = 0; i < cards.Count; i++) boardCards.Add(new BoardCard(cards[i], side, deckType));
			return BuildDeck(deckType, side, boardCards);
		}
		/// <summary>
		/// The deck's draw pile becomes the passed list itself, shuffled in place; the cards are
		/// not registered for UIDs here, but InitTokenDict registers all deck cards.
		/// </summary>
		private CardDeck	BuildDeck(DeckType deckType, int side, List<BoardCard> cards)
		{
			CardDeck deck = new CardDeck(deckType, side, Config.GetMaxHandCount(deckType, side));
			deck.Init(cards.Count);
			deck.drawPile = cards;			
			deck.Shuffle();
			
			return deck;
		}
		/// <summary>
		/// Sides at or beyond the leader array length give null.
		/// </summary>
		public Leader	GetLeader(int side)
		{
			if (side < conflictData.leaders.Length) return conflictData.leaders[side];
			return null;
		}
		public Leader	GetLeader(BoardCard card)
		{
			return conflictData.leaders[card.ownerSide];
		}
		public Leader	GetActiveLeader()
		{
			return conflictData.leaders[conflictData.activeSide];
		}
		public Leader[]	GetAllLeaders()
		{
			return conflictData.leaders;
		}
		/// <summary>
		/// Compares the name of the side-1 leader with one fixed name key.
		/// </summary>
		public bool		IsFinalBoss()
		{
			return GetLeader(1).name == "ENEMY_SCRIPTED_FINAL2_NAME";
		}
		public bool		IsPlayerActive()
		{
			return conflictData.activeSide == 0;
		}
		/// <summary>
		/// Maps 0 to 1 and every other value to 0.
		/// </summary>
		public int		GetOpposingSide(int side)
		{
			return (side == 0) ? 1 : 0;
		}
		public int		GetActiveSide()
		{
			return conflictData.activeSide;
		}
		/// <summary>
		/// Unlike SetStartingSide, this raises onActiveSideChanged after the change.
		/// </summary>
		public void		SetActiveSide(int side)
		{
			conflictData.activeSide = side;
			if (onActiveSideChanged != null) onActiveSideChanged(conflictData.activeSide);
		}
		public Leader	GetOpponent(int side)
		{
			return conflictData.leaders[GetOpposingSide(side)];
		}
		public Leader	GetOpponent(Leader leader)
		{
			return GetOpponent(leader.ownerSide);
		}

		/// <summary>
		/// Returns null for DeckType.Both and for any type other than Convoy and Leader.
		/// </summary>
		public CardDeck	GetDeck(DeckType type, int side)
		{
			if (type == DeckType.Convoy) return GetConvoyDeck(side);
			else if (type == DeckType.Leader) return GetLeaderDeck(side);
			return null;
		}
		public CardDeck	GetDeck(BoardCard card)
		{
			return GetDeck(card.deckType, card.ownerSide);
		}
		public CardDeck	GetConvoyDeck(int side)
		{
			if (side < conflictData.convoyDecks.Length) return conflictData.convoyDecks[side];
			return null;
		}
		public CardDeck	GetLeaderDeck(int side)
		{
			if (side < conflictData.leaderDecks.Length) return conflictData.leaderDecks[side];
			return null;
		}
		/// <summary>
		/// For a single deck type this returns the deck's own hand list, so changes to it change
		/// the hand; for Both it returns a new list with convoy cards before leader cards.
		/// </summary>
		public List<BoardCard> GetHandCards(DeckType type, int side)
		{
			if (type != DeckType.Both) return GetDeck(type, side).handCards;

			List<BoardCard> cards = new List<BoardCard>();
			cards.AddRange(GetDeck(DeckType.Convoy, side).handCards);
			cards.AddRange(GetDeck(DeckType.Leader, side).handCards);
			return cards;
		}

		//Grid
		public GridPos	GetOpposingPos(GridPos pos)
		{
			// Keeps x and y and mirrors the position onto the other side's grid.
			pos.side = GetOpposingSide(pos.side);
			return pos;
		}

		public Grid		GetGrid(int side)
		{
			if (side < conflictData.grids.Length) return conflictData.grids[side];
			return null;
		}
		public GridSlot GetSlot(GridPos pos)
		{
			Grid	grid = GetGrid(pos.side);
			if (grid != null) return grid.GetSlot(pos);
			return null;
		}
		/// <summary>
		/// The follower joins the list before placement because the row update looks followers up
		/// in that list; registration then gives it a UID.
		/// </summary>
		public void		SpawnFollower(BoardFollower follower, GridPos pos)
		{
			conflictData.followers.Add(follower);
			PutFollowerIntoPos(follower, pos);
			RegisterToken(follower);
			UpdateFirstFollowersInRow(follower.Pos);
		}
		/// <summary>
		/// Only killed followers from the convoy deck go to the dead list; leader-deck followers
		/// and non-kill removals are simply dropped. The slot is freed and the row recomputed so
		/// the next follower in it becomes frontline.
		/// </summary>
		public void		RemoveFollower(BoardFollower follower, bool wasKilled = true)
		{
			conflictData.followers.Remove(follower);
			if (wasKilled && follower.boardCard.deckType == DeckType.Convoy)
				conflictData.deadFollowers.Add(follower);
			SetSlotOccupied(GetSlot(follower.Pos), false);
			DeRegisterToken(follower);
			UpdateFirstFollowersInRow(follower.Pos);
		}
		/// <summary>
		/// Checks the live follower list by reference; removed and dead followers are not on the
		/// board.
		/// </summary>
		public bool		IsFollowerOnBoard(BoardFollower follower)
		{
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i] == follower) return true;
			}
			return false;
		}
		public bool		IsPosOccupied(GridPos pos)
		{
			return IsSlotOccupied(GetSlot(pos));
		}
		public bool		IsSlotOccupied(GridSlot slot)
		{
			return slot.isOccupied;
		}
		/// <summary>
		/// Picks uniformly among the side's free slots with rnd; null when there is none.
		/// </summary>
		public GridSlot	GetRandomFreeSlot(int side)
		{
			List<GridSlot>	slots = GetFreeSlots(side);
			if (slots.Count > 0) return slots[rnd.Next(slots.Count)];
			return null;
		}
		/// <summary>
		/// A missing grid gives an empty list rather than null.
		/// </summary>
		public List<GridSlot>	GetFreeSlots(int side)
		{
			Grid slots = GetGrid(side);
			List<GridSlot> freeSlots = new List<GridSlot>();
			if (slots == null) return freeSlots;

			for (int i = 0; i < slots.NumSlots; i++)
			{
				if (!IsSlotOccupied(slots.GetSlot(i))) freeSlots.Add(slots.GetSlot(i));
			}
			return freeSlots;
		}

		//Pieces
		public BoardFollower		GetFollowerAtPos(GridPos pos)
		{
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].Pos == pos) return conflictData.followers[i];
			}
			return null;
		}
		public List<BoardFollower>	GetAllFollowers()
		{
			return conflictData.followers;
		}
		/// <summary>
		/// Filters by owner side and leaves obstacles out.
		/// </summary>
		public List<BoardFollower>	GetAllFollowersByOwner(int ownerSide)
		{
			List<BoardFollower>	list = new List<BoardFollower>();
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].ownerSide != ownerSide) continue;
				if (conflictData.followers[i].IsObstacle()) continue;
				list.Add(conflictData.followers[i]);
			}
			return list;
		}
		/// <summary>
		/// Filters by the grid side the follower stands on and includes obstacles.
		/// </summary>
		public List<BoardFollower>  GetAllFollowersByGridSide(int side)
		{
			List<BoardFollower>	list = new List<BoardFollower>();
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].Pos.side != side) continue;
				list.Add(conflictData.followers[i]);
			}
			return list;
		}
		/// <summary>
		/// Moves a follower and keeps occupancy and row flags in step; a side mismatch is logged,
		/// but the move still happens. With checkOldPos the old slot is freed only when no other
		/// follower is recorded there, so a slot another follower already stands on stays occupied.
		/// </summary>
		public void					PutFollowerIntoPos(BoardFollower follower, GridPos pos, bool checkOldPos = false)
		{
			if (follower.ownerSide != pos.side) Debug.LogError("Trying to put follower (" + follower + ") into slot on wrong side (" + pos + ")");

			// Clear position in old slot
			GridPos oldPos = follower.Pos;
			// Pos changes before the old-slot check, so GetFollowerAtPos(oldPos) cannot find this
			// follower itself.
			follower.Pos = pos;
			if (!checkOldPos || GetFollowerAtPos(oldPos) == null) SetSlotOccupied(GetSlot(oldPos), false);
			SetSlotOccupied(GetSlot(pos), true);

			// If the move happened in the same row, we don't need to update both rows
			if (oldPos.y != pos.y) UpdateFirstFollowersInRow(oldPos);
			UpdateFirstFollowersInRow(pos);
		}
		private void				SetSlotOccupied(GridSlot slot, bool occupied)
		{
			if (slot == null) return;
			slot.isOccupied = occupied;
		}
		public List<BoardFollower>	GetAllDeadFollowers()
		{
			return conflictData.deadFollowers;
		}
		/// <summary>
		/// Dead followers of one owner whose followerUID is above zero; entries with zero or
		/// negative followerUID are skipped.
		/// </summary>
		public List<BoardFollower>	GetAllDeadRealFollowers(int ownerSide)
		{
			List<BoardFollower>	list = new List<BoardFollower>();
			for (int i = 0; i < conflictData.deadFollowers.Count; i++)
			{
				if (conflictData.deadFollowers[i].ownerSide != ownerSide) continue;
				if (conflictData.deadFollowers[i].followerUID <= 0) continue;
				list.Add(conflictData.deadFollowers[i]);
			}
			return list;
		}
		public BoardFollower		GetFollowerInSlot(GridSlot slot)
		{
			return GetFollowerInSlot(slot.Pos);
		}
		public BoardFollower		GetFollowerInSlot(GridPos pos)
		{
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].Pos == pos) return conflictData.followers[i];
			}
			return null;
		}
		/// <summary>
		/// True when every slot in front of pos on the same row (lower x) is empty or missing; x =
		/// 0 is always true.
		/// </summary>
		public bool					CanAttackFromSlot(GridPos pos)
		{
			// If we targets a non-frontline unit, check that the spot is open
			GridSlot slot;
			for (int i = 0; i < pos.x; i++)
			{
				slot = GetSlot(new GridPos(pos.side, i, pos.y));
				if (slot != null && slot.isOccupied) return false;
			}
			return true;
		}
		/// <summary>
		/// Recomputes frontline flags along one row from x = 0. The first follower found is
		/// frontline; a follower with Cover passes an attack override to the next follower only if
		/// it is itself frontline, and an empty slot cancels it. Stealth makes the next follower
		/// attackable, and empty slots do not reset that. Example row [A with Cover, B, C]: B gets
		/// the override, C does not; for [A with Cover, empty, B], B does not.
		/// </summary>
		public void					UpdateFirstFollowersInRow(GridPos pos)
		{
			// A negative side or row is ignored, so callers may pass a position that is not on a
			// grid.
			if (pos.side < 0 || pos.y < 0) return;
			int width = GetGrid(pos.side).Width;

			// Update which follower is in front
			BoardFollower follower;
			bool coverThisTurn = false;
			bool isFrontline = true;
			bool isStealthedHere = false;
			for (int x = 0; x < width; x++)
			{
				follower = GetFollowerAtPos(new GridPos(pos.side, x, pos.y));
				if (follower != null)
				{
					follower.IsFrontline						= isFrontline;
					follower.IsFrontlineAttackOverride			= coverThisTurn;
					follower.IsFrontlineAttackableOverride		= isStealthedHere;

					//If the follower is stealthed, the next follower is attackable even if this follower has cover
					if (follower.HasKeyword(Keywords.Stealth)) isStealthedHere = true;
					else isStealthedHere = false;

					// We can only apply the cover from the first follower
					if (follower.HasKeyword(Keywords.Cover)) coverThisTurn = isFrontline;
					else coverThisTurn = false;
					if (isFrontline) isFrontline = false;
				}
				else
				{
					coverThisTurn = false;
				}
			}
		}
		/// <summary>
		/// True if the side's grid has any follower in an attackable position with Taunt and
		/// without Stealth; this bars leader and blast targets in GetFollowerAttackMoveTargets and
		/// limits the list in GetAllAttackableFollower.
		/// </summary>
		public bool					HasSideTauntInFront(int side)
		{
			// Taunt only counts if the enemy has a follower in the first slot of his side, and if he doesn't have stealth
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].Pos.side != side) continue;
				if (!conflictData.followers[i].IsInAttackablePos) continue;
				if (conflictData.followers[i].HasKeyword(Keywords.Taunt) && !conflictData.followers[i].HasKeyword(Keywords.Stealth)) return true;
			}
			return false;
		}
		public void					GainedKillBlessing()
		{
			conflictData.wasBlessed = true;
		}
		public bool					HasGainedKillBlessing()
		{
			return conflictData.wasBlessed;
		}
		/// <summary>
		/// The owner is set before the buff is attached, then the buff is registered for a UID; a
		/// buff whose UID is already in the lookup makes Dictionary.Add throw.
		/// </summary>
		public void					AddBuff(BoardBuff buff, IBoardTokenBuffable target)
		{
			buff.SetOwner(target.GetBoardToken());
			target.AddBuff(buff);
			RegisterToken(buff);
		}
		/// <summary>
		/// Detaches the buff and removes it from the UID lookup; the buff keeps its UID.
		/// </summary>
		public void					RemoveBuff(BoardBuff buff, IBoardTokenBuffable target)
		{
			target.RemoveBuff(buff);
			DeRegisterToken(buff);
		}



		//
		// GAMEPLAY RULES
		//
		// Some rules are derived from state
		// IMPORTANT: Interactive rules need to be handled by Conflict.cs, since thay require async user inputs!
		//
		public ViewTargetInfo		GetFollowerAttackMoveTargets(BoardFollower follower, bool getAttack = true, bool getMove = true)
		{
			// Collects move and attack targets for a follower into the shared buffer. Moves are
			// all free slots on the owner's grid. In attack position, attacks cover every
			// attackable follower, plus, when no taunter stands in front, the opposing leader if
			// CanAttackLeader allows and, for Blast, free front slots.
			tempTargetInfo.Reset();

			// Cache stuff
			int		oppSide = GetOpposingSide(follower.Pos.side);
			// Computed once: a taunter in front bars both the leader and the blast slot targets.
			bool	isAttackBlocked = HasSideTauntInFront(oppSide);
			
			// First we add all possible move targets (must happen BEFORE adding attack targets since it determines the warnings)
			if (getMove && follower.CanMove())
			{
				// Slots for move
				Grid grid = GetGrid(follower.ownerSide);
				GridSlot slot;
				for (int i = 0; i < grid.Width * grid.Height; i++)
				{
					slot = grid.GetSlot(i);
					if (!IsSlotOccupied(slot))  tempTargetInfo.AddTarget(slot, ViewTargetInfo.ActionType.Move);
				}
			}

			// Then we add all possible attack targets
			if (getAttack && follower.CanAttack())
			{
				// Follower is in attack position
				if (follower.IsInAttackPos)
				{
					// Followers
					List<BoardFollower>	opponentFollower = GetAllAttackableFollower(follower);
					for (int i = 0; i < opponentFollower.Count; i++)
					{
						tempTargetInfo.AddTarget(opponentFollower[i], ViewTargetInfo.ActionType.Attack);
					}

					// Leader
					if (!isAttackBlocked)
					{
						// Leader
						if (CanAttackLeader(oppSide))
						{
							tempTargetInfo.AddTarget(GetLeader(oppSide), ViewTargetInfo.ActionType.Attack);
						}
						
						// Grid
						if (follower.HasKeyword(Keywords.Blast))
						{
							// Blast scans each enemy row from the front: free slots are targets
							// until the first occupied slot ends the row, while a stealthed
							// attacker skips past occupied slots and keeps going. Example row
							// [empty, X, empty]: without Stealth only slot 0, with Stealth slots 0
							// and 2.
							bool isStealth = follower.HasKeyword(Keywords.Stealth);
							Grid grid = GetGrid(oppSide);
							GridSlot slot;
							for (int y = 0; y < grid.Height; y++)
							{
								for (int x = 0; x < grid.Width; x++)
								{
									slot = grid.GetSlot(x, y);
									if (!IsSlotOccupied(slot))
									{
										tempTargetInfo.AddTarget(slot, ViewTargetInfo.ActionType.Attack);
										continue;
									}
									if (isStealth) continue;
									break;
								}
							}
						}
					}
				}

				// Follower is not in attack position
				else
				{
					// Out of attack position a follower can only hit an obstacle ahead of it on
					// its own row: the scan runs toward x = 0, passes over non-obstacle followers
					// and stops at the nearest obstacle.
					BoardFollower target;
					GridPos testPos;
					for (int i = follower.Pos.x - 1; i >= 0; i--)
					{
						testPos = new GridPos(follower.Pos.side, i, follower.Pos.y);
						target = GetFollowerAtPos(testPos);
						if (target != null && target.IsObstacle())
						{
							tempTargetInfo.AddTarget(target, ViewTargetInfo.ActionType.Attack);
							break;
						}
					}
				}
			}
			
			return tempTargetInfo;
		}
		/// <summary>
		/// Secondary targets of a follower's attack: Blast hits the target and its neighbours when
		/// the target is an enemy token or any follower; Overwhelming, checked after Blast, hits
		/// every cell behind an enemy follower plus that side's leader. Otherwise the list is
		/// empty.
		/// </summary>
		public List<BoardToken>		GetFollowerPatternTargets(BoardFollower follower, BoardToken target)
		{
			// Blast is active
			if (follower.HasKeyword(Keywords.Blast))
			{
				if (target.ownerSide != follower.ownerSide || target is BoardFollower) return GetAllNeighborTargets(target.Pos, target);
			}

			// Overwhelming is active
			if (follower.HasKeyword(Keywords.Overwhelming))
			{
				if (target.ownerSide != follower.ownerSide && target is BoardFollower) return GetFollowingTargets(target.Pos, true, target);
			}
			
			// No pattern
			return new List<BoardToken>();
		}
		/// <summary>
		/// Always true without the empty-row mutator. With it, a side's leader is attackable only
		/// when at least one of its rows is fully free: each row breaks at its first occupied slot
		/// and returns true on reaching the last column, so with width 3 a free row returns true at
		/// x = 2.
		/// </summary>
		private bool						CanAttackLeader(int side)
		{
			// Mutator: Can only attack leader if there are no frontline units
			if (ConvoyHolder.HasMutator(Mutator.Targeting_EmptyRowToLeader))
			{
				GridSlot slot;
				Grid grid		= GetGrid(side);
				for (int y = 0; y < grid.Height; y++)
				{
					for (int x = 0; x < grid.Width; x++)
					{
						slot = grid.GetSlot(x, y);
						if (IsSlotOccupied(slot)) break;
						if (x + 1 == grid.Width) return true;
					}
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Lists followers the given follower may attack. Own followers are skipped unless they are
		/// obstacles, and stealthed followers never qualify. Those on the attacker's own grid side
		/// are always added; on the enemy side a taunter in front limits the list to attackable
		/// taunters, otherwise attackable followers are added, or all of them if the attacker has
		/// Stealth.
		/// </summary>
		public List<BoardFollower>			GetAllAttackableFollower(BoardFollower follower)
		{
			// Cache info
			int oppSide = GetOpposingSide(follower.ownerSide);
			bool isTauntPresent = HasSideTauntInFront(oppSide);
			// Stealth lets the attacker ignore the frontline only while no taunter stands in
			// front.
			bool ignoreFrontline = !isTauntPresent && follower.HasKeyword(Keywords.Stealth);

			List<BoardFollower>	result = new List<BoardFollower>();
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].ownerSide == follower.ownerSide && !conflictData.followers[i].IsObstacle()) continue;

				// If doing target analysis, there are no valid targets if those are stealthed
				if (conflictData.followers[i].HasKeyword(Keywords.Stealth)) continue;

				// Same row as attacker
				if (conflictData.followers[i].Pos.side == follower.Pos.side) result.Add(conflictData.followers[i]);
				
				// Enemy row
				// If taunt is present, we can only attack taunters
				else if (isTauntPresent && conflictData.followers[i].IsInAttackablePos && conflictData.followers[i].HasKeyword(Keywords.Taunt)) result.Add(conflictData.followers[i]);
				
				// If no taunt is present, we can attack stealthers, frontline, or any target if we are stealth ourself
				else if (!isTauntPresent)
				{
					if (conflictData.followers[i].IsInAttackablePos || ignoreFrontline) result.Add(conflictData.followers[i]);
				}
			}

			return result;
		}

		//
		// TARGET SELECTION
		//
		public ViewTargetInfo		GetTargetInfo(ConflictData state, BoardToken source, TargetDefinition targetDef, bool manualTarget, BoardToken ignoreToken = null)
		{
			// Builds candidates for a target definition in the shared buffer. Leaders, hand cards,
			// slots and followers are each considered only when their side setting is not Neither
			// and, for cards, slots and followers, their type mask is set. Each uses a half-open
			// side range [minSide, maxSide) relative to the source's owner, and ignoreToken is
			// never added.
			tempTargetInfo.Reset();
			tempTargetInfo.pattern = targetDef.targetPattern;
			int minSide;
			int maxSide;

			// Append leaders - Ignore even allowed leaders if there are no AbilityEffects that target them
			if (targetDef.targetLeaders != TargetDefinition.TargetSide.Neither)
			{
				// Initialize array with target sides to examine
				if (source.ownerSide == 0)
				{
					// From source side 0, Enemy gives [1,2), Self gives [0,1) and anything else
					// both sides [0,2); for source side 1 the Self and Enemy cases swap, so Enemy
					// gives [0,1).
					minSide = (targetDef.targetLeaders == TargetDefinition.TargetSide.Enemy)	? 1 : 0;
					maxSide = (targetDef.targetLeaders == TargetDefinition.TargetSide.Self)		? 1 : 2;
				}
				else
				{
					minSide = (targetDef.targetLeaders == TargetDefinition.TargetSide.Self)		? 1 : 0;
					maxSide = (targetDef.targetLeaders == TargetDefinition.TargetSide.Enemy)	? 1 : 2;
				}

				// Check all target sides
				for (int side = minSide; side < maxSide; side++)
				{
					if (GetLeader(side) != ignoreToken) tempTargetInfo.AddTarget(GetLeader(side), ViewTargetInfo.ActionType.Target);
				}
			}

			// Append cards
			if (targetDef.targetCards != TargetDefinition.TargetSide.Neither && targetDef.targetDeckTypes != 0)
			{
				// Initialize array with target sides to examine
				if (source.ownerSide == 0)
				{
					minSide = (targetDef.targetCards == TargetDefinition.TargetSide.Enemy)	? 1 : 0;
					maxSide = (targetDef.targetCards == TargetDefinition.TargetSide.Self)	? 1 : 2;
				}
				else
				{
					minSide = (targetDef.targetCards == TargetDefinition.TargetSide.Self)	? 1 : 0;
					maxSide = (targetDef.targetCards == TargetDefinition.TargetSide.Enemy)	? 1 : 2;
				}

				// Check all target sides
				List<BoardCard> cards;
				for (int side = minSide; side < maxSide; side++)
				{
					cards = GetHandCards(targetDef.targetDeckTypes, side);
					for (int i = 0; i < cards.Count; i++)
					{
						if (ignoreToken != cards[i]) tempTargetInfo.AddTarget(cards[i], ViewTargetInfo.ActionType.Target);
					}
				}
			}

			// Append slots
			if (targetDef.targetSlots != TargetDefinition.TargetSide.Neither && targetDef.targetSlotTypes != 0)
			{
				// Initialize array with target sides to examine
				if (source.ownerSide == 0)
				{
					minSide = (targetDef.targetSlots == TargetDefinition.TargetSide.Enemy)	? 1 : 0;
					maxSide = (targetDef.targetSlots == TargetDefinition.TargetSide.Self)	? 1 : 2;
				}
				else
				{
					minSide = (targetDef.targetSlots == TargetDefinition.TargetSide.Self)	? 1 : 0;
					maxSide = (targetDef.targetSlots == TargetDefinition.TargetSide.Enemy)	? 1 : 2;
				}
				
				// Check all target sides
				Grid grid;
				GridSlot slot;
				// With both Filled and Empty set every slot qualifies; with Filled alone only
				// occupied slots; without Filled only free slots. Example: Filled and Empty on a
				// 3x3 grid gives all 9 slots.
				bool lookingForFilled = (targetDef.targetSlotTypes & TargetDefinition.SlotType.Filled) != 0;
				bool isSingleTarget = lookingForFilled && (targetDef.targetSlotTypes & TargetDefinition.SlotType.Empty) != 0;
				for (int side = minSide; side < maxSide; side++)
				{
					grid = GetGrid(side);
					for (int i = 0; i < (grid.Width * grid.Height); i++)
					{
						slot = grid.GetSlot(i);
						if (ignoreToken == slot) continue;
						if (isSingleTarget || IsSlotOccupied(slot) == lookingForFilled) tempTargetInfo.AddTarget(slot, ViewTargetInfo.ActionType.Target);
					}
				}
			}

			// Find all follower matches
			if (targetDef.targetUnits != TargetDefinition.TargetSide.Neither && targetDef.targetUnitTypes != Card.UnitType.UNITTYPE_NONE)
			{
				// Initialize array with target sides to examine
				if (source.ownerSide == 0)
				{
					minSide = (targetDef.targetUnits == TargetDefinition.TargetSide.Enemy)	? 1 : 0;
					maxSide = (targetDef.targetUnits == TargetDefinition.TargetSide.Self)	? 1 : 2;
				}
				else
				{
					minSide = (targetDef.targetUnits == TargetDefinition.TargetSide.Self)	? 1 : 0;
					maxSide = (targetDef.targetUnits == TargetDefinition.TargetSide.Enemy)	? 1 : 2;
				}

				// Check all target sides
				for (int i = 0; i < conflictData.followers.Count; i++)
				{
					if (ignoreToken == conflictData.followers[i]) continue;
					if (!conflictData.followers[i].IsUnitType(targetDef.targetUnitTypes)) continue;
					// Followers are checked against the side range by the grid they stand on, and
					// against the Shielded rule.
					if (IsFollowerLegalTarget(source, conflictData.followers[i], minSide, maxSide, manualTarget)) tempTargetInfo.AddTarget(conflictData.followers[i], ViewTargetInfo.ActionType.Target);
				}
			}

			// When filtering is requested, entries are removed from this same buffer before it is
			// returned.
			if (targetDef.filterPrimaryTarget) return FilterTargets(source, tempTargetInfo, targetDef.filterList);
			return tempTargetInfo;
		}
		/// <summary>
		/// The side check uses the grid the follower stands on. With manual targeting, a Shielded
		/// follower cannot be picked by an opposing card or power; other opposing sources still
		/// may.
		/// </summary>
		private bool				IsFollowerLegalTarget(BoardToken source, BoardFollower target, int minSide, int maxSide, bool manualTarget)
		{
			// Check side
			if (target.Pos.side < minSide || target.Pos.side >= maxSide) return false;

			// Shielded followers can't be manually targeted by the opponent's cards or powers
			if (manualTarget && source.ownerSide != target.ownerSide && target.HasKeyword(Keywords.Shielded))
			{
				if (source is BoardCard || source is BoardPower) return false;
			}

			// No problems, so good to go
			return true;
		}

		/// <summary>
		/// A null definition gives an empty list; the definition's filters apply here only when
		/// filterSecondaryTargets is set.
		/// </summary>
		public List<BoardToken>		GetPatternTargets(BoardToken source, GridPos pos, TargetDefinition targetDef, BoardToken ignoreToken = null)
		{
			if (targetDef == null) return new List<BoardToken>();
			List<BoardToken> results = GetPatternTargets(pos, targetDef.targetPattern, ignoreToken);
			if (targetDef.filterSecondaryTargets) return FilterTargets(source, results, targetDef.filterList);
			return results;
		}
		/// <summary>
		/// Always filters, using the filter list passed in.
		/// </summary>
		public List<BoardToken>		GetPatternTargets(BoardToken source, GridPos pos, TargetPattern pattern, TargetFilterList filterList, BoardToken ignoreToken = null)
		{
			List<BoardToken> results = GetPatternTargets(pos, pattern, ignoreToken);
			return FilterTargets(source, results, filterList);
		}
		/// <summary>
		/// Maps a pattern to tokens around pos; grid cells yield the follower standing there or
		/// else the slot. Patterns not listed, and single-target patterns whose target is
		/// ignoreToken, give an empty list.
		/// </summary>
		public List<BoardToken>		GetPatternTargets(GridPos pos, TargetPattern pattern, BoardToken ignoreToken = null)
		{
			switch (pattern)
			{
				// Follower Patterns
				case TargetPattern.None:
					if (GetTargetAtPos(pos) != ignoreToken) return new List<BoardToken>(1) { GetTargetAtPos(pos) };
					break;
				case TargetPattern.GridNeighbors:
					return GetAllNeighborTargets(pos, ignoreToken);
				case TargetPattern.GridColumn:
					return GetAllTargetsInColumn(pos, ignoreToken);
				case TargetPattern.GridRow:
					return GetAllTargetsInRow(pos, false, ignoreToken);
				case TargetPattern.OpposingGridRow:
					return GetAllTargetsInRow(GetOpposingPos(pos), false, ignoreToken);
				case TargetPattern.GridRowAndLeader:
					return GetAllTargetsInRow(pos, true, ignoreToken);
				case TargetPattern.FirstOpposingTarget:
					// Uses the same row index on the opposing grid with no ignoreToken check; the
					// entry is null when that row has no follower.
					return new List<BoardToken>(1) { GetFirstFollowerInRow(GetOpposingSide(pos.side), pos.y) };
				case TargetPattern.FirstOpposingTargetOrLeader:
					// Falls back to the opposing leader when the opposing row has no follower.
					BoardToken target = GetFirstFollowerInRow(GetOpposingSide(pos.side), pos.y);
					if (target == null) target = GetOpponent(pos.side);
					return new List<BoardToken>(1) { target };

				// Grid Patterns
				case TargetPattern.Grid:
					return GetAllTargetsOnSide(pos.side, false, ignoreToken);
				case TargetPattern.OpposingGrid:
					return GetAllTargetsOnSide(GetOpposingSide(pos.side), false, ignoreToken);
				case TargetPattern.GridAndLeader:
					return GetAllTargetsOnSide(pos.side, true, ignoreToken);
				case TargetPattern.BothGrids:
					return GetAllTargetsOnBothSides(false, ignoreToken);
				case TargetPattern.BothGridsAndLeaders:
					return GetAllTargetsOnBothSides(true, ignoreToken);
				case TargetPattern.BothGridRows:
					// This grid's row first, followed by the same row on the opposing grid.
					List<BoardToken> patternTargets = GetAllTargetsInRow(pos, false, ignoreToken);
					patternTargets.AddRange(GetAllTargetsInRow(GetOpposingPos(pos), false, ignoreToken));
					return patternTargets;

				// Leader Patterns
				case TargetPattern.TargetLeader:
					if (GetLeader(pos.side) != ignoreToken) return new List<BoardToken>(1) { GetLeader(pos.side) };
					break;
				case TargetPattern.TargetOpponentLeader:
					if (GetOpponent(pos.side) != ignoreToken) return new List<BoardToken>(1) { GetOpponent(pos.side) };
					break;
				case TargetPattern.BothLeaders:
					List<BoardToken> both = new List<BoardToken>(2);
					if (GetLeader(pos.side) != ignoreToken) both.Add(GetLeader(pos.side));
					if (GetOpponent(pos.side) != ignoreToken) both.Add(GetOpponent(pos.side));
					return both;

				// Custom shapes
				case TargetPattern.FollowingTargets:
					return GetFollowingTargets(pos, false, ignoreToken);
				case TargetPattern.FollowingTargetsAndLeader:
					return GetFollowingTargets(pos, true, ignoreToken);
			}
			
			return new List<BoardToken>();
		}
		
		/// <summary>
		/// Removes failing entries in place, walking backwards so removals do not shift unvisited
		/// entries, and returns the same list. The filter must not be null; with no filters the
		/// list comes back unchanged.
		/// </summary>
		public List<BoardToken>		FilterTargets(BoardToken source, List<BoardToken> targets, TargetFilterList filter)
		{
			if (filter.filters.Count > 0)
			{
				for (int i = targets.Count - 1; i >= 0; i--)
				{
					if (!filter.Check(this, source, targets[i])) targets.RemoveAt(i);
				}
			}
			return targets;
		}
		public ViewTargetInfo		FilterTargets(BoardToken source, ViewTargetInfo targetInfo, TargetFilterList filterList)
		{
			// Unlike the list overload, a null filter list is accepted and leaves the buffer
			// unchanged.
			if (filterList != null && filterList.filters.Count > 0)
			{
				for (int i = targetInfo.targetList.Count - 1; i >= 0; i--)
				{
					if (!filterList.Check(this, source, targetInfo.targetList[i])) targetInfo.RemoveTargetAt(i);
				}
			}
			return targetInfo;
		}

		//
		// Random crap
		//
		public List<BoardToken>		GetRandomFollowerOnSide(int targetSide)
		{
			// At most one random follower of that owner, obstacles excluded; an empty list when
			// there is none.
			List<BoardToken> returnList = new List<BoardToken>();
			List<BoardFollower> followers = GetAllFollowersByOwner(targetSide);
			if (followers.Count == 0) return returnList;
			BoardFollower	item = followers[rnd.Next(followers.Count)];
			if (item != null) returnList.Add(item);
			return returnList;
		}
		public List<BoardToken>		GetRandomFollower()
		{
			List<BoardToken> returnList = new List<BoardToken>();
			// Any follower on either side, obstacles included.
			if (conflictData.followers.Count > 0) returnList.Add(conflictData.followers[rnd.Next(conflictData.followers.Count)]);
			return returnList;
		}
		/// <summary>
		/// One-element list, which holds null when pos has a negative coordinate.
		/// </summary>
		private List<BoardToken>	GetSingleTarget(GridPos pos)
		{
			List<BoardToken> list = new List<BoardToken>();
			list.Add(GetTargetAtPos(pos));
			return list;
		}
		/// <summary>
		/// Every cell of the row from x = 0, as follower or slot, skipping ignoreToken, with the
		/// leader appended last when asked. A negative x gives an empty list even though the row
		/// itself does not depend on x.
		/// </summary>
		private List<BoardToken>	GetAllTargetsInRow(GridPos pos, bool addLeader, BoardToken ignoreToken = null)
		{
			List<BoardToken>	list = new List<BoardToken>();
			if (pos.x < 0) return list;

			// Grab grid data
			Grid	grid = GetGrid(pos.side);

			// Add targets from slots
			BoardToken target;
			for (int x = 0; x < grid.Width; x++)
			{
				target = GetTargetAtPos(new GridPos(pos.side, x, pos.y));
				if (target != ignoreToken) list.Add(target);
			}
			if (addLeader) list.Add(GetLeader(pos.side));
			return list;
		}
		/// <summary>
		/// The follower with the lowest x on that row, or null.
		/// </summary>
		public BoardFollower		GetFirstFollowerInRow(int side, int y)
		{
			// Grab grid data
			BoardFollower target;
			Grid	grid = GetGrid(side);

			// Add targets from slots
			for (int x = 0; x < grid.Width; x++)
			{
				target = GetFollowerAtPos(new GridPos(side, x, y));
				if (target != null) return target;
			}
			return null;
		}
		public List<BoardToken>		GetAllTargetsInColumn(GridPos pos, BoardToken ignoreToken = null)
		{
			List<BoardToken>	list = new List<BoardToken>();
			if (pos.x < 0) return list;

			// Grab grid data
			Grid	grid = GetGrid(pos.side);

			// Add targets from slots
			BoardToken target;
			for (int y = 0; y < grid.Height; y++)
			{
				target = GetTargetAtPos(new GridPos(pos.side, pos.x, y));
				if (target != ignoreToken) list.Add(target);
			}
			return list;
		}
		/// <summary>
		/// Leader first when asked, then cells column by column, x outer and y inner.
		/// </summary>
		public List<BoardToken>		GetAllTargetsOnSide(int side, bool includeLeader, BoardToken ignoreToken = null)
		{
			List<BoardToken>	list	= new List<BoardToken>();

			// Grab grid data
			Grid	grid	= GetGrid(side);

			// Add targets from slots
			BoardToken target;
			// The leader is added without the ignoreToken check.
			if (includeLeader) list.Add(GetLeader(side));
			for (int x = 0; x < grid.Width; x++)
			{
				for (int y = 0; y < grid.Height; y++)
				{
					target = GetTargetAtPos(new GridPos(side, x, y));
					if (target != ignoreToken) list.Add(target);
				}
			}
			return list;
		}
		/// <summary>
		/// Both sides are gathered without ignoring anything, then only the first match of
		/// ignoreToken is removed.
		/// </summary>
		public List<BoardToken>		GetAllTargetsOnBothSides(bool includeLeaders, BoardToken ignoreToken = null)
		{
			List<BoardToken>	list	= new List<BoardToken>();
			list.AddRange(GetAllTargetsOnSide(0, includeLeaders));
			list.AddRange(GetAllTargetsOnSide(1, includeLeaders));
			if (ignoreToken != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != ignoreToken) continue;
					list.RemoveAt(i);
					break;
				}
			}
			return list;
		}

		/// <summary>
		/// The cell itself and its up to four orthogonal neighbours on the same grid; for example
		/// (0,0) on a 3x3 grid gives itself, (1,0) and (0,1). Only the first occurrence of
		/// ignoreToken is removed.
		/// </summary>
		public List<BoardToken>		GetAllNeighborTargets(GridPos pos, BoardToken ignoreToken = null)
		{
			List<BoardToken>	list = new List<BoardToken>();
			if (pos.x < 0) return list;

			// Grab grid data
			Grid	grid = GetGrid(pos.side);

			// Add targets from slots
			list.Add(GetTargetAtPos(pos));
			if (pos.x > 0) list.Add(GetTargetAtPos(new GridPos(pos.side, pos.x - 1, pos.y)));
			if (pos.x + 1 < grid.Width) list.Add(GetTargetAtPos(new GridPos(pos.side, pos.x + 1, pos.y)));
			if (pos.y > 0) list.Add(GetTargetAtPos(new GridPos(pos.side, pos.x, pos.y - 1)));
			if (pos.y + 1 < grid.Height) list.Add(GetTargetAtPos(new GridPos(pos.side, pos.x, pos.y + 1)));

			if (ignoreToken != null) list.Remove(ignoreToken);

			return list;
		}
		/// <summary>
		/// Every cell behind startPos on its row (higher x), as follower or slot with null entries
		/// dropped, plus the leader of that side when asked.
		/// </summary>
		public List<BoardToken>		GetFollowingTargets(GridPos startPos, bool includeLeader, BoardToken ignoreToken = null)
		{
			List<BoardToken> list = new List<BoardToken>();

			// Grab grid data
			Grid	grid = GetGrid(startPos.side);

			// Add targets from slots
			for (int x = startPos.x + 1; x < grid.Width; x++)
			{
				var follower = GetTargetAtPos(new GridPos(startPos.side, x, startPos.y));
				if (follower != null) list.Add(follower);
			}
			if (includeLeader) list.Add(GetLeader(startPos.side));
			return list;
		}
		/// <summary>
		/// Prefers a follower at pos, then the grid slot; a negative x or y gives null.
		/// </summary>
		public BoardToken			GetTargetAtPos(GridPos pos)
		{
			if (pos.x < 0 || pos.y < 0) return null;
			BoardToken result = GetFollowerAtPos(pos);
			if (result != null) return result;
			return GetGrid(pos.side).GetSlot(pos);
		}
		/// <summary>
		/// Rebuilds the UID lookup from scratch: leaders, every grid slot, followers, then hand,
		/// draw and discard cards of both deck kinds. Tokens without a UID get the next free one,
		/// and a duplicate UID makes Dictionary.Add throw.
		/// </summary>
		public void					InitTokenDict()
		{
			tokenDict.Clear();

			for (int i = 0; i < conflictData.leaders.Length; i++)
				RegisterToken(conflictData.leaders[i]);

			for (int i = 0; i < conflictData.grids.Length; i++)
				AddTokensFromGrid(conflictData.grids[i]);

			for (int i = 0; i < conflictData.followers.Count; i++)
				RegisterToken(conflictData.followers[i]);

			for (int i = 0; i < conflictData.convoyDecks.Length; i++)
				AddTokensFromDeck(conflictData.convoyDecks[i]);

			for (int i = 0; i < conflictData.leaderDecks.Length; i++)
				AddTokensFromDeck(conflictData.leaderDecks[i]);
		}
		private void				AddTokensFromGrid(Grid grid)
		{
			for (int i = 0; i < grid.NumSlots; i++)
			{
				RegisterToken(grid.GetSlot(i));
			}
		}
		private void				AddTokensFromDeck(CardDeck deck)
		{
			if (deck == null) return;

			for (int i = 0; i < deck.handCards.Count; i++)
				RegisterToken(deck.handCards[i]);

			for (int i = 0; i < deck.drawPile.Count; i++)
				RegisterToken(deck.drawPile[i]);

			for (int i = 0; i < deck.discardPile.Count; i++)
				RegisterToken(deck.discardPile[i]);
		}
		/// <summary>
		/// Gives a token without a UID (negative) the next id from the raw record's counter and
		/// adds it to the lookup; a counter of 12 gives UID 12 and leaves 13. With skipRegistered,
		/// tokens already holding a UID are left alone; without it they are added under their UID
		/// and a clash throws. Null is ignored.
		/// </summary>
		public void					RegisterToken(BoardToken token, bool skipRegistered = false)
		{
			// Basic error checks
			if (token == null || (skipRegistered && token.UID >= 0)) return;

			// Assign UID to token if needed
			if (token.UID < 0)
			{
				token.UID = conflictData.maxTokenId;
				conflictData.maxTokenId++;
			}

			// Register token in the dictionary
			tokenDict.Add(token.UID, token);
		}
		/// <summary>
		/// Removes by UID only; the token keeps its UID, so registering it again reuses that id.
		/// </summary>
		private void				DeRegisterToken(BoardToken token)
		{
			if (token != null) tokenDict.Remove(token.UID);
		}
		/// <summary>
		/// Returns null when the UID is missing and logs it with the current counter.
		/// </summary>
		public BoardToken			GetTokenByUID(int uid)
		{
			BoardToken	token = null;
			tokenDict.TryGetValue(uid, out token);
			if (token == null) Debug.Log("Did not find token with UID " + uid + " / " + conflictData.maxTokenId);
			return token;
		}
		/// <summary>
		/// Scans live followers rather than the lookup, so removed and dead followers are not
		/// found.
		/// </summary>
		public BoardFollower		GetFollowerByUID(int uid)
		{
			for (int i = 0; i < conflictData.followers.Count; i++)
			{
				if (conflictData.followers[i].UID == uid) return conflictData.followers[i];
			}
			return null;
		}

		//
		// GAME LOG AND BACKUP
		//
		public bool SuppressTriggers
		{
			get { return conflictData.suppressTriggers; }
			set { conflictData.suppressTriggers = value; }
		}

		private ITriggerResponderCommand m_lastTriggerCommand;
		/// <summary>
		/// Setting the command also caches its change set; null clears both.
		/// </summary>
		public ITriggerResponderCommand LastTriggerCommand
		{
			get { return m_lastTriggerCommand; }
			set
			{
				m_lastTriggerCommand = value;
				if (value != null) LastChangeSet = value.GetCommandChangeSet();
				else LastChangeSet = null;
			}
		}
		public CommandChangeSet LastChangeSet { get; private set; }

		/// <summary>
		/// Keeps the newest actions first. Until the log is full, entries fill from the end: the
		/// first action goes to index 9 and the tenth to index 0. Once index 0 is used, every entry
		/// shifts up one, the one at index 9 is dropped and the new action takes index 0. Null and
		/// None actions are ignored.
		/// </summary>
		public void LogAction(ConflictAction action, Command command)
		{
			if (action == null || action.actionType == ConflictAction.ActionType.None) return;
			if (actionLog == null || actionLog.Length == 0) return;

			int lastIndex = actionLog.Length - 1;
			if (actionLog[0] != null)
			{
				for (int i = lastIndex; i > 0; i--)
				{
					actionLog[i] = actionLog[i - 1];
				}
				actionLog[0] = action;
			}
			else
			{
				for (int i = lastIndex; i >= 0; i--)
				{
					if (actionLog[i] == null)
					{
						actionLog[i] = action;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Returns the array itself, which holds nulls at the low end until ten actions have been
		/// logged.
		/// </summary>
		public ConflictAction[] GetLog()
		{
			return actionLog;
		}

		//
		// PERSISTENCE - Takes entire state and serializes it to be parsed by the game
		//
		public string	GetSerializedState()
		{
			// Serializes the raw record with Unity's JsonUtility; the asset-link cleanup runs only
			// after the string has been produced.
			string content = JsonUtility.ToJson(conflictData);
			conflictData.CleanupEmptyAssetLinks();
			return content;
		}
		/// <summary>
		/// Replaces the whole raw record, then clears empty asset links and rebuilds the UID
		/// lookup; events, rnd and the action log are kept as they are.
		/// </summary>
		public void		DeserializeState(string stateJson)
		{
			conflictData = JsonUtility.FromJson<ConflictDataRaw>(stateJson);
			AfterStateBuilt();
		}
		/// <summary>
		/// Needed whenever the raw record is replaced, since the UID lookup is not serialized and
		/// must be rebuilt from it.
		/// </summary>
		public void AfterStateBuilt()
		{
			conflictData.CleanupEmptyAssetLinks();
			InitTokenDict();
		}
		/// <summary>
		/// Relinks buff and card assets for both sides and all followers. The &amp;&amp; chain
		/// short-circuits, so once one relink returns false the later ones are not attempted.
		/// </summary>
		public bool		RelinkAssetsAfterLoad()
		{
			bool allGood = true;
			allGood = allGood && RelinkAssets(0);
			allGood = allGood && RelinkAssets(1);
			allGood = allGood && RelinkFollowers();
			return allGood;
		}
		/// <summary>
		/// One side's leader buffs, its grid's slot buffs, then its convoy and leader decks.
		/// </summary>
		private bool	RelinkAssets(int side)
		{
			// Grab data
			bool allGood = true;
			List<BoardBuff>	buffs;
			
			// Leader
			buffs = conflictData.leaders[side].boardBuffs;
			for (int i = 0; i < buffs.Count; i++)
				allGood = allGood && buffs[i].buffLink.RelinkAsset(true);

			// Grid
			allGood = allGood && RelinkGrid(conflictData.grids[side]);

			// Decks
			allGood = allGood && RelinkDeck(conflictData.convoyDecks[side]);
			allGood = allGood && RelinkDeck(conflictData.leaderDecks[side]);
			return allGood;
		}
		/// <summary>
		/// Hand, draw and discard cards, in that order.
		/// </summary>
		private bool	RelinkDeck(CardDeck deck)
		{
			bool	allGood	= true;
			int		i;

			for (i = 0; i < deck.handCards.Count; i++)
				allGood = allGood && deck.handCards[i].cardLink.RelinkAsset(true);
				
			for (i = 0; i < deck.drawPile.Count; i++)
				allGood = allGood && deck.drawPile[i].cardLink.RelinkAsset(true);
				
			for (i = 0; i < deck.discardPile.Count; i++)
				allGood = allGood && deck.discardPile[i].cardLink.RelinkAsset(true);

			return allGood;
		}
		private bool	RelinkGrid(Grid grid)
		{
			bool	allGood	= true;
			int		i, j;
			GridSlot slot;

			// Grab buffs from all slots
			for (i = 0; i < grid.NumSlots; i++)
			{
				slot = grid.GetSlot(i);

				// Grab buffs from slot
				for (j = 0; j < slot.boadBuffs.Count; j++)
					allGood = allGood && slot.boadBuffs[j].buffLink.RelinkAsset(true);
			}
			return allGood;
		}
		/// <summary>
		/// Live followers first, then dead ones, each through its board card.
		/// </summary>
		private bool	RelinkFollowers()
		{
			bool allGood = true;
			for (int i = 0; i < conflictData.followers.Count; i++)
				allGood = allGood && conflictData.followers[i].boardCard.cardLink.RelinkAsset(true);
			for (int i = 0; i < conflictData.deadFollowers.Count; i++)
				allGood = allGood && conflictData.deadFollowers[i].boardCard.cardLink.RelinkAsset(true);
			return allGood;
		}
	}
}
