/*
 * Sets or changes a follower target's attack and max health from how many followers on its side,
 * or on the opposing side, pass the tag and unit-type filters. The count is taken first, then the
 * impact effect plays, then one command is queued for each enabled stat, with setAttack and
 * setHealth passed as flags.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectFollowerSetStatToCountOfFollower : EffectShowImpactFX
    {
        /// <summary>
        /// Old serialized names are kept so existing assets still load.
        /// </summary>
        [FormerlySerializedAs("oppisingSide")]
        public bool useOpponentFollowers;
        [FormerlySerializedAs("useOnlyTag")]
        public bool filterByTag = false;
        public CardTag cardTag;
        [Space]
        public bool overrideAttack = false;
        public bool setAttack = false;
        [Space]
        public bool overrideHealth = false;
        public bool setHealth = false;
        public bool filterByUnitType = true;
        [EnumFlags]
        public UnitType unitType = UnitType.Followers;

        public int attackMultiplier = 1;
        public int healthMultiplier = 1;
        
        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            var targetChar = target as BoardFollower;
            if (targetChar == null)
                return;

            List<BoardFollower> allFollowers;
            // Sides are relative to the target follower, not the owner.
            if (useOpponentFollowers)
            {
                allFollowers = data.GetAllFollowersByOwner(data.GetOpposingSide(targetChar.ownerSide));
            }
            else
            {
                allFollowers = data.GetAllFollowersByOwner(target.ownerSide);
            }

            var count = 0;
            for (int i = 0; i < allFollowers.Count; i++)
            {
                // With both filters off, every follower on the chosen side counts.
                if (CountFollower(allFollowers[i]))
                    count++;
            }

            base.DoEffect(data, owner, target, source, commands);
            if (overrideAttack)
                commands.Add(new ActionChangeAttack(targetChar, count * attackMultiplier, setAttack));
            if (overrideHealth)
                commands.Add(new ActionChangeMaxHealth(source.GetBoardToken(), targetChar, count * healthMultiplier, setHealth, true));
        }

        private bool CountFollower(BoardFollower follower)
        {
            if (filterByTag)
            {
                if (cardTag != follower.GetCardTag())
                    return false;
            }
            
            if (filterByUnitType)
            {
                if (!follower.IsUnitType(unitType))
                    return false;
            }

            return true;
        }
    }
}
