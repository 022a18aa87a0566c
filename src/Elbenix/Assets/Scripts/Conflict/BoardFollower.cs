/*
 * Holds the conflict-side state of one follower: identity copied from its BoardCard, health and
 * attack containers, grid position, action flags, keywords, card tag and buffs. Both constructors
 * go through InitValues, which seeds stats from the BoardCard and leaves the unit exhausted unless
 * it has Charge. Positioning setters write serialized flags and refresh the view only on a real
 * change; IsInAttackPos and IsInAttackablePos combine those flags with the Sniper and Stealth
 * keywords. The responder and trigger checks read the card's trigger type and events, and
 * isBlackedOut switches all of them off. Every view call in this class is null-guarded, because
 * the view is excluded from serialization.
 */
using System;
using UnityEngine;
using NowhereProphet.Conflict.Views;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict.Commands;
using JsonFx.Json;

namespace NowhereProphet.Conflict
{
    [Serializable]
    public class BoardFollower : BoardToken, IEffectSource, IBoardTokenDamageable, IBoardTokenBuffable, ICommandResponder
    {
        /// <summary>
        /// Starts at -1 and is copied from the BoardCard in InitValues; ActionBlessFollower looks
        /// up a convoy follower only when this is above 0.
        /// </summary>
        public int followerUID = -1;
        public bool playedFromHand = false;
        public string followerName;
        public bool followerFavorite;
        /// <summary>
        /// Copied from the BoardCard at init; ActionBlessFollower sets both this and the card's
        /// copy to -1.
        /// </summary>
        public int followerWounds;
#region Stats
        /// <summary>
        /// Value is current health and maxValue is maximum health; MaxHealth, Health, IsDamaged and
        /// GetStatValue all read these two numbers.
        /// </summary>
        public IntContainer _health = new IntContainer();
        public IntContainer _attack = new IntContainer();
        /// <summary>
        /// Base stats recorded at init; ActionBlackoutFollower compares the live Attack and
        /// MaxHealth against them to decide what to reset.
        /// </summary>
        public int startHealth;
        public int startAttack;
        
        /// <summary>
        /// Serialized private backing for Pos; InitValues sets it to the owner side with -1, -1
        /// until the unit is placed.
        /// </summary>
        [SerializeField]
        private GridPos _pos;

        /// <summary>
        /// Kept apart from health: IsAlive needs both this flag to be false and Health above 0.
        /// </summary>
        public bool isDead = false;
        public bool isOffTheBoard = false;
        public bool canAttack;
        public bool canMove;
        /// <summary>
        /// Set by InitValues unless the card has Charge; CanAct returns false while it is set.
        /// </summary>
        public bool isExhausted;
        public bool isStunned;
        /// <summary>
        /// When set, IsFuryResponder, IsMiscResponder, IsInciteResponder, IsRevengeResponder,
        /// CanTriggerOnEvent and GetTriggerEvents all report no triggers.
        /// </summary>
        public bool isBlackedOut;

        /// <summary>
        /// Created empty in InitValues; the parameterless constructor does not create it.
        /// </summary>
        public List<BoardBuff> boardBuffs;
#endregion Stats

        /// <summary>
        /// Bit flags; HasKeyword, SetKeyword and ClearKeywords work on this value with bitwise
        /// operations.
        /// </summary>
        [SerializeField]
        private Keywords keywords;

        [SerializeField]
        private CardTag cardTag;

        public BoardCard boardCard;

        /// <summary>
        /// Skipped by both Unity and JsonFx serialization, so a deserialized or copied follower has
        /// no view until one is assigned.
        /// </summary>
        [NonSerialized] [JsonIgnore]
        public BoardFollowerView view;

        //flag to be true when unit is in frontline
        [SerializeField] //needs to be serialized for undo
        private bool m_isFrontline = false;

        //flag to indicate the unit can attack from the back (sniper)
        [SerializeField] //needs to be serialized for undo
        private bool m_overrideAttackPos = false;

        //flag to indicate unit can be attacked from from the back (stealth)
        [SerializeField] //needs to be serialized for undo
        private bool m_overrideAttackablePos = false;

        #region Implement BoardToken

        /// <summary>
        /// Leaves every field at its default, so boardCard and boardBuffs stay null until something
        /// else fills them.
        /// </summary>
        public BoardFollower() { }

