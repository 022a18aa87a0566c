/*
 * Collects targets for the board view as two lists kept in step, where targetList[i] is acted on
 * with actionList[i]. Every add or remove changes both lists at once, which keeps them the same
 * length.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Views;
using System.Collections.Generic;

namespace NowhereProphet.Conflict
{
    public class ViewTargetInfo
    {
        public TargetPattern pattern;
        // If false - use specialized pattern from Card or ActiveCardTarget
        // If you want officer to support specialized targeting - 
        //      Set this field to false and implement custom Get methods
        public bool usePatternFromFollower;

        public List<BoardToken> targetList = new List<BoardToken>();
        public List<ActionType> actionList = new List<ActionType>();

        /// <summary>
        /// The last three names are aliases: Target equals Default, Attack equals FollowerAttack
        /// and Move equals FollowerMove.
        /// </summary>
        public enum ActionType : byte
        {
            Default,

            FollowerAttack,
            FollowerMove,

            Target = Default,
            Attack = FollowerAttack,
            Move = FollowerMove
        }

        public ViewTargetInfo()
        {

        }

        public ViewTargetInfo(ViewTargetInfo source)
        {
            pattern = source.pattern;
            usePatternFromFollower = source.usePatternFromFollower;
            // Copies the list contents into this object's own lists, so the copy can change
            // without touching the source; the tokens themselves are shared.
            targetList.AddRange(source.targetList);
            actionList.AddRange(source.actionList);
        }

        public void Reset()
        {
            pattern = TargetPattern.None;
            // Reset sets this to true, while a newly built instance starts with false.
            usePatternFromFollower = true;

            targetList.Clear();
            actionList.Clear();
        }

        public void AddTarget(BoardToken target, ActionType action = ActionType.Default)
        {
            targetList.Add(target);
            actionList.Add(action);
        }

        public void RemoveTargetAt(int i)
        {
            targetList.RemoveAt(i);
            actionList.RemoveAt(i);
        }

        public void AddTarget(BoardToken[] targets, ActionType action)
        {
            targetList.AddRange(targets);
            for (int i = 0; i < targets.Length; i++)
                actionList.Add(action);
        }
    }
}
