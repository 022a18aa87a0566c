/*
 * Wraps a power asset owned by one side during a conflict. It is a token that is never in the
 * grid: its position is always the owner side with -1, -1, and setting it does nothing. Display
 * data, targeting and command creation are forwarded to the asset through powerLink, with this
 * token passed on as the source. Usage is tracked by isExhausted and isLeaderRefreshed, and scrap
 * powers are flagged as having infinite uses when the token is built.
 */
using System;
using UnityEngine;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict.Views;
using System.Collections.Generic;

namespace NowhereProphet.Conflict
{
    [Serializable]
    public class BoardPower : BoardToken, IEffectSource
    {
        public int costModifier = 0;
        public bool isExhausted = false;
        public bool isLeaderRefreshed = true;
        public bool hasInfiniteUses;
        public PowerAssetLink powerLink;

        [NonSerialized]
        public BoardPowerView view;

        public BoardPower() { }

        public BoardPower(NowhereProphet.AssetPrototypes.Power power, int ownerSide)
        {
            this.powerLink = new PowerAssetLink(power);
            this.ownerSide = ownerSide;
            // Only PowerScrap assets get infinite uses; the flag is set once here and not
            // recomputed.
            this.hasInfiniteUses = power is NowhereProphet.AssetPrototypes.PowerScrap;
            this.isExhausted = false;
        }

        public override BoardTokenView baseView => view;

        public override bool isInGrid => false;
        
        public override GridPos Pos { get { return new GridPos(ownerSide, -1, -1); } set { } }

        #region Interface
        public NowhereProphet.AssetPrototypes.Power GetPower()
        {
            return powerLink.Asset;
        }

        public bool CanBeUsed()
        {
            // Only the combination of exhausted and isLeaderRefreshed blocks use: an unexhausted
            // power is usable, and so is an exhausted one while isLeaderRefreshed is false.
            return !isExhausted || !isLeaderRefreshed;
        }

        public bool IsScrapPower()
        {
            return powerLink.Asset is NowhereProphet.AssetPrototypes.PowerScrap;
        }

        public List<Command> GetCommands(ConflictData state, Leader actor, BoardToken target)
        {
            // Passes this token along, so the asset can read this instance's state while building
            // commands.
            return powerLink.Asset.GetCommands(state, actor, this, target);
        }

        public ViewTargetInfo GetTargetInfo(ConflictData state, Leader actor)
        {
            return powerLink.Asset.GetTargetInfo(state, actor, this);
        }

        public BoardToken GetBoardToken()
        {
            return this;
        }

        public bool HasNoManualTarget()
        {
            // True when the asset's target definition has no primary target, so no manual target
            // needs to be picked.
            return powerLink.Asset.targetDefinition.HasNoPrimaryTarget();
        }

        public TargetDefinition GetTargetDefinition()
        {
            return powerLink.Asset.targetDefinition;
        }

        public int GetDamageModifier()
        {
            return 0;
        }
        #endregion Interface

        #region Asset Passthrough
        public override string GetDisplayName()
        {
            return powerLink.Asset.GetDisplayName();
        }

        public bool HasDescription()
        {
            return powerLink.Asset.HasDescription();
        }

        public string GetDescription()
        {
            return powerLink.Asset.GetDescription();
        }

        public string GetTooltip()
        {
            return powerLink.Asset.GetTooltip();
        }

        public Sprite GetImage()
        {
            return powerLink.Asset.image;
        }
        #endregion Asset Passthrough
    }
}