        /// <summary>
        /// Builds a fresh BoardCard from the card and marks the unit as not played from hand.
        /// </summary>
        public BoardFollower(CardFollower card, int side)
        {
            playedFromHand = false;
            InitValues(card, new BoardCard(card, side, card.deckType), side);
        }

        /// <summary>
        /// Reuses the caller's BoardCard, which keeps its UID, wounds and stats, and marks the unit
        /// as played from hand.
        /// </summary>
        public BoardFollower(CardFollower card, BoardCard boardCard, int side)
        {
            playedFromHand = true;
            InitValues(card, boardCard, side);
        }

        #endregion Implement BoardToken

        #region Positioning

        /// <summary>
        /// The setter returns early when the value does not change, so the attack and taunt view
        /// refresh runs only on an actual transition.
        /// </summary>
        public bool IsFrontline
        {
            get => m_isFrontline;
            set
            {
                if (m_isFrontline == value)
                    return;

                m_isFrontline = value;

                if (view != null)
                {
                    view.UpdateAttackState();
                    view.UpdateTaunt(false, false);
                }
            }
        }

        /// <summary>
        /// Write-only; even when set, Stealth still makes IsInAttackablePos false.
        /// </summary>
        public bool IsFrontlineAttackableOverride
        {
            set
            {
                if (m_overrideAttackablePos == value)
                    return;

                m_overrideAttackablePos = value;

                if (view != null)
                {
                    view.UpdateAttackState();
                    view.UpdateTaunt(false, false);
                }
            }
        }
        
        /// <summary>
        /// Only the attack state is refreshed, since this flag feeds IsInAttackPos and not the
        /// attackable or taunt checks.
        /// </summary>
        public bool IsFrontlineAttackOverride
        {
            set
            {
                if (m_overrideAttackPos == value)
                    return;

                m_overrideAttackPos = value;
                if (view != null)
                    view.UpdateAttackState();
            }
        }

        #endregion Positioning
        
        #region Accessors

        /// <summary>
        /// Uses an as cast, so it is null when the BoardCard's card is not a CardFollower.
        /// </summary>
        public CardFollower card => boardCard.GetCard() as CardFollower;

        /// <summary>
        /// A frontline unit with Stealth is not attackable; a back-row unit without Stealth is
        /// attackable only when the override is set.
        /// </summary>
        public bool IsInAttackablePos => !HasKeyword(Keywords.Stealth) && (m_isFrontline || m_overrideAttackablePos);

        /// <summary>
        /// Sniper lets the unit attack from any row, whatever the two flags say.
        /// </summary>
        public bool IsInAttackPos => HasKeyword(Keywords.Sniper) || m_isFrontline || m_overrideAttackPos;

        public override BoardTokenView baseView => view;

        public int MaxHealth { get { return _health.maxValue; } set { _health.SetMaxValue(value); } }

        public int Health { get { return _health.Value; } set { _health.Value = value; } }

        /// <summary>
        /// Armor is always 0 and the setter discards its value.
        /// </summary>
        public int Armor { get { return 0; } set {  } }

        public int Attack { get { return _attack.Value; } set { _attack.Value = value; } }

        /// <summary>
        /// A stunned unit deals no retaliation damage, whatever its attack.
        /// </summary>
        public int RetaliationDamage => isStunned ? 0 : _attack.Value;

        public bool IsAlive()
        {
            return !isDead && _health.Value > 0;
        }

        public bool IsDamaged()
        {
            return _health.Value < MaxHealth;
        }

        public override bool isInGrid => true;

        public override GridPos Pos { get { return _pos; } set { _pos = value; } }

        #endregion Accessors

        #region Init

        private void InitValues(CardFollower card, BoardCard boardCard, int side)
        {
            followerUID = boardCard.followerUID;
            followerName = boardCard.followerName;
            followerFavorite = boardCard.followerFavorite;
            followerWounds = boardCard.followerWounds;
            this.boardCard = boardCard;
            keywords = card.keywords;
            ownerSide = side;
            _pos = new GridPos(side, -1, -1);

            startHealth = boardCard.GetBaseHealth();
            _health.Value = boardCard.GetHealth();
            // Max health is the larger of current and base health. Base 3 with current 5 gives max
            // 5; base 3 with current 2 gives max 3, so the unit starts damaged.
            _health.SetMaxValue(Mathf.Max(_health.Value, startHealth));

            startAttack = boardCard.GetBaseAttack();
            _attack.Value = boardCard.GetAttack();
            cardTag = card.cardTag;
            canAttack = card.canAttack;
            canMove = card.canMove;
            // Charge is the only way to enter the board ready to act.
            isExhausted = !HasKeyword(Keywords.Charge);
            boardBuffs = new List<BoardBuff>();
        }

