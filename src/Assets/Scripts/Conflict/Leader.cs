/*
 * Models one side's leader on the conflict board. It holds health, armor and momentum in
 * IntContainer fields exposed through properties, carries the leader's buff list, and decides
 * whether a token of its own side may be used this turn. The leader sits outside the grid, so its
 * position is built from its side and cannot be set. Buff and portrait changes are passed to the
 * LeaderView when one is attached. sideView and view are excluded from both serialization paths,
 * so they must be attached after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using Nortevik.Localization;
using NowhereProphet.Travel;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict
{
  [Serializable]
  public class Leader : BoardToken, IBoardTokenDamageable, IBoardTokenBuffable
  {
    public enum StatTypes
    {
      Armor,
      Health,
      Momentum,
      MomentumMax
    }

    // unqiue ID data
    public string name;
    public string description;
    public int level;
    public EnemyType enemyType;
    public PortraitAssetLink portraitData;

    // starting state
    public int startingHealth;
    public int startingConvoyHand = 3;
    public int startingLeaderHand = 2;

    public List<BoardPower> boardPowers;
    [NonSerialized, JsonIgnore]
    public SideViewManager sideView;
    [NonSerialized, JsonIgnore]
    public LeaderView view;

    public IntContainer _health = new IntContainer();
    public IntContainer _armor = new IntContainer();
    public IntContainer _momentum = new IntContainer(0, 0, 10);

    public bool isRefreshed = true;

    public List<BoardBuff> boardBuffs = new List<BoardBuff>();

    /// <summary>
    /// Parameterless constructor so the JSON deserializer can build a leader and then fill its
    /// public fields.
    /// </summary>
    public Leader()
    {
      // JSON Constructor
    }

    public Leader(int ownerSide) : base()
    {
      this.ownerSide = ownerSide;
    }

    public int Health
    {
      get { return _health.Value; }
      set { _health.Value = value; }
    }

    /// <summary>
    /// A leader never deals damage back to an attacker, so this is fixed at zero.
    /// </summary>
    public int RetaliationDamage
    {
      get { return 0; }
    }

    public int Armor
    {
      get { return _armor.Value; }
      set { _armor.Value = value; }
    }

    public int Momentum
    {
      get { return _momentum.Value; }
      set { _momentum.Value = value; }
    }

    /// <summary>
    /// Reads and writes the momentum container's upper bound; SetMomentumToMax copies this cap into
    /// Momentum.
    /// </summary>
    public int MomentumCap
    {
      get { return _momentum.maxValue; }
      set { _momentum.SetMaxValue(value); }
    }

    public bool IsDamaged()
    {
      return true;
    }

    public bool IsAlive()
    {
      return _health.Value > 0;
    }

    /// <summary>
    /// Maps a StatTypes value to the matching property; any value outside the four listed members
    /// falls through to 0.
    /// </summary>
    public int GetStatValue(StatTypes statType)
    {
      switch (statType)
      {
        case StatTypes.Health:
          return Health;
        case StatTypes.Armor:
          return Armor;
        case StatTypes.Momentum:
          return Momentum;
        case StatTypes.MomentumMax:
          return MomentumCap;
      }
      return 0;
    }

    public void SetMomentumToMax()
    {
      Momentum = MomentumCap;
    }

    public override bool isInGrid { get { return false; } }
    /// <summary>
    /// Always reports an off-grid position of (ownerSide, -1, -1), matching isInGrid being false.
    /// Assignments are discarded, so code that moves tokens cannot place the leader on the grid.
    /// </summary>
    public override GridPos Pos
    {
      get
      {
        return new GridPos(ownerSide, -1, -1);
      }
      set
      {
        // Ignore this
      }
    }

    // Can BoardToken be USED
    public bool CanUse(BoardToken token)
    {
      // Tokens of the other side are never usable by this leader, whatever their type.
      if (token.ownerSide != ownerSide)
      {
        return false;
      }

      // Checked in the order card, follower, power, and any other token type ends at false. A card
      // needs a cost at or below current momentum: cost 3 passes with Momentum 3 and fails with
      // Momentum 2.
      BoardCard cardToken = token as BoardCard;
      if (cardToken != null)
      {
        return CanPayCard(cardToken);
      }
      else
      {
        BoardFollower followerToken = token as BoardFollower;
        if (followerToken != null)
        {
          // Exhausted followers and obstacles cannot act.
          return followerToken.isExhausted == false && followerToken.IsObstacle() == false;
        }
        else
        {
          BoardPower skillToken = token as BoardPower;
          // A power also needs the leader to be refreshed before the power's own check runs.
          if (skillToken != null && isRefreshed)
          {
            return skillToken.CanBeUsed();
          }
        }
      }

      return false;
    }
    public bool CanPayCard(BoardCard card)
    {
      return card.GetCost() <= Momentum;
    }

    public BoardToken GetBoardToken()
    {
      return this;
    }

    public List<BoardBuff> GetBuffs()
    {
      return boardBuffs;
    }
    public bool CanAddBuff()
    {
      return IsAlive();
    }
    public void AddBuff(BoardBuff buff)
    {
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
    public void AddBuffView(BoardBuff buff)
    {
      if (view != null)
      {
        view.AddBuff(buff);
      }
    }
    public void RemoveBuffView(BoardBuff buff)
    {
    }

    public override string GetDisplayName()
    {
      return Localizer.Get(name);
    }

    public string GetDescription()
    {
      return description;
    }

    /// <summary>
    /// Returns the idle, normal-state portrait sprite from the linked portrait asset.
    /// </summary>
    public Sprite GetImage()
    {
      return portraitData.Asset.GetPortrait(AssetPrototypes.PortraitData.Action.IDLE, AssetPrototypes.PortraitData.State.NORMAL);
    }

    /// <summary>
    /// Does nothing when no view is attached. While health is above zero the pain portrait is
    /// requested with 1.0; once health is zero or below, it is requested with 10.0.
    /// </summary>
    public void TriggerPainAnim(int amount)
    {
      if (view == null)
      {
        return;
      }

      if (Health > 0)
      {
        view.ShowPortrait(AssetPrototypes.PortraitData.Action.PAIN, 1.0f);
      }
      else
      {
        view.ShowPortrait(AssetPrototypes.PortraitData.Action.PAIN, 10.0f);
      }
    }

    public override BoardTokenView baseView { get { return view; } }
  }
}
