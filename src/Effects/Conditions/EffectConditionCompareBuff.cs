/*
 * Tests the buff list of one chosen token against up to three optional criteria: whether each buff
 * is destructible, its duration, and how many buffs there are (or how many link to a given Buff
 * asset). OnCheck fetches the list once through GetBuffsToProcess, which turns the TargetBuffs
 * selector into a token, and GetBuffsFromToken then reads that token's buff list. Each enabled
 * criterion must pass, and the first one that fails returns false at once.
 */
using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionBuff : EffectCondition
    {
		/// <summary>
		/// Chooses whose buff list is inspected; GetBuffsToProcess maps each value to a token.
		/// </summary>
		public enum TargetBuffs
		{
			effectSourceBuffs,
			effectTargetBuffs,
			ownerBuffs,
			lastChangedActorBuffs,
			lastChangedTargetBuffs
		}

		public TargetBuffs targetBuffs;
        /// <summary>
        /// Passed to CompareHelper for both the destructible and the duration checks, to combine
        /// the per-buff results into one answer.
        /// </summary>
        public ListCompareMethod listCompareMethod;

        public bool compareDestructable = false;
        public bool buffIsDestructable;

		public bool compareDuration = false;

        public int buffDuration;
        public CompareMethod checkTypeBuffDuration;

		public bool compareBuff = false;
        public Buff isBuff;

		/// <summary>
		/// The count of buffs found is the first argument to CompareHelper.Compare and buffAmount
		/// the second, using checkTypeBuffAmount.
		/// </summary>
		public int buffAmount = 1;
        public CompareMethod checkTypeBuffAmount = CompareMethod.GreaterOrEqualTo;

        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            List<BoardBuff> buffs = null;

            buffs = buffs ?? GetBuffsToProcess(data, targetBuffs, owner, source.GetBoardToken(), target);
            
            {
                // checkPassed becomes true only when an enabled criterion passes, so with all
                // three flags off the condition returns false.
                bool checkPassed = false;
                bool conditionPassed;

                if (compareDestructable)
                {
                    // Maps each buff to whether its destructibility equals buffIsDestructable,
                    // giving one boolean per buff for the list comparison.
                    var result = buffs.Select(a => a.IsDestructable == buffIsDestructable);
                    conditionPassed = CompareHelper.BooleanListCompare(result, listCompareMethod);
                    if (conditionPassed)
                    {
                        checkPassed = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (compareDuration)
                {
                    IEnumerable<int> result = buffs.Select(x => x.duration);
                    conditionPassed = CompareHelper.ListToSingleBoolCompare(result, buffDuration, checkTypeBuffDuration, listCompareMethod);
                    if (conditionPassed)
                    {
                        checkPassed = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (compareBuff)
                {
                    int foundBuffs;
                    // With a Buff asset set, only buffs whose buffLink.Asset is that asset are
                    // counted; with none set, every buff counts. Example: three buffs, one linked
                    // to isBuff, gives foundBuffs 1.
                    if (isBuff != null)
                    {
                        foundBuffs = 0;
                        for (int i = 0; i < buffs.Count; i++)
                        {
                            if (buffs[i].buffLink.Asset == isBuff)
                            {
                                foundBuffs++;
                            }
                        }
                    }
                    else
                    {
                        foundBuffs = buffs.Count;
                    }
                    conditionPassed = CompareHelper.Compare(foundBuffs, buffAmount, checkTypeBuffAmount);
                    if (conditionPassed)
                    {
                        checkPassed = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                return checkPassed;
            }
        }
        
		/// <summary>
		/// The source argument is already the effect source's board token; the last-changed options
		/// read data.LastChangeSet, and an unknown selector gives null.
		/// </summary>
		private List<BoardBuff> GetBuffsToProcess(ConflictData data, TargetBuffs targetType, Leader owner, BoardToken source, BoardToken target)
        {
			switch (targetType)
			{
				case TargetBuffs.ownerBuffs:
					return GetBuffsFromToken(owner);
				case TargetBuffs.effectSourceBuffs:
					return GetBuffsFromToken(source);
                case TargetBuffs.effectTargetBuffs:
			        return GetBuffsFromToken(target);
                case TargetBuffs.lastChangedActorBuffs:
                    return GetBuffsFromToken(data.LastChangeSet.lastActor);
                case TargetBuffs.lastChangedTargetBuffs:
                    return GetBuffsFromToken(data.LastChangeSet.lastTarget);
                default:
					return null;
			}
        }

		/// <summary>
		/// Only Leader and BoardFollower tokens give a buff list here; any other token type, or
		/// null, yields null.
		/// </summary>
		private List<BoardBuff> GetBuffsFromToken(BoardToken token)
		{
			Leader lead = token as Leader;
			if (lead != null)
				return lead.boardBuffs;

			BoardFollower fol = token as BoardFollower;
			if (fol != null)
				return fol.boardBuffs;

			return null;

		}

	}
}