        #endregion Init

        #region Keywords & Buffs

        /// <summary>
        /// The Follower_NoMove convoy mutator overrides the unit's own canMove flag.
        /// </summary>
        public bool CanMove()
        {
            //prevent unit from moving if specific mutator is true.
            if (ConvoyHolder.HasMutator(Mutator.Follower_NoMove))
                return false;
            return canMove;
        }

        public bool CanAttack()
        {
            // A unit with 0 attack cannot attack even when canAttack is set.
            return canAttack && Attack > 0;
        }

        public bool CanAct()
        {
            // Obstacles can never act; any other unit needs to be unexhausted and able to either
            // move or attack.
            return !isExhausted && (CanMove() || CanAttack()) && !IsObstacle();
        }

        public bool HasAnyKeyword()
        {
            return keywords != 0;
        }

        public Keywords GetKeywords()
        {
            return keywords;
        }

        public bool HasKeyword(Keywords keyword)
        {
            // Returns true only if every bit in the mask is set, so a combined mask needs all of
            // its keywords, and a mask of 0 always returns true.
            bool keyState = (keywords & keyword) == keyword;
            return keyState;
        }

        public void SetKeyword(Keywords keyword, bool addTag)
        {
            if (addTag)
                keywords = keywords | keyword;
            else
            {
                // XOR would set a bit that is clear, so it runs only once HasKeyword confirms that
                // all of the mask's bits are present.
                if (HasKeyword(keyword))
                    keywords = keywords ^ keyword;
            }
        }

        public void ClearKeywords()
        {
            keywords = 0;
        }

        public CardTag GetCardTag()
        {
            return cardTag;
        }

        /// <summary>
        /// Obstacle is checked first, then construct, and everything else counts as a follower. For
        /// example, an obstacle tested against Followers | Constructs returns false.
        /// </summary>
        public bool IsUnitType(UnitType unitType)
        {
            if (IsObstacle())
                return (unitType & UnitType.Obstacles) != 0;
            if (IsConstruct())
                return (unitType & UnitType.Constructs) != 0;
            return (unitType & UnitType.Followers) != 0;
        }

        public bool IsConstruct()
        {
            return cardTag == CardTag.CONSTRUCT;
        }

        public bool IsObstacle()
        {
            return cardTag == CardTag.OBSTACLE;
        }

        public bool HasSpecialAbility(bool includeFury = true)
        {
            // Passing false for includeFury ignores a Fury trigger, so a unit whose only ability
            // is Fury counts as having none.
            return HasAnyKeyword() || IsResponder(includeFury) || HasAnyBuff();
        }

        public bool HasAnyBuff()
        {
            return boardBuffs.Count > 0;
        }

        public bool IsResponder(bool includeFury = true)
        {
            return (includeFury && IsFuryResponder()) || IsMiscResponder() || IsRevengeResponder() || IsInciteResponder();
        }

        public bool IsFuryResponder()
        {
            // Each of these four checks tests one TriggerType bit of the card and is false while
            // the unit is blacked out.
            return !isBlackedOut && (card.GetFollowerTriggerType() & CardFollower.TriggerType.Fury) != 0;
        }

        public bool IsMiscResponder()
        {
            return !isBlackedOut && (card.GetFollowerTriggerType() & CardFollower.TriggerType.Misc) != 0;
        }

        public bool IsInciteResponder()
        {
            return !isBlackedOut && (card.GetFollowerTriggerType() & CardFollower.TriggerType.Incite) != 0;
        }

        public bool IsRevengeResponder()
        {
            return !isBlackedOut && (card.GetFollowerTriggerType() & CardFollower.TriggerType.Revenge) != 0;
        }

        public DamageType GetDamageType()
        {
            // Order matters: Blast overrides the tag, then beasts deal blade, drones and
            // constructs deal beam, and anything else deals projectile damage.
            if (HasKeyword(Keywords.Blast))
                return DamageType.Blast;
            if (cardTag == CardTag.BEAST)
                return DamageType.Blade;
            if (cardTag == CardTag.DRONE || cardTag == CardTag.CONSTRUCT)
                return DamageType.Beam;
            return DamageType.Projectile;
        }
        #endregion Keywords & Buffs
        
