/*
 * Checks a follower condition. GetFollowers picks a list of board followers, then each enabled
 * comparison is evaluated over that list and folded into one result. listCompareMethod plays two
 * roles: it decides how the per-follower values of one comparison combine, and, through GetResult,
 * how the comparisons combine with each other. With Or the check passes if any enabled comparison
 * passes; with And, only if all do. Unlike the card and leader conditions, no comparison returns
 * early, and with no comparison enabled the check is false.
 */
using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Conflict;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionFollower : EffectCondition
    {
        /// <summary>
        /// Source and Target give at most one follower; FriendlyFollowers and EnemyFollowers are
        /// decided from the source token's side, not from owner.
        /// </summary>
        public enum TargetSelection
        {
            Source,
            Target,
            FriendlyFollowers,
            EnemyFollowers,
            LastActor,
            LastTarget
        }

        public TargetSelection   targetSelection;
        /// <summary>
        /// Passed to every CompareHelper call and used directly by the tag, keyword and side loops,
        /// where And stops at the first false follower and Or at the first true one.
        /// </summary>
        public ListCompareMethod listCompareMethod;

        public bool compareAttack;
        public int  attack;
        public CompareMethod checkTypeAttack;

        public bool compareHealth;
        public int  health;
        public CompareMethod checkTypeHealth;

        public bool              compareCost;
        public int               cost;
        public CompareMethod checkTypeCost;

        /// <summary>
        /// compareWounds compares the numeric followerWounds against wounds, while compareDamaged
        /// tests IsDamaged against isDamaged; the two flags are independent.
        /// </summary>
        public bool compareWounds;
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field names when assets are
        /// loaded.
        /// </summary>
        [FormerlySerializedAs("compareWounded")]
        public bool compareDamaged;
        public int  wounds = 1;
        public CompareMethod checkTypeWounds = CompareMethod.GreaterOrEqualTo;
        [FormerlySerializedAs("isWounded")]
        public bool isDamaged = true;

        public bool compareExhaustion;
        public bool isExhausted = true;

        public bool compareCanAttack;
        public bool canAttack = true;
        public bool compareCanMove;
        public bool canMove = true;

        public bool compareStun;
        public bool isStunned = true;

        public bool compareIsFollower;
        public bool isFollower = true;

        public bool compareIsObstacle;
        public bool isObstacle = true;

        public bool compareTag;
        public bool hasTag = true;
        public CardTag cardTag;

        public bool compareKeyword;
        public bool isKeywordSet = true;
        public Keywords keyword;

        public bool compareSpecialAbility;
        [Tooltip("This is true if there is any kind of keyword or it's not a base CardFollower card")]
        public bool hasAbility;

        public bool compareSide;
        public bool isOwnerSide = true;


        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            var followers = GetFollowers(data, targetSelection, source.GetBoardToken(), target);
            // Null means no comparison has run yet, which lets GetResult seed the result from the
            // first enabled comparison instead of combining it with a default.
            bool? result = null;
            bool tmpResult;

            if (compareAttack)
            {
                var temp = followers.Select(x => x._attack.Value);
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, attack, checkTypeAttack, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareHealth)
            {
                var temp = followers.Select(x => x._health.Value);
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, health, checkTypeHealth, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareWounds)
            {
                var temp = followers.Select(x => x.followerWounds);
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, wounds, checkTypeWounds, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareCost)
            {
                var temp = followers.Select(x => x.boardCard.GetCost());
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, cost, checkTypeCost, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareDamaged)
            {
                var temp = followers.Select(x => x.IsDamaged());
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, isDamaged, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareCanAttack)
            {
                var temp = followers.Select(x => x.CanAttack());
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, canAttack, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareCanMove)
            {
                var temp = followers.Select(x => x.CanMove());
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, canMove, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareExhaustion)
            {
                var temp = followers.Select(x => x.isExhausted);
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, isExhausted, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareStun)
            {
                var temp = followers.Select(x => x.isStunned);
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, isStunned, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareIsFollower)
            {
                // A follower counts as a plain follower only when it is neither a construct nor an
                // obstacle.
                var temp = followers.Select(x => (!x.IsConstruct() && !x.IsObstacle()));
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, isFollower, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareIsObstacle)
            {
                var temp = followers.Select(x => x.IsObstacle());
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, isObstacle, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareTag)
            {
                var a = followers.Select(x => x.GetCardTag());
                // Starts false, so an empty follower list fails the tag check whatever hasTag is.
                tmpResult = false;

                foreach (var item in a)
                {
                    // A false hasTag inverts the test, so a follower passes when its tag differs
                    // from cardTag.
                    tmpResult = hasTag == (cardTag == item);

                    // Without a break the loop runs to the end and tmpResult holds the last
                    // follower's value. For example, with And, tags that match for followers 1 and
                    // 2 but not 3 stop the loop on 3 with false.
                    if (listCompareMethod == ListCompareMethod.And && !tmpResult)
                        break;
                    if (listCompareMethod == ListCompareMethod.Or && tmpResult)
                        break;
                }
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareKeyword)
            {
                var a = followers.Select(x => x.GetKeywords());
                tmpResult = false;

                foreach (var item in a)
                {
                    // Keywords is tested bitwise: a follower has the keyword when it shares any
                    // set bit with keyword, so a mask of two flags matches a follower that holds
                    // either one.
                    tmpResult = isKeywordSet == ((item & keyword) != 0);

                    if (listCompareMethod == ListCompareMethod.And && !tmpResult)
                        break;
                    if (listCompareMethod == ListCompareMethod.Or && tmpResult)
                        break;
                }
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareSpecialAbility)
            {
                var temp = followers.Select(x => x.HasSpecialAbility());
                tmpResult = CompareHelper.ListToSingleBoolCompare(temp, hasAbility, listCompareMethod);
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            if (compareSide)
            {
                var a = followers.Select(x => x.ownerSide);
                tmpResult = false;
                foreach (var item in a)
                {
                    // Compares each follower's side with the owner leader's side; a false
                    // isOwnerSide passes followers on any other side.
                    tmpResult = isOwnerSide == (owner.ownerSide == item);
                    if (listCompareMethod == ListCompareMethod.And && !tmpResult)
                        break;
                    if (listCompareMethod == ListCompareMethod.Or && tmpResult)
                        break;
                }
                result = GetResult(result, tmpResult, listCompareMethod);
            }

            // For example, Or with attack failing and health passing gives true; And with the same
            // results gives false; no enabled comparison gives false.
            return result.HasValue ? result.Value : false;
        }

        /// <summary>
        /// Folds one comparison into the running result: the first value is taken as is, and later
        /// ones are joined with || for Or and &amp;&amp; otherwise.
        /// </summary>
        bool GetResult(bool? result, bool tmpResult, ListCompareMethod listCompareMethod)
        {
            if (result.HasValue == false)
                return tmpResult;

            if (listCompareMethod == ListCompareMethod.Or)
            {
                return result.Value || tmpResult;
            }
            else
            {
                return result.Value && tmpResult;
            }
        }

        /// <summary>
        /// Falls back to an empty list when the selection matches no case or a LastActor or
        /// LastTarget option has no LastChangeSet; a token of another type also yields an empty
        /// list through GetList.
        /// </summary>
        List<BoardFollower> GetFollowers(ConflictData   data,     TargetSelection targetType, BoardToken source,
                                         BoardToken     target)
        {
            switch (targetType)
            {
                case TargetSelection.Source:
                    return GetList(source as BoardFollower);
                case TargetSelection.Target:
                    return GetList(target as BoardFollower);
                case TargetSelection.FriendlyFollowers:
                    return data.GetAllFollowersByOwner(source.ownerSide);
                case TargetSelection.EnemyFollowers:
                    // Enemies are the followers of the side that data.GetOpposingSide returns for
                    // the source token's side.
                    return data.GetAllFollowersByOwner(data.GetOpposingSide(source.ownerSide));
                case TargetSelection.LastActor:
                    if (data.LastChangeSet != null)
                        return GetList(data.LastChangeSet.lastActor as BoardFollower);
                    break;
                case TargetSelection.LastTarget:
                    if (data.LastChangeSet != null)
                        return GetList(data.LastChangeSet.lastTarget as BoardFollower);
                    break;
            }

            return new List<BoardFollower>();
        }
        
        /// <summary>
        /// Wraps one follower in a list, giving an empty list for null.
        /// </summary>
        List<BoardFollower> GetList(BoardFollower item)
        {
            var result = new List<BoardFollower>();
            if (item != null)
            {
                result.Add(item);
            }
            return result;
        }
    }
}
