/*
 * Chooses which of two outgoing nodes an event graph follows by checking up to four optional
 * conditions against the route trigger, the shared convoy and any temporary followers.
 */
using System;
using NowhereProphet.Convoy;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
    /// <summary>
    /// Information about a condition node.
    /// </summary>
    [Serializable()]
    public class ConditionNodeData : NodeData
    {
        /// <summary>
        /// Each use flag enables its paired condition; a condition whose flag is false is never
        /// evaluated.
        /// </summary>
        public bool useLocationCondition;
        public GameEventConditionLocation conditionLocation;

        [Space]
        public bool useConvoyCondition;
        public GameEventConditionConvoy conditionConvoy;

        [Space]
        public bool useCargoCondition;
        public GameEventConditionCargo conditionCargo;

        [Space]
        public bool useSpecialCondition;
        public GameEventConditionSpecial conditionSpecial;

        

        public ConditionNodeData()
        {
            Name = "Condition";
        }

        /// <summary>
        /// Enabled conditions are checked in the order location, convoy, cargo, special; the first
        /// failure returns OutGoingNodes[1], and if none fails, or none is enabled,
        /// OutGoingNodes[0] is returned.
        /// </summary>
        public string GetOutgoingNode(RouteTriggerData triggerData, Follower[] tempFollowers)
        {
            if (useLocationCondition && !conditionLocation.IsLegal(triggerData))
                return OutGoingNodes[1];

            if (useConvoyCondition && !conditionConvoy.IsLegal(triggerData, ConvoyHolder.Instance))
                return OutGoingNodes[1];

            if (useCargoCondition && !conditionCargo.IsLegal(ConvoyHolder.Instance))
                return OutGoingNodes[1];

            if (useSpecialCondition && !conditionSpecial.IsLegal(ConvoyHolder.Instance, tempFollowers))
                return OutGoingNodes[1];

            return OutGoingNodes[0];
        }
    }
}