        #region StatAccess
        public enum StatTypes
        {
            Attack,
            DamagedHealth,
            Cost,
            Health,
            Damage
        }

        //for evaluating statistics (if a responder cares about this unit) OR ui purpounses (to show fury trigger)
        public int GetStatValue(StatTypes stat)
        {
            // DamagedHealth returns current health, Health returns max health, and Damage returns
            // the difference. For example, max 5 with current 3 gives Damage 2. Cost is 0 without
            // a BoardCard, and unlisted values return 0.
            switch (stat)
            {
                case StatTypes.Attack:
                    return Attack;
                case StatTypes.Cost:
                    return boardCard != null ? boardCard.GetCost() : 0;
                case StatTypes.DamagedHealth:
                    return Health;
                case StatTypes.Health:
                    return MaxHealth;
                case StatTypes.Damage:
                    return MaxHealth - Health;
            }
            return 0;
        }
        #endregion StatAccess

        #region Asset Passthrough
        /// <summary>
        /// These passthroughs read from card, so they need a boardCard whose card is a
        /// CardFollower.
        /// </summary>
        public override string GetDisplayName()
        {
            return card.GetDisplayName();
        }

        public string GetDescription()
        {
            return card.GetDescription();
        }

        public Sprite GetImage()
        {
            return card.image;
        }

        public Color GetImageColor()
        {
            return card.imageColor;
        }
        #endregion Asset Passthrough
        
        #region View
        /// <summary>
        /// Does nothing when no view is attached, such as on a simulated copy.
        /// </summary>
        public void TriggerPainAnim(int amount)
        {
            if (view == null)
                return;
            view.TriggerPainAnim(amount);
        }
        #endregion View

        #region CommandResponder
        public Command GetTriggerCommand(ConflictData data, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand)
        {
            // Wraps this follower in an ActionTriggerFollower that carries the event and the
            // command that raised it.
            return new ActionTriggerFollower(data, this, triggerEvent, triggerCommand);
        }

        public bool CanTriggerOnEvent(ConflictData data, TriggerEvent triggerEvent)
        {
            // Returns false before events are fetched, because GetTriggerEvents returns null for a
            // blacked-out unit.
            if (isBlackedOut)
                return false;
            TriggerEvent[] events = GetTriggerEvents();
            for (int i = 0; i < events.Length; i++)
            {
                if (events[i] == triggerEvent)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null, not an empty array, when the unit is blacked out or its card is not an
        /// IResponderAsset.
        /// </summary>
        public TriggerEvent[] GetTriggerEvents()
        {
            if (isBlackedOut)
                return null;
            var assetResponder = card as NowhereProphet.AssetPrototypes.IResponderAsset;
            if (assetResponder != null)
                return assetResponder.GetTriggerEvents();
            return null;
        }
        #endregion CommandResponder
        
        #region IDamageable Implementation
        public BoardToken GetBoardToken()
        {
            return this;
        }

        public TargetDefinition GetTargetDefinition()
        {
            return card.targetDefinition;
        }

        public int GetDamageModifier()
        {
            return 0;
        }
        #endregion IDamageable Implementation


        #region IBoardTokenBuffable
        /// <summary>
        /// Only living units accept buffs; ActionAddBuff checks this in CanBeExecuted.
        /// </summary>
        public bool CanAddBuff()
        {
            return IsAlive();
        }

        public List<BoardBuff> GetBuffs()
        {
            return boardBuffs;
        }

        public void AddBuff(BoardBuff buff)
        {
            // No duplicate check is made, so the same buff can be added twice; RemoveBuff then
            // removes only the first match.
            boardBuffs.Add(buff);
        }

        public bool HasBuff(BoardBuff buff)
        {
            return boardBuffs.Contains(buff);
        }

        public void RemoveBuff(BoardBuff buff)
        {
            boardBuffs.Remove(buff);
        }

        /// <summary>
        /// Both view hooks ignore the buff argument and just rebuild the keyword icons.
        /// </summary>
        public void AddBuffView(BoardBuff buff)
        {
            if (view != null)
                view.UpdateKeywordIcons();
        }

        public void RemoveBuffView(BoardBuff buff)
        {
            if (view != null)
                view.UpdateKeywordIcons();
        }
        #endregion IBoardTokenBuffable
    }
}
